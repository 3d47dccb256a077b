/*
 * Shows a list of commissioning orders through a view model that the constructor creates and
 * binds, then attaches toolbar buttons to its action, picture-sync and, on some setups,
 * barcode-scan commands. Selection and scroll events from the collection view go to base-page
 * helpers, and the OnCurrentScroll override asks the view model for more data when the visible
 * item is the list's last.
 */
using System;
using System.Threading.Tasks;
using Infrastructure;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Commissioning;
using elleDor.Resources;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningOrdersPage : BaseContentPage
    {
        CommissioningOrdersViewModel vm;

        public CommissioningOrdersPage()
        {
            InternalTitle = jalmerexRES.CommissioningOrders;
            // UWP displays the header text above the title bar! Therefore the page title is only set under windows.
            if (CommonFunctions.IsWindows())
            {
                Title = InternalTitle;
            }
            // Define and set header page icon
            IconImageSource = "stockmove.png";
            InitializeComponent();
            // The view model must be assigned here, before the toolbar items below read its
            // commands.
            BindingContext = vm = new CommissioningOrdersViewModel(
                Get<IApp>(),
                Get<IPageInteractionContext>(),
                autoClose: true);
            // The lambda does nothing; tapping runs the bound Command instead.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Action, "newitem.png", () => { }) { Command = vm.ActionMenuCommand });
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { }) { Command = vm.SendPicturesCommand });
            // The barcode button appears only when the setting does not hide it and the app is not
            // running on Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
            }
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // The base helper gets the item type to handle the selected row.
            await OnCollectionViewSelected(sender, e, typeof(CommissionOrderVO));
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Before any orders are loaded there is nothing to page, so it reports false.
            if (vm.CommissioningOrders == null)
            {
                return false;
            }
            // Only when ItemIsLast holds for the item at LastVisibleItemIndex is more data awaited
            // and true returned; any other position returns false.
            if (vm.CommissioningOrders.ItemIsLast(vm.CommissioningOrders[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }
    }
}
