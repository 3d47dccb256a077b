using System;

namespace elleDor.Services.VO.Support
{
	/// <summary>
	/// Value object for a support case state
	/// </summary>
	public class SupportCaseStateVO : BaseVO
	{
		public int CaseStateID { get; set; }
        public string CaseStateDesc { get; set; }



        /// <summary>
        /// Starts with ID 0 and empty text, so bindings never see a null description.
        /// </summary>
        public SupportCaseStateVO() : base()
		{
            CaseStateID = 0;
            CaseStateDesc = String.Empty;
        }
    }
}
