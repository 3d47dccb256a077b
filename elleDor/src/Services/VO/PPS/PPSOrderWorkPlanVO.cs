/*
 * Holds one work-plan step of a PPS order position: resource, texts, color, a duration with
 * preformatted duration strings, and start and end times.
 */
using System;

using elleDor.Classes.Tools;

using Newtonsoft.Json;

namespace elleDor.Services.VO.PPS
{
	public class PPSOrderWorkPlanVO : BaseVO
	{
		public int PPSOrderID { get; set; }
		public int PPSOrderPosID { get; set; }

		public int PPSOrderWorkPlanID { get; set; }
		public int PPSOrderWorkPlanPosID { get; set; }
		public int ResourceID { get; set; }

		public string PosNumber { get; set; }
		public string DescriptionText { get; set; }
		public string ResourceDesc { get; set; }
		public string TimeUnit { get; set; }
		public string UnitDesc { get; set; }
		public string TimeDesc { get; set; }
		public string esbColor { get; set; }
		public string DurationFormat { get; set; }
		public string DurationUnitFormat { get; set; }

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		/// <summary>
		/// Despite the FD suffix, both twins call gs2DateTimeString with false, not the
		/// gs2FullDateString that FD twins use in the other classes.
		/// </summary>
		public string StartDateFD => DataTypeExtensions.gs2DateTimeString( StartDate , false );
		public string EndDateFD => DataTypeExtensions.gs2DateTimeString( EndDate , false );

		public decimal Duration { get; set; }
		public PPSOrderWorkPlanVO ( )
		{
		}
	}
}
