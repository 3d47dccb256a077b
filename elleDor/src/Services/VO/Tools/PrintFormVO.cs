namespace elleDor.Services.VO.Tools
{
    /// <summary>
    /// Value object for PrintForm
    /// </summary>
    public class PrintFormVO : BaseVO
    {
        public int FormID { get; set; }
        public string FormDesc { get; set; }
        /// <summary>
        /// A bool despite its ID-like name; it marks the default form.
        /// </summary>
        public bool DefaultFormID { get; set; }
    }
}
