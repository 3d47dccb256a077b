/*
 * Paged, searchable warehouse list, built like the task list. LoadSearchData restarts at page 1,
 * LoadMoreData fetches the next page, and LoadData requests one page and appends WarehouseVO
 * items, with IsProgressActive keeping loads from overlapping. A product ID above zero is sent
 * with the request and turns on ShowProductStock for each item. The opening page's search state is
 * wrapped into XML and sent with every request.
 */
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.UX.Base;
using elleDor.Classes.Tools;
using elleDor.Common.Infrastructure;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Resources;
using elleDor.Services;
using elleDor.Services.VO.Tools;
using elleDor.Services.VO;
using elleDor.Services.Results.Tools;
using Infrastructure;

namespace elleDor.Views.Tools.Warehouses
{
    public class WarehousesViewModel : BaseViewModel
    {
        #region Fields
        private string _addClause;
        private bool _autoClose;
        /// <summary>
        /// Passed to GetWarehouses unchanged; only values above zero turn on ShowProductStock.
        /// </summary>
        private int _productID;
        private bool _hasProductID;
        private WarehousesList _wares;
        // Search state of the page that opened this list: its serialised record, its context
        // name and the field the warehouse is looked up for.
        public string pageParamsXML;
        public string searchContext;
        public string currentSearchContextElement;
        #endregion Fields

        #region Properties
        public WarehousesList Warehouses
        {
            get { return _wares; }
            set { SetValue(ref _wares, value); }
        }

        /// <summary>
        /// The opening page's search state sent to the server as AddParams; empty when the page
        /// set no search context.
        /// </summary>
        private string currentPageParams => searchContext.IsNoE() ? "" :
            "<SearchContext>" + searchContext + "</SearchContext>" +
            "<SearchContextElement>" + currentSearchContextElement + "</SearchContextElement>" +
            "<PageParams>" + pageParamsXML + "</PageParams>";
        #endregion Properties

        #region Lifecycle

        /// <summary>
        /// autoClose defaults to true, so a single result is selected at once unless the caller
        /// passes false. Warehouses is not created here; LoadSearchData creates it when the page
        /// appears.
        /// </summary>
        public WarehousesViewModel(IApp app, IPageInteractionContext context, string search, string addClause, bool autoClose = true, int productID = 0) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);

            Initialize(context.CurrentPage);
            _addClause = addClause;
            _autoClose = autoClose;
            _productID = productID;
            _hasProductID = _productID > 0;
            SearchText = search;

            sortTarget = "Warehouses";
            // One sort option: label to the field name used as sort order.
            sortTypes = new Dictionary<string, string> {
                { jalmerexRES.WarehousesSortWarehouseDesc, "WarehouseDesc" },
            };

            filterTarget = "Warehouses";
            filterTypes = new Dictionary<string, string> {
                { jalmerexRES.WarehousesFilterAllWarehouses, "AllWarehouses" },
                { jalmerexRES.WarehousesFilterWarehouses, "Warehouses" },
                { jalmerexRES.WarehousesFilterDevice, "WarehouseDevice" },
                { jalmerexRES.WarehousesFilterMedia, "WarehouseMedia" }
            };
        }
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        /// <summary>
        /// Each appearing restarts the search, so returning to the page reloads from page 1.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadSearchData();
        }

        #endregion Lifecycle

        #region Private Methods
        
        /// <summary>
        /// forceReload is not read. Returns at once while another load runs.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive)
                return;
            IsProgressActive = true;
            try
            {
                // Without a connection nothing is requested and no error is shown.
                if (CommonFunctions.IsInternetConnected())
                {
                    bool autocontinue = false;
                    // Arguments in order: search text, page, "*" and "" as further parameters, the
                    // extra clause, false, the search-state XML from currentPageParams and the
                    // product ID.
                    ServiceResult<WarehousesList> result = await WebServiceClient.ExecuteRequestForResult<WarehousesList>(
                                WebServiceRequest.GetWarehouses(SearchText, currentPage, "*", "", _addClause, false, currentPageParams, _productID));
                    if (result.ResultCode != 0)
                        throw new Exception(result.ErrorMessage);
                    // Only an empty list is replaced and takes the server's total count; later
                    // pages append to it.
                    if (Warehouses.RecordCount == 0)
                        Warehouses = new WarehousesList { RecordCount = result.RecordCount };
                    // Exactly one record with _autoClose true selects that record in lstWarehouses
                    // once.
                    autocontinue = result.RecordCount == 1 && _autoClose;
                    foreach (WarehouseVO w in result.ServiceMessage)
                    {
                        if (autocontinue)
                        {
                            ((CollectionView)Context.CurrentPage.FindByName("lstWarehouses")).SelectedItem = w;
                            autocontinue = false;
                        }
                        // Set on every item, so ShowProductStock follows the product ID for all
                        // loaded items.
                        w.ShowProductStock = _productID > 0;
                        Warehouses.Add(w);
                    }
                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                }
            }
            catch (Exception E)
            {
                await _CommonFunctions.ShowErrorMessage(E.Message);
            }
            // Reset after the catch, so a failed load still frees the guard.
            IsProgressActive = false;
        }
        
        public async Task LoadMoreData()
        {
            if (IsProgressActive)
                return;
            // Example: with 15 loaded the page goes from 1 to 2, and if the count stays at 15 it
            // returns to 1.
            int loaded = Warehouses.Count;
            currentPage++;
            await LoadData(false);
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Warehouses.Count == loaded) currentPage--;
        }
        
        public async Task LoadSearchData()
        {
            if (IsProgressActive)
                return;
            // Restarts from page 1 with a new empty list; this also creates the list on the first
            // appearing.
            currentPage = 1;
            Warehouses = new WarehousesList();
            await LoadData(false);
        }

        #endregion Private Methods
    }
}
