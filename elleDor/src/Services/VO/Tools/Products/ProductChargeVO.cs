/*
 * Holds one stock charge of a product as settable properties, with read-only strings that format
 * its quantity and dates on each read. IsChecked is the only member that raises a change
 * notification, and only when its value actually changes.
 */
using System;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools.Products
{
  public class ProductChargeVO : BaseVO
  {
    /// <summary>
    /// Backing store for IsChecked, which starts false.
    /// </summary>
    bool isChecked;

    public int ChargePosID { get; set; }
    public int ProductID { get; set; }
    public int ChargeID { get; set; }
    public int DimensionID { get; set; }
    public int DimensionValueID { get; set; }
    public int VariantID { get; set; }
    public int StockMainID { get; set; }
    public int WarehouseID { get; set; }
    public int BaseDecimals { get; set; }

    public string ChargeNumber { get; set; }
    public string ChargeName { get; set; }
    public string ChargeDescription { get; set; }
    public string ChargeMemo { get; set; }
    public string WarehouseDesc { get; set; }
    public string DeliveryLockText { get; set; }
    public string VariantText { get; set; }
    public string Unit { get; set; }
    public string QABlockStateDesc { get; set; }
    public string QABlockColor { get; set; }
    
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }

    /// <summary>
    /// Despite its name, this formats Quantity, using BaseDecimals.
    /// </summary>
    public string StockF => DataTypeExtensions.gsFormatNumber(Quantity, BaseDecimals);

    public bool DeliveryLock { get; set; }
    public bool esbQABlock { get; set; }
    /// <summary>
    /// MarkSelected is a plain flag with no notification and no link to IsChecked, so the two can
    /// differ.
    /// </summary>
    public bool MarkSelected { get; set; }
    public bool IsChecked
    {
      get { return isChecked; }
      set
      {
        // Equal values are skipped, so setting true on an already checked charge raises no
        // notification.
        if (isChecked != value)
        {
          isChecked = value;
          NotifyPropertyChanged();
        }
      }
    }

    public DateTime CreationDate { get; set; }
    public DateTime ProductionDate { get; set; }
    public DateTime ExpirationDate { get; set; }
    public DateTime MovementDate { get; set; }

    public string CreationDateD => DataTypeExtensions.gs2DateString(CreationDate);
    public string ProductionDateD => DataTypeExtensions.gs2DateString(ProductionDate);
    public string ExpirationDateD => DataTypeExtensions.gs2DateString(ExpirationDate);
    public string MovementDateD => DataTypeExtensions.gs2DateString(MovementDate);

    public ProductChargeVO() : base() { }
  }
}
