/*
 * Holds one position of a checklist step, linked by step ID: its index, description and notes,
 * completion and predecessor flags, type, value data type and entered values, plus highlight and
 * stopwatch flags.
 */
namespace elleDor.Services.VO.Tools
{
    public class CheckListStepPosVO : BaseVO
    {
        public int CheckListStepID { get; set; }
        public int CheckListStepPosID { get; set; }

        public bool CheckListIsCompleted { get; set; }
        public bool StepPosChecked { get; set; }
        public int StepPosIndex { get; set; }
		public string StepPosDesc { get; set; }
        public string StepPosNote { get; set; }
        public string MemoText { get; set; }
        public int CompleteForNext { get; set; }
        /// <summary>
        /// PredecessorComplete is a bool here, while CheckListStepVO holds a field of the same name
        /// as an int.
        /// </summary>
        public bool PredecessorComplete { get; set; }
        public int StepPosType { get; set; }
        /// <summary>
        /// The default, min, max, tolerance and entered values below are all strings; this class
        /// does no conversion or range check against StepPosValueDataType.
        /// </summary>
        public int StepPosValueDataType { get; set; }
        public string StepPosValueDefault { get; set; }
        public string StepPosValueMin { get; set; }
        public string StepPosValueMax { get; set; }
        public string ToleranceMin { get; set; }
        public string ToleranceMax { get; set; }
        public string StepPosValue { get; set; }
        public string StepPosValue2 { get; set; }
        public string StepPosValueMemo { get; set; }

        public string HighlightColor { get; set; }
        public bool HighlightRow { get; set; }

        public bool StopWatchActive { get; set; }
    }
}
