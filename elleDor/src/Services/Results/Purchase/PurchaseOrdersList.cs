/*
 * Converts the PurchaseOrders element into an observable list of purchase orders. The reflection
 * loop fills each PurchaseOrderVO, and Parse then maps its OrderState to a colour code before
 * adding it. ToString and ItemIsLast operate on the loaded items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.Purchase;
using elleDor.Classes.Tools;
using Xamarin.Forms;

namespace elleDor.Services.Results.Purchase
{
	public class PurchaseOrdersList : ObservableCollection<PurchaseOrderVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PurchaseOrders");
            if (xeElement == null)
                return;
            foreach (XElement xePurchaseOrder in xeElement.Elements("PurchaseOrder"))
            {
                // Stops at the first empty-pair PurchaseOrder.
                if (xePurchaseOrder.ToString() == "<PurchaseOrder></PurchaseOrder>")
                    break;

                PurchaseOrderVO voPurchaseOrderVO = new PurchaseOrderVO();
                // Parse does not read OrderState separately, so the switch below depends on the
                // value this loop leaves.
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PurchaseOrderVO).GetProperties())
                    voPurchaseOrderVO.setPropValue(propertyInfo, xePurchaseOrder);

                voPurchaseOrderVO.OrderStateColor = Color.Transparent.GetHexString();
                // States 1, 2 and 3 each get their own colour; every other value, such as 0 or 7,
                // falls to the default.
                switch (voPurchaseOrderVO.OrderState)
                {
                    case 1:
                        voPurchaseOrderVO.OrderStateColor = "#94E0B3"; //Freigegeben
                        break;
                    case 2:
                        voPurchaseOrderVO.OrderStateColor = "#FFE8AA"; //Zurückgestellt
                        break;
                    case 3:
                        voPurchaseOrderVO.OrderStateColor = "#C7C7FF"; //versandbereit
                        break;
                    default:
                        voPurchaseOrderVO.OrderStateColor = "#009EE0"; //In Planung
                        break;
                }

                this.Add(voPurchaseOrderVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PurchaseOrderVO voPurchaseOrderVO in this)
            {
                sb.bAppend(voPurchaseOrderVO.ToString(false));
                sb.bAppend("----");
            }
            return sb.sString;
        }
        #endregion

        #region Abfragen
        /// <summary>
        /// Wenn der gescrollte Eintrag der letzte ist
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool ItemIsLast(PurchaseOrderVO o)
        {
            // Example: with 25 items loaded and RecordCount 100, passing the 25th item returns
            // true and passing the 24th returns false.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
