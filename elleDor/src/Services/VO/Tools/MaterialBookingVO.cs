/*
 * Holds one material booking against an entity record: the product and variant, quantity, stock
 * movement and session links, default, source and target warehouses with their descriptions, and
 * process flags. QuantityF formats the quantity with the product's own base decimals, and the
 * constructor sets Date to the current moment.
 */
using System;
using elleDor.Interfaces;
using elleDor.Common;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for MaterialBooking
    /// </summary>
    public class MaterialBookingVO : BaseVO
    {
        public int MaterialBookingID { get; set; }
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int EntityID { get; set; }
        public int EntityDataID { get; set; }
        public int DefaultWarehouseID { get; set; }
        public int ProductBaseDecimals { get; set; }
        public int StockMovementTypeID { get; set; }
        public int StockSessionID { get; set; }
        public int StockSessionPosID { get; set; }
        public int SourceWarehouseID { get; set; }
        public int TargetWarehouseID { get; set; }

        public decimal Quantity { get; set; }

        public string EntityName { get; set; }
        public string ProductNumber { get; set; }
        public string ProductMatchCode { get; set; }
        public string ProductMatchCodeAdd { get; set; }
        public string ProductStateText { get; set; }
        public string Description { get; set; }
        public string StockUnit { get; set; }
        public string BaseUnit { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string WarehouseDesc { get; set; }
        public string StockMovementName { get; set; }
        public string StockMovementDesc { get; set; }
        public string SourceWarehouseDesc { get; set; }
        public string TargetWarehouseDesc { get; set; }
        public string DefaultWarehouseDesc { get; set; }
        public string Memo { get; set; }

        /// <summary>
        /// Uses ProductBaseDecimals as the decimals argument, so with the default of 0 the quantity
        /// is formatted with no decimal places until that field is set.
        /// </summary>
        public string QuantityF { get { return Quantity.gsFormatNumber(ProductBaseDecimals); } }

        public DateTime Date { get; set; }
        public string DateF { get { return Date.gs2DateString(); } }

        public bool Processed { get; set; }
        public bool DoProcess { get; set; }
        public bool StockMovementAdd { get; set; }
        public bool StockMovementRemove { get; set; }


        public MaterialBookingVO() : base()
        {
            // DateTime.Now includes the time of day; DateF shows it only through gs2DateString.
            Date = DateTime.Now;
        }
    }
}
