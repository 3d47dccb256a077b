/*
 * Holds one label setting for an entity: form, setting and template IDs, a label count and two
 * descriptions.
 */
namespace elleDor.Services.VO.Tools
{
    public class EntityLabelVO : BaseVO
    {
        public int FormID { get; set; }
        public int LabelSettingID { get; set; }
        public int LabelTemplateReportID { get; set; }
        public int LabelCount { get; set; }
        public int EntityID { get; set; }

        public string LabelDesc { get; set; }
        public string EntityLabelDesc { get; set; }
    }
}
