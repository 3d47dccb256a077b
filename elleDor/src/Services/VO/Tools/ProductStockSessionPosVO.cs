/*
 * Holds one stock session position as seen from the product side. Callers fill the plain
 * properties, and the read-only string members format Quantity and both dates again on every read:
 * Quantity with BaseDecimals, and the dates with the date-and-time format.
 */
using System;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for Product Stock Session Pos.
    /// </summary>
    public class ProductStockSessionPosVO : BaseVO
    {
        /// <summary>
        /// A stock session position viewed from the product side.
        /// </summary>
        public int StockSessionPosID { get; set; }
        public int StockSessionID { get; set; }
        public int ProductID { get; set; }
        public int PosState { get; set; }
        /// <summary>
        /// Sets the number of fractional places QuantityF shows. It starts at 0, so set it before
        /// reading QuantityF.
        /// </summary>
        public int BaseDecimals { get; set; }
        public int SourceWarehouseID { get; set; }
        public int TargetWarehouseID { get; set; }


        public decimal Quantity { get; set; }
        /// <summary>
        /// Price has no formatted member here, unlike Quantity.
        /// </summary>
        public decimal Price { get; set; }


        public string ProductNumber { get; set; }
        public string MatchCode { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Unit { get; set; }
        public string UserName { get; set; }
        public string SourceWarehouseDesc { get; set; }
        public string TargetWarehouseDesc { get; set; }
        public string ReferenceEntity { get; set; }
        public string ReferenceInfo { get; set; }
        public string ProductInfo { get; set; }
        public string ErrorText { get; set; }

        /// <summary>
        /// With BaseDecimals still 0, a Quantity of 2.5 is shown with 0 decimals, as a whole
        /// number.
        /// </summary>
        public string QuantityF { get { return Quantity.gsFormatNumber(BaseDecimals); } }

        public DateTime EditDate { get; set; }
        public DateTime MovementDate { get; set; }
        /// <summary>
        /// Date and time, passing false; unset values show DateTime.MinValue.
        /// </summary>
        public string EditDateDT { get { return EditDate.gs2DateTimeString(false); } }
        public string MovementDateDT { get { return MovementDate.gs2DateTimeString(false); } }
    }
}
