/*
 * Tabbed page that colors its bar from application resources, always shows two tabs, adds two more
 * by permission and module, and replaces its title with the selected tab's title.
 */
using elleDor.Resources;
using Infrastructure;
using elleDor.UX.Inventory;
using elleDor.UX.Stock;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockOrders : TabbedPage
    {
        public StockOrders()
        {
            InitializeComponent();

            Title = jalmerexRES.Warehouse;

            // Each key must exist in the application resources and hold a Color, otherwise the
            // indexer or the cast throws.
            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            Children.Add(new CommissioningOrdersPage());
            Children.Add(new InventoriesPage());
            
            if (App.Current.Settings.HasPermission("esbDispo_AppTabStockSessionsShow"))
                Children.Add(new StockSessionsPage());

            if (App.Current.Settings.HasModule("QA"))
                Children.Add(new QAOrdersPage());
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // Every tab must derive from BaseContentPage, or this cast throws when the tab is
            // selected.
            Title = ((BaseContentPage)CurrentPage).InternalTitle;
        }
    }
}
