/*
 * Carries the settings of one sales order type as plain settable properties, with no logic and no
 * start values beyond the type defaults. Its members match PurchaseOrderTypeVO one for one.
 */
namespace elleDor.Services.VO.Sales
{
  public class SalesOrderTypeVO : BaseVO
  {
    public int OrderType { get; set; }
    public int StateInput { get; set; }
    public int StateOutput { get; set; }
    public int Fincancials { get; set; }
    public int WarehouseStock { get; set; }
    public int PlanningOperation { get; set; }

    public bool CreateInDialog { get; set; }
    public bool InitialOrder { get; set; }
    public bool ShowPrices { get; set; }

    public string NumberRange { get; set; }
    public string TypeInitials { get; set; }
    public string TypeDesc { get; set; }
    public string TypePrintDesc { get; set; }

    public SalesOrderTypeVO() : base() { }
  }
}
