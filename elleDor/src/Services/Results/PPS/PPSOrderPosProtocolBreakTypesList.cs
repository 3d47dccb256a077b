/*
 * Fills an observable list of protocol break types from the PPSOrderPositionProtocolTimeBreakTypes
 * element, one VO per PPSOrderPositionProtocolTimeBreakType child. Values come only from the
 * reflection loop, with no derived fields. ToString and ItemIsLast work on the loaded items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.PPS;
using elleDor.Classes.Tools;

namespace elleDor.Services.Results.PPS
{
	public class PPSOrderPosProtocolBreakTypesList : ObservableCollection<PPSOrderPosProtocolBreakTypeVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("PPSOrderPositionProtocolTimeBreakTypes");
            // Without the container element Parse adds nothing and leaves existing items in place.
            if (xeElement == null)
                return;
            foreach (XElement xePPSOrderPositionProtocolTimeBreakType in xeElement.Elements("PPSOrderPositionProtocolTimeBreakType"))
            {
                // An element in empty-pair form stops the whole loop, not just this item.
                if (xePPSOrderPositionProtocolTimeBreakType.ToString() == "<PPSOrderPositionProtocolTimeBreakType></PPSOrderPositionProtocolTimeBreakType>")
                    break;

                PPSOrderPosProtocolBreakTypeVO voPPSOrderPosProtocolBreakTypeVO = new PPSOrderPosProtocolBreakTypeVO();
                // Each public property of the VO type is passed with the element to setPropValue;
                // the item holds whatever that step produces.
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(PPSOrderPosProtocolBreakTypeVO).GetProperties())
                    voPPSOrderPosProtocolBreakTypeVO.setPropValue(propertyInfo, xePPSOrderPositionProtocolTimeBreakType);

                this.Add(voPPSOrderPosProtocolBreakTypeVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (PPSOrderPosProtocolBreakTypeVO voPPSOrderPosProtocolBreakTypeVO in this)
            {
                sb.bAppend(voPPSOrderPosProtocolBreakTypeVO.ToString(false));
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
        public bool ItemIsLast(PPSOrderPosProtocolBreakTypeVO o)
        {
            // IndexOf compares with the VO type's default equality; an item not in the list gives
            // -1, which matches Count - 1 only when the list is empty.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
