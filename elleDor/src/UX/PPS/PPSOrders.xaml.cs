/*
 * Code-behind for a page that shows a paged list of production orders. The constructor builds the
 * view model, binds it, and adds toolbar items whose taps run the view model's commands. Selection
 * and scroll events go to base-page helpers. OnCurrentScroll asks the view model for the next page
 * once the last item is visible.
 */
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.PPS;
using elleDor.Views.PPS;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.PPS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPSOrdersPage : BaseContentPage
    {
        #region Properties

        PPSOrdersViewModel vm;

        #endregion

        #region Constructors

        public PPSOrdersPage()
        {
            Title = jalmerexRES.Production;
            InitializeComponent();

            // The view model must exist before the toolbar items are built, because their commands
            // are read from it.
            BindingContext = vm = new PPSOrdersViewModel(Get<IApp>(), Get<IPageInteractionContext>());

            // The empty lambda does nothing; the assigned Command handles the tap.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => {}) { Command = vm.SendPicturesCommand });

            // The barcode button is added only when settings do not hide it and the app is not
            // running on Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => {}) { Command = vm.ScanBarCode });
            }

            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Options, "options.png", () => { }) { Command = vm.ActionMenuCommand });
        }

        #endregion

        #region CollectionView Methods

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        
        {
            // The order item type is passed along to the shared base handler.
            await OnCollectionViewSelected(sender, e, typeof(PPSOrderVO));
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
           OnCollectionViewScrolled(sender, e);
        }

        #endregion

        #region Page Methods

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // A null list yields false; otherwise LastVisibleItemIndex must be a valid index into
            // PPSOrders.
            if (vm.PPSOrders == null)
                return false;
            else if (vm.PPSOrders.ItemIsLast(vm.PPSOrders[LastVisibleItemIndex]))
            {
                // Virtualisiere die ItemsCollection lietet man direkt eine
                // neue Seite
                await vm.LoadMoreData();
                // True means another page was requested; in every other case the method returns
                // false.
                return true;
            }
            else
                return false;
        }

        #endregion

    }
}
