/*
 * Builds an observable list of sales order positions from the SalesOrderPositions element. Each
 * SalesOrderPos is filled by the reflection loop. It then gets a product name joined from Name1
 * and Name2 and a status colour based on its completion flags.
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
	public class SalesOrderPosList : ObservableCollection<SalesOrderPosVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("SalesOrderPositions");
            if (xeElement == null)
                return;
            foreach (XElement xeSalesOrderPos in xeElement.Elements("SalesOrderPos"))
            {
                // An empty-pair element ends the loop, so positions after it are skipped.
                if (xeSalesOrderPos.ToString() == "<SalesOrderPos></SalesOrderPos>")
                    break;

                SalesOrderPosVO voSalesOrderPosVO = new SalesOrderPosVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(SalesOrderPosVO).GetProperties())
                    voSalesOrderPosVO.setPropValue(propertyInfo, xeSalesOrderPos);

                // Name2 is added after a space only when it has text; e.g. "Bolt" and "M8" give
                // "Bolt M8".
                voSalesOrderPosVO.ProductName = voSalesOrderPosVO.Name1;
                if (!string.IsNullOrEmpty(voSalesOrderPosVO.Name2))
                    voSalesOrderPosVO.ProductName = voSalesOrderPosVO.ProductName + " " + voSalesOrderPosVO.Name2;

                // PosCompleted or PosCompleted1 sets lime green, overriding any reflected
                // StatusColor.
                if (voSalesOrderPosVO.PosCompleted || voSalesOrderPosVO.PosCompleted1)
                    voSalesOrderPosVO.StatusColor = ColorConstants.LimeGreen.ToHexString();
                // A position with neither flag keeps its reflected colour unless IsNoE holds, in
                // which case it becomes transparent.
                if (voSalesOrderPosVO.StatusColor.IsNoE())
                    voSalesOrderPosVO.StatusColor = Color.Transparent.ToHexString();

                this.Add(voSalesOrderPosVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (SalesOrderPosVO voSalesOrderPosVO in this)
            {
                sb.bAppend(voSalesOrderPosVO.ToString(false));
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
        public bool ItemIsLast(SalesOrderPosVO o)
        {
            // Returns false whenever RecordCount is at or below Count, whatever item is passed.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion

    }
}
