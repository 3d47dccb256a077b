/*
 * Builds the tabbed view for one support case: the base data tab always comes first, then an
 * optional device tab and permission-gated tabs, shown in the order they are added here.
 */
using elleDor.Services.VO.Support;
using elleDor.UX.Devices;
using elleDor.UX.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Support
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportCasePage : TabbedPage
    {
        public SupportCasePage(SupportCaseVO scase, bool devmanag = false)
        {
            // Loads the XAML first, so the title and colours set below override any set there.
            this.InitializeComponent();
            this.Title = scase.CaseNumber + " - " + scase.CaseDesc;
            // Each colour is read from the application resources, so the key must exist and hold a
            // Color for the cast to succeed.
            this.SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            this.BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
            this.Children.Add(new SupportCaseBaseData(scase));

            // Needs both the caller's flag and a positive device id, so an id of zero skips the
            // device tab even when the flag is set.
            if (devmanag && scase.DeviceID > 0)
            {
                this.Children.Add(new DeviceBaseData(null, scase.DeviceID, "SupportCases", scase.CaseID));
            }

            // Each permission only controls its own tab; lacking one drops just that tab.
            if (App.Current.Settings.HasPermission("esbSupport_AppTabCheckLists"))
            {
                // The list pages receive the case id and its completion state together with the
                // "SupportCases" key.
                this.Children.Add(new CheckListPage("SupportCases", scase.CaseID, scase.IsCompleted));
            }

            if (App.Current.Settings.HasPermission("esbSupport_AppTabEmployeeTimes"))
            {
                this.Children.Add(new EmployeeTimesPage("SupportCases", scase.CaseID, scase.IsCompleted));
            }

            if (App.Current.Settings.HasPermission("esbSupport_AppTabMaterialBookings")) 
            {
                this.Children.Add(new MaterialBookingsPage("SupportCases", scase.CaseID, scase.IsCompleted));                
            }

            if (App.Current.Settings.HasPermission("esbSupport_AppTabSupportCaseBookings"))
            {

                this.Children.Add(new SupportCaseBookings(scase));
            }
        }
    }
}
