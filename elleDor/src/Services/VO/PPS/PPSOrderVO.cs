/*
 * Holds one PPS order header: the produced product and variant, the sales order and customer
 * behind it, quantities, dates, priority and blocking state, inbound warehouse, weights, and
 * optional charge and serial-number lists. Most display texts arrive preformatted, but dates and
 * weight are turned into text on each read. Every date has FD, DT or D twins built through
 * DataTypeExtensions. ProductWeightFullString formats ProductWeight and ProductWeightSum, passing
 * gsFormatNumber a second argument picked from their size.
 */
using System;

using Newtonsoft.Json;

using elleDor.Classes.Tools;
using elleDor.Services.Results.Sales;
using elleDor.Services.Results.Tools.Products;

namespace elleDor.Services.VO.PPS
{
	public class PPSOrderVO : BaseVO
	{

		public int PPSOrderID { get; set; }

		public string PPSOrderNumber { get; set; }
		public string MainPPSOrderNumber { get; set; }
		public string ComponentNumber { get; set; }
		public string DescriptionText { get; set; }

		public int ProductID { get; set; }
		public int VariantID { get; set; }

		public int ComponentID { get; set; }

		public string ProductName1 { get; set; }
		public string ProductName2 { get; set; }
		public string VariantDesc { get; set; }

		public string DescriptionTextVariant { get; set; }
		public string SalesOrderNumber { get; set; }
		public string SalesOrderReferenceText { get; set; }
		public string SalesOrderPosText { get; set; }
		public string CustomerNumber { get; set; }
		public string CustomerMatchCode { get; set; }

		public string OrderQuantityFormat { get; set; }

		public string OrderUnit { get; set; }
		public string OrderQuantityUnit { get; set; }
		public string OrderQuantityUnitFormat { get; set; }

		public string SalesOrderQuantityFormat { get; set; }
		public string SalesOrderQuantityUnitFormat { get; set; }

		public string CreationUser { get; set; }
		public string CreationUserName { get; set; }

		public string PriorityColor { get; set; }
		public string BlockedColor { get; set; }
		public string PriorityDesc { get; set; }

		public string ProductWeightUnit { get; set; }

		public string WarehouseInDesc { get; set; }
		public string WarehouseDeviceInDesc { get; set; }
		public string PPSProductionGroupDesc { get; set; }


		public string ProductWeightFullString
		{
			get
			{
				// i is picked from ProductWeight and r from ProductWeightSum by the same steps,
				// with later checks overriding earlier ones. A value above 100 leaves 0, a value
				// up to 100 gives 2, up to 10 gives 3, and up to 1 gives 4; zero and negatives
				// also land on 4. For example, ProductWeight 5 and ProductWeightSum 250 give i 3
				// and r 0.
				var i = 0;
				var r = 0;

				if(ProductWeight <= 100)
					i = 1;

				if(ProductWeight <= 100)
					i = 2;

				if(ProductWeight <= 10)
					i = 3;

				if(ProductWeight <= 1)
					i = 4;


				if(ProductWeightSum <= 100)
					r = 1;

				if(ProductWeightSum <= 100)
					r = 2;

				if(ProductWeightSum <= 10)
					r = 3;

				if(ProductWeightSum <= 1)
					r = 4;

				// Joins both formatted numbers with " / " and appends a space and
				// ProductWeightUnit; a null unit leaves the text ending in that space, since
				// string concatenation treats null as empty.
				return DataTypeFunctions.gsFormatNumber( ProductWeight , i ) + " / " + DataTypeFunctions.gsFormatNumber( ProductWeightSum , r ) + " " + ProductWeightUnit;
			}
		}

		public string State1Format { get; set; }
		public string State2Format { get; set; }
		public string State3Format { get; set; }
		public string State4Format { get; set; }
		public string State5Format { get; set; }
		public string State5UnitFormat { get; set; }

		public DateTime CreationDate { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public DateTime NextStartdate { get; set; }
		public DateTime NextEnddate { get; set; }
		public DateTime DeliveryDate { get; set; }

		public string CreationDateFD => DataTypeExtensions.gs2FullDateString( CreationDate );
		public string StartDateFD => DataTypeExtensions.gs2FullDateString( StartDate );
		public string EndDateFD => DataTypeExtensions.gs2FullDateString( EndDate );
		/// <summary>
		/// The DT twins call gs2DateTimeString with false as the second argument, while the FD
		/// twins use gs2FullDateString.
		/// </summary>
		public string StartDateDT => DataTypeExtensions.gs2DateTimeString( StartDate , false );
		public string EndDateDT => DataTypeExtensions.gs2DateTimeString( EndDate , false );
		public string NextStartdateFD => DataTypeExtensions.gs2FullDateString( NextStartdate );
		public string NextEnddateFD => DataTypeExtensions.gs2FullDateString( NextEnddate );
		public string DeliveryDateFD => DataTypeExtensions.gs2FullDateString( DeliveryDate );
		/// <summary>
		/// DeliveryDate has both an FD and a D twin; the D twin goes through gs2DateString.
		/// </summary>
		public string DeliveryDateD => DataTypeExtensions.gs2DateString( DeliveryDate );

		public decimal State1 { get; set; }
		public decimal State2 { get; set; }
		public decimal State3 { get; set; }
		public decimal State4 { get; set; }
		public decimal State5 { get; set; }
		public decimal SalesOrderQuantity { get; set; }
		public decimal OrderQuantity { get; set; }
		public decimal ProductWeight { get; set; }
		public decimal ProductWeightSum { get; set; }

		public int Priority { get; set; }
		public int BaseDecimals { get; set; }
		public int StockSessionID { get; set; }
		public int CommissionWarehouseID { get; set; }

		public bool AskBeforeBooking { get; set; }
		public bool IsClosed { get; set; }
		public bool IsBlocked { get; set; }

		public bool RequestInsteadCommission { get; set; }

		/// <summary>
		/// WarehouseIn and WarehouseDeviceIn are IDs; their display texts WarehouseInDesc and
		/// WarehouseDeviceInDesc are separate fields set on their own.
		/// </summary>
		public int WarehouseIn { get; set; }
		public int WarehouseDeviceIn { get; set; }

		public bool AskForWarehouseDevice { get; set; }
		public bool HasCharges { get; set; }

		public bool HasSerialNumbers { get; set; }

		public bool HasAutomaticCharge { get; set; }

		public bool HasAutomaticSerialNumber { get; set; }

		public ProductChargesList Charges { get; set; }

		public ProductSerialNumbersList SerialNumbers { get; set; }

		public PPSOrderVO ( )
		{
		}
	}
}
