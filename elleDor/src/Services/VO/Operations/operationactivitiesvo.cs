/*
 * Holds one activity of an operation position: its index, text, color and selected flag. The
 * position's start and end dates are kept here as strings rather than DateTime.
 */
namespace elleDor.Services.VO.Operations
{
	public class OperationActivitiesVO : BaseVO
	{
		public int OperationPosActivityID { get; set; }

		public int OperationPosID { get; set; }
		public int PosIndex { get; set; }

		public string ActivityDesc { get; set; }
		public string Color { get; set; }

		public bool Selected { get; set; }
		public string OperationPosStartDate { get; set; }
		public string OperationPosEndDate { get; set; }
		public string OperationPosStatusColor { get; set; }
	}
}
