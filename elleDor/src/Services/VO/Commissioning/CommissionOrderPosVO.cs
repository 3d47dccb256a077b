/*
 * Holds one position of a commissioning order and the order header as plain data objects filled
 * from a web service. The position derives display text from its raw fields: a description with
 * the variant appended, formatted quantities with units, and a warehouse label whose getter also
 * sets MovementType and IsStockRemoval. CurrentMovementType turns the order's commissioning type
 * and the position's warehouse IDs into a numeric booking code and a matching resource text. The
 * header loads itself by ID through IWebServiceClient and returns an empty instance when nothing
 * usable comes back.
 */
using System;
using System.Threading.Tasks;

using elleDor.Resources;
using elleDor.Classes.Tools;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.Results.Tools.Products;
using elleDor.Interfaces;

namespace elleDor.Services.VO.Commissioning
{
    /// <summary>
    /// One line of a commissioning order; the derived members below treat a warehouse ID above zero
    /// as present and zero or below as absent.
    /// </summary>
    public class CommissionOrderPosVO : BaseVO
    {
        public int CommissioningOrderPosID { get; set; }
        public int CommissioningOrderID { get; set; }
        public int SourceWarehouseID { get; set; }
        public int TransferWarehouseID { get; set; }
        public int DestinationWarehouseDeviceID { get; set; }
        public int DestinationWarehouseID { get; set; }
        public int WarehouseID { get; set; }
        public string ProductNumber { get; set; }
        public int ProductID { get; set; }
        public string Description { get; set; }
        private string _descvar;

        /// <summary>
        /// Appends VariantDesc after " - " only when VariantDesc is non-empty, e.g. "Screw" and
        /// "M4" give "Screw - M4"; otherwise returns Description alone.
        /// </summary>
        public string DescriptionVariant
        {
            get 
            {
                if (!string.IsNullOrEmpty(VariantDesc))
                {
                    return Description+" - "+VariantDesc;
                }
                return Description;
            }
            set { _descvar=value; }
        }

        public string VariantDesc { get; set; }

        public int VariantID { get; set; }
        public string SourceWarehouseDesc { get; set; }
        public string TransferWarehouseDesc { get; set; }
        public string DestinationWarehouseDeviceDesc { get; set; }
        public string DestinationWarehouseDesc { get; set; }
        public string MemoText { get; set; }
        public decimal WeightS { get; set; }
        public string WeightUnit { get; set; }
        /// <summary>
        /// Uses WeightS.ToString() with the current culture and no rounding; a null WeightUnit
        /// leaves a trailing space.
        /// </summary>
        public string WeightWithUnit { get { return (WeightS.ToString() + " " + WeightUnit); } }
        public decimal Quantity { get; set; }

        /// <summary>
        /// Passes UnitDecimals to DataTypeExtensions.gsFormatNumber, so UnitDecimals must be set
        /// before this is read for the intended precision.
        /// </summary>
        public string SQuantity
        {
            get {
                return DataTypeExtensions.gsFormatNumber(Quantity, UnitDecimals);
            }
        }

        public decimal OrderQuantity { get; set; }

        public string SOrderQuantity
        {
            get
            {
                return DataTypeExtensions.gsFormatNumber(OrderQuantity, UnitDecimals);
            }
        }

        public string Unit { get; set; }
        public string OrderUnit { get; set; }

