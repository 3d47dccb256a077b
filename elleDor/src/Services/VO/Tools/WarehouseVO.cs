/*
 * Holds one warehouse as settable properties, with full-form display strings for its creation and
 * change dates computed on each read.
 */
using System;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
  public class WarehouseVO : BaseVO
  {
    public int WarehouseID { get; set; }
    /// <summary>
    /// AllowNegative is an int, not a bool, so it is tested against a number.
    /// </summary>
    public int AllowNegative { get; set; }
    public int WarehouseType { get; set; }
    public int ParentID { get; set; }
    
    public string ShortDesc { get; set; }
    public string WarehouseDesc { get; set; }
    public string WarehouseTypeDesc { get; set; }
    public string CreationUser { get; set; }
    public string ChangeUser { get; set; }
   
    public DateTime CreationDate { get; set; }
    public DateTime ChangeDate { get; set; }

    public string CreationDateFD => DataTypeExtensions.gs2FullDateString(CreationDate);
    public string ChangeDateFD => DataTypeExtensions.gs2FullDateString(ChangeDate);

    public bool InActive { get; set; }
    public bool HasStock { get; set; }
    public bool Blocked { get; set; }
    public bool Received { get; set; }
    public bool UseDispo { get; set; }
    public bool ShowProductStock { get; set; }

    public decimal ProductStock { get; set; }
    public int ProductDecimals { get; set; }
    public string ProductUnit { get; set; }
    /// <summary>
    /// ProductStockFormat is a separately set string and is not computed from ProductStock and
    /// ProductDecimals, so it has to be updated together with them.
    /// </summary>
    public string ProductStockFormat { get; set; }
    public WarehouseVO()
      : base()
    { }
  }
}
