/*
 * Holds the header of one inventory: description, start and close dates with the users behind
 * them, warehouse, closed and fast-count flags, and how many positions are to be counted versus
 * already counted.
 */
using System;

using Newtonsoft.Json;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Inventory
{
	public class InventoryVO : BaseVO
	{

		public int InventoryID { get; set; }

		public string InventoryDesc { get; set; }

		public DateTime StartDate { get; set; }
		public DateTime CloseDate { get; set; }

		public string StartUser { get; set; }
		public string StartUserName { get; set; }
		public string CloseUser { get; set; }
		public string CloseUserName { get; set; }

		public bool IsClosed { get; set; }
		public bool IsFastCounted { get; set; }

		public string Memo { get; set; }

		public int WarehouseID { get; set; }

		public int ToCount { get; set; }
		public int Counted { get; set; }

		public bool IsAppInventory { get; set; }

		public string WarehouseDesc { get; set; }

		public string CompleteCountColor { get; set; }

		/// <summary>
		/// These twins use gs2DateString rather than gs2FullDateString and are recomputed on each
		/// read.
		/// </summary>
		public string StartDateD => DataTypeExtensions.gs2DateString( StartDate );
		public string CloseDateD => DataTypeExtensions.gs2DateString( CloseDate );
	}

}
