/*
 * Lets the user pick product variants from a paged, searchable list and then close the page.
 * LoadData fetches one page of variants for the product, variant, warehouse and search text. Any
 * variant already in SelectedVariants comes back pre-checked. LoadSearchData restarts at page 1
 * with an empty list, and LoadMoreData appends the next page. SetVariant toggles a variant's check
 * mark. SetVariants enforces the single-variant limit before closing, and ResetVariants clears all
 * checks and closes. Loading is guarded by IsProgressActive, so overlapping requests are dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using elleDor.Services;
using elleDor.Classes.Tools;
using Infrastructure;
using elleDor.Services.VO.Tools.Products;
using elleDor.Services.VO;
using elleDor.Services.Results.Tools.Products;
using elleDor.Interfaces;

namespace elleDor.Views.Tools.Products
{
    public class ProductVariantsViewModel : BaseViewModel
    {
        private ProductVariantsList _variant;
        /// <summary>
        /// Backing field for SelectedVariants. It holds the variants that were chosen before the
        /// page opened and are marked as checked while loading.
        /// </summary>
        private ProductVariantsList _sserial;

        public ProductVariantsList Variants
        {
            get
            {
                return _variant;
            }
            set { SetValue(ref _variant, value); }
        }

        public ProductVariantsList SelectedVariants
        {
            get
            {
                return _sserial;
            }
            set { SetValue(ref _sserial, value); }
        }

        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int WarehouseID { get; set; }

        /// <summary>
        /// When true, SetVariants refuses to close the page while more than one variant is checked.
        /// </summary>
        private bool OnlyOneVariant { get; set; }

        public int CurrVariantID { get; set; }

        public ProductVariantVO CurrVariant { get; set; }

        public ICommand SetVariantsCommand { get; }
        public ICommand CancelVariantsCommand { get; }


        public ProductVariantsViewModel(
            IApp app, IPageInteractionContext context,
            int productid, int variantid, int warehouseID, bool onlyOneVariant)
            : base(app, context)
        {
            WebServiceClient = App.Services.GetService<IWebServiceClient>();

            ProductID = productid;
            VariantID = variantid;
            WarehouseID = warehouseID;
            OnlyOneVariant = onlyOneVariant;

            SelectedVariants = new ProductVariantsList();

            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SetVariantsCommand = new AsyncCommand(SetVariants);
            CancelVariantsCommand = new AsyncCommand(ResetVariants);

            Initialize(context.CurrentPage);

            // Sort and filter options both target the Variants collection. Each dictionary maps a
            // German label shown to the user to the key for that option.
            sortTarget = "Variants";
            sortTypes = new Dictionary<String, String>
            {
                {"Variante", "VariantDesc" }
            };

            filterTarget = "Variants";
            filterTypes = new Dictionary<String, String>
            {
                {"Alle Varianten", "AllVariants" },
                {"Bestand", "StockVariants" },
            };

        }


        /// <summary>
        /// Counts the checked entries through selectedVariants(). With OnlyOneVariant set, two or
        /// more checked entries show an error and keep the page open. Otherwise the page closes and
        /// leaves the checks in Variants for the caller to read.
        /// </summary>
        private async Task SetVariants()
        {
            if (OnlyOneVariant && Variants.selectedVariants().Count > 1)
            {
                await _CommonFunctions.ShowErrorMessage("Bitte markieren Sie maximal eine Variante!");
                return;
            }
            else
            {
                await CloseCurrentPage();
            }
        }

        private async Task ResetVariants()
        {
            // Clears every check mark before closing, so cancelling leaves nothing selected.
            Variants.unselectVariants();

            await CloseCurrentPage();
            return;
        }


        /// <summary>
        /// Sets the selected Variant in the variant list.
        /// </summary>
        /// <param name="variant"></param>
        public void SetVariant(ProductVariantVO variant, bool setValue = true)
        {
            CurrVariant = variant;

            foreach (ProductVariantVO _variant in Variants)
            {
                if (_variant.VariantID == variant.VariantID)
                {
                    if (setValue)
                        _variant.IsChecked = !_variant.IsChecked;
                }
            }


        }


        /// <summary>
        /// Schaltet den Button Jetzt übernehmen an oder aus, je nachdem, ob eine Variante ausgewählt wurde.
        /// </summary>
        public void RefreshButtonState()
        {
            // The confirm button is enabled only for a CurrVariantID above 0.
            bool buttonOn = CurrVariantID > 0;
            var btnCommit = (Button)Context.CurrentPage.FindByName("cmdConfirm");

            btnCommit.IsEnabled = buttonOn;
        }


        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadSearchData();
        }


        /// <summary>
        /// The early return keeps currentPage unchanged while a load is already running.
        /// </summary>
        public async Task LoadMoreData()
        {
            if (IsProgressActive)
                return;

            int loaded = Variants.Count;
            currentPage += 1;

            await LoadData(false);
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Variants.Count == loaded) currentPage--;

        }

        public async Task LoadSearchData()
        {
            // A fresh list has RecordCount 0, so the next LoadData replaces it with one carrying
            // the server's total.
            currentPage = 1;

            Variants = new ProductVariantsList();
            await LoadData(false);
        }

        /// <summary>
        /// Runs a new search for the text in the search entry, which is bound to SearchText.
        /// </summary>
        public async void DoSearch()
        {
            await LoadSearchData();
        }


        /// <summary>
        /// Returns silently when no internet connection is reported, and Variants stays as it was.
        /// Errors are shown in a dialog. IsProgressActive is cleared on every path after the guard,
        /// so later loads can run.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive)
                return;

            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    var service = await WebServiceClient
                        .ExecuteRequestForResult<ProductVariantsList>
                        (WebServiceRequest.GetProductVariants(
                               ProductID, VariantID, SearchText, currentPage, WarehouseID, true));

                    if (service.ResultCode != 0)
                        throw new Exception(service.ErrorMessage);

                    if (Variants.RecordCount == 0)
                        Variants = new ProductVariantsList { RecordCount = service.RecordCount };

                    SetFilterSortColor(service.CurrentSetFilter, service.CurrentSetOrderBy);

                    foreach (ProductVariantVO _Variant in service.ServiceMessage)
                    {
                        // Pre-checks each loaded variant whose VariantID appears in
                        // SelectedVariants. For example, if variant 7 was selected earlier, it
                        // comes back with IsChecked true on whatever page it appears.
                        if (SelectedVariants != null)
                        {
                            foreach (ProductVariantVO vo in SelectedVariants)
                            {
                                if (vo.VariantID == _Variant.VariantID)
                                    _Variant.IsChecked = true;
                            }
                        }

                        Variants.Add(_Variant);
                    }
                    SetFilterSortColor(service.CurrentSetFilter, service.CurrentSetOrderBy);
                }
            }
            catch (Exception lException)
            {
                await _CommonFunctions.ShowErrorMessage(lException.Message, "");
            }

            IsProgressActive = false;
        }
    }
}