        public int UnitDecimals { get; set; }
        public string QuantityWithUnit { get { return SQuantity + " " + Unit; } }
        /// <summary>
        /// Uses OrderUnit when IsNNoE holds for it and falls back to Unit otherwise; the number is
        /// always SOrderQuantity.
        /// </summary>
        public string OrderQuantityWithUnit
        {
            get
            {
                if (OrderUnit.IsNNoE())
                {
                    return SOrderQuantity + " " + OrderUnit;
                }
                return SOrderQuantity + " " + Unit;
            }
        }
        public int CommissioningType { get; set; }
        public int ProductType { get; set; }
        public bool HasCharges { get; set; }
        public bool HasSerialNumbers { get; set; }
        public bool Commissioned { get; set; }
        public bool IsInTransfer { get; set; }
        public string StateColor { get; set; }
        /// <summary>
        /// Reading this property has side effects. With only a destination (e.g. Source 0,
        /// Destination 7) it sets MovementType to "Zugang" and returns DestinationWarehouseDesc;
        /// with both IDs above zero it sets "Umbuchung" and returns "Source &gt; Destination". Both
        /// cases set IsStockRemoval to false. With no destination it returns the source description
        /// and touches neither field, so MovementType and IsStockRemoval reflect the IDs only after
        /// this getter has run.
        /// </summary>
        public string Warehouse
        {
            get
            {
                string res = SourceWarehouseDesc;
                if (DestinationWarehouseID > 0 && SourceWarehouseID <= 0)
                {
                    MovementType = "Zugang";
                    IsStockRemoval = false;
                    res = DestinationWarehouseDesc;
                }
                else if (DestinationWarehouseID>0 && SourceWarehouseID>0)
                {
                    MovementType = "Umbuchung";
                    IsStockRemoval = false;
                    res = SourceWarehouseDesc + " > " + DestinationWarehouseDesc;
                }
                return res;
            }
        }
        public string MovementType { get; set; }
        public string MainPictureBase64 { get; set; }
        public bool IsStockRemoval { get; set; }
        public DateTime CommissionDate { get; set; }

        /// <summary>
        /// Returns a booking code for this position under the given commissioning type and sets
        /// bookingTypeDesc to the take, add or rebook resource text for that code. Types without a
        /// case, such as lNone, give 0, and codes 0, 3, 14, 16 and 18 keep the Error text.
        /// </summary>
        public int CurrentMovementType(CommissionOrderVO.CommissioningTypes commissioningType, out string bookingTypeDesc)
        {
            int res = 0;
            // Default output for any code the second switch does not map.
            bookingTypeDesc = jalmerexRES.Error;
            switch (commissioningType)
            {
                case CommissionOrderVO.CommissioningTypes.lSalesOrders:
                    res = 13;
                    // For sales orders, a destination device turns take code 13 into 2.
                    if (DestinationWarehouseDeviceID > 0)
                    {
                        res = 2;
                    }
                    break;
                case CommissionOrderVO.CommissioningTypes.lPurchaseOrders:
                    res = 15;
                    break;
                case CommissionOrderVO.CommissioningTypes.lCombinations:
                    res = 13;
                    break;
                case CommissionOrderVO.CommissioningTypes.lProductionOrderFeedbacks:
                    res = 15;
                    break;
                case CommissionOrderVO.CommissioningTypes.lPPSOrders:
                    res = 19;
                    break;
                case CommissionOrderVO.CommissioningTypes.lStockSessions:
                case CommissionOrderVO.CommissioningTypes.lPPSOrderCommissions://intended, no break
                case CommissionOrderVO.CommissioningTypes.lPPSOrderCommissionCleanUps:
                    // The checks run in sequence, and each later match overrides an earlier one:
                    // Source 3, Transfer 2, Destination 0 first gives 1, then the transfer check
                    // gives 2. Source 3 with Destination 5 gives 4. All IDs zero leave 0 and the
                    // Error text.
                    if (SourceWarehouseID > 0 && DestinationWarehouseID == 0)
                    {
                        res = 1;
                    }
                    if (SourceWarehouseID == 0 && DestinationWarehouseID > 0)
                    {
                        res = 17;
                    }
                    if (SourceWarehouseID > 0 && DestinationWarehouseID > 0)
                    {
                        res = 4;
                    }
                    if (TransferWarehouseID > 0 && DestinationWarehouseID == 0)
                    {
                        res = 2;
                    }
                    // Only the two PPS commission types turn the both-warehouses code 4 into 20;
                    // stock sessions keep 4, and both codes map to the rebook text.
                    if (res == 4)
                    { 
                        if (commissioningType == CommissionOrderVO.CommissioningTypes.lPPSOrderCommissions 
                            || commissioningType == CommissionOrderVO.CommissioningTypes.lPPSOrderCommissionCleanUps)
                        {
                            res = 20;
                        }
                    }
                    break;
                case CommissionOrderVO.CommissioningTypes.lTargetStocks:
                    res = 2;
                    break;
            }
            // Codes 1 and 13 get the take text, 15, 17 and 19 the add text, and 2, 4 and 20 the
            // rebook text.
            switch(res)
            {
                case 1:
                case 13:
                    bookingTypeDesc = jalmerexRES.CommissionOrderPosTake;
                    break;
                case 15:
                case 17:
                case 19:
                    bookingTypeDesc = jalmerexRES.CommissionOrderPosAdd;
                    break;
                case 2:
                case 4:
                case 20:
                    bookingTypeDesc = jalmerexRES.CommissionOrderPosRebook;
                    break;
                case 3:
                    break;
                case 14:
                    break;
                case 16:
                    break;
                case 18:
                    break;
            }
            return res;
        }
        public ProductChargesList Charges { get; set; }
        public ProductSerialNumbersList SerialNumbers { get; set; }
        public ProductVariantsList Variants { get; set; }
    }

