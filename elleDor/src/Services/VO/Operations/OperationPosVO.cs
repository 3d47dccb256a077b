/*
 * Holds one operation position with the operation and estate it belongs to, address coordinates,
 * colors, activity process type and memo.
 */
namespace elleDor.Services.VO.Operations
{
	public class OperationPosVO : BaseVO
	{

		public int OperationPosID { get; set; }
		public int OperationID { get; set; }

		public string AddressMatchcode { get; set; }
		/// <summary>
		/// Coordinates are double here, unlike the decimal ones in DeviceVO and ProjectVO.
		/// </summary>
		public double AddressLat { get; set; }
		public double AddressLng { get; set; }
		public string OperationName { get; set; }
		public string OperationNumber { get; set; }
		public string EstateName { get; set; }
		public string EstateNumber { get; set; }
		public string Color { get; set; }
		public string PosTypeColor { get; set; }
		public int ActivityProcessType { get; set; }
		public string OperationMemo { get; set; }
	}
}
