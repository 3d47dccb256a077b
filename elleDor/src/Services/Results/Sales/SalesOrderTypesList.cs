/*
 * Fills an observable list of sales order types from the SalesOrderTypes element, one VO per
 * SalesOrderType child, with values set only through the reflection loop.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.Sales;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.Sales
{
	public class SalesOrderTypesList : ObservableCollection<SalesOrderTypeVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("SalesOrderTypes");
            // With the container missing, nothing is added and earlier items stay, since Parse
            // does not clear the list.
            if (xeElement == null)
                return;
            foreach (XElement xeSalesOrderType in xeElement.Elements("SalesOrderType"))
            {
                if (xeSalesOrderType.ToString() == "<SalesOrderType></SalesOrderType>")
                    break;

                SalesOrderTypeVO voSalesOrderTypeVO = new SalesOrderTypeVO();
                // Each public property of SalesOrderTypeVO is handed to setPropValue along with
                // the element.
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(SalesOrderTypeVO).GetProperties())
                    voSalesOrderTypeVO.setPropValue(propertyInfo, xeSalesOrderType);

                this.Add(voSalesOrderTypeVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (SalesOrderTypeVO voSalesOrderTypeVO in this)
            {
                sb.bAppend(voSalesOrderTypeVO.ToString(false));
                // Each item's ToString(false) text is followed by "----", including after the
                // last.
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
        public bool ItemIsLast(SalesOrderTypeVO o)
        {
            // RecordCount starts at 0, and at 0 this always returns false.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
