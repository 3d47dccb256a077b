/*
 * Drives a pick list of a product variant's serial numbers: the user checks entries, and the
 * selection is handed back to the page that opened the list. Loading is paged. LoadSearchData
 * restarts at page one with an empty list, LoadMoreData asks for the next page, and LoadData
 * appends each page while re-checking serial numbers already in SelectedSerialNumbers.
 * SetSerialNumber toggles one item and keeps SelectedCount in step; SetSerialNumbers publishes the
 * selection and closes the page, while ResetSerialNumbers unselects and closes. The action menu
 * opens the single serial number page for a new or the current serial number. When this page
 * appears again, a selection left behind by that page is taken over and the list is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

#pragma warning disable 1998

namespace elleDor.Views.Tools.Products
{
    public class ProductSerialNumbersViewModel : BaseViewModel
    {
        private ProductSerialNumbersList _serial;
        public ProductSerialNumbersList SerialNumbers
        {
            get => _serial;
            set => SetValue(ref _serial, value);
        }
        /// <summary>
        /// Serial numbers the user has checked, kept across reloads and page loads; it starts empty
        /// and is what SetSerialNumbers hands back.
        /// </summary>
        private ProductSerialNumbersList _sserial;
        public ProductSerialNumbersList SelectedSerialNumbers
        {
            get => _sserial;
            set => SetValue(ref _sserial, value);
        }

        /// <summary>
        /// Counts checked items separately from SelectedSerialNumbers.Count, because unchecking an
        /// item lowers this count but leaves the item in that list.
        /// </summary>
        private int _selectedCount;

        public int SelectedCount
        {
            get { return _selectedCount; }
            set
            {
                _selectedCount = value;
                OnPropertyChanged();
            }
        }
        
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public int ReferenceEntityID { get; set; }
        public int ReferencEentityDataID { get; set; }
        public int WarehouseID { get; set; }
        public bool OnlyStock { get; set; }
        public int CurrSerialID { get; set; }
        /// <summary>
        /// The serial number last tapped through SetSerialNumber; OnViewModelActionChanged edits
        /// this one unless a new serial number is asked for.
        /// </summary>
        public ProductSerialNumberVO CurrSerialNumber { get; set; }
        public ICommand SetSerialsCommand { get; }
        public ICommand EditSerialCommand { get; }
        public ICommand CancelSerialsCommand { get; }

        public ProductSerialNumbersViewModel(IApp app, IPageInteractionContext context, int productid, int variantid, 
            int referenceentityID, int referenceentitydataID, bool onlyStock, int warehouseID) : base (app, context)
        {
            ProductID = productid;
            VariantID = variantid;
            ReferenceEntityID = referenceentityID;
            ReferencEentityDataID = referenceentitydataID;
            OnlyStock = onlyStock;
            WarehouseID = warehouseID;
            SelectedSerialNumbers = new ProductSerialNumbersList();
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            // The edit command reuses the base view model's action menu, whose entries are the
            // actionTypes set up below.
            EditSerialCommand = ActionMenuCommand;
            SetSerialsCommand= new AsyncCommand(SetSerialNumbers);
            CancelSerialsCommand= new AsyncCommand(ResetSerialNumbers);
            Initialize(context.CurrentPage);
            
            sortTarget = "SerialNumbers";
            // Keys are localized labels from jalmerexRES and values the keys the chosen entry
            // stands for; two labels that translate to the same text would make these initializers
            // throw an ArgumentException.
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductSerialNumbersSortNumber, "SerialNumber"},
                {jalmerexRES.ProductSerialNumbersSortSerialID, "SerialID"}
            };

            filterTarget = "SerialNumbers";
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductSerialNumbersFilterAllSerialNumbers, "AllSerialNumbers"},
                {jalmerexRES.ProductSerialNumbersFilterStock, "StockSerialNumbers"}
            };
	        
            actionTitle = jalmerexRES.ProductSerialNumbersActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "SerialNumberActions";
            // These values must stay equal to the string OnViewModelActionChanged compares
            // against: only "SerialNumberNew" forces a new serial number, and any other value
            // edits CurrSerialNumber.
            actionTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductSerialNumbersActionNewSerialNumber, "SerialNumberNew"},
                {jalmerexRES.ProductSerialNumbersActionEditSerialNumber, "SerialNumberEdit"}
            };
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            // With no serial number tapped yet, even the edit action starts a new one, pre-filled
            // with this view model's ProductID and VariantID.
            if (CurrSerialNumber == null || properyName == "SerialNumberNew")
            {
                CurrSerialNumber = new ProductSerialNumberVO();
                CurrSerialNumber.ProductID = ProductID;
                CurrSerialNumber.VariantID = VariantID;
            }
            // The cast needs the current page to be a ProductSerialNumbersPage; on any other page
            // it throws InvalidCastException.
            await Context.Navigation.PushAsync(new ProductSerialNumberPage(CurrSerialNumber, (ProductSerialNumbersPage)Context.CurrentPage));
        }

        private async Task SetSerialNumbers()
        {
            // The selection is stored under "SelectedSerials", where the calling page's appearing
            // handler reads it; pages that read the picker's result, or a calling page, get it as
            // PageResult.
            CommonFunctions.SetApplicationCurrentProperty("SelectedSerials", SelectedSerialNumbers);
            CurrentPage.PageResult = SelectedSerialNumbers;
            if (CurrentPage._PageNavigateTo != null)
                CurrentPage._PageNavigateTo.PageResult = SelectedSerialNumbers;
            await CloseCurrentPage();
        }

        private async Task ResetSerialNumbers()
        {
            // SelectedSerialNumbers and SelectedCount are not reassigned here, and unlike
            // SetSerialNumbers no page result is set before closing.
            SerialNumbers.unselectSerialNumbers();
            await CloseCurrentPage();

        }

        public void SetSerialNumber(ProductSerialNumberVO serial, bool setValue = true)
        {
            CurrSerialNumber = serial;
            // Matches by SerialID, not by reference, so every loaded item with that ID is toggled.
            // Example: with SelectedCount 2, tapping an unchecked item checks it, raises the count
            // to 3 and appends it; tapping it again unchecks it and brings the count back to 2,
            // while it stays in SelectedSerialNumbers with IsChecked false. With setValue false
            // only CurrSerialNumber changes.
            foreach (var ss in SerialNumbers)
            {
                if (ss.SerialID == serial.SerialID)
                {
                    if (setValue)
                    {
                        ss.IsChecked = !ss.IsChecked;
                        if (ss.IsChecked)
                        {
                            // A checked item is appended to SelectedSerialNumbers once; checking it
                            // again after unchecking does not add it twice.
                            SelectedCount = SelectedCount + 1;
                            if (!SelectedSerialNumbers.Contains(ss))
                                SelectedSerialNumbers.Add(ss);
                        }
                        else
                        {
                            SelectedCount = SelectedCount - 1;
                        }
                    }
                }
            }
        }

        public void RefreshButtonState()
        {
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Serial numbers just created on the serial number page take the place of the current
            // selection, checked, but only when they have the exact list type.
            object obj = CommonFunctions.GetApplicationCurrentProperty("SelectedSerialNumbers");
            if (obj != null)
            {
                if (obj.GetType() == typeof(ProductSerialNumbersList))
                {
                    SelectedSerialNumbers = (ProductSerialNumbersList)obj;
                    foreach (var sn in SelectedSerialNumbers)
                        sn.IsChecked = true;
                    SelectedCount = SelectedSerialNumbers.Count;
                }
                // The property is cleared whether or not its type matched, so a value left behind
                // is applied at most once.
                CommonFunctions.ResetApplicationCurrentProperty("SelectedSerialNumbers");
            }
            
            // Reloading from page one afterwards lets LoadData re-check the loaded items against
            // the selection just taken over.
            await LoadSearchData();
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;

            int loaded = SerialNumbers.Count;
            currentPage++;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (SerialNumbers.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            // The busy check comes first, so a search started during a load is dropped instead of
            // emptying the list mid-load.
            currentPage = 1;
            SerialNumbers = new ProductSerialNumbersList();
            await LoadData();
        }

        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive) return;

            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // Sends the search text, page number, warehouse, stock-only flag and reference
                    // entity IDs; each call fetches a single page.
                    var runResult = await WebServiceClient.ExecuteRequestForResult<ProductSerialNumbersList>(WebServiceRequest.GetProductSerialNumbers(ProductID, VariantID, 
                        SearchText, currentPage, WarehouseID, OnlyStock, "", ReferenceEntityID, ReferencEentityDataID));

                    if (runResult.ResultCode != 0)
                        throw new Exception(runResult.ErrorMessage);
                    
                    // A list whose RecordCount is still 0, such as the empty one from
                    // LoadSearchData, is replaced by one carrying the server's total; later pages
                    // are appended to that list.
                    if (SerialNumbers.RecordCount == 0)
                        SerialNumbers= new ProductSerialNumbersList {RecordCount = runResult.RecordCount};
                    SetFilterSortColor(runResult.CurrentSetFilter, runResult.CurrentSetOrderBy);
                    foreach (ProductSerialNumberVO proj in runResult.ServiceMessage)
                    {
                        // A serial number chosen before shows as checked; the loaded item takes
                        // its place in the selection.
                        var chosen = SelectedSerialNumbers.FirstOrDefault(x => x.SerialID == proj.SerialID && x.IsChecked);
                        if (chosen != null)
                        {
                            proj.IsChecked = true;
                            // Swapping in the loaded instance makes both lists hold the same
                            // object, so an IsChecked change made through SetSerialNumber shows in
                            // both. Unchecked entries in the selection are not matched above and
                            // stay as they were.
                            SelectedSerialNumbers[SelectedSerialNumbers.IndexOf(chosen)] = proj;
                        }
                        SerialNumbers.Add(proj);
                    }
                    
                    SetFilterSortColor(runResult.CurrentSetFilter, runResult.CurrentSetOrderBy);
                }
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
            // Reached on success, offline and after a shown error alike, releasing the busy flag
            // for the next load.
            IsProgressActive = false;
        }
    }
}
