/*
 * Lets the user pick charges of a product, variant and warehouse from a paged server list with
 * search, sort, filter and an action menu for creating or editing a charge. SetCharge toggles a
 * charge, adds it to SelectedCharges and keeps SelectedCount as the sum of the checked quantities.
 * LoadData matches incoming charges against a selection made beforehand, or else takes the
 * server's checked ones, and checks a charge by itself when it is the only one. SetCharges hands
 * the selection back through the application property "SelectedCharges" and the PageResult of the
 * pages, then closes; ResetCharges closes with an empty selection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Tools.Products;
using elleDor.UX.Tools.Products;
using Infrastructure;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace elleDor.Views.Tools.Products
{
    public class ProductChargesViewModel : BaseViewModel
    {
        /// <summary>
        /// The filter values passed to GetProductCharges on every load.
        /// </summary>
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int WarehouseID { get; set; }
        public string StockUnit { get; set; }
        public string ReferenceEntity { get; set; }
        public int ReferenceEntityDataID { get; set; }
        /// <summary>
        /// Starts as the requested amount and is overwritten by the sum of server-checked charges
        /// when LoadData rebuilds the selection.
        /// </summary>
        public decimal Quantity { get; set; }
        public bool OnlyStock { get; set; }
        /// <summary>
        /// While this is 0 or less, RefreshButtonState keeps the quantity and confirm controls
        /// disabled.
        /// </summary>
        public int CurrChargePosID { get; set; }
        private ProductChargesList _charges;

        /// <summary>
        /// The charges listed on the page; RecordCount holds the server's total, and further pages
        /// are appended to this list.
        /// </summary>
        public ProductChargesList Charges
        {
            get => _charges;
            set => SetValue(ref _charges, value);
        }

        private ProductChargesList _scharges;

        /// <summary>
        /// The charges chosen so far; if filled before a load, LoadData keeps them and ignores the
        /// server's checked flags.
        /// </summary>
        public ProductChargesList SelectedCharges
        {
            get => _scharges;
            set => SetValue(ref _scharges, value);
        }

        public ProductChargesViewModel(IApp app, IPageInteractionContext context, int productID, int variantID, int warehouseID, decimal quantity, bool onlyStock, string stockUnit = "", string referenceEntity = "", int referenceEntityDataID = 0) : base(app, context)
        {
            // Review Commands
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);

            SetChargesCommand = new AsyncCommand(SetCharges);
            CancelChargesCommand = new AsyncCommand(ResetCharges);
            // Editing a charge reuses the base action menu command.
            EditChargeCommand = ActionMenuCommand;

            // Created before any load so that LoadData and SetCharge can add to it.
            SelectedCharges = new ProductChargesList();
            Initialize(context.CurrentPage);
            ProductID = productID;
            VariantID = variantID;
            WarehouseID = warehouseID;
            StockUnit = stockUnit;
            Quantity = quantity;
            ReferenceEntity = referenceEntity;
            ReferenceEntityDataID = referenceEntityDataID;
            // Keeps the CQuantity backing value equal to the requested quantity until it is set.
            _quantity = Quantity;
            OnlyStock = onlyStock;

            // For Sorting
            sortTarget = "Charges";
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductChargesSortChargeNumber, "ChargeNumber"},
                {jalmerexRES.ProductChargesSortChargeDescription, "ChargeDescription"},
                {jalmerexRES.ProductChargesSortChargeName, "ChargeName"},
                {jalmerexRES.ProductChargesSortCreationDate, "CreationDate"},
                {jalmerexRES.ProductChargesSortProductionDate, "ProductionDate"},
                {jalmerexRES.ProductChargesSortExpirationDate, "ExpirationDate"}
            };

            // For Filtering
            filterTarget = "Charges";
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductChargesFilterAllCharges, "AllCharges"},
                {jalmerexRES.ProductChargesFilterStockCharges, "StockCharges"},
                {jalmerexRES.ProductChargesFilterExpired, "Expired"},
                {jalmerexRES.ProductChargesFilterExpiredStock, "ExpiredStock"},
            };

            // For Actions
            actionTitle = jalmerexRES.ProductChargesActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "ChargeActions";
            actionTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductChargesActionChargeNew, "ChargeNew"},
                { jalmerexRES.ProductChargesActionChargeEdit, "ChargeEdit"}
            };
        }

        /// <summary>
        /// A new sort order restarts from the first page with an empty list.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            // ChargeNew, or having no current charge, starts a new charge for this product and
            // variant with all three dates set to now; any other action edits CurrCharge.
            if (CurrCharge == null || properyName == "ChargeNew")
            {
                CurrCharge = new ProductChargeVO
                {
                    ProductID = ProductID, VariantID = VariantID, CreationDate = DateTime.Now,
                    ProductionDate = DateTime.Now, ExpirationDate = DateTime.Now
                };
            }

            await Context.Navigation.PushAsync(new ProductChargePage(CurrCharge));
        }
        public ProductChargeVO CurrCharge { get; set; }

        private decimal _quantity;
        /// <summary>
        /// A set takes effect only when the value differs and a current charge exists, and it is
        /// written through to that charge's Quantity; otherwise it is ignored and no change is
        /// raised.
        /// </summary>
        public decimal CQuantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (_quantity != value && CurrCharge != null)
                {
                    CurrCharge.Quantity = value;
                    _quantity = value;
                    OnPropertyChanged(nameof(CQuantity));
                }
            }
        }

        private decimal _selectedCount;

        /// <summary>
        /// The sum of the quantities of checked charges; for example, checking charges of 2 and 3
        /// gives 5, and unchecking the 2 leaves 3.
        /// </summary>
        public decimal SelectedCount
        {
            get
            {
                return _selectedCount;
            }
            set
            {
                _selectedCount = value;
                OnPropertyChanged(nameof(SelectedCount));
            }
        }

        public ICommand SetChargesCommand { get; }
        public ICommand EditChargeCommand { get; }
        public ICommand CancelChargesCommand { get; }

        /// <summary>
        /// Closes with an empty selection; the application property "SelectedCharges" is not
        /// written here.
        /// </summary>
        private async Task ResetCharges()
        {
            SelectedCharges = new ProductChargesList();
            await CloseCurrentPage();
        }
        private async Task SetCharges()
        {
            // Setzen wir die gewählten Charge ins Application-Object, nur so kommen wir wieder zurück, da keine 
            // direkte Referenz auf die vorhergehende Page existiert.
            CommonFunctions.SetApplicationCurrentProperty("SelectedCharges", SelectedCharges);
            // Pages that read the picker's result, or a calling page, get the charges as PageResult.
            CurrentPage.PageResult = SelectedCharges;
            if (CurrentPage._PageNavigateTo != null)
                CurrentPage._PageNavigateTo.PageResult = SelectedCharges;
            await CloseCurrentPage();
        }

        /// <summary>
        /// Makes charge current and, when setValue is true, toggles the listed charge with the same
        /// ChargePosID and adds or subtracts its quantity from SelectedCount; with setValue false
        /// it only becomes current.
        /// </summary>
        public void SetCharge(ProductChargeVO charge, bool setValue = true)
        {
            CurrCharge = charge;

            // Ermittle um welche Charge es sich handelt
            foreach (var vo in Charges)
            {
                // Matching is by ChargePosID, so the listed object is changed even when charge is
                // a different instance.
                if (vo.ChargePosID == charge.ChargePosID)
                {
                    if (setValue)
                    {
                        vo.IsChecked = !vo.IsChecked;
                        if (vo.IsChecked)
                        {
                            SelectedCount = SelectedCount + vo.Quantity;
                            // Unchecking lowers the count but leaves the charge in
                            // SelectedCharges, so checking it again does not add it twice.
                            if (!SelectedCharges.Contains(vo))
                                SelectedCharges.Add(vo);
                        }
                        else
                        {
                            SelectedCount = SelectedCount - vo.Quantity;
                        }
                    }
                }
            }
        }

        public void RefreshButtonState()
        {
            // The quantity controls and confirm are enabled only for a positive CurrChargePosID.
            var on = CurrChargePosID > 0;

            NameScopeExtensions.FindByName<Entry>(Context.CurrentPage, "txtQuantity").IsEnabled = on;
            NameScopeExtensions.FindByName<Button>(Context.CurrentPage, "cmdDecQuantity").IsEnabled = on;
            NameScopeExtensions.FindByName<Button>(Context.CurrentPage, "cmdIncQuantity").IsEnabled = on;
            NameScopeExtensions.FindByName<Button>(Context.CurrentPage, "cmdConfirm").IsEnabled = on;
        }

        /// <summary>
        /// Every appearance reloads from the first page and discards any pages already appended.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadSearchData();
        }

        public async Task LoadData(bool forceReload = false)
        {
            // Ignored while another load runs; LoadMoreData and LoadSearchData make the same check
            // before changing the page or the list.
            if (IsProgressActive)
                return;

            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // currentPage selects which page of results the server returns, and SearchText
                    // narrows them.
                    var request = WebServiceRequest.GetProductCharges(ProductID, VariantID, SearchText, 
                        currentPage, WarehouseID, OnlyStock, StockUnit, ReferenceEntity, ReferenceEntityDataID);
                    var results = await WebServiceClient
                        .ExecuteRequestForResult<ProductChargesList>(request);
                    if (results.ResultCode != 0)
                        throw new Exception(results.ErrorMessage);

                    // An empty list, as LoadSearchData leaves it, is replaced by one carrying the
                    // server's total; later pages keep the existing list and append to it.
                    if (Charges.RecordCount == 0)
                        Charges = new ProductChargesList { RecordCount = results.RecordCount };

                    // With exactly one charge in total, that charge is made current and checked
                    // automatically.
                    var setvalue = Charges.RecordCount == 1;
                    // Decided once for the page, since the loop below adds to SelectedCharges.
                    var preselected = SelectedCharges.Count > 0;
                    foreach (var vo in results.ServiceMessage)
                    {
                        if (preselected)
                        {
                            //wir haben bereits gewählte Chargen vorgeladen, ermitteln wir ob diese noch auf der Seite vorkommen
                            foreach (var selectedVo in SelectedCharges)
                            {
                                if (selectedVo.ChargePosID == vo.ChargePosID)
                                {
                                    // A preselected charge found on this page is shown checked
                                    // with the quantity chosen earlier instead of the server's.
                                    vo.IsChecked = true;
                                    vo.Quantity = selectedVo.Quantity;
                                }
                            }
                        }
                        else
                        {
                            //hiermit ersetzen wir die übergebenen Liste und zeigen direkt die ausgewählten Charges an
                            if (vo.IsChecked)
                                SelectedCharges.Add(vo);
                        }

                        // Appended before SetCharge below, which looks the charge up in Charges.
                        Charges.Add(vo);
                        if (setvalue)
                        {
                            // One already checked stays so; the charge only becomes current.
                            SetCharge(vo, !vo.IsChecked);
                        }
                    }

                    // When no selection came in and no lone charge was counted above, the
                    // selection, count and requested quantity are rebuilt from charges the server
                    // already marked as checked.
                    if (!preselected && SelectedCount == 0)
                    {
                        // For example, with no preselection, server-checked charges of 2 and 3
                        // give SelectedCount 5 and Quantity 5; Contains keeps charges added in the
                        // loop above from appearing twice.
                        foreach (var vo in Charges)
                        {
                            if (vo.IsChecked)
                            {
                                if (!SelectedCharges.Contains(vo))
                                    SelectedCharges.Add(vo);
                                SelectedCount = SelectedCount + vo.Quantity;
                                Quantity = SelectedCount;
                            }
                        }
                    }

                    // Marks the filter and sort that the server reports as applied.
                    SetFilterSortColor(results.CurrentSetFilter, results.CurrentSetOrderBy);
                }

                // Runs offline too.
                RefreshButtonState();
            }
            catch (Exception exception)
            {
                // Any failure, including a nonzero ResultCode, shows the message and leaves the
                // list as far as it was loaded.
                await _CommonFunctions.ShowErrorMessage(exception.Message);
            }

            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive)
                return;
            // The count before the load, compared below to see whether the next page added
            // anything.
            int loaded = Charges.Count;
            currentPage++;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Charges.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive)
                return;
            currentPage = 1;
            // A new empty list has RecordCount 0, which makes LoadData take the server's total.
            Charges = new ProductChargesList();
            await LoadData();
        }
    }
}
