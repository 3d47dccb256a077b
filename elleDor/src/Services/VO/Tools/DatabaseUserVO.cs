/*
 * Holds one database user: type, image document and representative IDs, initials and name, and a
 * flag for automatic permissions.
 */
namespace elleDor.Services.VO.Tools
{
	/// <summary>
	/// Value object for User
	/// </summary>
	public class DatabaseUserVO : BaseVO
    {
        public int UserType { get; set; }
        public int ImageDocID { get; set; }
        public int RepresentativeID { get; set; }

		public string UserInitials { get; set; }
        public string UserName { get; set; }

        public bool UseAutoPermissions { get; set; }
    }
}
