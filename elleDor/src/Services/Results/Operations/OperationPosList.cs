/*
 * Turns a RECORDSET/RECORD XML response into a list of OperationPosVO items by reading named child
 * elements one by one. The address latitude and longitude are parsed as culture-invariant doubles.
 * The class derives from List, so adding items raises no change notifications. Parse appends to
 * the current contents. ToString lists the items, and ItemIsLast compares the loaded count with
 * RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Operations;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace elleDor.Services.Results.Operations
{
    public class OperationPosList : List<OperationPosVO>, IResult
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
            // A response without RECORDSET adds no positions.
            if (oRECORDSET == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iRECORD in oRECORDSET.Elements("RECORD"))
            {
                // The first empty RECORD returns from Parse, dropping any later records.
                if (iRECORD.ToString() == "<RECORD></RECORD>")
                {
                    return;
                }

                OperationPosVO iOperationPosVO = new OperationPosVO();
                iOperationPosVO.OperationPosID = iRECORD.GetElementValueInt("OperationPosID");
                iOperationPosVO.OperationID = iRECORD.GetElementValueInt("OperationID");
                // The XML element is AddressMatchCode, while the property is AddressMatchcode.
                iOperationPosVO.AddressMatchcode = iRECORD.GetElementValueString("AddressMatchCode");
                // InvariantCulture reads "." as the decimal point on any device culture, so "12.5"
                // becomes 12.5. A value double.Parse cannot read throws, leaving only the earlier
                // records in the list.
                iOperationPosVO.AddressLat = double.Parse(iRECORD.GetElementValueString("AddressLat"), CultureInfo.InvariantCulture);
                iOperationPosVO.AddressLng = double.Parse(iRECORD.GetElementValueString("AddressLng"), CultureInfo.InvariantCulture);
                iOperationPosVO.OperationName = iRECORD.GetElementValueString("OperationName");
                iOperationPosVO.OperationNumber = iRECORD.GetElementValueString("OperationNumber");
                iOperationPosVO.EstateName = iRECORD.GetElementValueString("EstateName");
                iOperationPosVO.EstateNumber = iRECORD.GetElementValueString("EstateNumber");
                // StatusColor is stored in Color and EntryTypeColor in PosTypeColor, so the
                // property names differ from the element names.
                iOperationPosVO.Color = iRECORD.GetElementValueString("StatusColor");
                iOperationPosVO.PosTypeColor = iRECORD.GetElementValueString("EntryTypeColor");
                // Read as an integer through GetElementValueInt, like the two IDs above.
                iOperationPosVO.ActivityProcessType = iRECORD.GetElementValueInt("ActivityProcessType");
                iOperationPosVO.OperationMemo = iRECORD.GetElementValueString("OperationMemo");

                Add(iOperationPosVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (OperationPosVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(OperationPosVO o)
        {
            // True only for the item at index Count - 1 while Count is still below RecordCount.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
