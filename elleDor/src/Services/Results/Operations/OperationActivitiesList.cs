/*
 * Turns a generic RECORDSET/RECORD XML response into a list of OperationActivitiesVO items. It
 * maps named child elements one by one through GetElementValueInt and GetElementValueString rather
 * than by reflection. The class derives from List, not ObservableCollection, so adding items
 * raises no change notifications. Parse appends to the current contents. ToString and ItemIsLast
 * work on the loaded items, and ItemIsLast also uses RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Operations;
using System.Collections.Generic;
using System.Xml.Linq;

namespace elleDor.Services.Results.Operations
{
    public class OperationActivitiesList : List<OperationActivitiesVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oRECORDSET = root.Element("RECORDSET");
            // A response without RECORDSET adds nothing.
            if (oRECORDSET == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iRECORD in oRECORDSET.Elements("RECORD"))
            {
                // The first empty RECORD returns from Parse, so records after it are skipped.
                if (iRECORD.ToString() == "<RECORD></RECORD>")
                {
                    return;
                }

                OperationActivitiesVO oOperationActivitiesVO = new OperationActivitiesVO();
                // Each field is read by element name, so a renamed XML element affects only its
                // own field.
                oOperationActivitiesVO.OperationPosActivityID = iRECORD.GetElementValueInt("OperationPosActivityID");
                oOperationActivitiesVO.OperationPosID = iRECORD.GetElementValueInt("OperationPosID");
                oOperationActivitiesVO.PosIndex = iRECORD.GetElementValueInt("PosIndex");
                oOperationActivitiesVO.ActivityDesc = iRECORD.GetElementValueString("ActivityDesc");
                // The StatusColor element is stored in Color, not under a matching name.
                oOperationActivitiesVO.Color = iRECORD.GetElementValueString("StatusColor");
                // Any nonzero IsProcessed value, e.g. 1 or -1, makes Selected true; only 0 gives
                // false.
                oOperationActivitiesVO.Selected = iRECORD.GetElementValueInt("IsProcessed") != 0;
                oOperationActivitiesVO.OperationPosStartDate = iRECORD.GetElementValueString("OperationPosStartDate");
                oOperationActivitiesVO.OperationPosEndDate = iRECORD.GetElementValueString("OperationPosEndDate");
                oOperationActivitiesVO.OperationPosStatusColor = iRECORD.GetElementValueString("OperationPosStatusColor");

                Add(oOperationActivitiesVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (OperationActivitiesVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(OperationActivitiesVO o)
        {
            // True for the last loaded activity only while Count is below RecordCount.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
