/*
 * Holds one activity of a project with its employee, contact, case and milestone, planned and done
 * hours, cost deviation and dates. Number and date display strings are computed on each read from
 * the stored values, and EmployeeTimeActive is derived from EmployeeTimeID rather than stored.
 */
using System;

using Newtonsoft.Json;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Projects
{
	public class ProjectActivityVO : BaseVO
	{

		public int ProjectActivityID { get; set; }

		public int ProjectID { get; set; }
		public int PosIndex { get; set; }
		public int ActivityID { get; set; }
		public int EmployeeID { get; set; }
		public int ContactID { get; set; }
		public int CaseID { get; set; }
		public int EmployeeTimeID { get; set; }

		public string Description { get; set; }
		public string MilestoneDescription { get; set; }
		public string CaseNumber { get; set; }
		public string ActivityName { get; set; }
		public string EmployeeName { get; set; }
		public string MemoText { get; set; }
		public string UserName { get; set; }
		public string CompletedTextColor { get; set; }
		public string StatusColor { get; set; }

		/// <summary>
		/// These call gsFormatNumber with only the value, unlike ProductWeightFullString in
		/// PPSOrderVO, which passes a second argument.
		/// </summary>
		public string HoursToDoFormat => DataTypeFunctions.gsFormatNumber( HoursToDo );
		public string HoursDoneFormat => DataTypeFunctions.gsFormatNumber( HoursDone );

		public string CostDiffSumFormat => DataTypeFunctions.gsFormatNumber( CostDiffSum );
		public string CostDiffPercFormat => DataTypeFunctions.gsFormatNumber( CostDiffPerc );

		public decimal HoursToDo { get; set; }
		public decimal HoursDone { get; set; }
		public decimal CostDiffSum { get; set; }
		public decimal CostDiffPerc { get; set; }

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		/// <summary>
		/// CompletedUserDate is independent of the Completed flag; nothing here sets one from the
		/// other.
		/// </summary>
		public DateTime CompletedUserDate { get; set; }
		public DateTime MilestoneStartDate { get; set; }
		public DateTime MilestoneEndDate { get; set; }

		public string StartDateFD => DataTypeExtensions.gs2FullDateString( StartDate );
		public string EndDateFD => DataTypeExtensions.gs2FullDateString( EndDate );
		public string CompletedUserDateFD => DataTypeExtensions.gs2FullDateString( CompletedUserDate );
		public string MilestoneStartDateFD => DataTypeExtensions.gs2FullDateString( MilestoneStartDate );
		public string MilestoneEndDateFD => DataTypeExtensions.gs2FullDateString( MilestoneEndDate );

		public bool Completed { get; set; }

		/// <summary>
		/// True only for a positive EmployeeTimeID; 0, the default for an unset int, or any
		/// negative ID gives false.
		/// </summary>
		public bool EmployeeTimeActive => EmployeeTimeID > 0;

		public ProjectActivityVO ( )
		{
		}
	}
}
