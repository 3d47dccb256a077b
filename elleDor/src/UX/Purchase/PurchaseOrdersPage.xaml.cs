/*
 * Lists purchase orders, optionally for one referenced entity. Both constructors go through Init,
 * which sets up the view model and the toolbar. Selection and scrolling are forwarded to the base
 * page's handlers. The next page of orders is loaded once the last loaded row comes into view.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infrastructure;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Purchase;
using elleDor.Views.Purchase;

namespace elleDor.UX.Purchase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrdersPage : BaseContentPage
    {
        private PurchaseOrdersViewModel vm;

        public PurchaseOrdersPage()
        {
            // Without a reference, the view model gets an empty entity name and ID 0.
            Init("", 0);
        }

        public PurchaseOrdersPage(string refEntity, int refEntityID)
        {
            Init(refEntity, refEntityID);
        }

        private void Init(string refEntity, int refEntityID)
        {
            Title = jalmerexRES.Purchase;
            IconImageSource = "purchase.png";

            InitializeComponent();

            // Get<IApp>() returns the running App, and Get<IPageInteractionContext>() returns this
            // page.
            BindingContext = vm = new PurchaseOrdersViewModel(Get<IApp>(), Get<IPageInteractionContext>(), refEntity, refEntityID);

            // The toolbar item's own action is empty, so a tap runs only the bound Command.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { }) { Command = vm.SendPicturesCommand });

            // The barcode button appears only when the settings do not hide it and the app is not
            // running on UWP.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
            }
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // The base handler opens a detail page only when the selected item is a
            // PurchaseOrderVO.
            await OnCollectionViewSelected(sender, e, typeof(PurchaseOrderVO));
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        /// <summary>
        /// LastVisibleItemIndex indexes vm.PurchaseOrders directly, so it must lie within the
        /// loaded list.
        /// </summary>
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Nothing loaded yet, so there is no next page to request.
            if (vm.PurchaseOrders == null)
                return false;

            // The next page is loaded only when the last visible row is the last loaded order.
            if (vm.PurchaseOrders.ItemIsLast(vm.PurchaseOrders[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
    }
}
