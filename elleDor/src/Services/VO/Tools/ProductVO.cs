/*
 * Holds one product together with variant fields as settable properties covering stock, units,
 * dimensions, identifiers, dates and usage flags. Only StockF is derived, formatting Stock with
 * BaseDecimals on each read. VariantStock, StockNotification and the dimension values are
 * available only as raw decimals.
 */
using System;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
  public class ProductVO : BaseVO
  {
    public int ProductID { get; set; }
    public int VariantID { get; set; }
    public int BaseDecimals { get; set; }
    public int ProductType { get; set; }
    /// <summary>
    /// PriceDecimals is stored, but no formatted member in this class uses it.
    /// </summary>
    public int PriceDecimals { get; set; }
    public int MainDocumentID { get; set; }
    public int ProcurementTime { get; set; }

    public decimal Stock { get; set; }
    public decimal VariantStock { get; set; }
    public decimal StockNotification { get; set; }
    public decimal PriceUnit { get; set; } 
    public decimal ProductLength { get; set; }
    public decimal ProductHeight { get; set; }
    public decimal ProductWidth { get; set; }
    public decimal ProductWeight { get; set; }

    public string ProductNumber { get; set; }
    public string Matchcode { get; set; }
    public string MatchcodeAdd { get; set; }
    public string VariantDesc { get; set; }
    public string BaseUnit { get; set; }
    public string StockUnit { get; set; }
    public string ProductionUnit { get; set; }
    public string ProductGroup { get; set; }
    public string ProductGroupDesc { get; set; }
    public string MemoText { get; set; }
    public string Name1 { get; set; }
    public string Name2 { get; set; }
    public string Name2Variant { get; set; }
    public string EANNumber { get; set; }
    public string VariantEANNumber { get; set; }
    public string ManufacturerName { get; set; }
    public string ManufacturerNumber { get; set; }
    public string ComponentNumber { get; set; }
    public string WeightUnit { get; set; }
    public string MainSupplierMatchCode { get; set; }

    /// <summary>
    /// Uses DataTypeExtensions.gsFormatNumber, where the order classes use
    /// DataTypeFunctions.gsFormatNumber. It passes BaseDecimals, and VariantStock is not formatted
    /// here.
    /// </summary>
    public string StockF => DataTypeExtensions.gsFormatNumber(Stock, BaseDecimals);

    /// <summary>
    /// The four dates are raw DateTime values with no display strings in this class, unlike the
    /// order, charge and variant classes.
    /// </summary>
    public DateTime CreationDate { get; set; } 
    public DateTime ChangeDate { get; set; } 
    public DateTime VariantValidFrom { get; set; } 
    public DateTime VariantValidTo { get; set; } 

    public bool IsFavorite { get; set; }
    public bool InActive { get; set; }
    public bool IsSales { get; set; }
    public bool IsPurchase { get; set; }
    public bool IsStock { get; set; }
    public bool IsCombination { get; set; }
    public bool IsResourceList{ get; set; }
    public bool IsService { get; set; }
    
    public ProductVO() : base() { }
  }
}
