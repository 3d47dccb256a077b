namespace elleDor.Classes
{
    /// <summary>
    /// Codes of CheckListStepPosVO.StepPosValueDataType: 1/2 numeric, 3 date, 4 date and time, 5 time.
    /// </summary>
    public static class DataTypes
    {
        public const int Int = 1;
        public const int Decimal = 2;
        public const int Date = 3;
        public const int DateTime = 4;
        public const int Time = 5;
    }
}
