/*
 * Builds the home tab and chooses its content each time it appears. With no server name configured
 * it blanks the content, clears the view model's check flag and shows a message whose button calls
 * GoToSettings. Content then becomes a custom background image decoded from Base64 settings text
 * or, failing that, a logo picked by theme. The logo is shown only when a server name exists,
 * while a custom image is shown regardless. Any exception is reported by putting its message into
 * the page title.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Resources;
using elleDor.Views.Tools;
using elleDor.Interfaces;
using elleDor.Classes.Tools;
using elleDor.Classes;
using Infrastructure;


namespace elleDor.UX.Tools
{
    public class StartPage : BaseContentPage
    {
        private StartPageView _viewModel;

        public StartPage()
        {
            // The title is set only when CommonFunctions.IsiOS() returns false.
            if (!CommonFunctions.IsiOS())
            {
                Title = jalmerexRES.MainMenuStart;
            }
            IconImageSource = "home.png";
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var image = new Image();
            // A new view model is created on every appearance, so its state does not carry over
            // between visits.
            BindingContext = _viewModel = new StartPageView(this.Get<IApp>(), this.Get<IPageInteractionContext>());
            try
            {
                if (string.IsNullOrEmpty(App.Current.Settings.ServerName))
                {
                    var oComm = new CommonFunctions();
                    Content = new Grid();
                    _viewModel.check = false;
                    // The message is queued on the main thread and not awaited, so the code below
                    // runs before it is shown.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await oComm.ShowMessage("info", jalmerexRES.MainEnterSettings, jalmerexRES.MainEnterSettingsTopText, jalmerexRES.MainEnterSettingsButton, "", 0, _viewModel.GoToSettings);
                    });
                }


                // The marker value "--NOLOAD--" is treated like an empty setting and falls through
                // to the logo.
                if (!string.IsNullOrEmpty(App.Current.Settings.BackgroundImage) && App.Current.Settings.BackgroundImage != "--NOLOAD--")
                {
                    string strStream = App.Current.Settings.BackgroundImage;
                    // Invalid Base64 throws here; the catch below then puts the error message into
                    // the title.
                    var Base64Stream = Convert.FromBase64String(strStream);
                    image.Aspect = Aspect.AspectFit;
                    // The factory wraps the same decoded bytes in a fresh MemoryStream each time
                    // the image source asks for one.
                    image.Source = ImageSource.FromStream(() => new MemoryStream(Base64Stream));
                    Content = image;
                }
                else
                {
                    image.Aspect = Aspect.AspectFit;
                    image.Source = ImageResourceExtension.GetImageSource("elleDor_lm.png");
                    if (App.Current.Settings.AppTheme != null)
                    {
                        // Theme names are compared in lower case, so any casing of "dunkel" or
                        // "dunkel kontrast" selects the second logo.
                        switch (App.Current.Settings.AppTheme.ToLower())
                        {
                            case "dunkel":
                            case "dunkel kontrast":
                                image.Source = ImageResourceExtension.GetImageSource("elleDor_dm.png");
                                break;
                            default:
                                break;
                        }
                    }
                    // Without a server name the empty Grid set above stays in place, so the logo
                    // is not shown.
                    if (!string.IsNullOrEmpty(App.Current.Settings.ServerName))
                    {
                        Content = image;
                    }
                }
            }
            catch (Exception x)
            {
                Title = x.Message;
            }
        }
    }
}
