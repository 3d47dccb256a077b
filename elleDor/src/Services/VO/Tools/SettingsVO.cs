/*
 * Holds settings as plain strings: background image, terminal users, editions, add-in modules,
 * permissions and client ID.
 */
namespace elleDor.Services.VO.Tools
{
	public class SettingsVO : BaseVO
	{
		public string BackgroundImage { get; set; }
        public string TerminalUsers { get; set; }
        public string Editions { get; set; }
        public string AddInModules { get; set; }
        public string Permissions { get; set; }
		public string ClientID { get; set; }
    }
}
