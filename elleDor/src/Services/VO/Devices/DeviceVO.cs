/*
 * Holds one device record as a flat set of values: its own numbers and names, and the product,
 * group, status, type, customer or prospect, manufacturer, orders and address it is tied to, plus
 * lifecycle dates. The dates are stored as DateTime. Each one has a read-only FD twin that passes
 * it through DataTypeExtensions.gs2FullDateString on every read, so a twin follows its stored date
 * and cannot be set itself.
 */
using System;

using Newtonsoft.Json;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Devices
{
	public class DeviceVO : BaseVO
	{

		public int DeviceID { get; set; }
		public int ProductID { get; set; }
		public int DeviceGroupID { get; set; }
		public int DeviceStatusID { get; set; }
		public int DeviceTypeID { get; set; }

		/// <summary>
		/// Customer and prospect IDs, each with its own address ID, are separate fields; nothing
		/// here ties them together or requires one of them to be set.
		/// </summary>
		public int CustomerID { get; set; }
		public int CustomerAddressID { get; set; }

		public int ProspectID { get; set; }
		public int ProspectAddressID { get; set; }

		public int ManufacturerID { get; set; }

		public int SalesOrderID { get; set; }
		public int PurchaseOrderID { get; set; }

		public string DeviceNumber { get; set; }
		public string DeviceName { get; set; }
		public string DeviceName1 { get; set; }
		public string DeviceName2 { get; set; }
		public string DeviceSerialNumber { get; set; }
		public string InventoryNumber { get; set; }
		public string AdditionalNumber { get; set; }

		public string ProductNumber { get; set; }
		public string ProductMatchCode { get; set; }
		public string ProductName1 { get; set; }
		public string ProductName2 { get; set; }

		public string DeviceGroupName { get; set; }
		public string DeviceStatus { get; set; }
		public string DeviceTypeDesc { get; set; }

		public string CustomerNumber { get; set; }
		public string CustomerMatchCode { get; set; }
		public string CustomerPhoneNr { get; set; }
		public string CustomerEMail { get; set; }

		public string SalesOrderNumber { get; set; }
		public string PurchaseOrderNumber { get; set; }

		public string ManufacturerName { get; set; }

		public string InstallEmployeeName { get; set; }
		public string AcceptEmployeeName { get; set; }

		public string ServiceType { get; set; }
		public string ServiceIntervall { get; set; }

		public string MemoText { get; set; }

		public string BuildYear { get; set; }
		public string BuildYearMonth { get; set; }

		public DateTime CreationDate { get; set; }
		public DateTime ChangeDate { get; set; }
		public DateTime InstallDate { get; set; }
		public DateTime AcceptDate { get; set; }
		public DateTime WarrentyDate { get; set; }
		public DateTime BuildDate { get; set; }
		/// <summary>
		/// NextService and LastService are plain stored values; nothing in this class computes one
		/// from the other or from a service interval.
		/// </summary>
		public DateTime NextService { get; set; }
		public DateTime LastService { get; set; }

		public string CreationDateFD => DataTypeExtensions.gs2FullDateString( CreationDate );
		public string ChangeDateFD => DataTypeExtensions.gs2FullDateString( ChangeDate );
		public string InstallDateFD => DataTypeExtensions.gs2FullDateString( InstallDate );
		public string AcceptDateFD => DataTypeExtensions.gs2FullDateString( AcceptDate );
		public string WarrentyDateFD => DataTypeExtensions.gs2FullDateString( WarrentyDate );
		public string BuildDateFD => DataTypeExtensions.gs2FullDateString( BuildDate );
		public string NextServiceFD => DataTypeExtensions.gs2FullDateString( NextService );
		public string LastServiceFD => DataTypeExtensions.gs2FullDateString( LastService );


		public string AddressMatchCode { get; set; }
		public string AddressName1 { get; set; }
		public string AddressName2 { get; set; }
		public string AddressStreet1 { get; set; }
		public string AddressStreet2 { get; set; }
		public string AddressPostalCode { get; set; }
		public string AddressCity { get; set; }
		public string AddressPhoneNr { get; set; }
		public string AddressEMail { get; set; }
		public string AddressAdd1 { get; set; }
		public string AddressAdd2 { get; set; }
		public string AddressAdd3 { get; set; }

		/// <summary>
		/// AddressLine and AddressAddLine are set on their own and are not built from the single
		/// address fields above, so they can disagree with them.
		/// </summary>
		public string AddressLine { get; set; }
		public string AddressAddLine { get; set; }

		/// <summary>
		/// Map coordinates are decimal here, while OperationPosVO carries its coordinates as
		/// double.
		/// </summary>
		public decimal AddressMapLat { get; set; }
		public decimal AddressMapLng { get; set; }

		/// <summary>
		/// InActive is only stored; no member of this class reads it.
		/// </summary>
		public bool InActive { get; set; }

	}
}
