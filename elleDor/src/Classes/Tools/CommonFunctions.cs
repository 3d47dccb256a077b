using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Resources;
using elleDor.UX.Tools.MessageBoxes;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Mobile;

namespace elleDor.Classes.Tools
{
    /// <summary>
    /// Platform checks, vibration, app-wide values, barcode scanning and the message boxes. A box
    /// is laid over the page of the given context, or else over the page the user sees. Each Show
    /// method returns once the box is shown; a button closes it (or the given milliseconds do),
    /// and OK or Yes runs the box's command.
    /// </summary>
    public class CommonFunctions
    {
        private readonly IPageInteractionContext _context;

        public CommonFunctions()
        {
        }

        public CommonFunctions(IPageInteractionContext context)
        {
            _context = context;
        }

        public static bool IsAndroid() => Device.RuntimePlatform == Device.Android;

        public static bool IsiOS() => Device.RuntimePlatform == Device.iOS;

        public static bool IsWindows() => Device.RuntimePlatform == Device.UWP;

        public static bool IsInternetConnected() => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Without a duration the one from the settings is used; 0 there means no vibration.
        /// </summary>
        public static void Vibrate(int duration = 0)
        {
            if (duration <= 0)
                duration = App.Current.Settings.Vibration;
            if (duration > 0)
                Vibration.Vibrate(duration);
        }

        /// <summary>
        /// Values handed between pages and dialogs live in the application's properties.
        /// </summary>
        public static object GetApplicationCurrentProperty(string key)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) ? value : null;
        }

        public static void SetApplicationCurrentProperty(string key, object value)
        {
            Application.Current.Properties[key] = value;
        }

        public static void ResetApplicationCurrentProperty(string key)
        {
            Application.Current.Properties.Remove(key);
        }

        /// <summary>
        /// Passes a hardware key, by its name, to whoever subscribes to "KeyPressed".
        /// </summary>
        public static void KeyPressed(string key)
        {
            MessagingCenter.Send(Application.Current, "KeyPressed", key);
        }

        /// <summary>
        /// Returns the scanned text, or null when nothing was scanned.
        /// </summary>
        public async Task<string> ScanBarcode(string prompt = null)
        {
            var result = await new MobileBarcodeScanner().Scan();
            return result?.Text;
        }

        public async Task ShowErrorMessage(string message, string title = null, int duration = 0, ICommand command = null)
        {
            await ShowBox(new ErrorBoxView(message, title ?? jalmerexRES.Error), duration, ok => Run(command));
        }

        public async Task ShowInfoMessage(string message, string title = null, int duration = 0)
        {
            await ShowBox(new InfoBoxView(message, title, jalmerexRES.OK), duration, null);
        }

        public async Task ShowWarnMessage(string message, string title = null)
        {
            await ShowBox(new WarningBoxView(message, title), 0, null);
        }

        /// <summary>
        /// Yes runs command, No runs cancelCommand; a picker's choice is kept under its
        /// AutomationId.
        /// </summary>
        public async Task ShowConfirmMessage(string message, string title, int duration = 0, ICommand command = null, ICommand cancelCommand = null,
            string confirmYesMessage = null, string confirmNoMessage = null, Picker picker = null)
        {
            var box = new InfoBoxView(message, title, confirmYesMessage ?? jalmerexRES.Yes, confirmNoMessage ?? jalmerexRES.No, null, picker);
            await ShowBox(box, duration, yes => Run(yes ? command : cancelCommand));
        }

        /// <summary>
        /// The typed text is kept as "InfoViewEntry" for the command.
        /// </summary>
        public async Task ShowInfoWithEntry(string message, string title, int duration, ICommand command, ICommand cancelCommand,
            string placeholder, string entryText = null, Picker picker = null, bool numeric = false)
        {
            var entry = new Entry { StyleId = "InfoViewEntry", Placeholder = placeholder, Text = entryText, Keyboard = numeric ? Keyboard.Numeric : Keyboard.Default };
            var box = new InfoBoxView(message, title, jalmerexRES.OK, jalmerexRES.Cancel, entry, picker);
            await ShowBox(box, duration, ok => Run(ok ? command : cancelCommand));
        }

        public async Task ShowInfoWithPicker(string message, string title, int duration, ICommand command, ICommand cancelCommand, Picker picker)
        {
            var box = new InfoBoxView(message, title, jalmerexRES.OK, jalmerexRES.Cancel, null, picker);
            await ShowBox(box, duration, ok => Run(ok ? command : cancelCommand));
        }

        /// <summary>
        /// Offers the keys; the command gets the value of the chosen one.
        /// </summary>
        public async Task ShowListMessage(string title, string message, Dictionary<string, string> items, ICommand command, bool scrollList = false)
        {
            var box = new ListBoxView(title, message, items, scrollList);
            await ShowBox(box, 0, ok => ok ? Run(command, box.SelectedListItem) : Task.CompletedTask);
        }

        /// <summary>
        /// A message (the only caller shows type "info") whose okText button runs the command.
        /// </summary>
        public async Task ShowMessage(string type, string message, string title, string okText, string cancelText, int duration, ICommand command)
        {
            var box = new InfoBoxView(message, title, okText, cancelText.IsNoE() ? null : cancelText);
            await ShowBox(box, duration, ok => ok ? Run(command) : Task.CompletedTask);
        }

        private async Task ShowBox(OverlayContentView box, int duration, Func<bool, Task> closed)
        {
            var page = _context?.CurrentPage ?? VisiblePage();
            if (page == null)
                return;
            page.AddView(box);
            await box.ShowView(box.BackgroundColor);
            if (duration > 0)
                Device.StartTimer(TimeSpan.FromMilliseconds(duration), () => { box.HideView(); return false; });
            if (closed != null)
                WhenClosed(box, closed);
        }

        /// <summary>
        /// Gives closed the result of the box once it is closed (true for OK or Yes).
        /// </summary>
        private static async void WhenClosed(OverlayContentView box, Func<bool, Task> closed)
        {
            await closed(await box.Closed);
        }

        private static async Task Run(ICommand command, object parameter = null)
        {
            if (command is AsyncCommand asyncCommand)
                await asyncCommand.ExecuteAsync(parameter);
            else
                command?.Execute(parameter);
        }

        /// <summary>
        /// The page on top: the last modal page, else the flyout's detail, down through
        /// navigation and tab pages.
        /// </summary>
        private static BaseContentPage VisiblePage()
        {
            Page page = Application.Current.MainPage;
            page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout: page = flyout.Detail; break;
                    case NavigationPage navigation: page = navigation.CurrentPage; break;
                    case TabbedPage tabs: page = tabs.CurrentPage; break;
                    default: return page as BaseContentPage;
                }
            }
        }
    }
}
