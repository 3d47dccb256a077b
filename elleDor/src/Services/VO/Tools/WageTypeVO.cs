/*
 * Holds one wage type: its description, number, ID, an int valuation and the linked wage product
 * ID.
 */
namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for WageType
    /// </summary>
    public class WageTypeVO : BaseVO
	{
        public string WageTypeDesc { get; set; }
        public string WageTypeNumber { get; set; }
        public int WageTypeID { get; set; }
        public int Valuation { get; set; }
        public int WageProductID { get; set; }
    }
}
