/*
 * Edits the app's connection and device settings. The constructor copies stored values from
 * App.Settings into bindable properties, filling defaults, and fills the page's pickers and
 * version label. SaveSettings validates the fields and writes them back with Save. It then asks
 * the server for a connection check and, on success, stores the server's settings and replaces the
 * main page. NewProfile clears the user fields of the stored profile, and SetDemoData writes fixed
 * demo values straight into the page's entry controls rather than into the properties.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using elleDor.Interfaces;
using elleDor.Classes.Tools;
using elleDor.Common.Infrastructure;
using elleDor.Services;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Tools;
using elleDor.Resources;
using elleDor.UX.Base;
using Infrastructure;

namespace elleDor.Views.Tools
{
    public class AppSettingsViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Host name only, without scheme or port; the port is held separately in ServerPort.
        /// </summary>
        public string ServerAdress { get; set; }
        public int ServerPort { get; set; }
        public string ServerInstance { get; set; }
        public string DataBase { get; set; }
        public string ProfileID { get; set; }
        public string ProfileName { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public string TerminalUsers { get; set; }
        public int VibrationDuration { get; set; }
        /// <summary>
        /// Held as text to match the picker items; SaveSettings turns it back into a number with
        /// CInt.
        /// </summary>
        public string PhotoQuality { get; set; }
        public string AppTheme { get; set; }
        public string AppLanguage { get; set; }
        public int Timeout { get; set; }
        public bool IgnoreSelfSignedCertificates { get; set; }
        public bool UseHTTP { get; set; }
        public bool FullScreenMode { get; set; }
        public bool HideBarcode { get; set; }

        #endregion Properties

        #region Commands
        public ICommand SaveSettingsCommand { get; }
        public ICommand SetDemoDataCommand { get; }
        public ICommand NewProfileCommand { get; }

        #endregion Commands

        #region Lifecycle

        public AppSettingsViewModel(IApp app, IPageInteractionContext context) : base(app, context)
        {
            Initialize(Context.CurrentPage);

            string[] parts = StringFunctions.Split(StringFunctions.Replace(StringFunctions.Replace(
                        App.Settings.ServerName, "http://", ""), "https://", ""), ":");
            ServerAdress = parts[0];
            if (parts.Length > 1)
                App.Settings.Port = DataTypeFunctions.CInt(parts[1]);
            // With no port in the name and none stored, 443 is used. This default, like the ones
            // below, is written to App.Settings in memory; this constructor does not call Save.
            if (App.Settings.Port == 0)
                App.Settings.Port = 443;
            ServerPort = App.Settings.Port;
            ServerInstance = App.Settings.InstanceName;
            DataBase = App.Settings.DataBase;
            ProfileName = App.Settings.ProfileName;
            UserName = App.Settings.UserName;
            // The stored password is kept encoded; gsDecode here pairs with gsEncode in
            // SaveSettings.
            UserPassword = StringFunctions.gsDecode(App.Settings.Password);
            AppTheme = App.Settings.AppTheme;
            AppLanguage = App.Settings.AppLanguage;
            TerminalUsers = App.Settings.TerminalUsers;
            // Zero counts as unset: vibration falls back to 40, timeout to 30 and photo quality to
            // 40.
            if (App.Settings.Vibration == 0)
                App.Settings.Vibration = 40;
            VibrationDuration = App.Settings.Vibration;
            if (App.Settings.Timeout == 0)
                App.Settings.Timeout = 30;
            Timeout = App.Settings.Timeout;
            if (App.Settings.PhotoQuality == 0)
                App.Settings.PhotoQuality = 40;
            PhotoQuality = App.Settings.PhotoQuality.ToString();
            IgnoreSelfSignedCertificates = App.Settings.IgnoreSelfSignedCertificates;
            UseHTTP = App.Settings.UseHTTP;
            FullScreenMode = App.Settings.FullScreenMode;
            HideBarcode = App.Settings.HideBarcode;

            ((Picker)Context.CurrentPage.FindByName("cboPhotoQuality")).ItemsSource 
                = FrontendFunctions.GetPickerItems(@"10;20;30;40;50;60;70;80;90;100", ";", false, " - auswählen - ");
            ((Picker)Context.CurrentPage.FindByName("cboAppUITheme")).ItemsSource 
                = FrontendFunctions.GetPickerItems(jalmerexRES.SettingsThemeLight + ";" + jalmerexRES.SettingsThemeDark + ";"
                    + jalmerexRES.SettingsThemeLightContrast + ";" + jalmerexRES.SettingsThemeDarkContrast + ";" + jalmerexRES.SettingsThemeNature, ";", false, " - auswählen - ");
            ((Picker)Context.CurrentPage.FindByName("cboAppLanguage")).ItemsSource 
                = FrontendFunctions.GetPickerItems(@"Deutsch;English", ";", false, " - auswählen - ");

            // Commands are created only after all properties are filled, each wrapping one of the
            // private async methods below.
            SaveSettingsCommand = new AsyncCommand(SaveSettings);
            NewProfileCommand = new AsyncCommand(NewProfile);
            SetDemoDataCommand = new AsyncCommand(SetDemoData);

            // The version label joins OS version, OS build, SDK, app version name and app version
            // with " -- "; the device service is fetched from DependencyService as the global
            // instance.
            IDeviceIdentifier di = DependencyService.Get<IDeviceIdentifier>(DependencyFetchTarget.GlobalInstance);
            ((Label)Context.CurrentPage.FindByName("lblVersion")).Text = di.GetOsVersion() + " -- " + di.GetOsBuild()
                            + " -- " + di.GetSdk() + " -- " + di.GetAppVersionName() + " -- " + di.GetAppVersion();
        }

        #endregion Lifecycle

        #region Private Methods
        
        /// <summary>
        /// Disables cmdSave while running. Any exception, from the checks below or from the server,
        /// is shown with the SettingsConflict title and 3000 as third argument, then the button is
        /// enabled again and the page stays open.
        /// </summary>
        private async Task SaveSettings()
        {
            IsProgressActive = true;
            RefreshButtonState(IsProgressActive);
            try
            {
                // Set only when the server returns at least one settings record.
                bool settingcorrect = false;
                // Required fields are checked in this order and only the first missing one is
                // reported; port, theme and language are not checked.
                if (string.IsNullOrEmpty(ServerAdress))
                    throw new Exception(jalmerexRES.SettingsPleaseSetServer);
                if (string.IsNullOrEmpty(ServerInstance))
                    throw new Exception(jalmerexRES.SettingsPleaseSetInstance);
                if (string.IsNullOrEmpty(DataBase))
                    throw new Exception(jalmerexRES.SettingsPleaseSetDatabase);
                if (string.IsNullOrEmpty(UserName))
                    throw new Exception(jalmerexRES.SettingsPleaseSetUser);
                if (string.IsNullOrEmpty(UserPassword))
                    throw new Exception(jalmerexRES.SettingsPleaseSetPassword);

                App.Settings.ServerName = StringFunctions.Replace(StringFunctions.Replace(ServerAdress, "http://", ""), "https://", "");
                App.Settings.Port = ServerPort;
                App.Settings.InstanceName = ServerInstance;
                App.Settings.DataBase = DataBase;
                App.Settings.UserName = UserName;
                App.Settings.ProfileID = ProfileID;
                App.Settings.ProfileName = ProfileName;
                App.Settings.Password = StringFunctions.gsEncode(UserPassword);
                App.Settings.AppTheme = AppTheme;
                App.Settings.AppLanguage = AppLanguage;
                // Timeouts below 10 are raised to 10, also in the bound property, so 5 becomes 10.
                if (Timeout < 10)
                    Timeout = 10;
                App.Settings.Timeout = Timeout;
                App.Settings.Vibration = VibrationDuration;
                // CInt turns the picker text back into a number, such as "70" to 70.
                App.Settings.PhotoQuality = DataTypeFunctions.CInt(PhotoQuality);
                App.Settings.IgnoreSelfSignedCertificates = IgnoreSelfSignedCertificates;
                App.Settings.UseHTTP = UseHTTP;
                App.Settings.FullScreenMode = FullScreenMode;
                App.Settings.HideBarcode = HideBarcode;
                // Saved before the connection check, so the new values stay stored even if the
                // check then fails.
                App.Settings.Save();

                ServiceResult<SettingsList> result = await WebServiceClient.ExecuteRequestForResult<SettingsList>(WebServiceRequest.CheckConnection());
                // Only ResultCode 0 passes; positive and negative codes both throw with the
                // server's message.
                if (DataTypeFunctions.CInt(result.ResultCode) > 0)
                    throw new Exception(result.ErrorMessage);
                if (result.ResultCode < 0)
                    throw new Exception(result.ErrorMessage);

                // Every returned record overwrites the server-side values, saves again and shows
                // the SettingCorrect message, once per record.
                foreach (SettingsVO s in result.ServiceMessage)
                {
                    settingcorrect = true;
                    App.Settings.TerminalUsers = s.TerminalUsers;
                    App.Settings.EditionsString = s.Editions;
                    App.Settings.AddInModulesString = s.AddInModules;
                    App.Settings.PermissionsString = s.Permissions;
                    App.Settings.BackgroundImage = s.BackgroundImage;
                    App.Settings.ClientID = s.ClientID;
                    App.Settings.Save();
                    await _CommonFunctions.ShowInfoMessage(jalmerexRES.SettingCorrect);
                }

                // An empty result counts as a failed check.
                if (!settingcorrect)
                    throw new Exception(jalmerexRES.SettingsError);

                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);
                // On success the stack is popped to root and the main page is replaced with a new
                // MainMasterDetailPage.
                await Context.Navigation.PopToRootAsync();
                Xamarin.Forms.Application.Current.MainPage = new MainMasterDetailPage();
            }
            catch (Exception E)
            {
                await _CommonFunctions.ShowErrorMessage(E.Message, jalmerexRES.SettingsConflict, 3000);
                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);
            }
        }

        /// <summary>
        /// True disables the page's cmdSave button, false enables it.
        /// </summary>
        private void RefreshButtonState(bool disable)
        {
            ((Button)Context.CurrentPage.FindByName("cmdSave")).IsEnabled = !disable;
        }

        /// <summary>
        /// Starts a blank profile: a fixed profile name, empty user name and password, and a new
        /// ProfileID taken from the current DateTime ticks, saved at once without the checks that
        /// SaveSettings runs.
        /// </summary>
        private async Task NewProfile()
        {
            ProfileName = "Neues Profil";
            UserName = string.Empty;
            UserPassword = string.Empty;
            App.Settings.UserName = UserName;
            App.Settings.ProfileName = ProfileName;
            App.Settings.Password = UserPassword;
            App.Settings.ProfileID = System.DateTime.Now.Ticks.ToString();
            App.Settings.Save();
        }

        /// <summary>
        /// Writes to the page's entry controls, not to the properties, and saves nothing;
        /// SaveSettings must still be run to store these values.
        /// </summary>
        private async Task SetDemoData()
        {
            ((Entry)Context.CurrentPage.FindByName("txtServer")).Text = "cloud1.demo-server.example";
            ((Entry)Context.CurrentPage.FindByName("txtServerPort")).Text = "443";
            ((Entry)Context.CurrentPage.FindByName("txtInstance")).Text = "demo";
            ((Entry)Context.CurrentPage.FindByName("txtDatabase")).Text = "wfUser_DEMO_ZM";
            ((Entry)Context.CurrentPage.FindByName("txtUserName")).Text = "demouser";
            ((Entry)Context.CurrentPage.FindByName("txtPassword")).Text = "<demo-password>";
        }
        #endregion Private Methods
    }
}
