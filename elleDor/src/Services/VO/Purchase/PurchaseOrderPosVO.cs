/*
 * Holds one line of a purchase order as a flat set of settable properties, plus read-only strings
 * that format its quantity, prices and weights for display. The formatted members are recomputed
 * from the raw values on each read, so they always match whatever was last set. None of the
 * setters here calls NotifyPropertyChanged.
 */
using System;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Purchase
{
  public class PurchaseOrderPosVO : BaseVO
  {
    public int OrderID { get; set; }
    public int OrderPosID { get; set; }
    public int PosIndex { get; set; }
    public int ProductID { get; set; }
    public int ProductType { get; set; }
    public int WarehouseID { get; set; }
    public int PriceDecimals { get; set; }
    public int QuantityDecimals { get; set; }
    public string PosNumber { get; set; }
    public string ProductNumber { get; set; }
    public string ProductName { get; set; }
    public string Name1 { get; set; }
    public string Name2 { get; set; }
    public string Unit { get; set; }
    public string PosText { get; set; }
    public string ReferenceNumber { get; set; }
    public string WeightUnit { get; set; }
    public string StatusColor { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal PriceS { get; set; }
    public decimal Discount { get; set; }
    public decimal DiscountS { get; set; }
    public decimal Weight { get; set; }
    public decimal WeightS { get; set; }
    public string QuantityF => DataTypeFunctions.gsFormatNumber(Quantity, QuantityDecimals);
    public string PriceF => DataTypeFunctions.gsFormatNumber(Price, PriceDecimals);
    public string PriceSF => DataTypeFunctions.gsFormatNumber(PriceS, PriceDecimals);
    /// <summary>
    /// Adds PriceS and DiscountS before formatting with PriceDecimals. For example, PriceS 90 with
    /// DiscountS 10 formats the sum 100.
    /// </summary>
    public string PriceDiscountSF => DataTypeFunctions.gsFormatNumber(PriceS + DiscountS, PriceDecimals);
    /// <summary>
    /// Weights use a fixed two places, while quantity and price follow the line's own decimals
    /// settings.
    /// </summary>
    public string WeightF => DataTypeFunctions.gsFormatNumber(Weight, 2);
    public string WeightSF => DataTypeFunctions.gsFormatNumber(WeightS, 2);

    public DateTime DeliveryDate { get; set; }

    public bool HasSerialNumbers { get; set; }
    public bool HasVariants { get; set; }
    /// <summary>
    /// This class has no member that combines PosCompleted and PosCompleted1, unlike
    /// SalesOrderPosVO with its Processed, so each flag has to be tested on its own.
    /// </summary>
    public bool PosCompleted { get; set; }
    public bool PosCompleted1 { get; set; }
    public bool PosDeleted { get; set; }
    public PurchaseOrderPosVO() : base() { }
  }
}
