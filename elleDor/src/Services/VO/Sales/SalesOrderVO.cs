/*
 * Holds the header of one sales order: identifiers, state flags, customer address, conditions,
 * texts, dates and totals, mostly as plain settable properties. Display strings for dates and sums
 * are derived from the raw values on each read. Two read-only members fetch the customer's
 * signature through SignatureManager, keyed by the fixed name "SalesOrders" and OrderID, so
 * OrderID must be set before they are read. Apart from these, the signature name and ProcessFinal,
 * the members mirror PurchaseOrderVO, with customer in place of supplier.
 */
using System;
using elleDor.Classes.Tools;
using elleDor.Common;

namespace elleDor.Services.VO.Sales
{
  public class SalesOrderVO : BaseVO
  {
    public int OrderID { get; set; }
    public int OrderState { get; set; }
    public int DivisionNr { get; set; }
    public int CustomerID { get; set; }
    public int ProjectID { get; set; }
    public int OrderType { get; set; }
    public int BookingPeriod { get; set; }
    public int StockSessionID { get; set; }
    public int AddressID { get; set; }
    public int ContactID { get; set; }
    public int ManualOrderState { get; set; }
    public int PrintFormID { get; set; }
    public int CommissioningOrderID { get; set; }
    
    public bool Completed { get; set; }
    public bool OrderCompleted { get; set; }
    public bool OrderCompleted1 { get; set; }
    public bool IsReadOnly { get; set; }

    public string OrderTypeInitials { get; set; }
    public string OrderTypeDesc { get; set; }
    public string OrderNumber { get; set; }
    public string ReferenceText { get; set; }
    public string ReferenceSign { get; set; }
    public string ReferenceOrderNumber { get; set; }
    public string CustomerNumber { get; set; }
    public string CustomerGroup { get; set; }
    public string UserName { get; set; }
    public string ContactName { get; set; }
    public string Matchcode { get; set; }
    public string Adresstitle { get; set; }
    public string Name1 { get; set; }
    public string Name2 { get; set; }
    public string Street1 { get; set; }
    public string Street2 { get; set; }
    public string Country { get; set; }
    public string PostalCode { get; set; }
    public string City { get; set; }
    
    public string ShipmentCondition { get; set; }
    public string DeliveryCondition { get; set; }
    public string PaymentCondition { get; set; }
    public string PaymentConditionDesc { get; set; }
    public string ShipmentConditionDesc { get; set; }
    public string DeliveryConditionDesc { get; set; }
    
    public string HeaderText { get; set; }
    public string FooterText { get; set; }
    public string MemoText { get; set; }
    public string CurrUnit { get; set; }
    public string CurrentError { get; set; }
    public string OrderStateColor { get; set; }
    public string IsReadOnlyMsg { get; set; }
    
    public DateTime CreationDate { get; set; }
    public DateTime OrderDate { get; set; }
    public DateTime DeliveryDate { get; set; }
    public DateTime BookingDate { get; set; }
    public DateTime ReferenceDate { get; set; }

    /// <summary>
    /// Calls SignatureManager on every read rather than keeping a result, so each read repeats the
    /// lookup for the current OrderID. The extra true argument is passed only here, not to
    /// GetSignatureImage.
    /// </summary>
    public string CustomerSignatureData => SignatureManager.GetSignatureData("SalesOrders", OrderID, true);
    public string CustomerSignatureImage => SignatureManager.GetSignatureImage("SalesOrders", OrderID);
    /// <summary>
    /// Unlike the two signature members above, the signer's name is a stored value and is not
    /// fetched from SignatureManager.
    /// </summary>
    public string CustomerSignatureName { get; set; }
    public string CreationDateFD => DataTypeExtensions.gs2FullDateString(CreationDate);
    public string OrderDateD => DataTypeExtensions.gs2DateString(OrderDate);
    public string DeliveryDateD => DataTypeExtensions.gs2DateString(DeliveryDate);
    public string BookingDateD => DataTypeExtensions.gs2DateString(BookingDate);
    /// <summary>
    /// ReferenceDate takes the place that SupplierDate has in PurchaseOrderVO.
    /// </summary>
    public string ReferenceDateD => DataTypeExtensions.gs2DateString(ReferenceDate);

    /// <summary>
    /// Totals use a fixed two places, while TaxSum and WeightSum are exposed only as raw decimals.
    /// </summary>
    public string OrderSumF => DataTypeFunctions.gsFormatNumber(OrderSum, 2);
    public string OrderSumGrossF => DataTypeFunctions.gsFormatNumber(OrderSumGross, 2);
    public decimal OrderSum { get; set; }
    public decimal OrderSumGross { get; set; }
    public decimal TaxSum { get; set; }
    public decimal WeightSum { get; set; }

    public bool ProcessFinal { get; set; }

    public SalesOrderVO() : base() { }
  }
}
