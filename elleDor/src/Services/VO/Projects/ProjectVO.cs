/*
 * Holds one project header. It carries IDs and numbers for its address, reference address,
 * customer and project address, state and manager texts, map coordinates, cost target, actual and
 * deviation sums, and dates with full-date display twins.
 */
using System;

using Newtonsoft.Json;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Projects
{
	public class ProjectVO : BaseVO
	{

		public int ProjectID { get; set; }

		public int AddressID { get; set; }
		public int ReferenceAddressID { get; set; }
		public int CustomerID { get; set; }
		public int ProjectAddressID { get; set; }

		public string ProjectNumber { get; set; }
		public string ProjectMatchCode { get; set; }
		public string ProjectState { get; set; }
		public string CustomerNumber { get; set; }
		public string AddressNumber { get; set; }
		public string AddressMatchCode { get; set; }
		public string ProjectAddressNumber { get; set; }
		public string ProjectAddressMatchCode { get; set; }
		public string ProjectManager { get; set; }
		public string ProjectManagerInitials { get; set; }

		public string Memo { get; set; }
		public string MemoText { get; set; }

		public string StatusColor { get; set; }
		public string CompletedTextColor { get; set; }

		public decimal ProjectAddressMapLat { get; set; }
		public decimal ProjectAddressMapLng { get; set; }
		public decimal CostTargetSum { get; set; }
		public decimal CostExistSum { get; set; }
		/// <summary>
		/// CostDiffSum and CostDiffPerc are stored rather than computed from CostTargetSum and
		/// CostExistSum, so they hold whatever was assigned, even if it does not match those two.
		/// </summary>
		public decimal CostDiffSum { get; set; }
		public decimal CostDiffPerc { get; set; }

		public DateTime CreationDate { get; set; }
		public DateTime ChangeDate { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		public string CreationDateFD => DataTypeExtensions.gs2FullDateString( CreationDate );
		public string ChangeDateFD => DataTypeExtensions.gs2FullDateString( ChangeDate );
		public string StartDateFD => DataTypeExtensions.gs2FullDateString( StartDate );
		public string EndDateFD => DataTypeExtensions.gs2FullDateString( EndDate );

		/// <summary>
		/// IsCompleted and InActive are separate flags with no logic linking them to each other or
		/// to EndDate.
		/// </summary>
		public bool IsCompleted { get; set; }
		public bool InActive { get; set; }

		public ProjectVO ( )
		{
		}
	}
}
