/*
 * Shows one commissioning order and its positions, backed by CommissioningOrderViewModel. The
 * constructor titles the page from the order, builds the view model and adds toolbar buttons whose
 * commands come from it. Selection and scroll events go to the base page's handlers, which call
 * OnCurrentScroll back so that reaching the last loaded position makes the view model load more.
 */
using elleDor.Services.VO.Commissioning;
using elleDor.Views.Commissioning;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static elleDor.Services.VO.Commissioning.CommissionOrderVO;
using elleDor.Classes.Tools;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningOrderPage : Infrastructure.BaseContentPage
    {
        CommissioningOrderViewModel vm;
        public CommissioningOrderPage(CommissionOrderVO co)
        {
            this.Title = co.CommissioningOrderNumber + " - " + co.CommissioningTypeDesc;

            InitializeComponent();
            InitializeLayout();
            // The view model must exist before the toolbar items below, because each button takes
            // its Command from vm.
            this.BindingContext = vm = new CommissioningOrderViewModel(Get<elleDor.Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), co);
            ToolbarItem tbiAddNew = new ToolbarItem(elleDor.Resources.jalmerexRES.Action, "newitem.png", () => { }, ToolbarItemOrder.Primary, 0);
            tbiAddNew.Command = vm.AddNewProductCommand;
            // Only inbound order types (goods, repair, returns and rework) get the add-new button;
            // any other type gets none.
            switch (co.CommissioningType)
            {
                case (int)CommissioningTypes.Goods_In:                
                case (int)CommissioningTypes.Repair_In:
                case (int)CommissioningTypes.Returns_In:
                case (int)CommissioningTypes.Rework_In:
                    ToolbarItems.Add(tbiAddNew);
                    break;
            }
            // The scan button is added only when the settings do not hide barcodes and the app is
            // not running on Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItem tbiOpenCamera = new ToolbarItem(elleDor.Resources.jalmerexRES.Barcode, "barcode.png", () => { }, ToolbarItemOrder.Primary, 0);
                tbiOpenCamera.Command = vm.ScanBarCode;
                ToolbarItems.Add(tbiOpenCamera);
            }
            ToolbarItem tbiOptions = new ToolbarItem(elleDor.Resources.jalmerexRES.Options, "options.png", () => { }, ToolbarItemOrder.Primary, 0);
            tbiOptions.Command = vm.ActionMenuCommand;
            ToolbarItems.Add(tbiOptions);
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // CommissionOrderPosVO is passed as the item type that the base selection handler
            // works with.
            await OnCollectionViewSelected(sender, e, typeof(CommissionOrderPosVO));
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        /// <summary>
        /// Returns true only after loading more data, when the last visible item is the list's last
        /// item; returns false when no positions are loaded yet.
        /// </summary>
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.CommissioningOrderPos == null)
                return false;
            if (vm.CommissioningOrderPos.ItemIsLast(vm.CommissioningOrderPos[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            else
                return false;
        }
    }
}
