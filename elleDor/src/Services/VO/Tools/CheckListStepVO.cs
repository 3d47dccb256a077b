/*
 * Holds one step of a checklist, linked by CheckListID: its index, description, start quantity,
 * memo, and int fields for completion order and quantity use.
 */
namespace elleDor.Services.VO.Tools
{
    public class CheckListStepVO : BaseVO
    {
        public int CheckListStepID { get; set; }
        public int CheckListID { get; set; }

        public int StepPosIndex { get; set; }
        public string StepDesc { get; set; }
        public decimal StepStartQuantity { get; set; }
        public string MemoText { get; set; }
        public int CompleteForNext { get; set; }
        public int PredecessorComplete { get; set; }
        public int UseQuantity { get; set; }


    }
}
