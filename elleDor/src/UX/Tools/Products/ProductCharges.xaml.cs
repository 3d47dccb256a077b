/*
 * Shows the charges for a product, variant and warehouse and lets the user pick them, through a
 * ProductChargesViewModel that Init creates and sets as binding context. Tapping a row and ticking
 * its checkbox both go through one selection handler, which stores the charge on the view model
 * before acting on it. A QA-blocked charge that is not yet checked is only applied after an
 * OK/Cancel prompt, and only when the row was tapped. Applying a charge caps or forces its
 * quantity, hands it to the view model, updates the open quantity and refreshes button state.
 * Reaching the last loaded item triggers loading more data.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using elleDor.Resources;
using elleDor.Services.VO.Tools.Products;
using elleDor.Services.Results.Tools.Products;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Views.Tools.Products;
using Infrastructure;
using System.Linq;

namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]  
    public partial class ProductChargesPage : BaseContentPage
    {
        /// <summary>
        /// Hides the base member with new so every handler works with the typed view model assigned
        /// in Init.
        /// </summary>
        private new ProductChargesViewModel vm;

        /// <summary>
        /// Quantity given by the caller; 0 means DoSetCharge applies no cap unless forcing is on.
        /// </summary>
        private decimal _quantity = 0;
        /// <summary>
        /// When true, DoSetCharge overwrites each applied charge's quantity with _quantity, even
        /// when that is 0.
        /// </summary>
        private bool _forceSetQuantity = false;  
        /// <summary>
        /// True for row taps and false for checkbox changes; it is passed to vm.SetCharge and
        /// decides whether a blocked charge gets the prompt.
        /// </summary>
        private bool _setValue = false;

        public ProductChargesPage()
        {
            // Starts with zero IDs and quantity and no preselected charges.
            Init(0, 0, 0, 0, null);
        }

        public ProductChargesPage(int productID, int variantID, int warehouseID, decimal quantity, ProductChargesList currSelectedCharges,
                                    BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string stockUnit = "", string referenceEntity = "", int referenceEntityDataID = 0, bool forceSetQuantity = false)
        {
            Init(productID, variantID, warehouseID, quantity, currSelectedCharges, PageNavigateTo, PageNavigateFrom, stockUnit, referenceEntity, referenceEntityDataID, forceSetQuantity);
        }

        private void Init(int productID, int variantID, int warehouseID, decimal quantity, ProductChargesList currSelectedCharges, 
                            BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string stockUnit = "", 
                            string referenceEntity = "", int referenceEntityDataID = 0, bool forceSetQuantity = false)
        {        
            if (CommonFunctions.IsWindows())
                Title = "Chargen";
            IconImageSource = "overview.png";

            _PageNavigateFrom = PageNavigateFrom;
            _PageNavigateTo = PageNavigateTo;
            _quantity = quantity;
            _forceSetQuantity = forceSetQuantity;

            InitializeComponent();

            // The view model is built after InitializeComponent, so the XAML binds to it only from
            // here on.
            BindingContext = vm = new ProductChargesViewModel(Get<IApp>(), Get<IPageInteractionContext>(), productID, variantID, warehouseID, quantity, false, stockUnit, referenceEntity, referenceEntityDataID);

            // The toolbar item's own action is empty; scanning runs through the bound ScanBarCode
            // command.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
            // Preselected charges replace the view model's selection only when the caller passed
            // some.
            if (currSelectedCharges != null)
            {                
                vm.SelectedCharges = currSelectedCharges;
            }                
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            ProductChargeVO currCharge = null;
            // When called from CheckBox_CheckedChanged, e is null; the sender test fails first, so
            // e is never read on that path.
            if (sender is CollectionView && vm != null && e.CurrentSelection.FirstOrDefault() is ProductChargeVO)
                currCharge = (ProductChargeVO)e.CurrentSelection.FirstOrDefault();

            _setValue = true;
            if (sender is CheckBox)
            {
                currCharge = (ProductChargeVO)(((CheckBox)sender).BindingContext);
                _setValue = false;
            }

            if (currCharge != null)
            {
                // The current charge is kept on the view model because the prompt's parameterless
                // commands act on it later.
                vm.CurrChargePosID       = currCharge.ChargePosID;
                vm.CurrCharge            = currCharge;
                
                // For a checkbox change this returns silently; for a row tap the prompt fills $1
                // with the charge number and $2 with the block state.
                if (currCharge.esbQABlock && !currCharge.IsChecked)
                {
                    if (!_setValue)
                        return;
                    await vm._CommonFunctions.ShowConfirmMessage(
                                                                jalmerexRES.ChargedBlockedSelectText.gsReplace("$1", currCharge.ChargeNumber).gsReplace("$2", currCharge.QABlockStateDesc),
                                                                jalmerexRES.ChargeBlocked,
                                                                0,
                                                                new Command(DoSetCharge),
                                                                new Command(CancelSetCharge),
                                                                $"{jalmerexRES.OK};red",
                                                                $"{jalmerexRES.Cancel};green");

                    return;
                }
                else
                {
                    // Reached for charges that are not blocked or are already checked.
                    DoSetCharge(currCharge);
                }
            }
        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // A checkbox change goes to the selection handler, which takes its item from the row.
            CollectionView_ItemSelected(sender, null);
        }

        /// <summary>
        /// Runs when the blocked-charge prompt is confirmed.
        /// </summary>
        private void DoSetCharge()
        {            
            DoSetCharge(vm.CurrCharge);
        }

        /// <summary>
        /// Runs when the prompt is cancelled: unticks the charge and clears the current selection.
        /// </summary>
        private void CancelSetCharge()
        {            
            vm.CurrCharge.IsChecked = false;
            vm.CurrChargePosID = 0;
            vm.CurrCharge = null;
        }

        private void DoSetCharge(ProductChargeVO charge)
        {
            // With _quantity 5, a charge of 8 becomes 5 and a charge of 3 stays 3; with _quantity
            // 0 nothing changes unless forcing is on.
            if ((_quantity > 0 && charge.Quantity > _quantity) || _forceSetQuantity)
            {
                charge.Quantity = _quantity;
            }

            vm.SetCharge(charge, _setValue);

            // The open quantity follows the charge's final quantity after capping.
            UpdateOpenQuantity(charge.Quantity);

            vm.RefreshButtonState();
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        /// <summary>
        /// Returns true only when the last visible item is the last loaded one and more data was
        /// requested.
        /// </summary>
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.Charges == null)
                return false;

            if (vm.Charges.ItemIsLast(vm.Charges[LastVisibleItemIndex]))
            {   
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
        
        private void DecQuantity(object sender, EventArgs e)
        {            
            if (e == null)
                return;
            
            // The new value is computed from the text in txtQuantity, not from the stored
            // quantity, then copied to the open quantity.
            vm.CurrCharge.Quantity = DataTypeFunctions.IncrementNumber(txtQuantity.Text, 0, true);            
            UpdateOpenQuantity(vm.CurrCharge.Quantity);
                
            CommonFunctions.Vibrate();
        }
        
        private void IncQuantity(object sender, EventArgs e)
        {           
            if (e == null)
                return;

            vm.CurrCharge.Quantity = DataTypeFunctions.IncrementNumber(txtQuantity.Text);
            UpdateOpenQuantity(vm.CurrCharge.Quantity);

            CommonFunctions.Vibrate();
        }

        /// <summary>
        /// The open quantity shown by the view model is set only through here.
        /// </summary>
        private void UpdateOpenQuantity(decimal NewQuantity)
        {
            vm.CQuantity = NewQuantity;
        }
    }
}
