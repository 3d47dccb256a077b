/*
 * Holds the stock of one product, or one variant, in one warehouse, with descriptions, units and a
 * stock text formatted using PosDecimals.
 */
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for Stock.
    /// </summary>
    public class ProductStockVO : BaseVO
    {
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int PosDecimals { get; set; }
        public int WarehouseID { get; set; }
    
        public string VariantDesc { get; set; }
        public string WarehouseDesc { get; set; }
        public string WarehouseDescKey { get; set; }

        public decimal Stock { get; set; }
        /// <summary>
        /// Computed on each read with PosDecimals as the decimals argument.
        /// </summary>
        public string StockF { get { return this.Stock.gsFormatNumber(PosDecimals); } }
        public string UnitDesc { get; set; }
        public string WarehouseUnit { get; set; }
    }
}
