/*
 * Turns a RECORDSET/RECORD XML response into a list of OperationVO items by reading named child
 * elements explicitly. A warning color is then derived from EntryTypeColor and the OnlyWarnings
 * flag. The class derives from List, so adding items raises no change notifications. Parse appends
 * to the current contents. ToString lists the items, and ItemIsLast compares the loaded count with
 * RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Operations;
using System.Collections.Generic;
using System.Xml.Linq;

namespace elleDor.Services.Results.Operations
{
    public class OperationList : List<OperationVO>, IResult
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
            // Without a RECORDSET element the list stays as it was.
            if (oRECORDSET == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iRECORD in oRECORDSET.Elements("RECORD"))
            {
                // An empty RECORD ends the whole parse instead of being skipped.
                if (iRECORD.ToString() == "<RECORD></RECORD>")
                {
                    return;
                }

                OperationVO iOperationVO = new OperationVO();
                // Only these six elements are copied; other OperationVO fields keep their
                // defaults.
                iOperationVO.OperationID = iRECORD.GetElementValueInt("OperationID");
                iOperationVO.OperationNumber = iRECORD.GetElementValueString("OperationNumber");
                iOperationVO.StatusColor = iRECORD.GetElementValueString("StatusColor");
                iOperationVO.OperationName = iRECORD.GetElementValueString("OperationName");
                iOperationVO.TypeColor = iRECORD.GetElementValueString("TypeColor");
                iOperationVO.EntryTypeColor = iRECORD.GetElementValueString("EntryTypeColor");

                // WarningColor must be set after EntryTypeColor is read, because it copies that
                // value as its default.
                iOperationVO.WarningColor = iOperationVO.EntryTypeColor;
                int i_WarningColor = iRECORD.GetElementValueInt("OnlyWarnings");
                // Only -1 switches to "#FF6666". OnlyWarnings 1 or 0 keeps the entry type color.
                if (i_WarningColor == -1)
                {
                    iOperationVO.WarningColor = "#FF6666";
                }

                Add(iOperationVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (OperationVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(OperationVO o)
        {
            // With Count 15 and RecordCount 40, only the item at index 14 returns true.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
