/*
 * Turns the PPSOrders element into an observable list of production orders. After the reflection
 * loop fills each PPSOrderVO, Parse adds a variant-aware description, a priority label and colour,
 * formatted quantities and states, and a blocked colour. These come from values already on the VO
 * or read straight from the record. The derived strings depend on fields set earlier in the same
 * pass, so their order matters.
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
	public class PPSOrdersList : ObservableCollection<PPSOrderVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PPSOrders");
            if (xeElement == null)
                return;
            foreach (XElement xePPSOrder in xeElement.Elements("PPSOrder"))
            {
                // An empty-pair PPSOrder ends parsing, and later orders are dropped.
                if (xePPSOrder.ToString() == "<PPSOrder></PPSOrder>")
                    break;

                PPSOrderVO voPPSOrderVO = new PPSOrderVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PPSOrderVO).GetProperties())
                    voPPSOrderVO.setPropValue(propertyInfo, xePPSOrder);

                // Read directly from DescriptionText; VariantDesc comes from the reflection loop
                // and is appended after " - " only when it has text.
                voPPSOrderVO.DescriptionTextVariant = xePPSOrder.GetElementValueString("DescriptionText");
                if (!string.IsNullOrEmpty(voPPSOrderVO.VariantDesc))
                    voPPSOrderVO.DescriptionTextVariant = voPPSOrderVO.DescriptionTextVariant + " - " + voPPSOrderVO.VariantDesc;

                // Uses the raw OrderQuantity text, unlike OrderQuantityUnitFormat below, which
                // uses BaseDecimals.
                voPPSOrderVO.OrderQuantityUnit = voPPSOrderVO.OrderQuantity + " " + voPPSOrderVO.OrderUnit;

                // Priority is read from esbPriority and overrides any reflected value; the label
                // and colour set next are the defaults for any value the switch does not list.
                voPPSOrderVO.Priority = xePPSOrder.GetElementValueInt("esbPriority");
                voPPSOrderVO.PriorityDesc = "normal";
                voPPSOrderVO.PriorityColor = "#94E0B3";
                // Only -1, 1 and 2 change the label; 0, 3 or any other number keeps "normal" and
                // its colour.
                switch (voPPSOrderVO.Priority)
                {
                    case -1:
                        voPPSOrderVO.PriorityDesc = "niedrig";
                        voPPSOrderVO.PriorityColor = "#009EE0";
                        break;
                    case 1:
                        voPPSOrderVO.PriorityDesc = "hoch";
                        voPPSOrderVO.PriorityColor = "#FF9900";
                        break;
                    case 2:
                        voPPSOrderVO.PriorityDesc = "dringend";
                        voPPSOrderVO.PriorityColor = "#FF6666";
                        break;
                }

                // All five states use the order's BaseDecimals.
                voPPSOrderVO.State1Format = voPPSOrderVO.State1.gsFormatNumber(voPPSOrderVO.BaseDecimals);
                voPPSOrderVO.State2Format = voPPSOrderVO.State2.gsFormatNumber(voPPSOrderVO.BaseDecimals);
                voPPSOrderVO.State3Format = voPPSOrderVO.State3.gsFormatNumber(voPPSOrderVO.BaseDecimals); ;
                voPPSOrderVO.State4Format = voPPSOrderVO.State4.gsFormatNumber(voPPSOrderVO.BaseDecimals); ;
                voPPSOrderVO.State5Format = voPPSOrderVO.State5.gsFormatNumber(voPPSOrderVO.BaseDecimals);

                // Each UnitFormat string reads the formatted value assigned before it, so
                // OrderQuantityFormat, SalesOrderQuantityFormat and State5Format must be set
                // first.
                voPPSOrderVO.OrderQuantityFormat = voPPSOrderVO.OrderQuantity.gsFormatNumber(voPPSOrderVO.BaseDecimals);
                voPPSOrderVO.OrderQuantityUnitFormat = voPPSOrderVO.OrderQuantityFormat + " " + voPPSOrderVO.OrderUnit;
                voPPSOrderVO.SalesOrderQuantityFormat = voPPSOrderVO.SalesOrderQuantity.gsFormatNumber(voPPSOrderVO.BaseDecimals);
                voPPSOrderVO.SalesOrderQuantityUnitFormat = voPPSOrderVO.SalesOrderQuantityFormat + " " + voPPSOrderVO.OrderUnit;
                voPPSOrderVO.State5UnitFormat = voPPSOrderVO.State5Format + " " + voPPSOrderVO.OrderUnit;

                // Transparent unless the order is blocked or closed; either flag alone is enough.
                voPPSOrderVO.BlockedColor = Color.Transparent.GetHexString();
                if (voPPSOrderVO.IsBlocked || voPPSOrderVO.IsClosed)
                    voPPSOrderVO.BlockedColor = "#FF9900";

                this.Add(voPPSOrderVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PPSOrderVO voPPSOrderVO in this)
            {
                sb.bAppend(voPPSOrderVO.ToString(false));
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
        public bool ItemIsLast(PPSOrderVO o)
        {
            // With RecordCount 30 and 10 items loaded, only the item at index 9 returns true.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
