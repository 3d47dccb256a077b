/*
 * Carries one quality-check order for display: its product, check plan and quantity, the
 * commissioning order it refers to with type and priority colours, and the texts of its check-list
 * steps.
 */
using System;
using System.Collections.Generic;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Commissioning
{
    public class QAOrderVO : BaseVO
    {
        public int QAOrderID { get; set; }
        public int CheckListID { get; set; }
        public DateTime QACreationDate { get; set; }
        public string QACreationDateD { get { return QACreationDate.gs2DateString(); } }
        public string QAOrderNumber { get; set; }
        public string ProductMatchCode { get; set; }
        private string _descvar;

        /// <summary>
        /// Appends DescriptionVariant after " - " only when it is non-empty, e.g. "Bolt" and "Red"
        /// give "Bolt - Red"; otherwise returns ProductMatchCode alone.
        /// </summary>
        public string ProductMatchCodeWithVariantDesc
        {
            get
            {
                if (!string.IsNullOrEmpty(DescriptionVariant))
                {
                    return ProductMatchCode + " - " + DescriptionVariant;
                }
                return ProductMatchCode;
            }
            set { _descvar = value; }
        }

        public string DescriptionVariant { get; set; }
        public string ProductNumber { get; set; }
        public string ProductCheckText { get; set; }
        public decimal CheckQuantity { get; set; }
        public string CheckPlanText { get; set; }
        public string CommissioningOrderNumber { get; set; }
        public string CommissioningTypeDesc { get; set; }
        public string CommissioningTypeColor { get; set; }
        public string CommissioningTypeEntryColor { get; set; }
        public string ReferenceReceiverMatchCode { get; set; }
        public int Priority { get; set; }
        public string PriorityColor { get; set; }
        public string PriorityDesc { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until it is assigned.
        /// </summary>
        public List<string> CheckListSteps { get; set; }
    }
}
