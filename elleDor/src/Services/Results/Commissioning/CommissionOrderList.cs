/*
 * Turns a CommissioningOrders XML response into an observable collection of CommissionOrderVO
 * items. Each item's properties are filled by reflection from its record element, and a priority
 * label and color are then derived from its Priority value. Parse appends to whatever the list
 * already holds. ToString dumps all items as text, and ItemIsLast compares the loaded count with
 * RecordCount to tell whether the given item is the last loaded one while more records remain.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Commissioning;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Commissioning
{
    public class CommissionOrderList : ObservableCollection<CommissionOrderVO>, IResult
    {
        /// <summary>
        /// Total record count that ItemIsLast compares against; Parse does not assign it.
        /// </summary>
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement CommissioningOrders = root.Element("CommissioningOrders");
            // A response without the recordset element leaves the list unchanged.
            if (CommissioningOrders == null)
            {
                return;
            }

            //RECORD
            foreach (XElement oCommissioningOrder in CommissioningOrders.Elements("CommissioningOrder"))
            {
                // A record with no content ends Parse altogether, so records after it are not
                // added.
                if (oCommissioningOrder.ToString() == "<CommissioningOrder></CommissioningOrder>")
                {
                    return;
                }

                CommissionOrderVO oCommissionOrderVO = new CommissionOrderVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(CommissionOrderVO).GetProperties())
                {
                    // Every public property of CommissionOrderVO is passed to setPropValue
                    // together with the record element.
                    oCommissionOrderVO.setPropValue(iPropInfo, oCommissioningOrder);
                }

                //Priority Stuff
                oCommissionOrderVO.PriorityDesc = "normal";
                oCommissionOrderVO.PriorityColor = "#94E0B3";

                // Only Priority -1, 1 and 2 replace the defaults set above; any other value, e.g.
                // 0 or 5, keeps "normal" and "#94E0B3".
                switch (oCommissionOrderVO.Priority)
                {
                    case -1:
                        oCommissionOrderVO.PriorityDesc = "niedrig";
                        oCommissionOrderVO.PriorityColor = "#009EE0";
                        break;

                    case 1:
                        oCommissionOrderVO.PriorityDesc = "hoch";
                        oCommissionOrderVO.PriorityColor = "#FF9900";
                        break;

                    case 2:
                        oCommissionOrderVO.PriorityDesc = "dringend";
                        oCommissionOrderVO.PriorityColor = "#FF6666";
                        break;
                }

                Add(oCommissionOrderVO);
            }
        }

        public override string ToString()
        {
            // Each item's ToString(false) is followed by a "----" separator, including after the
            // last item.
            FastString sb = new FastString();
            foreach (CommissionOrderVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(CommissionOrderVO o)
        {
            // True only for the item at the last index while fewer items are loaded than
            // RecordCount. With 20 loaded and RecordCount 57, the item at index 19 gives true;
            // with all 57 loaded it gives false. IndexOf finds the first equal item, so a
            // duplicate appearing earlier is not reported as last.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
