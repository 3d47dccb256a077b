/*
 * Holds one booking of a support case, with its IDs, type and order texts, amounts with their
 * display text, and a booking date. Selected keeps a user choice that starts with a default taken
 * from OptionalSupportProduct, and SelectedEnabled says whether that choice may be changed. The
 * two private fields hold the choice and whether it was ever set.
 */
using System;
using elleDor.Common;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.Results.Support;

namespace elleDor.Services.VO.Support
{
	/// <summary>
	/// Value object for a support case booking
	/// </summary>
	public class SupportCaseBookingsVO : BaseVO
	{
		public int BookingID { get; set; }
		public int CaseID { get; set; }
		public int BookingTypeID { get; set; }
		public int CustomerID { get; set; }
		public int OrderID { get; set; }
		public int InvoiceType { get; set; }
		public int OptionalSupportProduct { get; set; }

		public string SupportCaseBookingID { get; set; }
		public string BookingType { get; set; }
		public string TypeDesc { get; set; }
		public string TypeInitial { get; set; }
		public string BookingTypeNumber { get; set; }
		public string BookingTypeDesc { get; set; }
		public string BookingDesc { get; set; }
		public string Unit { get; set; }
		public string CustomerNumber { get; set; }
		public string OrderNumber { get; set; }
		public string EmployeeTimeActivityName { get; set; }

		public decimal Quantity { get; set; }
        public decimal Sum { get; set; }
        public decimal CostSum { get; set; }
        /// <summary>
        /// All three amount texts use a fixed 2 decimals, whatever the Unit.
        /// </summary>
        public string QuantityF { get { return Quantity.gsFormatNumber(2); } }
		public string SumF { get { return Sum.gsFormatNumber(2); } }
		public string CostSumF { get { return CostSum.gsFormatNumber(2); } }

		public DateTime BookingDate { get; set; }
        public string BookingDateD { get { return BookingDate.gs2DateString(); } }

		public bool Booked { get; set; }
        public bool ShowBookingPrices { get; set; }

        private bool _selected;
        /// <summary>
        /// Once set by the Selected setter, this stays true for the object's lifetime; nothing
        /// resets it.
        /// </summary>
        private bool _selectedAssigned;
        public bool Selected
        {
            // Worked cases: type 2 never set reads true; after Selected = false it reads false.
            // Any other type besides 3, such as 0, reads false until set true. Setting true makes
            // any type read true.
            get
            {
                // Until a value is set, type 2 reads as selected; type 3 always reads as
                // selected, so setting false cannot clear it.
                if (!_selected)
                    return (OptionalSupportProduct == 3 || (OptionalSupportProduct == 2 && !_selectedAssigned));
                else
                    return _selected;
            }
            set
            {
                _selected = value;
                _selectedAssigned = true;
            }
        }
        /// <summary>
        /// False exactly for type 3, the one type whose Selected cannot be cleared, so the two
        /// properties agree.
        /// </summary>
        public bool SelectedEnabled { get { return OptionalSupportProduct != 3; } }
    }
}
