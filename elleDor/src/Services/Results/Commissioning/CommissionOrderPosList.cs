/*
 * Turns a CommissioningOrderPositions XML response into an observable collection of
 * CommissionOrderPosVO items, filled by reflection from each record element. Each position is then
 * classified as a stock removal or not by its destination warehouse, and WarehouseID is set to the
 * warehouse that applies. Parse appends to the current contents. ToString and ItemIsLast work on
 * the loaded items, and ItemIsLast also uses RecordCount.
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
    public class CommissionOrderPosList : ObservableCollection<CommissionOrderPosVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oCommissioningOrderPositions = root.Element("CommissioningOrderPositions");
            if (oCommissioningOrderPositions == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iCommissioningOrderPos in oCommissioningOrderPositions.Elements("CommissioningOrderPos"))
            {
                // An empty record stops the whole parse, so no later positions are added.
                if (iCommissioningOrderPos.ToString() == "<CommissioningOrderPos></CommissioningOrderPos>")
                {
                    return;
                }

                CommissionOrderPosVO iInventoryCommisionVO = new CommissionOrderPosVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(CommissionOrderPosVO).GetProperties())
                {
                    // All public properties are handed to setPropValue with the record element
                    // before the warehouse logic below reads them.
                    iInventoryCommisionVO.setPropValue(iPropInfo, iCommissioningOrderPos);
                }

                // The source warehouse is the default, and it stays in place when there is no
                // positive destination.
                iInventoryCommisionVO.WarehouseID = iInventoryCommisionVO.SourceWarehouseID;

                //Entnahme oder Einlagerung?
                iInventoryCommisionVO.IsStockRemoval = true;
                // A positive destination wins over the source. Source 4 with destination 0 gives
                // IsStockRemoval true and WarehouseID 4, while destination 7 gives false and
                // WarehouseID 7.
                if (iInventoryCommisionVO.DestinationWarehouseID > 0)
                {
                    iInventoryCommisionVO.IsStockRemoval = false;
                    iInventoryCommisionVO.WarehouseID = iInventoryCommisionVO.DestinationWarehouseID;
                }

                Add(iInventoryCommisionVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (CommissionOrderPosVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(CommissionOrderPosVO o)
        {
            // True for the last loaded position only while Count is still below RecordCount, which
            // Parse never sets.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
