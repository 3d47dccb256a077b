/*
 * Holds one product variant with its validity period, stock quantity and warehouse as settable
 * properties. ValidFromD and ValidToD derive display text from the dates on each read. IsChecked
 * raises a change notification only when its value changes.
 */
using System;
using elleDor.Classes.Tools;
namespace elleDor.Services.VO.Tools.Products
{
  public class ProductVariantVO : BaseVO
  {
    bool isChecked;

    public int VariantID { get; set; }
    public int ProductID { get; set; }
    public int MainVariantID { get; set; }
    public int WarehouseID { get; set; }
    
    public decimal Quantity { get; set; }
    
    public string VariantDesc { get; set; }
    public string WarehouseDesc { get; set; }
    public string EANNumber { get; set; }
    public string AddNumber { get; set; }
    public string DimensionCombinations { get; set; }
    public string VariantText { get; set; }

    public DateTime ValidFrom { get; set; }
    public DateTime ValidTo { get; set; }

    public string ValidFromD => DataTypeExtensions.gs2DateString(ValidFrom);
    public string ValidToD => DataTypeExtensions.gs2DateString(ValidTo);

    /// <summary>
    /// IsExpired is a stored flag that must be set from outside; nothing here compares ValidTo with
    /// the current date.
    /// </summary>
    public bool IsExpired { get; set; }
    public bool IsManual { get; set; }
    public bool IsChecked
    {
      get { return isChecked; }
      set
      {
        if (isChecked != value)
        {
          isChecked = value;
          NotifyPropertyChanged();
        }
      }
    }
    
    public ProductVariantVO() : base() { }
  }
}
