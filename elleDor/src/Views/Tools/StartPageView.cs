/*
 * Start page view model: GoToSettings pushes a new AppSettingsPage, and each time the page appears
 * while check is true, two server checks run in turn. The first copies terminal users, editions,
 * add-in modules, permissions and background image into App.Settings. The second stores the
 * ClientID returned by the login check. Any failure ends the handler silently, and settings saved
 * before it stay in place.
 */
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Common.Infrastructure;
using System;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Resources;
using elleDor.UX.Base;
using elleDor.UX.Tools;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;
using Infrastructure;

namespace elleDor.Views.Tools
{
    public class StartPageView : BaseViewModel
    {
        public ICommand GoToSettings { get; }
        /// <summary>
        /// When false, the appearing handler returns before contacting the server.
        /// </summary>
        public bool check = true;

        public StartPageView(IApp app, IPageInteractionContext context) : base(app, context)
        {
            GoToSettings = new AsyncCommand(OpenSettings);
            Initialize(Context.CurrentPage);
        }

        private async Task OpenSettings()
        {
            await Context.Navigation.PushAsync(new AppSettingsPage());
        }
        /// <summary>
        /// An async void event handler, so nothing can await it; exceptions must be caught inside.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            try
            {
                if (!check)
                    return;

                ServiceResult<SettingsList> result = await WebServiceClient.ExecuteRequestForResult<SettingsList>(WebServiceRequest.CheckConnection());
                if (DataTypeFunctions.CInt(result.ResultCode) > 0)
                    throw new Exception(result.ErrorMessage);
                if (result.ResultCode < 0)
                    throw new Exception(result.ErrorMessage);

                foreach (SettingsVO s in result.ServiceMessage)
                {
                    this.App.Settings.TerminalUsers = s.TerminalUsers;
                    this.App.Settings.EditionsString = s.Editions;
                    this.App.Settings.AddInModulesString = s.AddInModules;
                    this.App.Settings.PermissionsString = s.Permissions;
                    this.App.Settings.BackgroundImage = s.BackgroundImage;
                    this.App.Settings.Save();
                }

                // Runs only when the first check returned code 0; its string value becomes the
                // ClientID.
                ServiceResult<StringResult> cl = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.CheckConnectionLogIn());
                if (DataTypeFunctions.CInt(cl.ResultCode) > 0)
                    throw new Exception(cl.ErrorMessage);
                if (cl.ResultCode < 0)
                    throw new Exception(cl.ErrorMessage);

                this.App.Settings.ClientID = cl.ServiceMessage.Value;
                this.App.Settings.Save();
            }
            catch (Exception E)
            {
                // The message is discarded, so no error is shown here.
                _ = E.Message;
            }
        }

    }
}
