/*
 * Converts the SalesOrders element into an observable list of sales orders. After the reflection
 * loop fills each SalesOrderVO, Parse maps OrderState to a colour code and reads the signature
 * name directly, then adds the order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.Sales;
using elleDor.Classes.Tools;
using Xamarin.Forms;

namespace elleDor.Services.Results.Sales
{
	public class SalesOrdersList : ObservableCollection<SalesOrderVO>, IResult
	{
        /// <summary>
        /// Parse does not change this; ItemIsLast compares Count against it.
        /// </summary>
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("SalesOrders");
            if (xeElement == null)
                return;
            foreach (XElement xeSalesOrder in xeElement.Elements("SalesOrder"))
            {
                // Parsing halts at the first empty-pair SalesOrder, and orders after it are not
                // added.
                if (xeSalesOrder.ToString() == "<SalesOrder></SalesOrder>")
                    break;

                SalesOrderVO voSalesOrderVO = new SalesOrderVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(SalesOrderVO).GetProperties())
                    voSalesOrderVO.setPropValue(propertyInfo, xeSalesOrder);

                voSalesOrderVO.OrderStateColor = Color.Transparent.GetHexString();
                // Only states 1, 2 and 3 have their own colour; every other OrderState value,
                // including 0 and negatives, takes the default.
                switch (voSalesOrderVO.OrderState)
                {
                    case 1:
                        voSalesOrderVO.OrderStateColor = "#94E0B3"; //Freigegeben
                        break;
                    case 2:
                        voSalesOrderVO.OrderStateColor = "#FFE8AA"; //Zurückgestellt
                        break;
                    case 3:
                        voSalesOrderVO.OrderStateColor = "#C7C7FF"; //versandbereit
                        break;
                    default:
                        voSalesOrderVO.OrderStateColor = "#009EE0"; //In Planung
                        break;
                }

                // Read directly from esbSignatureName, replacing anything the reflection loop
                // stored in CustomerSignatureName.
                voSalesOrderVO.CustomerSignatureName = xeSalesOrder.GetElementValueString("esbSignatureName");

                this.Add(voSalesOrderVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (SalesOrderVO voSalesOrderVO in this)
            {
                sb.bAppend(voSalesOrderVO.ToString(false));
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
        public bool ItemIsLast(SalesOrderVO o)
        {
            // Example: with RecordCount 12 and 12 items loaded, every item gives false, since no
            // more records are reported.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
