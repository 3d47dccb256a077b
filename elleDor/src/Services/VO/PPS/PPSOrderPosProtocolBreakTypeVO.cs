/*
 * Holds a protocol break type: its ID, its text and two flags, UseForCalculation and
 * AskForQuantity.
 */
namespace elleDor.Services.VO.PPS
{
	public class PPSOrderPosProtocolBreakTypeVO : BaseVO
	{
		public int BreakTypeID { get; set; }
		public string BreakTypeDesc { get; set; }
		public bool UseForCalculation { get; set; }
		public bool AskForQuantity { get; set; }

		public PPSOrderPosProtocolBreakTypeVO ( )
		{
		}
	}
}
