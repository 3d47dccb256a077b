/*
 * Turns an InventoryPositions XML response into an observable collection of InventoryPosVO items,
 * filling every public property by reflection from each record element. Each item then gets a
 * CountStateColor by comparing the system balance with the counted balance. Parse appends to the
 * current contents. ToString lists the items, and ItemIsLast compares the loaded count with
 * RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Inventory;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms;

namespace elleDor.Services.Results.Inventory
{
    public class InventoryPosList : ObservableCollection<InventoryPosVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oInventoryPositions = root.Element("InventoryPositions");
            if (oInventoryPositions == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iInventoryPos in oInventoryPositions.Elements("InventoryPos"))
            {
                // An empty InventoryPos element ends Parse, so no later positions are added.
                if (iInventoryPos.ToString() == "<InventoryPos></InventoryPos>")
                {
                    return;
                }

                InventoryPosVO iInventoryPosVO = new InventoryPosVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(InventoryPosVO).GetProperties())
                {
                    // BalanceSystem and BalanceCount come from this step, and the color rules
                    // below depend on them.
                    iInventoryPosVO.setPropValue(iPropInfo, iInventoryPos);
                }

                //Color
                iInventoryPosVO.CountStateColor = Color.Transparent.ToHexString();

                // The checks run in order and each can overwrite the previous one, so the last
                // matching rule decides.
                if (iInventoryPosVO.BalanceSystem > iInventoryPosVO.BalanceCount)
                    iInventoryPosVO.CountStateColor = "#FF6666"; // rot

                if (iInventoryPosVO.BalanceSystem < iInventoryPosVO.BalanceCount)
                    iInventoryPosVO.CountStateColor = "#009EE0"; // blau

                // A zero count overrides the first rule: system 5 with count 0 becomes "#009EE0"
                // instead of "#FF6666".
                if (iInventoryPosVO.BalanceCount == 0)
                    iInventoryPosVO.CountStateColor = "#009EE0"; // blau

                // Equality is checked last, so it beats the zero rule: system 0 with count 0 ends
                // as "#94E0B3". Values of system 3 and count 5 stay "#009EE0".
                if (iInventoryPosVO.BalanceSystem == iInventoryPosVO.BalanceCount) 
                    iInventoryPosVO.CountStateColor = "#94E0B3"; // grün

                Add(iInventoryPosVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (InventoryPosVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(InventoryPosVO o)
        {
            // Returns false for all items once RecordCount positions are loaded.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
