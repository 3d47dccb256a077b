/*
 * Holds one task as settable properties: identifiers, state and priority values, texts, dates and
 * flags. Only the task, due and reminder dates get display strings, derived on each read through
 * gs2DateString.
 */
using System;
using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Tools
{
  public class TaskVO : BaseVO
  {
    public int TaskID { get; set; }
    public int TaskCyle { get; set; }
    public int TaskType { get; set; }
    public int TaskState { get; set; }
    public int Importance { get; set; }
    /// <summary>
    /// PercentComplete is a plain int with no range check, and TaskDone is not derived from it.
    /// </summary>
    public int PercentComplete { get; set; }
    public int ResourcePlanningID { get; set; }
    public int AddressID { get; set; }
    public int ContactID { get; set; }
    /// <summary>
    /// Remind is an int rather than a bool and is kept apart from ReminderDate; nothing here ties
    /// the two together.
    /// </summary>
    public int Remind { get; set; }
    
    public string TaskDesc { get; set; }
    public string TaskStateDesc { get; set; }
    public string UserName { get; set; }
    public string CreatorName { get; set; }
    public string TaskText { get; set; }
    public string TaskCommand { get; set; }
    public string TaskLocation { get; set; }
    public string Category { get; set; }
    public string TaskGroupName { get; set; }
    public string PriorityColor { get; set; }
    public string PriorityDesc { get; set; }
    
    public DateTime CreationDate { get; set; }
    public DateTime ChangedDate { get; set; }
    public DateTime TaskDate { get; set; }
    public DateTime TaskDueDate { get; set; }
    /// <summary>
    /// TaskTimeFrom and TaskTimeTo, like CreationDate and ChangedDate, have no formatted
    /// counterpart here.
    /// </summary>
    public DateTime TaskTimeFrom { get; set; }
    public DateTime TaskTimeTo { get; set; }
    public DateTime ReminderDate { get; set; }

    public string TaskDateD => DataTypeExtensions.gs2DateString(TaskDate);
    public string TaskDueDateD => DataTypeExtensions.gs2DateString(TaskDueDate);
    public string ReminderDateD => DataTypeExtensions.gs2DateString(ReminderDate);

    public bool TaskDone { get; set; }
    public bool InActive { get; set; }
    public bool IsPrivate { get; set; }

    public TaskVO() : base() { }
  }
}
