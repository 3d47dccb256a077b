using System;

namespace elleDor.Services.VO.Support
{
	/// <summary>
	/// Value object for a support department user
	/// </summary>
	public class SupportDepartmentUserVO : BaseVO
    {
        public int DepartmentID { get; set; }
        public string UserInitials { get; set; }
        public string UserName { get; set; }



        /// <summary>
        /// UserInitials is not initialised and stays null until set.
        /// </summary>
        public SupportDepartmentUserVO() : base()
		{
            DepartmentID = 0;
            UserName = String.Empty;
        }
    }
}