    /// <summary>
    /// Header of a commissioning order, with display strings for type, priority, weight and date.
    /// </summary>
    public class CommissionOrderVO : BaseVO
    {
        public int CommissioningOrderID { get; set; }
        public int Commissioned { get; set; }
        public int CommissioningType { get; set; }
        public int Priority { get; set; }
        public string CommissioningTypeDesc { get; set; }
        public string CommissioningOrderNumber { get; set; }
        public string Description { get; set; }
        public string ReferenceReceiverMatchCode { get; set; }
        public string ReferenceOrderNumber { get; set; }
        public string ReferenceMainReference { get; set; }
        public string CommissioningTypeColor { get; set; }
        public string CommissioningTypeEntryColor { get; set; }
        public string CommissionUserName { get; set; }
        public string MemoText { get; set; }
        public decimal WeightSum { get; set; }
        public string PriorityColor { get; set; }
        public string PriorityDesc { get; set; }
        public bool AddOnlyWarehouseProducts { get; set; }
        public bool AskBeforeBooking { get; set; }
        public bool PPSRequestInsteadCommission { get; set; }
        public DateTime CommissionDate { get; set; }
        /// <summary>
        /// Always formats WeightSum with two decimals, while positions use their own UnitDecimals.
        /// </summary>
        public string WeightSumF
        {
            get { return DataTypeFunctions.gsFormatNumber(WeightSum, 2); }
        }
        public string CommissionDateFD { get { return CommissionDate.gs2DateString(); } }
        /// <summary>
        /// Fetches the order by ID and returns the first entry of the result list; the instance it
        /// is called on is not changed. A non-zero ResultCode throws inside the try, so that case,
        /// any other exception and an empty list all yield a new empty CommissionOrderVO, and
        /// callers cannot tell them apart from the result.
        /// </summary>
        public async Task<CommissionOrderVO> Load(IWebServiceClient WebServiceClient, int commissioningOrderID)
        {
            try
            {
                ServiceResult<CommissionOrderList> lRes = await WebServiceClient.ExecuteRequestForResult<CommissionOrderList>(WebServiceRequest.GetCommissioningOrder(commissioningOrderID));
                if (lRes.ResultCode != 0)
                {
                    throw new Exception(lRes.ErrorMessage);
                }
                foreach (CommissionOrderVO lentry in lRes.ServiceMessage)
                {
                    return lentry;
                }
                return new CommissionOrderVO();
            }
            catch (Exception)
            {
                return new CommissionOrderVO();
            }
        }

        /// <summary>
        /// CurrentMovementType switches on these values. An alias such as Goods_In therefore takes
        /// the lPurchaseOrders branch, and lNone matches no case.
        /// </summary>
        public enum CommissioningTypes
        {
            lNone = -1,
            lSalesOrders = 0,
            lPurchaseOrders = 1,
            lProductionOrderFeedbacks = 2,
            lCombinations = 3,
            lPPSOrders = 4,
            lStockSessions = 5,
            lPPSOrderCommissions = 6,
            lPPSOrderCommissionCleanUps = 7,
            lTargetStocks = 8,

            // Other names for the same numbers: the order type that only takes stock out, and the
            // inbound types to which new products may be added.
            StockRemoval = lSalesOrders,
            Goods_In = lPurchaseOrders,
            Rework_In = lProductionOrderFeedbacks,
            Repair_In = lPPSOrders,
            Returns_In = lPPSOrderCommissions,
        }

    }
}
