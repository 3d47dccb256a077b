/*
 * Shows a product's serial numbers for selection through a ProductSerialNumbersViewModel built
 * from the constructor arguments and kept in vm. The constructor seeds the view model with any
 * serial numbers already chosen, and list selections are passed on to it. When the last loaded
 * item becomes visible, the page asks the view model to load more.
 */
using elleDor.Classes.Tools;
using elleDor.Services.VO.Tools.Products;
using elleDor.Views.Tools.Products;
using Infrastructure;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductSerialNumbersPage : BaseContentPage
    {
        /// <summary>
        /// Created in the constructor before any handler can run, and used by the selection and
        /// scroll code.
        /// </summary>
        ProductSerialNumbersViewModel vm;

        public ProductSerialNumbersPage(int productid, int variantid, int referenceentityID, int referenceentitydataID, elleDor.Services.Results.Tools.Products.ProductSerialNumbersList currentSelectedSerialNumbers, BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, bool onlyStock = false, int warehouseID = 0)
        {

            if (CommonFunctions.IsWindows())
            {
                Title = "Seriennummern";
            }
            IconImageSource = "certificate.png";
            // The view model must exist before the toolbar item below, because its Command is
            // taken from vm.ScanBarCode.
            BindingContext = vm = new ProductSerialNumbersViewModel(this.Get<elleDor.Interfaces.IApp>(), this.Get<IPageInteractionContext>(), productid, variantid, referenceentityID, referenceentitydataID, onlyStock, warehouseID);
            this._PageNavigateFrom = PageNavigateFrom;
            this._PageNavigateTo = PageNavigateTo;

            // The barcode toolbar item is added only off Windows and only when the HideBarcode
            // setting is off, while the title above is set only on Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItems.Add(
                    new ToolbarItem(elleDor.Resources.jalmerexRES.Barcode, "barcode.png", () =>
                    {
                    }, ToolbarItemOrder.Default, 0) { Command = vm.ScanBarCode }
                );
            }


            if (currentSelectedSerialNumbers != null)
            {
                // Load current selected serial numbers
                vm.SelectedSerialNumbers = currentSelectedSerialNumbers;
                if (currentSelectedSerialNumbers != null)
                {
                    // Keeps the selected counter in step with the preloaded list rather than
                    // starting at zero.
                    vm.SelectedCount = currentSelectedSerialNumbers.selectedQuantity();
                }
            }


            InitializeComponent();
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            ProductSerialNumberVO sn = null;
            // Stays true for a CollectionView sender and is set false only when the sender is a
            // CheckBox.
            bool singleselect = true;

            if (sender is CheckBox)
            {
                sn = ((CheckBox)sender).BindingContext as ProductSerialNumberVO;
                singleselect = false;
            }

            if (sender is CollectionView && vm != null)
            {
                // Only the first item of the current selection is used, and an empty selection
                // yields null, leaving the view model unchanged.
                sn = e.CurrentSelection.FirstOrDefault() as ProductSerialNumberVO;
                if (sn != null)
                {
                    vm.SetSerialNumber(sn, singleselect);
                    vm.CurrSerialID = sn.SerialID;
                    vm.CurrSerialNumber = sn;
                    // Runs after the current serial ID and item are set, so the button state
                    // reflects the new choice.
                    vm.RefreshButtonState();
                }
            }
        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // A checkbox change goes to the selection handler, which takes its item from the row.
            CollectionView_ItemSelected(sender, null);
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        /// <summary>
        /// Returns true only when more data was requested, which happens when ItemIsLast reports
        /// that the item at LastVisibleItemIndex is the last one loaded.
        /// </summary>
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.SerialNumbers is null)
            {
                return false;
            }
            if (vm.SerialNumbers.ItemIsLast(vm.SerialNumbers[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }
    }
}
