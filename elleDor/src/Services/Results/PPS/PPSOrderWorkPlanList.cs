/*
 * Reads the PPSOrderWorkPlans element into an observable list of work plan steps. Each
 * PPSOrderWorkPlan child is filled through the reflection loop, then gets a colour fallback and
 * two duration display strings. ToString dumps the items, and ItemIsLast checks the loaded end
 * against RecordCount.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.PPS;
using elleDor.Classes.Tools;
using Xamarin.Forms;


namespace elleDor.Services.Results.PPS
{
	public class PPSOrderWorkPlanList : ObservableCollection<PPSOrderWorkPlanVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PPSOrderWorkPlans");
            if (xeElement == null)
                return;
            foreach (XElement xeEPPSOrderWorkPlan in xeElement.Elements("PPSOrderWorkPlan"))
            {
                // An empty-pair PPSOrderWorkPlan ends the loop.
                if (xeEPPSOrderWorkPlan.ToString() == "<PPSOrderWorkPlan></PPSOrderWorkPlan>")
                    break;
                PPSOrderWorkPlanVO voPPSOrderWorkPlanVO = new PPSOrderWorkPlanVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PPSOrderWorkPlanVO).GetProperties())
                    voPPSOrderWorkPlanVO.setPropValue(propertyInfo, xeEPPSOrderWorkPlan);

                // esbColor keeps its reflected value unless IsNoE holds for it; only then does it
                // become transparent.
                if (voPPSOrderWorkPlanVO.esbColor.IsNoE())
                    voPPSOrderWorkPlanVO.esbColor = Color.Transparent.ToHexString();

                // Duration is formatted with zero decimals, and DurationUnitFormat reads
                // DurationFormat, so this order must stay; a formatted "90" with unit "min" gives
                // "90 min".
                voPPSOrderWorkPlanVO.DurationFormat = voPPSOrderWorkPlanVO.Duration.gsFormatNumber(0);
                voPPSOrderWorkPlanVO.DurationUnitFormat = voPPSOrderWorkPlanVO.DurationFormat + " " + voPPSOrderWorkPlanVO.UnitDesc;

                this.Add(voPPSOrderWorkPlanVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PPSOrderWorkPlanVO voPPSOrderWorkPlanVO in this)
            {
                sb.bAppend(voPPSOrderWorkPlanVO.ToString(false));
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
        public bool ItemIsLast(PPSOrderWorkPlanVO o)
        {
            // False for every item while RecordCount is not above Count.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
