/*
 * Holds one service record for a device, linking it to a service type, interval and support case,
 * with dates and completion state; two computed properties turn the service date and completed
 * flag into display text.
 */
using System;

using Newtonsoft.Json;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Devices
{
	public class DeviceServiceVO : BaseVO
	{

		public int DeviceServiceID { get; set; }
		public int DeviceID { get; set; }
		public int SupportCaseID { get; set; }

		public int ServiceTypeID { get; set; }
		public int ServiceIntervalDays { get; set; }
		public int ParentDeviceServiceID { get; set; }

		public string ServiceTypeDesc { get; set; }
		public string ServiceIntervalDesc { get; set; }
		public string SupportCaseNumber { get; set; }
		public string Description { get; set; }
		public string MemoText { get; set; }

		public DateTime ServiceDate { get; set; }
		public DateTime NextServiceDate { get; set; }
		public DateTime NextServiceDateMan { get; set; }
		public string ServiceDateFD => DataTypeExtensions.gs2FullDateString( ServiceDate );

		public bool Completed { get; set; }
		/// <summary>
		/// Gives "ja" when Completed is true and "nein" otherwise.
		/// </summary>
		public string CompletedYN => Completed ? "ja" : "nein";

	}
}
