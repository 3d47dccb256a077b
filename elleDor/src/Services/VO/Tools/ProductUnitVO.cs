namespace elleDor.Services.VO.Tools
{
	/// <summary>
	/// Value object for ProductUnit.
	/// </summary>
	public class ProductUnitVO : BaseVO
    {
        /// <summary>
        /// A unit name with its description.
        /// </summary>
        public string UnitName { get; set; }
        public string UnitDesc { get; set; }
	}
}
