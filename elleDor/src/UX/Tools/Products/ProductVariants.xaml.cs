/*
 * Code-behind for a page that lists a product's variants for a warehouse and lets the user select
 * them. A ProductVariantsViewModel holds the list, paging, search and selection, and taps,
 * checkbox changes, item appearance and search completion are forwarded to it. When the page
 * disappears, the selected variants become its result and are handed back to the calling page.
 */
using elleDor.Classes.Tools;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Tools.Products;
using elleDor.Views.Tools.Products;

using Infrastructure;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Products
{
    public partial class ProductVariantsPage : BaseContentPage
    {
        private ProductVariantsViewModel vm;

        public ProductVariantsPage(int productid, int variantid, int warehouseID, bool onlyOneVariant, ProductVariantsList currentSelectedVariants, BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null)
        {
            this.Title = "Varianten";
            this.IconImageSource = "certificate.png";
            // The binding context is set before InitializeComponent runs, so the elements the XAML
            // builds inherit this view model.
            this.BindingContext = vm = new ProductVariantsViewModel(Get<Interfaces.IApp>(), Get<IPageInteractionContext>(), productid, variantid, warehouseID, onlyOneVariant);

            _PageNavigateFrom = PageNavigateFrom;
            _PageNavigateTo = PageNavigateTo;

            if (!App.Current.Settings.HideBarcode)
                if (!CommonFunctions.IsWindows())
                {
                    // Tapping runs the view model's ScanBarCode command; the action delegate
                    // itself does nothing.
                    this.ToolbarItems.Add(new ToolbarItem(elleDor.Resources.jalmerexRES.Barcode, "barcode.png", () => { }, ToolbarItemOrder.Default, 0) { Command = vm.ScanBarCode });
                }

            vm.SelectedVariants = currentSelectedVariants;

            // PageResult starts as the incoming selection, so it has a value before the page
            // disappears.
            PageResult = vm.SelectedVariants;

            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            // On leaving, the result is replaced by whatever is now selected in the view model's
            // list.
            PageResult = vm.Variants.selectedVariants();

            if (_PageNavigateFrom != null)
                _PageNavigateFrom.PageResult = PageResult;

            base.OnDisappearing();
        }

        private void ListViewItemTappedHandler(object sender, ItemTappedEventArgs e)
        {
            ProductVariantVO tappedItem = null;

            if (sender is ListView)
            {
                if (e.Item == null)
                    return;
                if (e.Item is ProductVariantVO)
                    tappedItem = (ProductVariantVO)e.Item;
            }

            bool isManual = true;
            // For a checkbox sender, the item comes from its binding context and the change is not
            // manual; the event args are then null, but the ListView branch above never reads
            // them.
            var checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                tappedItem = (ProductVariantVO)checkBox.BindingContext;
                isManual = false;
            }

            if (tappedItem != null)
            {
                vm.SetVariant(tappedItem, isManual);
                vm.CurrVariantID = tappedItem.VariantID;
                vm.CurrVariant = tappedItem;
                vm.RefreshButtonState();
            }
        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // A checkbox change goes to the tap handler, which takes its item from the cell.
            ListViewItemTappedHandler(sender, null);
        }

        private void ListViewItemAppearingHandler(object sender, ItemVisibilityEventArgs e)
        {
            if (sender is ListView)
            {
                if (vm.Variants == null)
                    return;
                // Reaching the last loaded item fetches the next page, so the list grows as the
                // user scrolls.
                if (vm.Variants.ItemIsLast((ProductVariantVO)e.Item))
                    vm.LoadMoreData();
            }
        }

        private void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void SearchTextCompletedHandler(object sender, System.EventArgs e)
        {
            vm.DoSearch();
        }
    }
}
