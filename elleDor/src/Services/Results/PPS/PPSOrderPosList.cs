/*
 * Builds an observable list of production order positions from the PPSOrderPositions element. For
 * each PPSOrderPos, the VO's public properties are first passed to setPropValue. Parse then
 * overwrites or derives the display fields: variant text, quantity-with-unit strings, activity
 * flags, the component flag, formatted states and a status colour. ToString and ItemIsLast read
 * the finished items. Parse appends and does not clear the list.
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
	public class PPSOrderPosList : ObservableCollection<PPSOrderPosVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PPSOrderPositions");
            if (xeElement == null)
                return;
            foreach (XElement xePPSOrderPos in xeElement.Elements("PPSOrderPos"))
            {
                // Only an element written exactly as an empty pair matches; it stops the loop, so
                // positions after it are not added.
                if (xePPSOrderPos.ToString() == "<PPSOrderPos></PPSOrderPos>")
                    break;

                PPSOrderPosVO voPPSOrderPosVO = new PPSOrderPosVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PPSOrderPosVO).GetProperties())
                    voPPSOrderPosVO.setPropValue(propertyInfo, xePPSOrderPos);

                // These explicit reads replace whatever the reflection loop stored in the same
                // properties.
                voPPSOrderPosVO.VariantID = xePPSOrderPos.GetElementValueInt("ReferenceKeyVariantID");
                voPPSOrderPosVO.PosDescriptionTextVariant = xePPSOrderPos.GetElementValueString("PosDescriptionText");
                // VariantDesc is not read here, so it holds the value left by the reflection loop;
                // e.g. text "Door" and variant "oak" give "Door - oak".
                if (!string.IsNullOrEmpty(voPPSOrderPosVO.VariantDesc))
                    voPPSOrderPosVO.PosDescriptionTextVariant = voPPSOrderPosVO.PosDescriptionTextVariant + " - " + voPPSOrderPosVO.VariantDesc;

                // PosUnit must be set before the two combined strings below, which read it; a
                // quantity of 5 with unit "m" gives "5 m", using the raw quantity, not a formatted
                // one.
                voPPSOrderPosVO.PosUnit = xePPSOrderPos.GetElementValueString("PosUnit");
                voPPSOrderPosVO.PosQuantityUnit = voPPSOrderPosVO.PosQuantity + " " + voPPSOrderPosVO.PosUnit;
                voPPSOrderPosVO.PosOpenQuantityUnit = voPPSOrderPosVO.QuantityOpen + " " + voPPSOrderPosVO.PosUnit;
                // Active whenever ActEmployeeTimeUser has any non-empty text.
                voPPSOrderPosVO.EmployeeTimeActive = !string.IsNullOrEmpty(xePPSOrderPos.GetElementValueString("ActEmployeeTimeUser"));
                voPPSOrderPosVO.PositionProtocolActive = xePPSOrderPos.GetElementValueBoolean("PosProtocolActive");

                voPPSOrderPosVO.IsComponent = voPPSOrderPosVO.ComponentPosTypeID == 1;

                // Each state value is formatted with the position's own PosDecimals.
                voPPSOrderPosVO.State1Format = voPPSOrderPosVO.State1.gsFormatNumber(voPPSOrderPosVO.PosDecimals);
                voPPSOrderPosVO.State2Format = voPPSOrderPosVO.State2.gsFormatNumber(voPPSOrderPosVO.PosDecimals);
                voPPSOrderPosVO.State3Format = voPPSOrderPosVO.State3.gsFormatNumber(voPPSOrderPosVO.PosDecimals);
                voPPSOrderPosVO.State4Format = voPPSOrderPosVO.State4.gsFormatNumber(voPPSOrderPosVO.PosDecimals);
                voPPSOrderPosVO.State5Format = voPPSOrderPosVO.State5.gsFormatNumber(voPPSOrderPosVO.PosDecimals);

                // Later checks overwrite earlier ones, so the last true flag wins: a position that
                // is both finished and closed ends up gray.
                if (voPPSOrderPosVO.IsCurrentWorkingOrder)
                    voPPSOrderPosVO.StatusColor = ColorConstants.Yellow.ToHexString();
                if (voPPSOrderPosVO.IsPosFinished)
                    voPPSOrderPosVO.StatusColor = ColorConstants.LimeGreen.ToHexString();
                if (voPPSOrderPosVO.EmployeeTimeActive)
                    voPPSOrderPosVO.StatusColor = ColorConstants.Green.ToHexString();
                if (voPPSOrderPosVO.PositionProtocolActive)
                    voPPSOrderPosVO.StatusColor = ColorConstants.Green.ToHexString();
                if (voPPSOrderPosVO.esbPosIsClosed)
                    voPPSOrderPosVO.StatusColor = ColorConstants.Gray.ToHexString();
                // Transparent only if IsNoE holds after all checks, so a colour from the
                // reflection loop survives when no flag applied.
                if (voPPSOrderPosVO.StatusColor.IsNoE())
                    voPPSOrderPosVO.StatusColor = Color.Transparent.ToHexString();

                this.Add(voPPSOrderPosVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PPSOrderPosVO voPPSOrderPosVO in this)
            {
                sb.bAppend(voPPSOrderPosVO.ToString(false));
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
        public bool ItemIsLast(PPSOrderPosVO o)
        {
            // Example: with 20 items loaded and RecordCount 50, the item at index 19 gives true;
            // once all 50 are loaded it gives false.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
