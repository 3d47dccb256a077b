/*
 * Drives the page for one commissioning order: it lists the order's positions, adds products to
 * it, and runs order-level actions such as printing, priority, closing, memo text and employee
 * time. Positions are loaded page by page into CommissioningOrderPos. LoadSearchData restarts at
 * page 1 and LoadMoreData asks for the next page; both go through LoadData, and IsProgressActive
 * keeps loads from overlapping. Adding a product takes two steps. AddNewProduct opens a product
 * search, and when the page reappears with the chosen product, CurrentPageOnAppearing stores its
 * IDs and calls DoAddNewProduct. Context-menu choices built in the constructor are dispatched by
 * key in OnViewModelActionChanged, and failures are shown as error messages.
 */
using elleDor.Classes.Tools;
using elleDor.Enums;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.VO;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace elleDor.Views.Commissioning
{
    public class CommissioningOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound list of the order's positions. LoadSearchData replaces it with an empty list, and
        /// LoadData appends each fetched page to it.
        /// </summary>
        private CommissionOrderPosList _commorderpos;
        public CommissionOrderPosList CommissioningOrderPos
        {
            get => _commorderpos;
            set => SetValue(ref _commorderpos, value);
        }

        private IPageInteractionContext _context;

        /// <summary>
        /// The order shown on the page. Its Priority, MemoText and CurrentScanRecordID are changed
        /// locally after the matching server calls succeed or are consumed.
        /// </summary>
        public CommissionOrderVO _commorder { get; }
        public ICommand AddNewProductCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand PrintReferenceCommand { get; }
        public ICommand InfoCommand { get; }
        public ICommand StartEmployeeTimeCommand { get; }
        public ICommand StopEmployeeTimeCommand { get; }

        /// <summary>
        /// CurrentPageOnAppearing sets these from the search result, and DoAddNewProduct reads
        /// them, so they must be set before that call.
        /// </summary>
        public int addNewProductID;
        public int addNewProductVariantID;

        public CommissioningOrderViewModel(IApp app, IPageInteractionContext context, CommissionOrderVO commorder) : base(app, context)
        {
            _commorder = commorder;

            // Initialize runs on the current page before any command or menu dictionary is set up.
            Initialize(context.CurrentPage);

            SearchCommand = new AsyncCommand(LoadSearchData);
            AddNewProductCommand = new AsyncCommand(AddNewProduct);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);

            PrintCommand = new AsyncCommand(Print);
            PrintReferenceCommand = new AsyncCommand(PrintReference);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);
            StartEmployeeTimeCommand = new AsyncCommand(StartEmployeeTime);
            StopEmployeeTimeCommand = new AsyncCommand(StopEmployeeTime);

            // Maps the localized text shown to the user to the sort key sent for the
            // "CommissioningOrderPos" target.
            sortTarget = "CommissioningOrderPos";
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.CommissioningOrderPosSortPosIndex, "PosIndex" },
                { jalmerexRES.CommissioningOrderPosSortProductNumber, "ProductNumber" },
                { jalmerexRES.CommissioningOrderPosSortSourceWarehouse, "SourcewarehouseDesc" },
                { jalmerexRES.CommissioningOrderPosSortTargetWarehouse, "DestinationWarehouseDesc" }
            };

            filterTarget = "CommissioningOrderPos";
            // Maps the localized filter text to the key for all positions, open positions or
            // booked positions.
            filterTypes = new Dictionary<string, string>
            {
                { jalmerexRES.CommissioningOrderPosFilterAllPositions, "AllPositions" },
                { jalmerexRES.CommissioningOrderPosFilterOpenPositions, "OpenPositions" },
                { jalmerexRES.CommissioningOrderPosFilterBookedPositions, "BookedPositions" }
            };

            actionTitle = jalmerexRES.CommissioningOrderActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "CommissioningOrderOptions";
            // The values added here are the keys that OnViewModelActionChanged switches on, so a
            // renamed value also needs a matching case there.
            actionTypes = new Dictionary<string, string>();

            actionTypes.Add(jalmerexRES.PriorityChange, "ChangePriority");
            // The close option is only offered when the user has this permission.
            if (HasPermission("esbDispo_AppAllowCommissionOrderClose"))
            {
                actionTypes.Add(jalmerexRES.Close, "CloseCommissionOrder");
            }

            // Label printing is only offered when the "Label" module is present.
            if (HasModule("Label"))
            {
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            }

            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }

        /// <summary>
        /// Runs the action whose key was chosen from actionTypes. An unknown key does nothing, and
        /// any exception becomes an error message.
        /// </summary>
        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                switch (properyName)
                {
                    case "ChangePriority":
                        await ChangePriority();
                        break;
                    case "CloseCommissionOrder":
                        await CloseCommissioningOrder();
                        break;
                    case "PrintLabel":
                        await PrintEntityLabel("esbCommissioningOrders", _commorder.CommissioningOrderID, _commorder.CommissioningOrderNumber);
                        break;
                    case "NewTask":
                        // Creates a task with empty text, linked to this order through the entity
                        // table name and order ID. The task is only opened if one was returned.
                        var newTask = await _TaskFunctions.TaskCreate("", "esbCommissioningOrders", _commorder.CommissioningOrderID);
                        if (newTask != null)
                        {
                            await _TaskFunctions.OpenTask(newTask);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Runs each time the page appears, including the return from the product search that
        /// AddNewProduct starts.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Reacts only when an entity search is pending and the page's PageVO is exactly a
            // ProductVO. Subclasses of ProductVO do not match.
            if (EntitySearchInteraction() &&
                Context.CurrentPage.PageVO != null &&
                Context.CurrentPage.PageVO.GetType() == typeof(ProductVO))
            {
                var newProduct = (ProductVO)Context.CurrentPage.PageVO;

                addNewProductID = newProduct.ProductID;
                addNewProductVariantID = newProduct.VariantID;
                // A product ID of 0 or less means nothing was chosen, so no position is created.
                if (addNewProductID > 0)
                {
                    await DoAddNewProduct();
                }
                // Resets both interactions so that the same product is not added again the next
                // time the page appears.
                EntitySearchResetInteraction();
                ActionMenuResetInteraction();
            }

            // When init is set, the list is not reloaded.
            if (init)
            {
                return;
            }

            await LoadSearchData();
        }

        /// <summary>
        /// Any change of sort order reloads the list from page 1.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public override async Task OnOpenDetailPage(object commpos)
        {
            try
            {
                // Only an exact CommissionOrderPosVO opens the position page; any other object is
                // ignored. A null argument throws, and the exception is shown as an error.
                if (commpos.GetType() == typeof(CommissionOrderPosVO))
                {
                    await Context.Navigation.PushAsync(new UX.Commissioning.CommissioningOrderPosPage((CommissionOrderPosVO)commpos, _commorder));
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Starts a product search limited by an SQL condition. The chosen product is handled in
        /// CurrentPageOnAppearing, which reads it from the page's PageVO.
        /// </summary>
        private async Task AddNewProduct()
        {
            // Allows only products whose product type has IsStock set to -1.
            var condition = "p.ProductType IN (SELECT x.ProductTypeID FROM tdProductTypes x WHERE x.IsStock=-1)";
            if (_commorder.AddOnlyWarehouseProducts)
            {
                // Also requires stock in a warehouse tied to the current division, whether
                // directly or through the parent or main parent warehouse. $DivisionNr$ is left as
                // a placeholder in the text.
                condition += @" AND p.ProductID IN (SELECT DISTINCT y.ProductID FROM tdStockWarehouses sw JOIN tdStockMain y ON y.StockMainID = sw.StockMainID JOIN tdWarehouses w ON w.WarehouseID = sw.WarehouseID JOIN tdWarehouseDivisions wd ON wd.WarehouseID IN (sw.WarehouseID, w.ParentID, w.MainParentID) AND wd.DivisionID=$DivisionNr$ WHERE pv.VariantID = sw.VariantID)";
            }

            await GetEntityValue("Products", "ProductID", null, "", condition, true);
        }

        public async Task DoAddNewProduct()
        {
            try
            {
                // Asks the server to create a position for the product and variant. The returned
                // value is the new position ID.
                var response = await WebServiceClient.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetCommissioningPosNewProduct(_commorder.CommissioningOrderID, addNewProductID, addNewProductVariantID));

                int commorderposid = response.ServiceMessage.Value;

                // An error is raised only when the result code is nonzero and no ID came back. A
                // nonzero code that still has an ID goes on as a success.
                if (response.ResultCode != 0 && commorderposid == 0)
                {
                    throw new Exception(response.ErrorMessage);
                }

                // A result of 0 with result code 0 ends the method without any further action.
                if (commorderposid > 0)
                {
                    // Reloads the newly created position so that it can be opened or edited.
                    var getresponse = await WebServiceClient.ExecuteRequestForResult<CommissionOrderPosList>(WebServiceRequest.GetCommissioningOrderPos(commorderposid));

                    if (getresponse.ResultCode != 0)
                    {
                        throw new Exception(getresponse.ErrorMessage);
                    }

                    foreach (CommissionOrderPosVO commpos in getresponse.ServiceMessage)
                    {
                        // For PPS order commissions where a request is used instead of a
                        // commission, the user is asked for a quantity before the position opens.
                        // Other orders open the first position directly.
                        if (_commorder.CommissioningType == (int)CommissionOrderVO.CommissioningTypes.lPPSOrderCommissions)
                        {
                            if (_commorder.PPSRequestInsteadCommission)
                            {
                                IsProgressActive = true;

                                // The picker's name "cboProductUnits" is the property key that
                                // SetRequestQuantity later reads to get the chosen unit.
                                var unitspicker = await GetProductUnitPicker("cboProductUnits", commpos.OrderUnit, commpos.ProductID);

                                // The entry starts at "1". Confirming runs SetRequestQuantity for
                                // this position.
                                await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.CommissioningOrderPosOrderQuantity,
                                    jalmerexRES.Quantity,
                                    0,
                                    new AsyncCommand(() => SetRequestQuantity(commpos)),
                                    null,
                                    jalmerexRES.Quantity,
                                    "1",
                                    unitspicker);

                                IsProgressActive = false;
                            }
                            else
                            {
                                await OnOpenDetailPage(commpos);
                                // Only the first returned position is opened.
                                break;
                            }
                        }
                        else
                        {
                            await OnOpenDetailPage(commpos);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        private async Task SetRequestQuantity(CommissionOrderPosVO commpos)
        {
            try
            {
                IsProgressActive = true;

                // Reads the text typed into the dialog and converts it using the resource culture.
                decimal qtyvalue = DataTypeFunctions.CDec(CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"), jalmerexRES.Culture);

                // A quantity of zero is rejected before anything is sent to the server.
                if (qtyvalue == decimal.Zero)
                {
                    throw new Exception(jalmerexRES.EnterQuantity);
                }

                commpos.OrderQuantity = qtyvalue;
                commpos.OrderUnit = ((ProductUnitVO)CommonFunctions.GetApplicationCurrentProperty("cboProductUnits")).UnitName;

                // Sends only the fields named in the semicolon list, taking their values from the
                // position's string form.
                var response = await WebServiceClient.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetCommissioningOrderPos(commpos.CommissioningOrderPosID, "OrderQuantity;OrderUnit", commpos.ToString(true)));

                if (response.ResultCode != 0)
                {
                    throw new Exception(response.ErrorMessage);
                }

                // The position page opens only after the server has accepted the quantity and
                // unit.
                await OnOpenDetailPage(commpos);

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        private async Task ChangePriority()
        {
            // The order of this list matters. Its index equals the stored priority plus one, so -1
            // is Low, 0 is Normal, 1 is High and 2 is Urgend.
            List<string> priorityValues = new List<string>()
            {
                jalmerexRES.PriorityLow,
                jalmerexRES.PriorityNormal,
                jalmerexRES.PriorityHigh,
                jalmerexRES.PriorityUrgend,
            };

            var picPriority = new Picker
            {
                AutomationId = "PriorityPicker",
                ItemsSource = priorityValues,
                SelectedIndex = _commorder.Priority + 1
            };

            string priorityInfo = jalmerexRES.PriorityChooseText;

            // Confirming the picker runs DoChangePriority, which reads the chosen index back.
            await _CommonFunctions.ShowInfoWithPicker(priorityInfo,
                jalmerexRES.PriorityChooseTopText,
                0,
                new AsyncCommand(DoChangePriority),
                null,
                picPriority);

        }

        private async Task DoChangePriority()
        {
            try
            {
                IsProgressActive = true;

                // Reverses the +1 offset, so picker index 0 becomes priority -1.
                int priority = DataTypeFunctions.CInt(CommonFunctions.GetApplicationCurrentProperty("PriorityPickerIndex")) - 1;

                // The label on the page whose background shows the priority.
                Label priorityColor = Context.CurrentPage.FindByName<Label>("lblPriority");

                var priResult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetCommissioningOrderPriority(_commorder.CommissioningOrderID, priority));
                // The request fails with a result code or a warning text.
                if (priResult.ResultCode != 0)
                {
                    throw new Exception(priResult.ErrorMessage);
                }
                if (!string.IsNullOrEmpty(priResult.WarnMessage))
                {
                    throw new Exception(priResult.WarnMessage);
                }

                // The local priority changes only after the server has accepted it, so a failure
                // leaves the order unchanged.
                _commorder.Priority = priority;

                // Each priority from -1 to 2 gets its own background color. Other values leave the
                // label as it was.
                switch (priority)
                {
                    case -1:
                        priorityColor.BackgroundColor = Color.FromHex("#009EE0");
                        break;
                    case 0:
                        priorityColor.BackgroundColor = Color.FromHex("#94E0B3");

                        break;
                    case 1:
                        priorityColor.BackgroundColor = Color.FromHex("#FF9900");
                        break;
                    case 2:
                        priorityColor.BackgroundColor = Color.FromHex("#FF6666");
                        break;
                }

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        private async Task CloseCommissioningOrder()
        {
            // Without a loaded order there is nothing to close.
            if (_commorder == null)
            {
                return;
            }

            // Closing happens only after the user confirms, which runs
            // DoConfirmCommissionOrderClose.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.CommissioningOrderDoYouWantToClose,
                jalmerexRES.CommissioningOrder,
                0,
                new AsyncCommand(DoConfirmCommissionOrderClose),
                null);
        }

        private async Task DoConfirmCommissionOrderClose()
        {
            try
            {
                IsProgressActive = true;

                var response = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetCommissioningOrderClose(_commorder.CommissioningOrderID));

                if (response.ResultCode != 0)
                {
                    throw new Exception(response.ErrorMessage);
                }

                // The progress flag is cleared before the page is closed. After a successful close
                // the page is left rather than reloaded.
                IsProgressActive = false;
                await CloseCurrentPage();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ErrorWhileSavingData + ": " + ex.Message);
                IsProgressActive = false;
            }
        }

        private async Task Print()
        {
            try
            {
                IsProgressActive = true;

                // Without an internet connection no print request is sent and no message is shown,
                // but the search text is still cleared.
                if (CommonFunctions.IsInternetConnected() == true)
                {
                    var response = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetCommissioningOrderPrint(
                            _commorder.CommissioningOrderID.ToString()));
                    if (response.ResultCode != 0)
                    {
                        throw new Exception(response.ErrorMessage);
                    }
                }

                SearchText = string.Empty;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            // Sits outside the try so that the progress flag is cleared on both success and error.
            IsProgressActive = false;
        }

        private async Task PrintReference()
        {
            try
            {
                IsProgressActive = true;

                // Same flow as Print, but it uses the reference-print request.
                if (CommonFunctions.IsInternetConnected() == true)
                {
                    var response = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetCommissioningOrderReferencePrint(
                            _commorder.CommissioningOrderID.ToString()));
                    if (response.ResultCode != 0)
                    {
                        throw new Exception(response.ErrorMessage);
                    }
                }

                SearchText = string.Empty;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            IsProgressActive = false;
        }

        private async Task StartEmployeeTime()
        {
            TimeFunctions TimeFunc = new TimeFunctions(WebServiceClient);

            // true starts time tracking on this order. The list is then reloaded from page 1.
            await TimeFunc.SetEmployeeTime("esbCommissioningOrders", _commorder.CommissioningOrderID.ToString(), true);

            await this.LoadSearchData();
        }
        private async Task StopEmployeeTime()
        {
            TimeFunctions TimeFunc = new TimeFunctions(WebServiceClient);

            // false stops time tracking on this order. The list is then reloaded from page 1.
            await TimeFunc.SetEmployeeTime("esbCommissioningOrders", _commorder.CommissioningOrderID.ToString(), false);

            await this.LoadSearchData();
        }

        private async Task EditMemoText()
        {
            CommonFunctions.Vibrate();
            var memopage = new UX.Tools.MemoTextPage(_commorder.MemoText, "Memotext");
            await Context.Navigation.PushModalAsync(memopage, false);
            // WaitForResult returning false means the memo page was left without confirming, so
            // nothing is saved.
            if (!await memopage.WaitForResult())
            {
                return;
            }

            WebServiceRequest request = WebServiceRequest.SetCommissioningOrderMemoText(_commorder.CommissioningOrderID.ToString(), memopage.Text);

            var datasetresponse = await WebServiceClient.ExecuteRequestForResult<StringResult>(request);

            if (datasetresponse.ResultCode != 0)
            {
                await _CommonFunctions.ShowErrorMessage(datasetresponse.ErrorMessage);
            }

            // Afterwards the local memo and the memo button are refreshed with the edited text.
            _commorder.MemoText = memopage.Text;
            FrontendFunctions.SetMemoButton(Context.CurrentPage.FindByName<Button>("cmdMemo"), _commorder.MemoText);
        }

        public async Task LoadData(bool forceReload = false)
        {
            // Returns at once while another load or action holds the progress flag. This keeps
            // pages from being fetched twice at the same time.
            if (IsProgressActive)
            {
                return;
            }

            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected() == true)
                {
                    // Fetches page currentPage of the positions, filtered by SearchText.
                    var response = await WebServiceClient.ExecuteRequestForResult<CommissionOrderPosList>(
                        WebServiceRequest.GetCommissioningOrderPositions(_commorder.CommissioningOrderID.ToString(), SearchText, currentPage));
                    if (response.ResultCode != 0)
                    {
                        throw new Exception(response.ErrorMessage);
                    }
                    // A list whose RecordCount is 0 is replaced with one that carries the server's
                    // total count before the items are added.
                    if (CommissioningOrderPos.RecordCount == 0)
                    {
                        CommissioningOrderPos = new CommissionOrderPosList() { RecordCount = response.RecordCount };
                    }

                    SetFilterSortColor(response.CurrentSetFilter, response.CurrentSetOrderBy);

                    foreach (CommissionOrderPosVO commpos in response.ServiceMessage)
                    {
                        // The position matching the last scanned record is selected in the list.
                        // Its ID is then reset to 0 so that it is selected only once.
                        if (_commorder.CurrentScanRecordID == commpos.CommissioningOrderPosID)
                        {
                            CollectionView list = Context.CurrentPage.FindByName<CollectionView>("lstCommissioningOrderPos");
                            _commorder.CurrentScanRecordID = 0;
                            list.SelectedItem = commpos;
                        }
                        CommissioningOrderPos.Add(commpos);
                    }

                    SetFilterSortColor(response.CurrentSetFilter, response.CurrentSetOrderBy);
                    FrontendFunctions.SetMemoButton(Context.CurrentPage.FindByName<Button>("cmdMemo"), _commorder.MemoText);
                }

                // The search text is cleared after each load, even when there is no connection.
                SearchText = string.Empty;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive)
            {
                return;
            }
            // Example: 20 positions are on page 1, so page 2 is requested. If the count is still
            // 20 afterwards, currentPage goes back to 1.
            int loaded = CommissioningOrderPos.Count;
            currentPage = currentPage + 1;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (CommissioningOrderPos.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive)
            {
                return;
            }
            // Restarts at page 1 with an empty list. LoadData then fills in the total count from
            // the server and adds the first page.
            currentPage = 1;
            CommissioningOrderPos = new CommissionOrderPosList();
            await LoadData();
        }
    }
}
