/*
 * Builds a tabbed detail view for one address. The base-data tab always comes first. Devices,
 * support cases, sales orders and purchase orders tabs follow, each added only when its module is
 * enabled in the app settings, in the order of the checks below.
 */
using elleDor.Services.VO.Tools.Addresses;
using elleDor.UX.Devices;
using elleDor.UX.Purchase;
using elleDor.UX.Sales;
using elleDor.UX.Support;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Addresses
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressPage : TabbedPage
    {

        public AddressPage(AddressVO address)
        {
            Title = address.Matchcode;

            InitializeComponent();

            // Each color is cast straight from the application resources, so every key must exist
            // and hold a Color, or the constructor throws.
            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            Children.Add(new AddressBaseDataPage(address));

            // Each module page gets the "Addresses" context and this address's ID; the devices,
            // sales and purchase pages also get a null Title.
            if (App.Current.Settings.HasModule("Dispo")) Children.Add(new DevicesPage("Addresses", address.AddressID) { Title = null });
            if (App.Current.Settings.HasModule("Support")) Children.Add(new SupportCasesPage("Addresses", address.AddressID));
            if (App.Current.Settings.HasModule("FastSale")) Children.Add(new SalesOrdersPage("Addresses", address.AddressID) { Title = null });
            if (App.Current.Settings.HasModule("FastPurch")) Children.Add(new PurchaseOrdersPage("Addresses", address.AddressID) { Title = null });
        }
    }

}
