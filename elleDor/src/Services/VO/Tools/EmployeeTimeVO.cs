/*
 * Holds one employee time entry: employee, entity record, activity and wage type, quantity, break
 * and sums, texts, the date with a from and to time, and state flags. The constructor fills in a
 * default one-hour slot starting now.
 */
using System;

namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for EmployeeTime
    /// </summary>
    /// 
    public class EmployeeTimeVO : BaseVO
    {
        public int EmployeeTimeID { get; set; }
        public int EmployeeID { get; set; }
        public int EntityID { get; set; }
        public int EntityDataID { get; set; }
        public int ActivityID { get; set; }
        public int WageTypeID { get; set; }
        public decimal Quantity { get; set; }
        public decimal BreakTime { get; set; }
        public decimal Sum { get; set; }
        public decimal SumEmployeeCost { get; set; }
        public string EntityName { get; set; }
        public string EmployeeNumber { get; set; }
        public string EmployeeName { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string ActivityName { get; set; }
        public string WageTypeDesc { get; set; }
        public string ActivityColor { get; set; }
        public string StopWatchColor { get; set; }
        public string Memo { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public bool ManualQuantity { get; set; }
        public bool Processed { get; set; }
        public bool IsReadOnly { get; set; }
        public bool StopWatchActive { get; set; }

        public bool EmployeeTimesOnlyStopWatch { get; set; }

        /// <summary>
        /// At 14:30 this gives TimeFrom 14:30 and TimeTo 15:30 on today's Date. At 23:30,
        /// AddHours(1) crosses midnight, so TimeTo becomes 00:30, earlier than TimeFrom, while Date
        /// stays today. DateTime.Now is read three times, so the values may differ by a few ticks.
        /// </summary>
        public EmployeeTimeVO() : base()
        {
            Date = DateTime.Now;
            TimeFrom = DateTime.Now.TimeOfDay;
            TimeTo = DateTime.Now.AddHours(1).TimeOfDay;
        }
    }
}
