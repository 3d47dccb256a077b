/*
 * Holds one position of a PPS order, flagged as component and/or work process. It carries product,
 * variant, warehouse, quantities, five state values with matching preformatted strings, booking
 * rules, and optional charge and serial-number lists. It has no computed members: every display
 * string, such as the State formats and the quantity-with-unit texts, arrives already formatted
 * and is not derived from the numbers here, so the two can differ.
 */
using Newtonsoft.Json;

using elleDor.Classes.Tools;
using elleDor.Services.Results.Tools.Products;

namespace elleDor.Services.VO.PPS
{
	public class PPSOrderPosVO : BaseVO
	{

		public int PPSOrderID { get; set; }
		public int PPSOrderPosID { get; set; }
		public int ComponentPosTypeID { get; set; }
		public string PPSOrderNumber { get; set; }
		public string ShowPosNumber { get; set; }


		public string ProductNumber { get; set; }
		public int ProductID { get; set; }
		public int VariantID { get; set; }

		public int WarehouseID { get; set; }

		public string WorkProcessNumber { get; set; }

		public int WorkProcessID { get; set; }

		public string PosDescriptionText { get; set; }
		public string VariantDesc { get; set; }
		public string WarehouseDesc { get; set; }

		public string PosDescriptionTextVariant { get; set; }

		public decimal PosQuantity { get; set; }
		public decimal QuantityOpen { get; set; }
		public decimal DefaultRestQuantity { get; set; }

		public string PosUnit { get; set; }
		public string PosQuantityUnit { get; set; }
		public string PosOpenQuantityUnit { get; set; }

		public bool EmployeeTimeActive { get; set; }
		public bool PositionProtocolActive { get; set; }

		public bool HasSerialNumbers { get; set; }

		public bool HasCharges { get; set; }

		/// <summary>
		/// State1 to State5 are raw numbers and State1Format to State5Format are their text;
		/// nothing here keeps each pair in step.
		/// </summary>
		public decimal State1 { get; set; }
		public decimal State2 { get; set; }
		public decimal State3 { get; set; }
		public decimal State4 { get; set; }
		public decimal State5 { get; set; }

		public decimal BookingQuantity { get; set; }

		public string State1Format { get; set; }
		public string State2Format { get; set; }
		public string State3Format { get; set; }
		public string State4Format { get; set; }
		public string State5Format { get; set; }

		public string PosTypeIcon { get; set; }

		public decimal BaseComponentQuantity { get; set; }
		public int PosDecimals { get; set; }
		/// <summary>
		/// IsClosed is an int here, while esbPosIsClosed and the parent PPSOrderVO use bool.
		/// </summary>
		public int IsClosed { get; set; }

		public bool IsCommissioned { get; set; }
		public bool IsExternalProduction { get; set; }
		public bool IsExternalProduction2 { get; set; }
		public bool IsPosFinished { get; set; }
		public bool IsCurrentWorkingOrder { get; set; }
		public bool IsWorkProcess { get; set; }
		public bool IsComponent { get; set; }

		public bool OnlyWorkProcessEmployeeTimes { get; set; }

		public bool AskBeforeBooking { get; set; }
		public bool AllowOverbooking { get; set; }

		public bool esbPosIsClosed { get; set; }

		public string StatusColor { get; set; }


		/// <summary>
		/// Charges and SerialNumbers may stay null; the HasCharges and HasSerialNumbers flags are
		/// set separately and are not derived from these lists.
		/// </summary>
		public ProductChargesList Charges { get; set; }

		public ProductSerialNumbersList SerialNumbers { get; set; }


		public PPSOrderPosVO ( )
		{
		}
	}
}
