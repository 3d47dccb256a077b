/*
 * Holds one estate with its number, name, match code and postal address, plus an IsSelected flag.
 */
namespace elleDor.Services.VO.Operations
{
	public class EstateVO : BaseVO
	{
		public int EstateID { get; set; }

		public string EstateNumber { get; set; }
		public string EstateName { get; set; }
		public string MatchCode { get; set; }

		public string Name { get; set; }
		public string Street { get; set; }
		public string PostalCode { get; set; }
		public string City { get; set; }

		public bool IsSelected { get; set; }
	}
}
