/*
 * Turns a QAOrders XML response into an observable collection of QAOrderVO items, filling every
 * public property by reflection from each record element. After filling, empty commissioning type
 * colors are replaced with the transparent color's hex string. A priority label and color are then
 * derived from Priority. Parse appends to the current contents. ToString lists the items, and
 * ItemIsLast checks the last loaded item against RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Commissioning;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms;

namespace elleDor.Services.Results.Commissioning
{
    public class QAOrderList : ObservableCollection<QAOrderVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oQAOrders = root.Element("QAOrders");
            if (oQAOrders == null)
            {
                return;
            }

            //RECORD
            foreach (XElement oQAOrder in oQAOrders.Elements("QAOrder"))
            {
                // The first record with no content returns from Parse, dropping any records that
                // follow.
                if (oQAOrder.ToString() == "<QAOrder></QAOrder>")
                {
                    return;
                }

                QAOrderVO oQAOrderVO = new QAOrderVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(QAOrderVO).GetProperties())
                {
                    // Properties are filled before the color and priority steps below, which read
                    // and overwrite some of them.
                    oQAOrderVO.setPropValue(iPropInfo, oQAOrder);
                }

                //Set transparent
                if (oQAOrderVO.CommissioningTypeColor.IsNoE())
                    oQAOrderVO.CommissioningTypeColor = Color.Transparent.ToHexString();

                // Same fallback as for CommissioningTypeColor: when IsNoE reports true, the entry
                // color becomes Color.Transparent as a hex string, so later consumers always get a
                // color string.
                if (oQAOrderVO.CommissioningTypeEntryColor.IsNoE())
                    oQAOrderVO.CommissioningTypeEntryColor = Color.Transparent.ToHexString();

                //Priority
                oQAOrderVO.PriorityDesc = "normal";
                // Defaults for every Priority value not handled by the switch below.
                oQAOrderVO.PriorityColor = "#94E0B3";

                // For example, Priority 2 yields "dringend" with "#FF6666", and Priority 3 keeps
                // the defaults.
                switch (oQAOrderVO.Priority)
                {
                    case -1:
                        oQAOrderVO.PriorityDesc = "niedrig";
                        oQAOrderVO.PriorityColor = "#009EE0";
                        break;

                    case 1:
                        oQAOrderVO.PriorityDesc = "hoch";
                        oQAOrderVO.PriorityColor = "#FF9900";
                        break;

                    case 2:
                        oQAOrderVO.PriorityDesc = "dringend";
                        oQAOrderVO.PriorityColor = "#FF6666";
                        break;
                }

                Add(oQAOrderVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (QAOrderVO item in this)
            {
                sb.bAppend(item.ToString(false));
                // The separator is appended after every item, including the last one.
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(QAOrderVO o)
        {
            // Compares the item's position with Count - 1 and requires Count below RecordCount, so
            // it is false once every record is loaded.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
