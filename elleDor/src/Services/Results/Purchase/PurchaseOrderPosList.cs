/*
 * Reads the PurchaseOrderPositions element into an observable list of purchase order positions.
 * Each PurchaseOrderPos is filled by the reflection loop, then given a combined product name and a
 * status colour. ToString and ItemIsLast work on the result.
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
	public class PurchaseOrderPosList : ObservableCollection<PurchaseOrderPosVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PurchaseOrderPositions");
            if (xeElement == null)
                return;
            foreach (XElement xePurchaseOrderPos in xeElement.Elements("PurchaseOrderPos"))
            {
                // An empty-pair PurchaseOrderPos ends parsing.
                if (xePurchaseOrderPos.ToString() == "<PurchaseOrderPos></PurchaseOrderPos>")
                    break;

                PurchaseOrderPosVO voPurchaseOrderPosVO = new PurchaseOrderPosVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PurchaseOrderPosVO).GetProperties())
                    voPurchaseOrderPosVO.setPropValue(propertyInfo, xePurchaseOrderPos);

                // ProductName is rebuilt from Name1, plus Name2 after a space when Name2 has text:
                // "Hinge" and "steel" give "Hinge steel", while an empty Name2 leaves just
                // "Hinge".
                voPurchaseOrderPosVO.ProductName = voPurchaseOrderPosVO.Name1;
                if (string.IsNullOrEmpty(voPurchaseOrderPosVO.Name2) == false)
                    voPurchaseOrderPosVO.ProductName = voPurchaseOrderPosVO.ProductName + " " + voPurchaseOrderPosVO.Name2;

                // Either completion flag makes the position lime green, replacing any reflected
                // colour.
                if (voPurchaseOrderPosVO.PosCompleted || voPurchaseOrderPosVO.PosCompleted1)
                    voPurchaseOrderPosVO.StatusColor = ColorConstants.LimeGreen.ToHexString();
                // Otherwise a reflected colour is kept, and transparent is used only if IsNoE
                // holds for it.
                if (voPurchaseOrderPosVO.StatusColor.IsNoE())
                    voPurchaseOrderPosVO.StatusColor = Color.Transparent.ToHexString();

                this.Add(voPurchaseOrderPosVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PurchaseOrderPosVO voPurchaseOrderPosVO in this)
            {
                sb.bAppend(voPurchaseOrderPosVO.ToString(false));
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
        public bool ItemIsLast(PurchaseOrderPosVO o)
        {
            // An item that is not in the list returns false, unless the list is empty and
            // RecordCount is positive.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
