/*
 * Shows one inventory's positions in a list and lets the user select one and step its counted
 * quantity up or down. The constructor builds the view model and toolbar items. Selecting a
 * position stores it on the view model and writes its balance into txtQuantity, which the view
 * model reads back as CBalanceCount. The plus and minus handlers start from that value. When the
 * base page reports scrolling, OnCurrentScroll asks the view model to load more positions.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Inventory;
using Infrastructure;
using elleDor.Classes.Tools;
using elleDor.Views.Inventory;
using elleDor;
using SkiaSharp;
using elleDor.Services.Results.Inventory;

using static elleDor.Resources.jalmerexRES;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace elleDor.UX.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPage : BaseContentPage
    {
        /// <summary>
        /// Assigned once in the constructor and used by every handler; the quantity handlers also
        /// need vm._invpos, which is set only by a selection.
        /// </summary>
        private InventoryViewModel vm;

        /// <summary>
        /// Public so other code can set it; OnAppearing copies it into the view model each time the
        /// page appears.
        /// </summary>
        public ProductChargesList CurrSelectedCharges { get; set; }

        public ProductSerialNumbersList CurrSelectedSerialNumbers { get; set; }

        public InventoryPage(InventoryVO inv)
        {
            Title = inv.InventoryDesc;

            InitializeComponent();

            // BindingContext and vm refer to the same instance, built from the App and
            // page-interaction services plus the given inventory.
            BindingContext = vm = new InventoryViewModel(Get<elleDor.Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), inv);

            // Barcodescanning
            if ((App.Current.Settings.HideBarcode == false) && (CommonFunctions.IsWindows() == false))
                ToolbarItems.Add(new ToolbarItem(Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });

            // Added after the optional barcode item, so the barcode button comes first when it is
            // shown.
            ToolbarItems.Add(new ToolbarItem(Options, "options.png", () => { }) { Command = vm.ActionMenuCommand });
        }



        // Page Appearing
        protected override void OnAppearing()
        {
            // Assign local copies of selected charges/serial numbers (if any) to inventory VM
            vm.SelectedProductCharges = CurrSelectedCharges;
            vm.SelectedProductSerialNumbers = CurrSelectedSerialNumbers;
        }     
        

        // User selected a single inventory position
        private async void CollectionView_ItemSelected(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            if ((sender is CollectionView) && (vm != null))
            {
                // FirstOrDefault gives null when the selection is cleared, and the next line
                // returns in that case.
                var selInvPos = (InventoryPosVO)e.CurrentSelection.FirstOrDefault();
                if (selInvPos == null) return;
                vm.CurrInventoryPosID = selInvPos.InventoryPosID;                
                // Must be set before UpdateOpenQuantity, which formats with
                // vm._invpos.BaseDecimals.
                vm._invpos = selInvPos;

                // Update open quantity - this will fire data binding
                UpdateOpenQuantity(selInvPos.BalanceCount);

                vm.RefreshButtonState();
            }
        }

        // Event trigger when user scrolls the list
        private void CollectionView_Scrolled(System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        // Special case: used by base view controller to intercept page scrolling (and asynchronously reload more inventory positions, if required)
        public async override Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.InventoryPositions == null) return false;
            // True only when the last visible item is also the last one loaded, so more data is
            // fetched only at the end of the list.
            if (vm.InventoryPositions.ItemIsLast(vm.InventoryPositions[LastVisibleItemIndex]) == true)
            {                
                await vm.LoadMoreData();
                return true;
            }
            else
                return false;
        }


        private void DecQuantity(System.Object sender, System.EventArgs e)
        {
            if (e == null) return;
            // Differs from IncQuantity only by passing true to IncrementNumber.
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CBalanceCount, vm._invpos.BaseDecimals, true));
            CommonFunctions.Vibrate(0);
        }

        private void IncQuantity(System.Object sender, System.EventArgs e)
        {
            if (e == null) return;
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CBalanceCount, vm._invpos.BaseDecimals));
            CommonFunctions.Vibrate(0);
        }

        private void UpdateOpenQuantity(decimal NewQuantity)
        {
            // The view model reads the quantity from this text (CBalanceCount), so this also
            // updates the view model.
            txtQuantity.Text = DataTypeFunctions.gsFormatNumber(NewQuantity, vm._invpos.BaseDecimals);
        }

    }
}
