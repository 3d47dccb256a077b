/*
 * Holds one counted line of an inventory: product, variant, warehouse, system and counted
 * balances, prices, and optional charge and serial-number lists. Two computed properties build
 * display text from these values. ProductVariant comes from the product name and variant
 * description. SelectedVariants comes from whatever the Charges and SerialNumbers lists report as
 * selected.
 */
using Newtonsoft.Json;

using elleDor.Classes.Tools;
using elleDor.Services.Results.Tools.Products;

namespace elleDor.Services.VO.Inventory
{
	public class InventoryPosVO : BaseVO
	{

		public int PosID { get; set; }
		public int InventoryPosID { get; set; }
		public int InventoryID { get; set; }
		public int ProductID { get; set; }
		public int VariantID { get; set; }

		public int WarehouseID { get; set; }

		public int BaseDecimals { get; set; }

		public string ProductNumber { get; set; }
		public string WarehouseDesc { get; set; }

		public decimal BalanceSystem { get; set; }
		public decimal BalanceCount { get; set; }
		public decimal AverageValue { get; set; }
		public decimal PriceOpen { get; set; }
		public decimal PriceClose { get; set; }

		public bool Locked { get; set; }
		public bool IsClosed { get; set; }

		public string ProductMatchCode { get; set; }
		public string ProductName1 { get; set; }
		public string ProductName2 { get; set; }
		public string ProductGroupDesc { get; set; }

		public string EANNumber { get; set; }
		public string ManufacturerNumber { get; set; }
		public string ProductVariantDesc { get; set; }
		/// <summary>
		/// With ProductName1 "Bolt" and ProductVariantDesc "M8" this gives "Bolt - M8"; a null or
		/// empty description gives "Bolt" alone.
		/// </summary>
		public string ProductVariant => string.IsNullOrEmpty(this.ProductVariantDesc) ? this.ProductName1 : string.Concat(this.ProductName1, " - ", this.ProductVariantDesc);

		public bool HasVariants { get; set; }
		public bool HasCharge { get; set; }
		public bool HasSerialNumbers { get; set; }

		public bool SetCurrentSelected { get; set; }


		public ProductChargesList Charges { get; set; }


		public ProductSerialNumbersList SerialNumbers { get; set; }

		public string Unit { get; set; }
		public string InventoryUnit { get; set; }

		public string CountStateColor { get; set; }


		/// <summary>
		/// CHARGES
		/// SERIAL NUMBERS
		/// </summary>
		public string SelectedVariants
		{
			get
			{
				// Starts empty. Each list that is not null appends its selected text, with a ';'
				// put in front whenever the text built so far is not IsNoE. When both lists are
				// null the result is an empty string; when only SerialNumbers is set, its text
				// comes back alone.
				var i = string.Empty;
				
				if( this.Charges != null )
				{
					if(!DataTypeExtensions.IsNoE( i ))
					{
						i += ";";
					}
					i += this.Charges.selectedChargesString( );
				}
				
				if(this.SerialNumbers != null)
				{
					if(!DataTypeExtensions.IsNoE( i ))
					{
						i += ";";
					}
					i += this.SerialNumbers.selectedSerialNumbersString( );
				}
				
				return i;
			}
		}

		public InventoryPosVO ( )
		{
		}
	}

}
