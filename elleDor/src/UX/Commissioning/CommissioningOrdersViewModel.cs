/*
 * Lists commissioning orders page by page from the web service, and opens or creates them. The
 * constructor wires up the commands and builds the action, sort and filter menus. Their keys come
 * back through OnViewModelActionChanged and OnViewModelSortedChanged. LoadSearchData restarts at
 * page 1 with an empty list, and LoadMoreData appends the next page. Both go through LoadData,
 * which uses IsProgressActive as a lock so that only one request runs at a time. Creating an order
 * from a target stock first opens an entity search; the chosen ID returns when the page reappears
 * and reaches CommissioningOrderCreate through the commissionOption and commissionOptionIntegerID
 * fields.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.VO.Commissioning;
using elleDor.Views;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace elleDor.UX.Commissioning
{
    public class CommissioningOrdersViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the last action key chosen from the action menu. CommissioningOrderCreate sends it
        /// to the server, so it has to be set before that call.
        /// </summary>
        public string commissionOption;
        /// <summary>
        /// The warehouse or product ID picked in the entity search. CommissioningOrderCreate sends
        /// it along with commissionOption, and it is only assigned on return from that search.
        /// </summary>
        public int commissionOptionIntegerID;
        private bool _autoClose;
        private CommissionOrderList _commorders;

        public CommissionOrderList CommissioningOrders

        {
            get => _commorders;
            set => SetValue(ref _commorders, value);
        }

        public CommissioningOrdersViewModel(IApp app, IPageInteractionContext context, bool autoClose) :
            base(app, context)
        {
            
            SearchCommand=new AsyncCommand(LoadSearchData);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);

            Initialize(context.CurrentPage);
            
            _autoClose = true;

            WebServiceClient = App.Services.GetService<IWebServiceClient>();

            actionTitle = jalmerexRES.CommissioningOrderActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "CommissioningOrderActions";
            // Keys are the localized menu texts and values are the action keys that
            // OnViewModelActionChanged switches on; the new-order entry is always present.
            actionTypes =
                new System.Collections.Generic.Dictionary<string, string>
                    {{jalmerexRES.CommissioningOrderNew, "CommissioningOrderNew"}};
            
            // The two target-stock actions are offered only when the WWS8 edition is present.
            if (HasEdition("WWS8"))
            {
                actionTypes.Add(jalmerexRES.CommissioningOrderTargetStockProduct, "ProductStockTargetStocks");
                actionTypes.Add(jalmerexRES.CommissioningOrderTargetStockWarehouse, "WarehouseStockTargetStocks");
            }

            sortTarget = "CommissioningOrders";
            sortTypes = new System.Collections.Generic.Dictionary<string, string>
            {
                {jalmerexRES.CommissioningOrdersSortCreationDate, "CreationDate"},
                {jalmerexRES.CommissioningOrdersSortPriority, "Priority"}
            };

            // The filter and sort keys go to the server. The filter and order that the server
            // reports as active come back in LoadData and are passed to SetFilterSortColor.
            filterTarget = "CommissioningOrders";
            filterTypes = new System.Collections.Generic.Dictionary<string, string>
            {
                {jalmerexRES.CommissioningOrdersFilterMyCommissioningOrders, "MyCommissioningOrders"},
                {jalmerexRES.CommissioningOrdersFilterSalesCommissioningOrders, "SalesCommissioningOrders"},
                {jalmerexRES.CommissioningOrdersFilterPurchaseCommissioningOrders, "PurchaseCommissioningOrders"},
                {jalmerexRES.CommissioningOrdersFilterPPSCommissioningOrders, "PPSCommissioningOrders"},
                {jalmerexRES.CommissioningOrdersFilterPPSCommissionCommissioningOrders, "PPSCommissionCommissioningOrders"},
                {jalmerexRES.CommissioningOrdersFilterStockCommissioningOrders, "StockCommissioningOrders"},
                {jalmerexRES.CommissioningOrdersFilterAllCommissioningOrders, "AllCommissioningOrders"}
            };
            
        }
        
        public System.Windows.Input.ICommand Loadd { get; }

        /// <summary>
        /// Runs each time the page shows. A pending entity search is handled first; otherwise the
        /// list loads once, unless init is set.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            // Return from search of source record
            if (EntitySearchInteraction())
            {
                // Only the two searches started in OnViewModelActionChanged are handled here. A
                // result from any other search falls through to the normal load path.
                if (returnFromSearchElementName == "WarehouseStockTargetStockID" || returnFromSearchElementName == "ProductStockTargetStockID")
                {

                    commissionOptionIntegerID = DataTypeFunctions.CInt(searchLastFound);

                    // An ID of 0 or below creates no order, and the search state is reset in
                    // either case before returning.
                    if (commissionOptionIntegerID > 0 ) await this.CommissioningOrderCreate();
                    


                    EntitySearchResetInteraction();
                    return;
                }

            }

            if (init) return;

            // LoadData sets loadOnce even after a failed load, so returning to the page does not
            // reload the list.
            if (!loadOnce) await LoadSearchData();

        }

        /// <summary>
        /// A new sort order restarts from page 1 with an empty list.
        /// </summary>
        public async override System.Threading.Tasks.Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public async override System.Threading.Tasks.Task OnViewModelActionChanged(string properyName = null)
        {
            this.commissionOption = properyName;

            // Any other key does nothing. For the two target-stock keys this method only starts a
            // search and returns; the order is created later, in CurrentPageOnAppearing, once the
            // ID comes back.
            switch (commissionOption)
            {
                case ("CommissioningOrderNew"):
                case ("ProductStockTargetStocks"):
                case ("WarehouseStockTargetStocks"):

                    if (commissionOption == "WarehouseStockTargetStocks")
                    {
                        // The clause limits the search to warehouses that have rows in
                        // tdStockTargetStocks. The element name passed here is the one
                        // CurrentPageOnAppearing checks on return.
                        await this.GetEntityValue("Warehouses", "WarehouseStockTargetStockID", null, "",
                        StockFunctions.GetWarehouseClause("w.WarehouseID IN (SELECT x.WarehouseID FROM tdStockTargetStocks x)", 0, 0, ""),
                        true);

                        this.IsProgressActive = false;
                        return;
                    }
                    if (commissionOption == "ProductStockTargetStocks")
                    {
                        // Same pattern for products, limited to those in tdStockTargetStocks and
                        // prefixed with the #NoVariants# marker.
                        await this.GetEntityValue("Products", "ProductStockTargetStockID", null, "",
                        "#NoVariants#" + "p.ProductID IN (SELECT x.ProductID FROM tdStockTargetStocks x)",
                        true);

                        this.IsProgressActive = false;
                        return;
                    }

                    // The plain new-order key creates the order at once, using
                    // commissionOptionIntegerID with whatever value it currently holds.
                    await this.CommissioningOrderCreate();
                    break;
            }
        }

        private async System.Threading.Tasks.Task SendPictures()
        {
            MediaFunctions mediaFunctions = new MediaFunctions();
            // Pictures are sent under the esbCommissioningOrderPos target for the current page.
            await mediaFunctions.SendPictures(WebServiceClient, Context.CurrentPage, "esbCommissioningOrderPos");
        }

        public async System.Threading.Tasks.Task CommissioningOrderCreate()
        {

            this.ProgressNotificationText = jalmerexRES.CommissioningOrderBeingProcessing + " " + jalmerexRES.PleaseWait;
            this.IsProgressActive = true;

            try
            {
                // Without a connection, no order is created and no message is shown.
                if (CommonFunctions.IsInternetConnected())
                {
                  

                    var commFunctions = new CommissioningFunctions(WebServiceClient, this.Context);
                    // The server receives the action key and the picked ID, and the returned order
                    // is opened straight away.
                    var commorder = await commFunctions.CommissioningOrderCreate(this.commissionOption, this.commissionOptionIntegerID);


                    // Show the commissioning order...
                    await commFunctions.OpenCommissioningOrder(commorder, null);
                }
                // Cleared without a connection too, so later loads are not blocked.
                this.IsProgressActive = false;
            }

            catch (System.Exception ex)
            {
                // Clearing the flag before the error dialog ensures that LoadData's
                // IsProgressActive guard is not left blocking later loads.
                this.IsProgressActive = false;
                await this._CommonFunctions.ShowErrorMessage(ex.Message);
            }

        }

        public async override System.Threading.Tasks.Task OnOpenDetailPage(object comm)
        {
            try
            {
                // The type comparison is exact, so only a CommissionOrderVO itself opens the
                // detail page; derived types and any other items are ignored.
                if (comm.GetType() == typeof(CommissionOrderVO))
                    await Context.Navigation.PushAsync(new CommissioningOrderPage((CommissionOrderVO)comm));
            }
            catch (System.Exception ex)
            {
                await this._CommonFunctions.ShowErrorMessage(ex.Message);
            }

        }

        

        public async System.Threading.Tasks.Task LoadData(bool forceReload = false)
        {
            // IsProgressActive acts as a lock shared with CommissioningOrderCreate, LoadMoreData
            // and LoadSearchData. A call made while any of them is busy returns without loading.
            if (IsProgressActive) return;


            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    bool autoselect = false;

                    var serviceResult =
                        await WebServiceClient.ExecuteRequestForResult<CommissionOrderList>(
                            WebServiceRequest.GetCommissioningOrders(this.SearchText, this.currentPage));

                    if (serviceResult.ResultCode != 0)
                        throw new System.Exception(serviceResult.ErrorMessage);
                    
                    // On a fresh list from LoadSearchData, the list is replaced by one that
                    // carries the server's total RecordCount. When a later page is appended, the
                    // existing list and its count are kept.
                    if (this.CommissioningOrders.RecordCount == 0)
                    {
                        this.CommissioningOrders = new CommissionOrderList()
                        {
                            RecordCount = serviceResult.RecordCount
                        };
                    }

                    // Auto-select applies only when the server reports exactly one record, for
                    // example a scanned code that matches one order. The flag is dropped after the
                    // first item, so at most one item is selected.
                    autoselect = serviceResult.RecordCount == 1 && _autoClose;

                    foreach (CommissionOrderVO commorder in serviceResult.ServiceMessage)
                    {
                        if (autoselect)
                        {
                            // The list control is looked up by name on the current page. The scan
                            // record ID from the result is copied onto the order before it is
                            // selected.
                            CollectionView _collectionView = this.Context.CurrentPage.FindByName<CollectionView>("lstCommissioningOrders");
                            commorder.CurrentScanRecordID = serviceResult.CurrentScanRecordID;
                            _collectionView.SelectedItem = commorder; ;
                            autoselect = false;
                        }

                        this.CommissioningOrders.Add(commorder);
                    }

                    this.SetFilterSortColor(serviceResult.CurrentSetFilter, serviceResult.CurrentSetOrderBy);

                }

                // The search text is cleared after every attempt, even without a connection, so
                // the next request is sent without it.
                SearchText = string.Empty;
            }
            catch (System.Exception ex)
            {
                await this._CommonFunctions.ShowErrorMessage(ex.Message);

            }

            // These lines run after both success and failure, so the lock is always released.
            loadOnce = true;
            IsProgressActive = false;

        }

        public async System.Threading.Tasks.Task LoadMoreData()
        {
            if (IsProgressActive) return;

            // Example: with 20 orders loaded and currentPage at 1, page 2 is requested. If the
            // count is still 20 afterwards, currentPage returns to 1.
            int loaded = this.CommissioningOrders.Count;
            this.currentPage++;
            await this.LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (this.CommissioningOrders.Count == loaded) this.currentPage--;
        }

        public async System.Threading.Tasks.Task LoadSearchData()
        {
            if (IsProgressActive) return;

            // Resetting the page and the list makes LoadData treat this as a fresh list and take
            // the server's RecordCount.
            this.currentPage = 1;
            this.CommissioningOrders = new CommissionOrderList();

            await this.LoadData();
        }

    }
}
