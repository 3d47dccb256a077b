/*
 * Holds one activity: its name and color, its ID with the related time type, component time type
 * and group IDs, a cost field, an inactive flag and a wage amount. It has no logic of its own.
 */
namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for Activity
    /// </summary>
    public class ActivityVO : BaseVO
    {
        public string ActivityName { get; set; }
        public string ActivityColor { get; set; }
        public int ActivityID { get; set; }
        public int TimeTypeID { get; set; }
        public int ComponentTimeTypeID { get; set; }
        public int ActivtiyGroupID { get; set; }
        public int CostElementD { get; set; }
        public bool InActive { get; set; }
        public decimal ActivityWage { get; set; }
    }
}
