/*
 * Holds one product planning line: product and variant, planning type and order, sales, purchase
 * and PPS planning amounts, quantity, unit, references and a delivery date. All four amount texts
 * use the same Decimals value, so one setting governs their precision.
 */
using System;
using elleDor.Common;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for Product Planning
    /// </summary>
    public class ProductPlanningVO : BaseVO
    {
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int Decimals { get; set; }
        public int PlanningType { get; set; }
        public int OrderID { get; set; }
        
        public decimal SalesPlanning { get; set; }
        public decimal PurchasePlanning { get; set; }
        public decimal PPSPlanning { get; set; }
        public decimal Quantity { get; set; }

        public string Unit { get; set; }
        public string OrderNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public string ReferenceDeschription { get; set; }

        public DateTime DeliveryDate { get; set; }
        public string DeliveryDateD { get { return DeliveryDate.gs2DateString(); } }

        /// <summary>
        /// Each text is computed on read, so changing Decimals after loading changes all four at
        /// once.
        /// </summary>
        public string SalesPlanningF { get { return SalesPlanning.gsFormatNumber(Decimals); } }
        public string PurchasePlanningF { get { return PurchasePlanning.gsFormatNumber(Decimals); } }
        public string PPSPlanningF { get { return PPSPlanning.gsFormatNumber(Decimals); } }
        public string QuantityF { get { return Quantity.gsFormatNumber(Decimals); } }
    }
}
