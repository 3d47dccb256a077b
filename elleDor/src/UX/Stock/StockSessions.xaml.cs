/*
 * Shows a page of stock sessions bound to a view model, with toolbar items that run the view
 * model's action-menu and barcode-scan commands. Selection and scroll events go to the base page's
 * helpers, which call OnCurrentScroll with the last visible index; reaching the last loaded item
 * makes the view model load more data.
 */
using System;
using System.Threading.Tasks;
using elleDor.Resources;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using infra = Infrastructure;

namespace elleDor.UX.Stock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockSessionsPage : BaseContentPage
    {
        Views.Stock.StockSessionsViewModel vm;

        public StockSessionsPage()
        {
            InternalTitle = jalmerexRES.StockSession;

            if (Classes.Tools.CommonFunctions.IsWindows())
                base.Title = InternalTitle;

            IconImageSource = "stock.png";
            InitializeComponent();
            // The view model is created here because the toolbar items below take their commands
            // from vm.
            BindingContext = vm = new Views.Stock.StockSessionsViewModel(Get<Interfaces.IApp>(), Get<infra.IPageInteractionContext>());
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Action, "newitem.png", () => { }) { Command = vm.ActionMenuCommand });
            // The barcode item is added only when the setting does not hide it and the platform is
            // not Windows.
            if (!elleDor.App.Current.Settings.HideBarcode && !Classes.Tools.CommonFunctions.IsWindows())
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            await OnCollectionViewSelected(sender, e, typeof(Services.VO.Stock.StockSessionVO));
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Returns false before indexing when no sessions are loaded yet.
            if (vm.StockSessions == null)
                return false;

            // A true result means another page of data was requested for the last visible item.
            if (vm.StockSessions.ItemIsLast(vm.StockSessions[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }
    }
}
