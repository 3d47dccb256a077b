/*
 * Holds one serial number of a product. IsChecked is the only member that raises a change
 * notification, and the equality check returns early when the value is unchanged. No constructor
 * is declared, so the implicit one runs BaseVO's parameterless constructor.
 */
namespace elleDor.Services.VO.Tools.Products
{
  public class ProductSerialNumberVO : BaseVO
  {
    bool isChecked;

    public int SerialID { get; set; }
    public int ProductID { get; set; }
    public int VariantID { get; set; }
    public int IdentGroup { get; set; }
    public int DimensionID { get; set; }
    public int WarehouseID { get; set; }
    public int GenerationCount { get; set; }

    public string WarehouseDesc { get; set; }
    public string SerialNumber { get; set; }
    public string MemoText { get; set; }
    public bool IsChecked
    {
      get { return isChecked; }
      set
      {
        if (isChecked == value)
          return;
        isChecked = value;
        NotifyPropertyChanged();
      }
    }
  }
}
