/*
 * Holds an operation's ID, number and name together with status, type, entry-type and warning
 * colors as strings.
 */
using Newtonsoft.Json;

using elleDor.Classes.Tools;

namespace elleDor.Services.VO.Operations
{
	public class OperationVO : BaseVO
	{
		public int OperationID { get; set; }

		public string OperationNumber { get; set; }
		public string StatusColor { get; set; }
		public string OperationName { get; set; }
		public string TypeColor { get; set; }
		public string EntryTypeColor { get; set; }
		public string WarningColor { get; set; }
	}
}
