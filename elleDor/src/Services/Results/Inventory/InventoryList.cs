/*
 * Turns an Inventories XML response into an observable collection of InventoryVO items, filling
 * every public property by reflection from each record element. After filling, each item gets a
 * completeness color from its ToCount and Counted values. Parse appends to the current contents.
 * ToString and ItemIsLast work on the loaded items, and ItemIsLast also uses RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Inventory;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Inventory
{
    public class InventoryList : ObservableCollection<InventoryVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oInventories = root.Element("Inventories");
            // Without the Inventories element the list is left unchanged.
            if (oInventories == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iInventory in oInventories.Elements("Inventory"))
            {
                // An empty Inventory element returns from Parse, so later inventories are not
                // added.
                if (iInventory.ToString() == "<Inventory></Inventory>")
                {
                    return;
                }

                InventoryVO iInventoryVO = new InventoryVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(InventoryVO).GetProperties())
                {
                    // ToCount and Counted must be set here, because the color step below reads
                    // them.
                    iInventoryVO.setPropValue(iPropInfo, iInventory);
                }

                //Color
                iInventoryVO.CompleteCountColor = "#94E0B3";
                // Any difference switches the color. ToCount 10 with Counted 7 gives "#FF9900",
                // while 10 and 10 keep "#94E0B3".
                if (iInventoryVO.ToCount != iInventoryVO.Counted)
                    iInventoryVO.CompleteCountColor = "#FF9900";

                Add(iInventoryVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (InventoryVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(InventoryVO o)
        {
            // True only for the item at index Count - 1 while Count is below RecordCount.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
