using System;

namespace elleDor.Services.VO.Support
{
	/// <summary>
	/// Value object for a support department
	/// </summary>
	public class SupportDepartmentVO : BaseVO
	{
		public int DepartmentID { get; set; }
		public string DepartmentDesc { get; set; }

		/// <summary>
		/// Defaults to ID 0 and empty text so the object binds without null checks.
		/// </summary>
		public SupportDepartmentVO() : base()
		{
            DepartmentID = 0;
            DepartmentDesc = String.Empty;
        }
    }
}
