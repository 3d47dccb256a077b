/*
 * Runs the production order screen. It loads the order's positions from the web service one page
 * at a time, keeps the chosen position in CurrPPSOrderPosID and _PPSOrderPos, and enables or
 * styles the page's controls from that position's state. Commands and action menu keys lead to Do*
 * methods, often through a dialog that calls back through an AsyncCommand, and dialog results come
 * back through application properties such as "InfoViewEntry", "TargetUnit" or "SelectedCharges".
 * Booking the whole order takes several steps: DoConfirmPPSOrder2 can leave for a warehouse search
 * or a charge or serial page, and CurrentPageOnAppearing resumes it on return. The quantity,
 * selectedUser and _confirmPPSOrder fields carry state between those steps until
 * DoConfirmPPSOrderFinal or ResetSelection clears them.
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
using elleDor.Services.Results;
using elleDor.Services.Results.PPS;
using elleDor.Services.Results.Stock;
using elleDor.Services.VO.PPS;
using elleDor.Services.VO.Tools;
using elleDor.Services.VO.Tools.Products;
using elleDor.UX.PPS;
using elleDor.UX.Commissioning;
using elleDor.UX.Tools.Documents;
using Infrastructure;
using Xamarin.Forms;
using elleDor.UX.Tools;
using elleDor.UX.Tools.Tasks;
using elleDor.UX;
using elleDor.Services.Results.Tools.Products;
using elleDor.UX.Tools.Products;
using elleDor.Services.VO.Stock;
using elleDor.Services.VO.Commissioning;
using elleDor.UX.Stock;

namespace elleDor.Views.PPS
{
    /// <summary>
    /// View model behind PPSOrderPage, built for one order. It reaches page controls by name
    /// through Context.CurrentPage, so it needs a page that has those named elements.
    /// </summary>
    public class PPSOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for PPSOrderPos, holding the rows currently shown.
        /// </summary>
        private PPSOrderPosList _pos;
        public Dictionary<string, string> _bt;
        public PPSOrderPosProtocolBreakTypesList _btlist;
        public Dictionary<string, string> bdeUsers;
        /// <summary>
        /// Quantity for booking the whole order. 0 means it has not been read yet;
        /// DoConfirmPPSOrder2 then fills it from the dialog entry and keeps it for later passes.
        /// DoConfirmPPSOrderFinal and ResetSelection set it back to 0.
        /// </summary>
        public decimal quantity = 0;
        /// <summary>
        /// True while a whole-order booking waits for the charge or serial number page.
        /// CurrentPageOnAppearing then gives the returned selection to the order instead of the
        /// selected position and resumes DoConfirmPPSOrder2.
        /// </summary>
        public bool _confirmPPSOrder = false;

        /// <summary>
        /// Parses the txtQuantity entry text with the resource culture on every read. Nothing is
        /// cached, so each caller gets what is typed at that moment.
        /// </summary>
        public decimal CQuantityOpen
        {
            get
            {
                return DataTypeFunctions.CDec(((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text, jalmerexRES.Culture);
            }
        }

        /// <summary>
        /// The order passed to the constructor. The property has no setter, but its fields are
        /// changed here: warehouses, unit, charges, serial numbers, priority and IsBlocked.
        /// </summary>
        public PPSOrderVO _ppsorder { get; }
        /// <summary>
        /// ID of the selected position, or 0 when none is selected. RefreshButtonState uses a value
        /// above 0 as the starting enable state when _PPSOrderPos is null.
        /// </summary>
        public int CurrPPSOrderPosID { get; set; }
        /// <summary>
        /// Snapshot of CurrPPSOrderPosID taken by LoadData before a reload, used to select the same
        /// row again.
        /// </summary>
        public int LastPPSOrderPosID { get; set; }

        /// <summary>
        /// The selected position object, or null. LoadData sets it to the matching row of the new
        /// list, and most position actions return early or throw when it is null.
        /// </summary>
        public PPSOrderPosVO _PPSOrderPos { get; set; }
        /// <summary>
        /// Bound list of positions. LoadMoreData relies on LoadData replacing this reference with a
        /// new page, so it can append that page to the previous list.
        /// </summary>
        public PPSOrderPosList PPSOrderPos
        {
            get => _pos;
            set => SetValue(ref _pos, value);
        }

        public ICommand RefreshPPSOrderPosCommand { get; }
        public ICommand StartEmployeeTimeCommand { get; }
        public ICommand StartProtocolCommand { get; }
        public ICommand ConfirmPositionCommand { get; }
        public ICommand PosDetailsCommand { get; }
        public ICommand LockPositionCommand { get; }
        public ICommand OpenDocumentsCommand { get; }
        public ICommand OpenPPSOrderDetailsCommand { get; }
        public ICommand OpenPPSOrderTasksCommand { get; }
        public ICommand SelectSourceWarehouseCommand { get; }

        /// <summary>
        /// When true, actions that record an employee first show the BDEUsers list, and the chosen
        /// entry reaches the Do* method as sender. In single-user mode they pass null.
        /// </summary>
        public bool multiUser = true;
        /// <summary>
        /// Employee for booking the whole order. DoConfirmPPSOrder2 fills it from sender only while
        /// it is still empty, so later passes with a null sender keep the first choice.
        /// DoStartProtocol and DoConfirmPPSOrderPos declare locals with the same name, which hide
        /// this field.
        /// </summary>
        public string selectedUser = "";

        /// <summary>
        /// Wires the commands, sets up sort, filter and action menus, and decides multiUser from
        /// the terminal settings.
        /// </summary>
        public PPSOrderViewModel(IApp app, IPageInteractionContext context, PPSOrderVO ppsorder) : base(app, context)
        {
            _ppsorder = ppsorder;

            // Refresh and search both go to LoadSearchData, which restarts at page 1 with an empty
            // list.
            RefreshPPSOrderPosCommand = new AsyncCommand(LoadSearchData);
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            StartEmployeeTimeCommand= new AsyncCommand(StartEmployeeTime);
            StartProtocolCommand = new AsyncCommand(StartProtocol);
            ConfirmPositionCommand = new AsyncCommand(ConfirmPPSOrderPos);
            OpenDocumentsCommand = new AsyncCommand(OpenDocuments);
            PosDetailsCommand = new AsyncCommand(PosDetails);
            LockPositionCommand = new AsyncCommand(LockPosition);
            SelectSourceWarehouseCommand = new AsyncCommand(SelectSourceWarehouseList);
            Initialize(context.CurrentPage);

            // Each sort label maps to an ordering expression. The third one uses COALESCE, so
            // positions without a work process number sort by their product number.
            sortTarget = "PPSOrderPos";
            sortTypes = new Dictionary<string, string>(){
                {jalmerexRES.PPSSortPosNumber, "OrderPosIndex"},
                {jalmerexRES.PPSSortPosition, "PosDescriptionText"},
                {jalmerexRES.PPSSortType, "COALESCE(WorkProcessNumber, ProductNumber)"},
            };

            // Filter labels map to the filter keys for the position list.
            filterTarget = "PPSOrderPos";
            filterTypes = new Dictionary<string, string>(){
                {jalmerexRES.PPSFilterAllPositions, "AllPositions"},
                {jalmerexRES.PPSFilterOnlyFirstLevel, "OnlyFirstLevel"},
                {jalmerexRES.PPSFilterOpenPositions, "OpenPositions"},
                {jalmerexRES.PPSFilterBookedPositions, "BookedPositions"},
            };

            // Action menu entries map labels to keys handled in OnViewModelActionChanged. The
            // block entry carries ";red" after its key, while the switch there matches the plain
            // key "PPSBlock".
            actionTitle = jalmerexRES.PPSOrderOptions;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "PPSOptions";
            actionTypes = new Dictionary<string, string>();

            actionTypes.Add(jalmerexRES.PPSWorkplan, "PPSWorkPlan");
            actionTypes.Add(jalmerexRES.CheckList, "PPSCheckList");
            actionTypes.Add(jalmerexRES.PriorityChange, "ChangePriority");

            // The commission entry exists only with the Dispo module. Only its label changes to
            // the request wording; the key stays "PPSCommission".
            if (HasModule("Dispo"))
            {
                string CommissionTitle = jalmerexRES.PPSCommission;
                if (_ppsorder.RequestInsteadCommission) CommissionTitle = jalmerexRES.PPSRequest;
                actionTypes.Add(CommissionTitle, "PPSCommission");
            }
            // Label printing is offered only when the Label module is present.
            if (HasModule("Label"))
            {
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            }

            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
            actionTypes.Add(jalmerexRES.Photo, "TakePhoto");
            actionTypes.Add(jalmerexRES.PPSBlockOrder, "PPSBlock;red");

            // Multi-user mode is on unless TerminalUsers passes the IsNoE test.
            multiUser = !this.App.Settings.TerminalUsers.IsNoE();
        }

        /// <summary>
        /// Runs each time the page appears, including on return from search, charge and serial
        /// pages, and resumes any pending flow. The method is async void, so every failure is
        /// caught here: the whole-order booking state is cleared and the message is shown.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            try
            {
                // Return from the source warehouse search: the found ID and text are copied onto
                // the selected position.
                if (EntitySearchInteraction() && _PPSOrderPos != null && returnFromSearchElementName == "txtSourceWarehouse")
                {
                    _PPSOrderPos.WarehouseID = DataTypeFunctions.CInt(searchLastFound);
                    _PPSOrderPos.WarehouseDesc = DataTypeFunctions.CStr(searchLastFoundExt);
                }

                // Return from a warehouse search made during a whole-order booking. This branch is
                // skipped while charges or serials are pending (_confirmPPSOrder).
                if (EntitySearchInteraction() && _ppsorder != null && !_confirmPPSOrder)
                {
                    // The search interaction is reset before re-entering DoConfirmPPSOrder2, so a
                    // later appearance does not run this branch again. The null sender keeps the
                    // selectedUser stored on the first pass.
                    if (returnFromSearchElementName == "WarehouseIn" && _ppsorder.WarehouseIn > 0)
                    {
                        EntitySearchResetInteraction();
                        await DoConfirmPPSOrder2(null);
                    }

                    // After a device warehouse is chosen, the next pass of DoConfirmPPSOrder2
                    // moves on to the WarehouseIn check.
                    if (returnFromSearchElementName == "WarehouseDeviceIn" && _ppsorder.WarehouseDeviceIn > 0)
                    {
                        EntitySearchResetInteraction();
                        await DoConfirmPPSOrder2(null);
                    }
                }

                // The device warehouse search returned without a selection. WarehouseDeviceIn
                // becomes -1, so the "== 0" test in DoConfirmPPSOrder2 stops asking, and the "> 0"
                // test keeps the device out of the confirmation text. The flow restarts through
                // DoConfirmPPSOrder, which asks for the employee again in multi-user mode.
                if (!EntitySearchInteraction() && _ppsorder != null && returnFromSearchElementName == "WarehouseDeviceIn")
                {
                    EntitySearchResetInteraction();
                    _ppsorder.WarehouseDeviceIn = -1;
                    await DoConfirmPPSOrder();
                }

                // Loads only on the first appearance; LoadData sets loadOnce.
                if (!loadOnce)
                {
                    await LoadSearchData();
                }

                // Picks up charges or serial numbers returned by the selection pages through
                // application properties.
                if (_PPSOrderPos != null || _confirmPPSOrder)
                {
                    if (Context.CurrentPage.GetType() == typeof(PPSOrderPage))
                    {
                        PPSOrderPage page = (PPSOrderPage)Context.CurrentPage;
                        ProductChargesList selectedCharges = (ProductChargesList)CommonFunctions.GetApplicationCurrentProperty("SelectedCharges");
                        if (selectedCharges != null)
                        {
                            // During a whole-order booking the selection goes to the order, and
                            // booking resumes with the stored user.
                            if (_confirmPPSOrder)
                            {
                                _ppsorder.Charges = selectedCharges;
                                if (_ppsorder.Charges != null) await DoConfirmPPSOrder2(null);
                            }
                            else
                            {
                                // For a position, the selection is also set on the list row with
                                // the same ID, in case that row is a different instance. The
                                // quantity entry then shows the selected quantity, formatted with
                                // PosDecimals.
                                _PPSOrderPos.Charges = selectedCharges;
                                foreach (PPSOrderPosVO pposline in PPSOrderPos)
                                {
                                    if (pposline.PPSOrderPosID == _PPSOrderPos.PPSOrderPosID)
                                    {
                                        pposline.Charges = selectedCharges;
                                    }
                                }
                                ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = _PPSOrderPos.Charges.selectedQuantity().gsFormatNumber(_PPSOrderPos.PosDecimals);
                            }
                            // The property is cleared so the same selection is not applied again
                            // on the next appearance.
                            CommonFunctions.ResetApplicationCurrentProperty("SelectedCharges");
                        }
                        // Same handling as charges. The serial count is cast to decimal before
                        // formatting.
                        ProductSerialNumbersList selectedSerials = (ProductSerialNumbersList)CommonFunctions.GetApplicationCurrentProperty("SelectedSerials");
                        if (selectedSerials != null)
                        {
                            if (_confirmPPSOrder)
                            {
                                _ppsorder.SerialNumbers = selectedSerials;
                                if (_ppsorder.SerialNumbers != null) await DoConfirmPPSOrder2(null);
                            }
                            else
                            {
                                _PPSOrderPos.SerialNumbers = selectedSerials;
                                foreach (PPSOrderPosVO pposline in PPSOrderPos)
                                {
                                    if (pposline.PPSOrderPosID == _PPSOrderPos.PPSOrderPosID)
                                    {
                                        pposline.SerialNumbers = selectedSerials;
                                    }
                                }
                                ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = ((decimal)_PPSOrderPos.SerialNumbers.selectedQuantity()).gsFormatNumber(_PPSOrderPos.PosDecimals);
                            };
                            // Cleared for the same reason as SelectedCharges.
                            CommonFunctions.ResetApplicationCurrentProperty("SelectedSerials");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the whole-order booking state, so a failed resume starts from scratch.
                await ResetSelection();
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Any sort change reloads from page 1.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        /// <summary>
        /// Dispatches action menu keys. Commission, priority change and "PPSConfirm" are refused on
        /// a blocked or closed order; the exception is shown by the catch below. Blocking is not in
        /// that guard, so it stays available to release a blocked order. Keys not in the switch do
        /// nothing.
        /// </summary>
        public override async Task OnViewModelActionChanged(string propertyName = null)
        {
            try
            {
                if ((propertyName == "PPSCommission" || propertyName == "ChangePriority" || propertyName == "PPSConfirm") && (_ppsorder.IsBlocked || _ppsorder.IsClosed))
                {
                    throw new Exception(jalmerexRES.ActionNotPossible);
                }
                switch (propertyName)
                {
                    case "PPSDetails":
                        await OpenPPSOrderDetails();
                        break;
                    case "PrintLabel":
                        await PrintEntityLabel("PPSOrders", _ppsorder.PPSOrderID, _ppsorder.PPSOrderNumber);
                        break;
                    case "PPSCheckList":
                        await OpenPPSCheckList();
                        break;
                    case "PPSCommission":
                        await CreatePPSOrderCommission();
                        break;
                    case "ChangePriority":
                        await ChangePriority();
                        break;
                    case "PPSBlock":
                        await BlockPPSOrder();
                        break;
                    case "TakePhoto":
                        await TakePhoto();
                        break;
                    case "NewTask":
                        // Creates a task linked to this order and opens it only if one was
                        // returned.
                        TaskVO task = await _TaskFunctions.TaskCreate("", "PPSOrders", _ppsorder.PPSOrderID);
                        if (task != null) await _TaskFunctions.OpenTask(task);
                        break;
                    case "PPSWorkPlan":
                        await OpenPPSOrderWorkPlan();
                        break;
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Opens the warehouse search with empty text, filtered for the selected position's
        /// product, so a position must be selected. The result returns through
        /// CurrentPageOnAppearing under "txtSourceWarehouse".
        /// </summary>
        public async Task SelectSourceWarehouseList()
        {
            Entry txt = ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"));
            await GetEntityValue("Warehouses", "txtSourceWarehouse", txt, "",StockFunctions.GetWarehouseClause("", _PPSOrderPos.ProductID, 0, "", false, false), false, _PPSOrderPos.ProductID);
        }
        /// <summary>
        /// Same as SelectSourceWarehouseList, but the typed text is used both as the search text
        /// and in the warehouse clause.
        /// </summary>
        public async Task SelectSourceWarehouse()
        {
            Entry txt = ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"));
            await GetEntityValue("Warehouses", "txtSourceWarehouse", txt, txt.Text, StockFunctions.GetWarehouseClause("", _PPSOrderPos.ProductID, 0, txt.Text, false, false), false, _PPSOrderPos.ProductID);
        }

        /// <summary>
        /// Sets enable state, visibility and styles of the position controls. Everything is first
        /// reset to defaults (start visible, start/time-start/unlock styles), so stop or lock
        /// styles left from an earlier selection do not remain.
        /// </summary>
        public void RefreshButtonState()
        {
            // With no position object, the controls are active whenever an ID is set.
            bool active = (CurrPPSOrderPosID > 0);
            if (_PPSOrderPos != null)
            {
                // With a position, it is active only if the position is neither closed nor
                // finished and the order is neither blocked nor closed.
                active = (!_PPSOrderPos.esbPosIsClosed && !_PPSOrderPos.IsPosFinished && !_ppsorder.IsBlocked && !_ppsorder.IsClosed);
                // Overbooking reopens the controls unless the order is blocked. Example: finished
                // position, AllowOverbooking true, order closed but not blocked gives false, then
                // true.
                if (!active && _PPSOrderPos.AllowOverbooking && !_ppsorder.IsBlocked) active = true;
            }

            ((Button)Context.CurrentPage.FindByName("cmdStart")).IsVisible = true;
            ((Entry)Context.CurrentPage.FindByName("txtQuantity")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdDecQuantity")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdIncQuantity")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdConfirm")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdInfo")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdStart")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdStartProtocol")).IsEnabled = active;

            ((Button)Context.CurrentPage.FindByName("cmdStart")).Style = (Style)Application.Current.Resources["StartButton"];
            ((Button)Context.CurrentPage.FindByName("cmdStartProtocol")).Style = (Style)Application.Current.Resources["TimeStartButton"];

            ((Button)Context.CurrentPage.FindByName("cmdLock")).IsEnabled = active;
            ((Button)Context.CurrentPage.FindByName("cmdLock")).Style = (Style)Application.Current.Resources["UnlockButton"];
            ((Button)Context.CurrentPage.FindByName("cmdLock")).BackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];

            // Source warehouse controls follow the active state first and are narrowed below.
            Button cmdSelectSource = ((Button)Context.CurrentPage.FindByName("cmdSelectSource"));
            Entry txtSource = ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"));
            txtSource.IsEnabled = active;
            cmdSelectSource.IsEnabled = active;

            // An inactive position gets the primary background on the lock button.
            if (!active)
            {
                ((Button)Context.CurrentPage.FindByName("cmdLock")).BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
            }

            // Work-process positions have no source warehouse or info button. A commissioned
            // position keeps its warehouse shown but not editable, and the select button mirrors
            // the entry.
            if (_PPSOrderPos != null)
            {
                Label lblsource = ((Label)Context.CurrentPage.FindByName("lblSourceWarehouse"));

                txtSource.Text = _PPSOrderPos.WarehouseDesc;
                txtSource.IsVisible = !_PPSOrderPos.IsWorkProcess;
                if (txtSource.IsEnabled) txtSource.IsEnabled = !_PPSOrderPos.IsCommissioned;
                cmdSelectSource.IsEnabled = txtSource.IsEnabled;
                cmdSelectSource.IsVisible = txtSource.IsVisible;
                lblsource.IsVisible = txtSource.IsVisible;

                ((Button)Context.CurrentPage.FindByName("cmdInfo")).IsVisible = !_PPSOrderPos.IsWorkProcess;
                // When only work-process times are allowed, the start button shows only on
                // work-process positions that are not external production of either kind.
                if (_PPSOrderPos.OnlyWorkProcessEmployeeTimes)
                {
                    ((Button)Context.CurrentPage.FindByName("cmdStart")).IsVisible = _PPSOrderPos.IsWorkProcess && !(_PPSOrderPos.IsExternalProduction || _PPSOrderPos.IsExternalProduction2);
                }

                // For closed, finished or blocked cases, the lock style shows locked only when the
                // position is closed. Lock and info stay usable unless the order is blocked, so a
                // finished position can still be locked or unlocked.
                if (_PPSOrderPos.esbPosIsClosed || _PPSOrderPos.IsPosFinished || _ppsorder.IsBlocked)
                {
                    if (_PPSOrderPos.esbPosIsClosed) ((Button)Context.CurrentPage.FindByName("cmdLock")).Style = (Style)Application.Current.Resources["LockButton"];
                    ((Button)Context.CurrentPage.FindByName("cmdLock")).IsEnabled = !_ppsorder.IsBlocked;
                    ((Button)Context.CurrentPage.FindByName("cmdInfo")).IsEnabled = !_ppsorder.IsBlocked;
                    txtSource.IsEnabled = false;
                }
                else
                {
                    // Running timers switch their buttons to stop styles, so the same commands are
                    // used to stop them.
                    if (_PPSOrderPos.EmployeeTimeActive)
                    {
                        ((Button)Context.CurrentPage.FindByName("cmdStart")).Style = (Style)Application.Current.Resources["StopButton"];
                    }

                    if (_PPSOrderPos.PositionProtocolActive)
                    {
                        ((Button)Context.CurrentPage.FindByName("cmdStartProtocol")).Style = (Style)Application.Current.Resources["TimeStopButton"];
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for order ID 0. The photo belongs to the order and, when a position is
        /// selected, also to that position.
        /// </summary>
        private async Task TakePhoto()
        {
            string subEntity = string.Empty;
            string subEntityKey = string.Empty;
            if (_ppsorder.PPSOrderID == 0) return;
            if (_PPSOrderPos != null)
            {
                subEntity = "PPSOrderPositions";
                subEntityKey = _PPSOrderPos.PPSOrderPosID.ToString();
            }
            IsProgressActive = true;

            MediaFunctions mf = new MediaFunctions();
            await mf.TakePhoto("PPSOrders", _ppsorder.PPSOrderID.ToString(), subEntity, subEntityKey);
            IsProgressActive = false;
        }

        /// <summary>
        /// Loads the current page of positions and restores the selection. The guard skips a call
        /// while progress is active, but the Do* methods set progress themselves and then call with
        /// forceReload true to get past it. Blocked and closed warnings are shown after every load,
        /// even a failed one.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive && !forceReload) return;
            IsProgressActive = true;
            try
            {
                CollectionView cv = (CollectionView)Context.CurrentPage.FindByName("lstPPSOrderPos");

                // The current position ID is remembered before the reload. Only a row with the
                // same ID is selected again. If none is found, CurrPPSOrderPosID stays 0 and
                // _PPSOrderPos is cleared.
                LastPPSOrderPosID = CurrPPSOrderPosID;
                // Requests page currentPage of this order's positions, filtered by SearchText.
                ServiceResult<PPSOrderPosList> result = await WebServiceClient.ExecuteRequestForResult<PPSOrderPosList>(WebServiceRequest.GetPPSOrderPositions(_ppsorder.PPSOrderID, SearchText, currentPage));
                // A nonzero ResultCode becomes an error shown with the PPS error prefix; the list
                // and selection are left as they were.
                if (result.ResultCode != 0) { throw new Exception(result.ErrorMessage); }

                PPSOrderPos = result.ServiceMessage;
                // Marks the filter and sort currently applied to the result.
                SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);

                CurrPPSOrderPosID = 0;
                _PPSOrderPos = null;
                foreach (PPSOrderPosVO pposline in PPSOrderPos)
                {
                    if (pposline.PPSOrderPosID == LastPPSOrderPosID)
                    {
                        CurrPPSOrderPosID = pposline.PPSOrderPosID;
                        _PPSOrderPos = pposline;
                        cv.SelectedItem = pposline;
                    }
                }
                // Each successful load drops any charges or serial numbers picked for a
                // whole-order booking.
                _ppsorder.Charges = null;
                _ppsorder.SerialNumbers = null;
                RefreshButtonState();
                // loadOnce stops CurrentPageOnAppearing from reloading on later appearances.
                init = true;
                loadOnce = true;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.PPSErrorText + ": " + ex.Message);
            }
            if (_ppsorder.IsBlocked)
            {
                await _CommonFunctions.ShowWarnMessage(jalmerexRES.PPSBlockedOrderText);
            }
            if (_ppsorder.IsClosed)
            {
                await _CommonFunctions.ShowWarnMessage(jalmerexRES.PPSClosedOrderText);
            }

            IsProgressActive = false;
        }
        /// <summary>
        /// Appends the next page. LoadData replaces PPSOrderPos with only the new rows, so those
        /// rows are added to the earlier list object, which is then put back. Example: 20 rows
        /// loaded, page 2 returns 15, and the list holds 35. If the load fails, the reference is
        /// unchanged and nothing is appended, but currentPage stays advanced. The selection is
        /// restored only if its row is on the new page.
        /// </summary>
        public async Task LoadMoreData()
        {
            if (IsProgressActive) { return; }
            PPSOrderPosList loaded = PPSOrderPos;
            currentPage += 1;
            await LoadData(false);
            if (loaded != null && PPSOrderPos != null && !ReferenceEquals(loaded, PPSOrderPos))
            {
                foreach (PPSOrderPosVO pposline in PPSOrderPos) loaded.Add(pposline);
                PPSOrderPos = loaded;
            }
        }
        /// <summary>
        /// Starts over at page 1 with an empty list. Skipped while progress is active.
        /// </summary>
        public async Task LoadSearchData()
        {
            if (IsProgressActive) { return; }
            currentPage = 1;
            PPSOrderPos = new PPSOrderPosList();
            await LoadData(false);
        }
        /// <summary>
        /// Opens the position details with the quantity typed at that moment.
        /// </summary>
        private async Task PosDetails()
        {
            PPSOrderPosDetailsPage detailPage = new PPSOrderPosDetailsPage(_PPSOrderPos, (PPSOrderPage)CurrentPage, CQuantityOpen);
            await Context.Navigation.PushAsync(detailPage);
        }
        /// <summary>
        /// Shows documents of the order's product, not of the order itself.
        /// </summary>
        private async Task OpenDocuments()
        {
            EntityDocuments docPage = new EntityDocuments("Products", _ppsorder.ProductID);
            await Context.Navigation.PushAsync(docPage);

        }
        /// <summary>
        /// Fetches the order fresh and opens details only for the first one returned. On a service
        /// error it clears progress and throws to the caller, which shows the message.
        /// </summary>
        public async Task OpenPPSOrderDetails()
        {
            IsProgressActive = true;
            ServiceResult<PPSOrdersList> order = await WebServiceClient.ExecuteRequestForResult<PPSOrdersList>(WebServiceRequest.GetPPSOrder(_ppsorder.PPSOrderID));
            if (order.ResultCode != 0) { IsProgressActive = false; throw new Exception(order.ErrorMessage); }
            foreach (PPSOrderVO ppsOrder in order.ServiceMessage)
            {
                PPSOrderDetailsPage ordPage = new PPSOrderDetailsPage(ppsOrder);
                await Context.Navigation.PushAsync(ordPage);
                IsProgressActive = false;
                return;
            }
            IsProgressActive = false;
        }
        private async Task OpenPPSCheckList()
        {
            CheckListPage detailPage = new CheckListPage("PPSOrders", _ppsorder.PPSOrderID, false);
            await Context.Navigation.PushAsync(detailPage);
        }
        private async Task OpenPPSOrderWorkPlan()
        {
            await Context.Navigation.PushAsync(new PPSOrderWorkPlanPage(_ppsorder));
        }
        /// <summary>
        /// Starts or stops the position's employee time. In multi-user mode the chosen employee
        /// reaches DoStartEmployeeTime as sender; otherwise null is passed.
        /// </summary>
        public async Task StartEmployeeTime()
        {
            if (_PPSOrderPos == null) return;
            if (multiUser)
            {
                await _CommonFunctions.ShowListMessage(jalmerexRES.Employee, string.Empty, this.App.Settings.BDEUsers, new AsyncCommand(DoStartEmployeeTime));
            }
            else
            {
                await DoStartEmployeeTime(null);
            }
        }
        /// <summary>
        /// Starts or stops the position protocol, choosing the employee the same way as
        /// StartEmployeeTime.
        /// </summary>
        public async Task StartProtocol()
        {
            if (_PPSOrderPos == null) return;
            if (multiUser)
            {
                await _CommonFunctions.ShowListMessage(jalmerexRES.Employee, string.Empty, this.App.Settings.BDEUsers, new AsyncCommand(DoStartProtocol));
            }
            else
            {
                await DoStartProtocol(null);
            }
        }
        /// <summary>
        /// Asks for confirmation only when closing a position that still has open quantity.
        /// Unlocking, or closing with nothing open, goes straight to DoLockPosition. A position
        /// must be selected.
        /// </summary>
        private async Task LockPosition()
        {
            if (_PPSOrderPos.QuantityOpen > 0 && !_PPSOrderPos.esbPosIsClosed)
            {
                await _CommonFunctions.ShowConfirmMessage(jalmerexRES.PPSLockPositionText, jalmerexRES.PPSLockPositionTopText, 0, new AsyncCommand(DoLockPosition));
            }
            else
            {
                await DoLockPosition();
            }
        }
        /// <summary>
        /// Builds the commission or request dialog with an editable description, preset to
        /// "&lt;order number&gt; - &lt;text&gt;", and a warehouse picker preset to
        /// CommissionWarehouseID. DoCreatePPSOrderCommission reads both back through
        /// "InfoViewEntry" and "TargetWarehouse".
        /// </summary>
        public async Task CreatePPSOrderCommission()
        {
            string CommissionTitle = jalmerexRES.PPSCommission;
            string CommissionText = jalmerexRES.PPSDoCommissionText;
            string CommissionText2 = jalmerexRES.PPSMaterialCommission;
            if (_ppsorder.RequestInsteadCommission)
            {
                CommissionTitle = jalmerexRES.PPSRequest;
                CommissionText = jalmerexRES.PPSDoRequestText;
                CommissionText2 = jalmerexRES.PPSMaterialRequest;
            }
            Picker pckTargetWarehouse = await GetWarehousePicker("TargetWarehouse", _ppsorder.CommissionWarehouseID, "esbPPSCommissioningWarehouses");
            await _CommonFunctions.ShowInfoWithEntry(CommissionText, CommissionTitle, 0, new AsyncCommand(DoCreatePPSOrderCommission), null, jalmerexRES.EnterDescription, _ppsorder.PPSOrderNumber + " - " + CommissionText2, pckTargetWarehouse);
        }
        /// <summary>
        /// Picker index is priority + 1 over low, normal, high, urgent, so the stored range -1..2
        /// becomes 0..3. Example: priority 0 preselects index 1, the normal entry.
        /// </summary>
        private async Task ChangePriority()
        {
            Picker pckTargetPriority = new Picker();
            pckTargetPriority.AutomationId = "PriorityPicker";
            pckTargetPriority.ItemsSource = new List<string> { jalmerexRES.PriorityLow, jalmerexRES.PriorityNormal, jalmerexRES.PriorityHigh, jalmerexRES.PriorityUrgend };
            pckTargetPriority.SelectedIndex = _ppsorder.Priority + 1;
            string CommissionText = jalmerexRES.PriorityChooseText;
            await _CommonFunctions.ShowInfoWithPicker(CommissionText, jalmerexRES.PriorityChooseTopText, 0, new AsyncCommand(DoChangePriority), null, pckTargetPriority);
        }
        /// <summary>
        /// Asks for the order quantity and unit, then continues in DoConfirmPPSOrder. The picker
        /// result comes back as "TargetUnit" and the quantity as "InfoViewEntry".
        /// </summary>
        public async Task ConfirmPPSOrder()
        {
            Picker pckTargetUnit = await GetProductUnitPicker("TargetUnit", _ppsorder.OrderUnit, _ppsorder.ProductID);
            await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.PPSSetState5LongText, jalmerexRES.PPSSetState5, 0, new AsyncCommand(DoConfirmPPSOrder), null, jalmerexRES.PPSState5Quantity, null, pckTargetUnit, true);
        }
        /// <summary>
        /// One action both blocks and releases; the text depends on the current IsBlocked value.
        /// </summary>
        private async Task BlockPPSOrder()
        {
            string cText = jalmerexRES.PPSBlockOrderText;
            if (_ppsorder.IsBlocked) cText = jalmerexRES.PPSReleaseBlockedOrderText;
            await _CommonFunctions.ShowConfirmMessage(cText, jalmerexRES.Block, 0, new AsyncCommand(DoBlockPPSOrder));
        }

        /// <summary>
        /// Books the typed quantity on the selected position. A zero quantity is rejected.
        /// BookingQuantity is set before any dialog, and the optional confirmation shows
        /// description, quantity and unit.
        /// </summary>
        private async Task ConfirmPPSOrderPos()
        {
            try
            {
                if (_PPSOrderPos == null) return;
                if (CQuantityOpen == 0) { throw new Exception(jalmerexRES.EnterQuantity); }

                _PPSOrderPos.BookingQuantity = CQuantityOpen;
                if (_PPSOrderPos.AskBeforeBooking)
                {
                    await _CommonFunctions.ShowConfirmMessage(jalmerexRES.PPSSetState5Text + "\n\n " + _PPSOrderPos.PosDescriptionTextVariant + "\n" + CQuantityOpen.ToString() + " " + _PPSOrderPos.PosUnit, jalmerexRES.PPSSetState5PositionText, 0, new AsyncCommand(ConfirmPPSOrderPos2));
                }
                else
                {
                    await ConfirmPPSOrderPos2();
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// In multi-user mode the employee list leads to DoConfirmPPSOrderPos and the QA-block
        /// warning is not shown. In single-user mode, checked charges with esbQABlock raise a
        /// warning listing charge numbers and states. Example: charges A1 and B2 put "A1, B2" in
        /// place of "$1". A state description that fails the IsNNoE test shows as Unknown.
        /// </summary>
        private async Task ConfirmPPSOrderPos2()
        {
            try
            {
                if (multiUser)
                {
                    await _CommonFunctions.ShowListMessage(jalmerexRES.Employee, string.Empty, this.App.Settings.BDEUsers, new AsyncCommand(DoConfirmPPSOrderPos));
                }
                else
                {
                    var chargesToBook = _PPSOrderPos.Charges?.Where(charge => charge.esbQABlock && charge.IsChecked);
                    if (chargesToBook != null && chargesToBook.Any())
                    {
                        string chargesString = string.Join(", ", chargesToBook.Select(charge => charge.ChargeNumber));
                        string stateString = string.Join(", ", chargesToBook.Select(charge => charge.QABlockStateDesc.IsNNoE() ? charge.QABlockStateDesc : jalmerexRES.Unknown));

                        await _CommonFunctions.ShowConfirmMessage(jalmerexRES.ChargedBlockedSelectText.gsReplace("$1", chargesString).gsReplace("$2", stateString), jalmerexRES.ChargeBlocked, 0, new AsyncCommand(DoConfirmPPSOrderPos), null, jalmerexRES.OK + ";red", jalmerexRES.Cancel + ";green");
                    }
                    else
                    {
                        await DoConfirmPPSOrderPos(null);
                    }
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Two passes when starting a timer with no activity chosen. The first loads the
        /// activities, stores the user in an application property and shows the list.
        /// DoStartEmployeeTimeFromActivitiy then stores the activity and calls back with null, so
        /// the user comes from the property. If no activities are returned, the time starts with
        /// activity 0. Stopping skips the activity step.
        /// </summary>
        public async Task DoStartEmployeeTime(object sender)
        {
            if (_PPSOrderPos == null) return;

            int activityID = DataTypeFunctions.CInt(CommonFunctions.GetApplicationCurrentProperty("DoStartPPSProtocol_SelectedActivity"));
            string selectedUser = (string)CommonFunctions.GetApplicationCurrentProperty("DoStartPPSProtocol_SelectedUser");
            if (selectedUser.IsNoE()) selectedUser = DataTypeFunctions.CStr(sender);

            if (activityID == 0 && !_PPSOrderPos.EmployeeTimeActive)
            {
                Dictionary<string, string> activities = await GetDataComboDictionary("esbPPSTimeActivities", "", false);
                if (activities != null)
                {
                    CommonFunctions.SetApplicationCurrentProperty("DoStartPPSProtocol_SelectedUser", selectedUser);
                    await _CommonFunctions.ShowListMessage(jalmerexRES.Activity, jalmerexRES.PPSChooseActivity, activities, new AsyncCommand(DoStartEmployeeTimeFromActivitiy));
                    return;
                }
            }
            // Both properties are cleared before the request, so a later start asks again.
            CommonFunctions.ResetApplicationCurrentProperty("DoStartPPSProtocol_SelectedActivity");
            CommonFunctions.ResetApplicationCurrentProperty("DoStartPPSProtocol_SelectedUser");

            TimeFunctions tf = new TimeFunctions(WebServiceClient);
            // The flag sent is the negation of EmployeeTimeActive, so a running timer is stopped
            // and an idle one started.
            await tf.SetEmployeeTime("PPSOrderPositions", _PPSOrderPos.PPSOrderPosID.ToString(), !_PPSOrderPos.EmployeeTimeActive, selectedUser, "", 0, activityID);
            await LoadData(false);
        }
        /// <summary>
        /// Stores the chosen activity and re-runs DoStartEmployeeTime. Any exception here is
        /// swallowed without a message.
        /// </summary>
        public async Task DoStartEmployeeTimeFromActivitiy(object sender)
        {
            try
            {
                if (_PPSOrderPos == null) return;
                CommonFunctions.SetApplicationCurrentProperty("DoStartPPSProtocol_SelectedActivity", DataTypeFunctions.CStr(sender));
                await DoStartEmployeeTime(null);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Takes the user from the property set in the employee time flow if present, else from
        /// sender, then clears the property. While a protocol is running, a quantity is required to
        /// end it. The current PositionProtocolActive flag and the typed quantity are sent, and a
        /// warn message is shown as an error.
        /// </summary>
        public async Task DoStartProtocol(object sender)
        {
            try
            {
                if (_PPSOrderPos == null) return;
                IsProgressActive = true;
                string selectedUser = (string)CommonFunctions.GetApplicationCurrentProperty("DoStartPPSProtocol_SelectedUser");
                if (selectedUser.IsNoE()) selectedUser = DataTypeFunctions.CStr(sender);
                CommonFunctions.ResetApplicationCurrentProperty("DoStartPPSProtocol_SelectedUser");
                if (CQuantityOpen == 0 && _PPSOrderPos.PositionProtocolActive) { throw new Exception(jalmerexRES.EnterQuantity); }
                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPPSOrderPosProtocol(_PPSOrderPos.PPSOrderPosID.ToString(), CQuantityOpen, _PPSOrderPos.PositionProtocolActive, selectedUser));
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }

                await LoadData(true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        /// <summary>
        /// Sends the typed quantity and the current closed flag for the selected position, then
        /// reloads. A warn message becomes an error.
        /// </summary>
        private async Task DoLockPosition()
        {
            try
            {
                if (_PPSOrderPos == null) return;
                IsProgressActive = true;

                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPPSOrderPosLocked(_PPSOrderPos.PPSOrderPosID.ToString(), CQuantityOpen, _PPSOrderPos.esbPosIsClosed));
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }
                await LoadData(true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        /// <summary>
        /// In multi-user mode, asks for the employee before the whole-order booking steps; the
        /// choice reaches DoConfirmPPSOrder2 as sender.
        /// </summary>
        private async Task DoConfirmPPSOrder()
        {
            try
            {
                if (multiUser)
                {
                    await _CommonFunctions.ShowListMessage(jalmerexRES.Employee, string.Empty, this.App.Settings.BDEUsers, new AsyncCommand(DoConfirmPPSOrder2));
                }
                else
                {
                    await DoConfirmPPSOrder2(null);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Each pass checks what is still missing, in this order: quantity, unit, device warehouse,
        /// target warehouse, charges, serial numbers, confirmation. It leaves to collect the first
        /// missing one and is re-entered from CurrentPageOnAppearing. While a device warehouse is
        /// asked for and still 0, the WarehouseIn check waits for the next pass.
        /// </summary>
        private async Task DoConfirmPPSOrder2(object sender)
        {
            try
            {
                ProgressNotificationText = jalmerexRES.PPSSetState5PleaseWait;
                IsProgressActive = true;
                bool doConfirm = true;
                // Only the first pass sets the user; later passes send null and keep it.
                if (selectedUser.IsNoE()) selectedUser = DataTypeFunctions.CStr(sender);

                // The quantity comes from the dialog entry once; a value of 0 or less stops the
                // flow with an error.
                if (quantity == 0) quantity = DataTypeFunctions.CDec(CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"), jalmerexRES.Culture);
                ProductUnitVO pu = (ProductUnitVO)CommonFunctions.GetApplicationCurrentProperty("TargetUnit");
                if (pu != null)
                {
                    _ppsorder.OrderUnit = pu.UnitName;
                }
                if (quantity <= 0) { throw new Exception(jalmerexRES.PleaseEnterValidValue); }

                // The search writes to the order under "WarehouseDeviceIn"; the device search also
                // passes true for the last two clause flags, unlike the WarehouseIn search.
                if (_ppsorder.AskForWarehouseDevice && _ppsorder.WarehouseDeviceIn == 0)
                {
                    await GetEntityValue("Warehouses", "WarehouseDeviceIn", _ppsorder, "", StockFunctions.GetWarehouseClause("", 0, 0, "", true, true), true);
                    IsProgressActive = false;
                    return;
                }
                else
                {
                    if (_ppsorder.WarehouseIn == 0)
                    {
                        string clause = StockFunctions.GetWarehouseClause("", 0, 0, "", false, false);

                        await GetEntityValue("Warehouses", "WarehouseIn", _ppsorder, "", clause, true);
                        IsProgressActive = false;
                        return;
                    }
                }

                // _confirmPPSOrder routes the next charge or serial selection to the order. Pages
                // open only when nothing is selected yet and no automatic charge or serial number
                // applies. The charge page gets the booking quantity.
                if (_ppsorder.HasCharges || _ppsorder.HasSerialNumbers)
                {
                    _confirmPPSOrder = true;
                    if (_ppsorder.HasCharges && (_ppsorder.Charges == null && !_ppsorder.HasAutomaticCharge))
                    {
                        await Context.Navigation.PushAsync(new ProductChargesPage(_ppsorder.ProductID, _ppsorder.VariantID, 0, quantity, _ppsorder.Charges));
                        IsProgressActive = false;
                        return;
                    }
                    if (_ppsorder.HasSerialNumbers && (_ppsorder.SerialNumbers == null && !_ppsorder.HasAutomaticSerialNumber))
                    {
                        await Context.Navigation.PushAsync(new ProductSerialNumbersPage(_ppsorder.ProductID, _ppsorder.VariantID, 0, 0, _ppsorder.SerialNumbers, null, (PPSOrderPage)Context.CurrentPage, false));
                        IsProgressActive = false;
                        return;
                    }
                }

                // The confirmation shows the quantity with BaseDecimals, the unit, the target
                // warehouse, the device warehouse only when above 0, and any chosen charges. OK
                // goes to DoConfirmPPSOrderFinal and cancel to ResetSelection. _confirmPPSOrder
                // stays set until one of them clears it.
                if (_ppsorder.AskBeforeBooking)
                {
                    string s = quantity.gsFormatNumber(_ppsorder.BaseDecimals);
                    string wh = _ppsorder.WarehouseInDesc;
                    if (_ppsorder.WarehouseDeviceIn > 0) wh += " / " + _ppsorder.WarehouseDeviceInDesc;

                    if (_ppsorder.Charges != null)
                    {
                        wh = wh + "\n\n" + jalmerexRES.ChargeNumber;
                        foreach (ProductChargeVO charge in _ppsorder.Charges)
                        {
                            wh = wh + "\n" + charge.ChargeNumber;
                        }
                        wh = wh + "\n\n";
                    }
                    await _CommonFunctions.ShowConfirmMessage(jalmerexRES.DoYouReallyBooking + "\n\n" + s + " " + _ppsorder.OrderUnit + "\n\n " + jalmerexRES.Onto + " " + wh + " " + jalmerexRES.PPSFinalize + "?", jalmerexRES.PPSSetState5, 0, new AsyncCommand(DoConfirmPPSOrderFinal), new AsyncCommand(ResetSelection));
                    doConfirm = false;
                    IsProgressActive = false;
                }
                else
                {

                    // doConfirm is always true on this path.
                    if (doConfirm)
                    {
                        _confirmPPSOrder = false;
                        await DoConfirmPPSOrderFinal(sender);
                    }
                }
            }
            catch (Exception ex)
            {
                await ResetSelection();
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        /// <summary>
        /// Sends state 5 with quantity, warehouses, unit, user and the order text from
        /// ToString(true). Quantity, user and flag are cleared before the warn check, so a refused
        /// booking starts from the beginning. The catch also clears device warehouse, charges and
        /// serials through ResetSelection.
        /// </summary>
        private async Task DoConfirmPPSOrderFinal(object sender)
        {
            try
            {
                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPPSOrderState(_ppsorder.PPSOrderID, 5, quantity, _ppsorder.WarehouseIn, _ppsorder.WarehouseDeviceIn, _ppsorder.OrderUnit, selectedUser, _ppsorder.ToString(true)));
                quantity = 0;
                selectedUser = "";
                _confirmPPSOrder = false;
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }

                await _CommonFunctions.ShowInfoMessage(jalmerexRES.BookingSuccessful, jalmerexRES.PPSSetStatus5, 2000);
                await LoadData(true);
            }
            catch (Exception ex)
            {
                await ResetSelection();
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        /// <summary>
        /// Ends any whole-order booking: clears the search interaction, flag, quantity, user,
        /// device warehouse, charges and serials. WarehouseIn is kept, so the next booking does not
        /// ask for it again.
        /// </summary>
        private async Task ResetSelection()
        {
            EntitySearchResetInteraction();
            _confirmPPSOrder = false;
            quantity = 0;
            selectedUser = "";
            _ppsorder.WarehouseDeviceIn = 0;
            _ppsorder.Charges = null;
            _ppsorder.SerialNumbers = null;
        }
        /// <summary>
        /// One request toggles the block. IsBlocked is flipped locally only after success, so the
        /// action guard and the block text follow without fetching the order again.
        /// </summary>
        private async Task DoBlockPPSOrder()
        {
            try
            {
                IsProgressActive = true;
                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPPSOrderBlocked(_ppsorder.PPSOrderID));
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }
                _ppsorder.IsBlocked = !_ppsorder.IsBlocked;
                await LoadData(true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        /// <summary>
        /// The picker index "PriorityPickerIndex" minus 1 gives the priority. Example: index 3 is
        /// priority 2. After success the order's value is updated and the priority label gets the
        /// fixed color for that value; any other value leaves the color unchanged. Nothing is
        /// reloaded.
        /// </summary>
        private async Task DoChangePriority()
        {
            try
            {
                IsProgressActive = true;
                int priority = DataTypeFunctions.CInt(CommonFunctions.GetApplicationCurrentProperty("PriorityPickerIndex")) - 1;
                Label priorityColor = (Label)Context.CurrentPage.FindByName("lblPriority");
                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPPSOrderPriority(_ppsorder.PPSOrderID, priority));
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }
                _ppsorder.Priority = priority;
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
                    default:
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
        /// <summary>
        /// Sends the description and target warehouse (0 when none was picked). The returned value
        /// is a session number; above 0, it opens the returned commissioning orders with the Dispo
        /// module, or else the stock sessions. Each returned entry is pushed as a page. The
        /// position list is reloaded afterwards.
        /// </summary>
        private async Task DoCreatePPSOrderCommission()
        {
            try
            {
                string commissionText = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");
                WarehouseVO ware = (WarehouseVO)CommonFunctions.GetApplicationCurrentProperty("TargetWarehouse");

                int targetWarehouse = 0;
                if (ware != null) targetWarehouse = ware.WarehouseID;

                ProgressNotificationText = jalmerexRES.PPSCommissionGeneration + " " + commissionText + " " + jalmerexRES.PleaseWait;
                IsProgressActive = true;
                ServiceResult<IntegerResult> result = await WebServiceClient.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetPPSOrderCommission(_ppsorder.PPSOrderID, commissionText, targetWarehouse));
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }
                int sessionNumber = result.ServiceMessage.Value;
                if (sessionNumber > 0)
                {
                    // comminioning or stockinventory
                    if (HasModule("Dispo"))
                    {
                        ServiceResult<elleDor.Services.Results.Commissioning.CommissionOrderList> commSession = await WebServiceClient.ExecuteRequestForResult<elleDor.Services.Results.Commissioning.CommissionOrderList>(WebServiceRequest.GetCommissioningOrder(sessionNumber));
                        if (commSession.ResultCode != 0) { throw new Exception(commSession.ErrorMessage); }
                        foreach (CommissionOrderVO actSession in commSession.ServiceMessage)
                        {
                            await Context.Navigation.PushAsync(new CommissioningOrderPage(actSession));
                        }
                    }
                    else
                    {
                        ServiceResult<StockSessionList> stocklist = await WebServiceClient.ExecuteRequestForResult<StockSessionList>(WebServiceRequest.GetStockSession(sessionNumber));
                        if (stocklist.ResultCode != 0) { throw new Exception(stocklist.ErrorMessage); }
                        foreach (StockSessionVO stockSession in stocklist.ServiceMessage)
                        {
                            await Context.Navigation.PushAsync(new StockSessionPage(stockSession));
                        }
                    }
                }
                else
                {
                    await _CommonFunctions.ShowInfoMessage(result.WarnMessage);
                }

                IsProgressActive = false;
                await LoadData(true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        /// <summary>
        /// Books on the selected position with the employee from sender (null in single-user mode).
        /// The position's warehouse and variant are used unless the page has SelectedStock, whose
        /// warehouse and variant then apply. The quantity is read again from the entry when
        /// sending.
        /// </summary>
        private async Task DoConfirmPPSOrderPos(object sender)
        {
            try
            {
                if (_PPSOrderPos == null) return;
                string selectedUser = DataTypeFunctions.CStr(sender);
                IsProgressActive = true;
                int warehouseID = _PPSOrderPos.WarehouseID;
                int variantID = _PPSOrderPos.VariantID;
                string additionalInfo = string.Empty;
                PPSOrderPage page = (PPSOrderPage)Context.CurrentPage;
                if (page.SelectedStock != null)
                {
                    warehouseID = page.SelectedStock.WarehouseID;
                    if (variantID != page.SelectedStock.VariantID) variantID = page.SelectedStock.VariantID;
                }
                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPPSOrderPosConfirm(_PPSOrderPos.PPSOrderPosID.ToString(), CQuantityOpen, selectedUser, variantID, _PPSOrderPos.ToString(true), additionalInfo, warehouseID));
                if (!string.IsNullOrEmpty(result.WarnMessage)) { throw new Exception(result.WarnMessage); }
                await LoadData(true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
    }
}
