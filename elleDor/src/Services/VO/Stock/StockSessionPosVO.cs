/*
 * Holds one position of a stock session: the product and variant, quantity and price, source and
 * target warehouses, movement data, and flags and texts for display. Besides plain properties, it
 * turns Price and Quantity into display text and joins the selections of its attached charge,
 * serial number and variant lists into one string. A list that is null is skipped, so a position
 * without charges, serial numbers or variants still yields a string.
 */
using elleDor.Services.Results.Tools.Products;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Stock
{
    public class StockSessionPosVO : BaseVO
    {
        /// <summary>
        /// Movement types of a position as the server numbers them (sent as int in MovementType):
        /// 1 out of the source warehouse, 3 into the target warehouse, 4 from source to target,
        /// 2 from source to a target the position cannot change.
        /// </summary>
        public enum MovementTypes
        {
            OutgoingMovement = 1,
            StockCheckMovement = 2,
            IncomingMovement = 3,
            TransferMovement = 4
        }

        public int PosID { get; set; }
        public int SessionID { get; set; }
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int BaseDecimals { get; set; }
        public int PosState { get; set; }
        /// <summary>
        /// This is a plain int, not the MovementTypes enum above, so code comparing it with an enum
        /// member needs a cast such as (int)MovementTypes.TransferMovement.
        /// </summary>
        public int MovementType { get; set; }
        public int SourceWarehouseID { get; set; }
        public int TargetWarehouseID { get; set; }

        public decimal Quantity { get; set; }
        public decimal Price { get; set; }


        public bool IsBooked { get; set; }
        public bool IsError { get; set; }
        public bool HasVariants { get; set; }
        public bool HasCharge { get; set; }
        public bool HasSerialNumbers { get; set; }
        public bool AddPosition { get; set; }
        public bool RemovePosition { get; set; }
        public bool TransferWarehouse { get; set; }

        public string ProductNumber { get; set; }
        public string SourceWarehouseDesc { get; set; }
        public string TargetWarehouseDesc { get; set; }
        public string ProductMatchCode { get; set; }
        public string ProductName1 { get; set; }
        public string ProductName2 { get; set; }
        public string Unit { get; set; }
        public string MovementName { get; set; }
        public string MovementDesc { get; set; }
        public string ReferenceEntity { get; set; }
        public string ReferenceInfo { get; set; }
        public string VariantInfo { get; set; }
        public string ErrorText { get; set; }
        public string CreationUserInitials { get; set; }
        public string CreationUserName { get; set; }

        public string StateColor { get; set; }


        /// <summary>
        /// PriceF always formats with 2 decimals, while QuantityF below uses the per-position
        /// BaseDecimals, so the two texts can differ in precision for the same record.
        /// </summary>
        public string PriceF { get { return Price.gsFormatNumber(2); } }
        public string QuantityF { get { return Quantity.gsFormatNumber(BaseDecimals); } }

        /// <summary>
        /// These three lists are only held here; their selection strings are read by
        /// SelectedVariants, which treats a null list as absent.
        /// </summary>
        public ProductChargesList Charges { get; set; }
        public ProductSerialNumbersList SerialNumbers { get; set; }
        public ProductVariantsList Variants { get; set; }

        /// <summary>
        /// Built anew on each read from Charges, then SerialNumbers, then Variants, in that fixed
        /// order. For example, with Charges and Variants set and SerialNumbers null, the result is
        /// the charges string, then a ";" if the IsNoE check on that text is false, then the
        /// variants string.
        /// </summary>
        public string SelectedVariants
        {
            get
            {
                string result = string.Empty;

                if (Charges != null)
                {
                    // A separator goes in only after something was already appended, so the text
                    // never starts with ";" when the first list is skipped.
                    if (!result.IsNoE())
                    {
                        result += ";";
                    }
                    result += Charges.selectedChargesString();
                }

                if (SerialNumbers != null)
                {
                    if (!result.IsNoE())
                    {
                        result += ";";
                    }
                    result += SerialNumbers.selectedSerialNumbersString();
                }

                if (Variants != null)
                {
                    if (!result.IsNoE())
                    {
                        result += ";";
                    }
                    result += Variants.selectedVariantsString();
                }

                return result;
            }
        }
    }
}
