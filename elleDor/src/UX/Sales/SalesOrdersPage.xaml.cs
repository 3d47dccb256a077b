/*
 * Lists sales orders, either all of them or only those of one referenced record, and loads further
 * pages while the user scrolls. Both constructors run Init, which sets the title and icon, builds
 * the XAML, makes the view model the binding context and adds toolbar buttons bound to its
 * commands. Selection and scroll events go to the base page's handlers. OnCurrentScroll overrides
 * the base page's hook and asks the view model for the next page.
 */
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Sales;
using elleDor.Views.Sales;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Sales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesOrdersPage : BaseContentPage
    {
        private SalesOrdersViewModel vm;

        public SalesOrdersPage()
        {
            // An empty reference entity and ID 0 are the values used when no record restricts the
            // list.
            Init("", 0);
        }

        /// <summary>
        /// Only the orders of one record, e.g. ("Addresses", addressID) on the address page.
        /// </summary>
        public SalesOrdersPage(string refEntity, int refEntityID)
        {
            Init(refEntity, refEntityID);
        }

        private void Init(string refEntity, int refEntityID)
        {
            Title = jalmerexRES.Sales;
            IconImageSource = "sales.png";

            // The XAML is built before the binding context is set, so its bindings resolve against
            // the view model once it is assigned.
            InitializeComponent();

            BindingContext = vm = new SalesOrdersViewModel(Get<IApp>(), Get<IPageInteractionContext>(), refEntity, refEntityID);

            // The item's own action is empty, so a tap runs only the view model's command.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { }) { Command = vm.SendPicturesCommand });

            // The barcode button is left out when the settings hide barcodes or the app runs on
            // Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            await OnCollectionViewSelected(sender, e, typeof(SalesOrderVO));
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Before the first load there is no list, so no further page is requested.
            if (vm.SalesOrders == null)
                return false;

            // The next page is loaded once the last visible row is the last loaded order.
            if (vm.SalesOrders.ItemIsLast(vm.SalesOrders[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                // True reports that a further page was loaded.
                return true;
            }

            return false;
        }
    }
}
