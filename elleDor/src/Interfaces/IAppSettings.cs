/*
 * Contract for the app's settings. It covers server, instance and port, profile and login, theme,
 * language and device options, and both string and dictionary forms of editions, add-in modules,
 * permissions and BDE users. It also declares a Save method and the HasModule and HasPermission
 * checks by name.
 */
using System.Collections.Generic;

namespace elleDor.Interfaces
{
	public interface IAppSettings
	{
		string ServerName { get; set; }
		string InstanceName { get; set; }
		string ProfileID { get; set; }
		string ProfileName { get; set; }
		string UserName { get; set; }
		string Password { get; set; }
		string DataBase { get; set; }
		string BackgroundImage { get; set; }
		string TerminalUsers { get; set; }
		string EditionsString { get; set; }
		string AddInModulesString { get; set; }
		string PermissionsString { get; set; }
		Dictionary<string,string> BDEUsers { get; set; }
		Dictionary<string,int> Editions { get; set; }
		Dictionary<string,bool> AddInModules { get; set; }
		Dictionary<string,bool> Permissions { get; set; }
		string ClientID { get; set; }
		string AppTheme { get; set; }
		string AppLanguage { get; set; }
		int Port { get; set; }
		int Vibration { get; set; }
		int Timeout { get; set; }
		int PhotoQuality { get; set; }
		bool IgnoreSelfSignedCertificates { get; set; }
		bool UseHTTP { get; set; }
		bool FullScreenMode { get; set; }
		bool HideBarcode { get; set; }
		void Save();
		bool HasModule(string v);
		bool HasPermission(string v);
	}
}
