using System;
using elleDor.Classes.Tools;
using elleDor.Resources;

namespace elleDor.Services.VO.Sales
{
  /// <summary>
  /// Sales order line. The F properties format stored values on every read, using DataTypeFunctions
  /// rather than DataTypeExtensions.
  /// </summary>
  public class SalesOrderPosVO : BaseVO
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

    /// <summary>
    /// Quantity uses QuantityDecimals, while the price fields below use PriceDecimals.
    /// </summary>
    public string QuantityF => DataTypeFunctions.gsFormatNumber(Quantity, QuantityDecimals);
    public string PriceF => DataTypeFunctions.gsFormatNumber(Price, PriceDecimals);
    public string PriceSF => DataTypeFunctions.gsFormatNumber(PriceS, PriceDecimals);
    /// <summary>
    /// Formats the sum of PriceS and DiscountS. For example, PriceS 90 and DiscountS 10 format the
    /// value 100.
    /// </summary>
    public string PriceDiscountSF => DataTypeFunctions.gsFormatNumber(PriceS + DiscountS, PriceDecimals);
    /// <summary>
    /// Weights are always formatted with 2 decimals, whatever QuantityDecimals or PriceDecimals
    /// hold.
    /// </summary>
    public string WeightF => DataTypeFunctions.gsFormatNumber(Weight, 2);
    public string WeightSF => DataTypeFunctions.gsFormatNumber(WeightS, 2);

    public DateTime DeliveryDate { get; set; }

    public bool HasSerialNumbers { get; set; }
    public bool HasVariants { get; set; }
    public bool PosCompleted { get; set; }
    public bool PosCompleted1 { get; set; }
    public bool PosDeleted { get; set; }

    /// <summary>
    /// A line is processed once either completion flag is set; it can then no longer be changed
    /// or deleted.
    /// </summary>
    public bool Processed => PosCompleted || PosCompleted1;
    /// <summary>
    /// Caption of the confirm button while this line is the active one.
    /// </summary>
    public string ConfirmPositionText => jalmerexRES.Pos + " " + PosNumber;
    /// <summary>
    /// Glyph code of the line's status icon: E147 (success) when processed, E187 (warning) while
    /// flagged for deletion, otherwise E237 (idle).
    /// </summary>
    public string SalesOrderPosSucessFlag => Processed ? "E147" : PosDeleted ? "E187" : "E237";

    private bool _isSelected;
    /// <summary>
    /// UI selection state only: true while the line is the selected one in the list.
    /// </summary>
    public bool IsSelected
    {
      get { return _isSelected; }
      set { _isSelected = value; NotifyPropertyChanged(); }
    }
    
    public SalesOrderPosVO() : base() { }
  }
}
