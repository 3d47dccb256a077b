/*
 * Fills an observable list of purchase order types from the PurchaseOrderTypes element. Each
 * PurchaseOrderType child becomes one VO whose values come solely from the reflection loop, with
 * nothing derived afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.Purchase;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Purchase
{
	public class PurchaseOrderTypesList : ObservableCollection<PurchaseOrderTypeVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PurchaseOrderTypes");
            // A reply without PurchaseOrderTypes leaves the list unchanged.
            if (xeElement == null)
                return;
            foreach (XElement xePurchaseOrderType in xeElement.Elements("PurchaseOrderType"))
            {
                // The match is on exact text, so an empty element that carries attributes does not
                // match and is parsed like any other.
                if (xePurchaseOrderType.ToString() == "<PurchaseOrderType></PurchaseOrderType>")
                    break;

                PurchaseOrderTypeVO voPurchaseOrderTypeVO = new PurchaseOrderTypeVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PurchaseOrderTypeVO).GetProperties())
                    voPurchaseOrderTypeVO.setPropValue(propertyInfo, xePurchaseOrderType);

                this.Add(voPurchaseOrderTypeVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PurchaseOrderTypeVO voPurchaseOrderTypeVO in this)
            {
                // Entries are separated by "----", which also follows the last one.
                sb.bAppend(voPurchaseOrderTypeVO.ToString(false));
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
        public bool ItemIsLast(PurchaseOrderTypeVO o)
        {
            // True only for the last loaded item, and only while more records are reported than
            // are loaded.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
