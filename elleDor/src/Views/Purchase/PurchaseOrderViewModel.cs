/*
 * Drives the page that lists one purchase order's positions, loading them page by page from the
 * web service and keeping the selected position across reloads by its ID. The selected position's
 * quantity can be changed locally with the plus and minus buttons and is written back when
 * confirmed or deleted; after each save the positions and the order header are fetched again. A
 * popup action list dispatches order-level work: processing, converting to another order type,
 * printing, downloading, documents, details, label printing and new tasks. The IsProgressActive
 * flag stops a second load from starting while one runs, so internal callers that already set it
 * must pass forceReload. Server locks on the order are released whenever the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.Results.Purchase;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Purchase;
using elleDor.UX.Tools;
using elleDor.UX.Sales;
using Xamarin.Essentials;
using Xamarin.Forms;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools.Tasks;
using elleDor.UX.Tools.Documents;
using elleDor.UX.Purchase;

namespace elleDor.Views.Purchase
{
    public class PurchaseOrderViewModel : BaseViewModel
    {
        private PurchaseOrderPosList _pos;
        private PurchaseOrderVO _order;
        public Dictionary<string, string> _bt;
        /// <summary>
        /// Reentrancy guard for the PosQuantity setter, so a change notification that writes the
        /// value back cannot recurse into the setter.
        /// </summary>
        bool inPropertyChange = false;

        public Dictionary<string, string> bdeUsers = null;

        public decimal CQuantityOpen
        {
            get
            {
                // Re-parses the quantity entry's current text on every read rather than using the
                // bound position, so it reflects whatever the user has typed.
                return DataTypeFunctions.CDec(((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text);
            }
        }
        
        public PurchaseOrderVO PurchaseOrder
        {
            get => _order;
            set
            {
                SetValue(ref _order, value);
                OnPropertyChanged("PurchaseOrder");
            }
        }

        public int CurrPurchaseOrderPosID { get; set; }
        public int LastPurchaseOrderPosID { get; set; }

        /// <summary>
        /// The selected position; LoadData sets it to the row whose ID matches the previous
        /// selection, or to null when no row matches.
        /// </summary>
        public PurchaseOrderPosVO _PurchaseOrderPos { get; set; }

        public PurchaseOrderPosList PurchaseOrderPos
        {
            get => _pos;
            set
            {
                SetValue(ref _pos, value);
                OnPropertyChanged("PurchaseOrderPos");
            }
        }

        #region SimQuantity stuff
        public decimal PosQuantity
        {
            get
            {
                // With nothing selected the getter yields zero and the setter does nothing, so the
                // buttons cannot create a quantity without a position.
                if (_PurchaseOrderPos != null)
                    return _PurchaseOrderPos.Quantity;

                return decimal.Zero;
            }

            set
            {
                if (_PurchaseOrderPos != null && !this.inPropertyChange)
                {
                    this.inPropertyChange = true;

                    // Changes only the local copy; the server sees the new quantity when the
                    // position is serialized in DoConfirmPurchaseOrderPos.
                    _PurchaseOrderPos.Quantity = value;
                    OnPropertyChanged(nameof(PosQuantity));

                    this.inPropertyChange = false;
                }
            }
        }
        #endregion

        public ICommand RefreshPurchaseOrderPosCommand { get; }
        public ICommand StartEmployeeTimeCommand { get; }
        public ICommand StartProtocolCommand { get; }
        public ICommand ConfirmPositionCommand { get; }
        public ICommand DeletePositionCommand { get; }
        public ICommand PosDetailsCommand { get; }
        public ICommand OpenDocumentsCommand { get; }
        public ICommand OpenPurchaseOrderDetailsCommand { get; }
        public ICommand OpenPurchaseOrderTasksCommand { get; }
        public ICommand IncQuantityCommand { get; }
        public ICommand DecQuantityCommand { get; }

        public bool multiUser = true;

        public PurchaseOrderViewModel(IApp app, Infrastructure.IPageInteractionContext context, PurchaseOrderVO order) : base(app, context)
        {
            PurchaseOrder = order;
            // Refresh and search share LoadSearchData, so both jump back to page 1 instead of
            // reloading the current page.
            RefreshPurchaseOrderPosCommand = new Infrastructure.AsyncCommand(LoadSearchData);
            TakePhotoCommand = new Infrastructure.AsyncCommand(TakePhoto);
            SearchCommand = new Infrastructure.AsyncCommand(LoadSearchData);
            ScanBarCode = new Infrastructure.AsyncCommand(ScanBarCodeTask);
            OpenDocumentsCommand = new Infrastructure.AsyncCommand(OpenDocuments);
            PosDetailsCommand = new Infrastructure.AsyncCommand(PosDetails);
            IncQuantityCommand = new Command(IncQuantity);
            DecQuantityCommand = new Command(DecQuantity);
            ConfirmPositionCommand = new Infrastructure.AsyncCommand(ConfirmPurchaseOrderPos);
            DeletePositionCommand = new Infrastructure.AsyncCommand(DeletePurchaseOrderPos);

            //Start initialization
            Initialize(context.CurrentPage);

            //filtering | ordering | actions
            sortTarget = "PurchaseOrderPos";
            // Each display label maps to the key handed to the server for ordering the positions
            // list.
            sortTypes = new Dictionary<string, string>{
                {jalmerexRES.PurchasePosSortPosIndex, "PosIndex"},
                {jalmerexRES.PurchasePosSortName1, "Name1"}
            };

            filterTarget = "PurchaseOrderPos";
            filterTypes = new Dictionary<string, string>{
               {jalmerexRES.PurchasePosFilterAllPositions, "AllPositions"},
               {jalmerexRES.PurchasePosFilterOpenPositions, "OpenPositions"}
            };

            //actions popup
            actionTitle = jalmerexRES.PurchaseOrderActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "PurchaseOptions";
            // Dictionary keys must be unique, so the two placeholder entries use different keys,
            // Empty1 and Empty2, for the same value.
            actionTypes = new Dictionary<string, string>
            {
                {jalmerexRES.PurchaseOrderProcess, "PurchaseOrderProcess;green"},
                {jalmerexRES.PurchaseOrderTransform, "PurchaseOrderTransform;blue"},
                {"Empty1", "Empty"},
                {jalmerexRES.PurchaseOrderDetails, "PurchaseDetails"},
                {jalmerexRES.PurchaseOrderDocuments, "PurchaseDocuments"},
                {"Empty2", "Empty"},
                {jalmerexRES.PurchaseOrderPrint, "PurchaseOrderPrint"},
                {jalmerexRES.PurchaseOrderDownload, "PurchaseOrderDownload"}
            };

            // Label printing is offered only when the Label module is present, while the new-task
            // entry is always appended last.
            if (HasModule("Label"))
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");

            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // init becomes true only after a successful load, so later appearances, such as
            // returning from a pushed page, just refresh the buttons instead of fetching again.
            if (init)
            {
                RefreshButtonState();
                return;
            }

            if (!loadOnce)
                await LoadData(false);
        }

        protected override async void CurrentPageOnDisappearing(object sender, EventArgs eventArgs)
        {
            // Runs on every disappearance, including when a child page is pushed, and tells the
            // server to drop its locks on this order.
            await DoReleaseLocks();
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public override async Task OnViewModelActionChanged(string propertyName = null)
        {
            try
            {
                // Printing and converting require OrderState 1; for example, with state 0 a
                // download still goes through but a print raises the please-process message, which
                // the catch below shows as an error.
                if (this.PurchaseOrder.OrderState != 1)
                {
                    if (propertyName == "PurchaseOrderPrint" ||
                        propertyName == "PurchaseOrderTransform"
                        )
                        throw new Exception(jalmerexRES.PurchaseOrderPleaseProcess);
                }

                switch (propertyName)
                {
                    case "PurchaseDocuments":
                        await OpenDocuments();
                        break;
                    case "PurchaseOrderProcess":
                        await PurchaseOrderProcess();
                        break;
                    case "PurchaseOrderTransform":
                        await PurchaseOrderTransform();
                        break;
                    case "PurchaseOrderPrint":
                    case "PurchaseOrderDownload":
                        // Print and download share one call and differ only in the last argument,
                        // which is true only for the download entry.
                        await PrintEntity("PurchaseOrders", PurchaseOrder.OrderID, PurchaseOrder.OrderNumber, PurchaseOrder.PrintFormID, (propertyName == "PurchaseOrderDownload"));
                        break;
                    case "PrintLabel":
                        await PrintEntityLabel("PurchaseOrders", PurchaseOrder.OrderID, PurchaseOrder.OrderNumber, 0, "", 0, 1); 
                        break;
                    case "NewTask":
                        var task = await _TaskFunctions.TaskCreate("", "PurchaseOrders", PurchaseOrder.OrderID);
                        // A null result means no task was created, so nothing is opened.
                        if (task != null)
                            await _TaskFunctions.OpenTask(task);
                        break;
                    case "PurchaseDetails":
                        await OpenPurchaseOrderDetails();
                        break;
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public void RefreshButtonState()
        {
            // Starts from whether an ID is selected, but once a position object exists its
            // completion flags and the order's read-only flag decide instead; a position with
            // PosCompleted set disables all controls.
            bool btnStateEnabled = CurrPurchaseOrderPosID > 0;

            if (_PurchaseOrderPos != null)
            {
                btnStateEnabled = !_PurchaseOrderPos.PosCompleted &&
                                  !_PurchaseOrderPos.PosCompleted1 &&
                                  !PurchaseOrder.IsReadOnly;
            }

            ((Entry) Context.CurrentPage.FindByName("txtQuantity")).IsEnabled = (btnStateEnabled);

            // Reassigning the same value raises the PosQuantity change notification so the bound
            // entry shows the selected row's quantity.
            if (_PurchaseOrderPos != null)
                PosQuantity = _PurchaseOrderPos.Quantity;

            ((Button) Context.CurrentPage.FindByName("cmdDecQuantity")).IsEnabled = (btnStateEnabled);
            ((Button) Context.CurrentPage.FindByName("cmdIncQuantity")).IsEnabled = (btnStateEnabled);
            ((Button) Context.CurrentPage.FindByName("cmdDelete")).IsEnabled = (btnStateEnabled);
            ((Button) Context.CurrentPage.FindByName("cmdConfirm")).IsEnabled = (btnStateEnabled);
            ((Button) Context.CurrentPage.FindByName("cmdInfo")).IsEnabled = (btnStateEnabled);
            ((Button) Context.CurrentPage.FindByName("cmdInfo")).IsVisible = false;
        }

        #region DATA METHODS

        public async Task LoadData(bool forceReload = false)
        {
            // Stops overlapping loads; callers that have already set IsProgressActive themselves
            // pass forceReload true, or their reload would be skipped.
            if (IsProgressActive && !forceReload) return;

            IsProgressActive = true;

            try
            {
                var lst = (CollectionView) Context.CurrentPage.FindByName("lstPurchaseOrderPos");

                // Remembers the selection before the list is replaced, so it can be found again in
                // the new data.
                LastPurchaseOrderPosID = CurrPurchaseOrderPosID;

                var result =
                    await WebServiceClient
                        .ExecuteRequestForResult<PurchaseOrderPosList>(
                            WebServiceRequest.GetPurchaseOrderPositions(
                                PurchaseOrder.OrderID, SearchText, currentPage));
                // A nonzero ResultCode is raised as an exception and shown by the catch with the
                // loading-error prefix.
                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }

                PurchaseOrderPos = result.ServiceMessage;

                this.SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);

                // Clears the selection first so a vanished row leaves nothing selected; e.g. with
                // last ID 15 and rows 12 and 15 returned, row 15 is reselected, and with rows 12
                // and 14 the selection becomes empty.
                CurrPurchaseOrderPosID = 0;
                _PurchaseOrderPos = null;
                foreach (var element in PurchaseOrderPos)
                {
                    if (element.OrderPosID == LastPurchaseOrderPosID)
                    {
                        CurrPurchaseOrderPosID = element.OrderPosID;
                        _PurchaseOrderPos = element;
                        lst.SelectedItem = element;
                    }
                }

                RefreshButtonState();
                // Marks the first successful load so CurrentPageOnAppearing stops reloading.
                init = true;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.PurchaseOrderErrorLoadingData + ": " +
                                                        ex.Message
                );
            }

            // Shown after every load attempt, failed ones included, because errors are caught
            // above.
            if (PurchaseOrder.IsReadOnly)
                await _CommonFunctions.ShowWarnMessage(PurchaseOrder.IsReadOnlyMsg);

            // Reached even after an error, since the catch does not rethrow, so the guard is
            // always released.
            IsProgressActive = false;
        }
        
        public async Task LoadMoreData()
        {
            // Checked before incrementing so a rejected call does not skip a page.
            if (IsProgressActive) return;

            currentPage += 1;

            await LoadData();
        }
        
        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;
            // A new search or sort must start at the first page, otherwise results would begin at
            // whatever page was last loaded.
            currentPage = 1;
            await LoadData();
        }
        #endregion

        #region Photo
        void IncQuantity()
        {
            if (_PurchaseOrderPos == null)
                return;

            // Steps the quantity while respecting the position's number of decimals; the last
            // argument is false for increasing and true for decreasing.
            PosQuantity = DataTypeFunctions.IncrementNumber(_PurchaseOrderPos.Quantity, _PurchaseOrderPos.QuantityDecimals, false);
        }

        void DecQuantity()
        {
            if (_PurchaseOrderPos == null)
                return;

            PosQuantity = DataTypeFunctions.IncrementNumber(_PurchaseOrderPos.Quantity, _PurchaseOrderPos.QuantityDecimals, true);
        }

        async Task TakePhoto()
        {
            var mediaFcts = new MediaFunctions();

            var entityName = "PurchaseOrders";
            var entityId = PurchaseOrder.OrderID.ToString();

            // The photo is attached to the selected position when there is one, otherwise to the
            // whole order.
            if (_PurchaseOrderPos != null)
            {
                entityName = "PurchaseOrderPos";
                entityId = _PurchaseOrderPos.OrderPosID.ToString();
            }

            await mediaFcts.TakePhoto(entityName, entityId);
        }
        #endregion

        #region open views
        async Task PosDetails()
        {
        }

        async Task OpenDocuments()
        {
            // Opens the document list for this order under the PurchaseOrders entity name.
            await Context.Navigation.PushAsync(
                new EntityDocuments("PurchaseOrders", PurchaseOrder.OrderID));
        }
        
        async Task OpenPurchaseOrderDetails()
        {
            await Context.Navigation.PushAsync(
                new PurchaseOrderDetails(this.PurchaseOrder));
        }
        #endregion

        #region Actions: confirm/delete pos
        async Task PurchaseOrderProcess()
        {
            // Only asks; DoPurchaseOrderProcess runs solely through the confirm command passed
            // here.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.PurchaseOrderProcessConfirmMessage,
                jalmerexRES.PurchaseOrderProcessConfirmMessageTitle, 0,
                new Infrastructure.AsyncCommand(DoPurchaseOrderProcess)); 
        }

        async Task ConfirmPurchaseOrderPos()
        {
            try
            {
                if (_PurchaseOrderPos == null)
                    return;

                // Passes null because the sender parameter exists only so the method can also
                // serve as the confirm dialog's command.
                await this.DoConfirmPurchaseOrderPos(null);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        async Task DeletePurchaseOrderPos()
        {
            try
            {
                if (_PurchaseOrderPos == null)
                    return;

                // Deletion is expressed as a flag on the position, set before asking so the
                // confirm command can send it with the same save request used for confirming.
                _PurchaseOrderPos.PosDeleted = true;

                await _CommonFunctions.ShowConfirmMessage(jalmerexRES.PurchaseOrderDeletePosConfirmMessage,
                    jalmerexRES.PurchaseOrderDeletePosConfirmMessageTitle, 0,
                    new Infrastructure.AsyncCommand(DoConfirmPurchaseOrderPos),
                    new Command(() => { _PurchaseOrderPos.PosDeleted = false; }),
                    jalmerexRES.Delete);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        async Task DoConfirmPurchaseOrderPos(object sender)
        {
            try
            {
                if (_PurchaseOrderPos == null)
                    return;

                IsProgressActive = true;

                // Sends the whole position, quantity and delete flag included, serialized through
                // ToString(true).
                var response = await WebServiceClient
                    .ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetPurchaseOrderPos(PurchaseOrder.OrderID, _PurchaseOrderPos.OrderPosID,
                            _PurchaseOrderPos.ToString(true))
                    );

                // A nonempty WarnMessage is treated as failure and surfaced through the catch.
                if (!string.IsNullOrEmpty(response.WarnMessage))
                    throw new Exception(response.WarnMessage);

                // forceReload is required here because IsProgressActive was set above and would
                // otherwise make LoadData return at once.
                await LoadData(true);

                // The header is fetched again because saving a position can change order-level
                // values such as the sum; only the first returned order is used, and an empty list
                // leaves the header as it was.
                var resultOrder = await WebServiceClient
                    .ExecuteRequestForResult<PurchaseOrdersList>(
                        WebServiceRequest.GetPurchaseOrder(PurchaseOrder.OrderID)
                    );
                if (resultOrder.ResultCode != 0)
                {
                    throw new Exception(resultOrder.ErrorMessage);
                }

                foreach (var purchaseOrder in resultOrder.ServiceMessage)
                {
                    this.PurchaseOrder = purchaseOrder;
                    this.PurchaseOrder.OrderSum = purchaseOrder.OrderSum;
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

        async Task DoReleaseLocks()
        {
            try
            {
                IsProgressActive = true;

                // Any warning from the server is shown as an error, and the progress flag is
                // cleared on both paths.
                var response = await WebServiceClient
                    .ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetPurchaseOrderReleaseLocks(PurchaseOrder.OrderID)
                    );

                if (!string.IsNullOrEmpty(response.WarnMessage))
                    throw new Exception(response.WarnMessage);

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        async Task DoPurchaseOrderProcess()
        {
            try
            {
                // The $1 placeholder in the resource text is replaced by the order number before
                // the please-wait suffix is added.
                this.ProgressNotificationText = jalmerexRES.PurchaseOrderBeingProcessed.gsReplace("$1", PurchaseOrder.OrderNumber) +
                                                " " + jalmerexRES.PleaseWait;
                IsProgressActive = true;

                var response = await WebServiceClient
                    .ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetPurchaseOrderProcess(PurchaseOrder.OrderID, PurchaseOrder.ToString(true))
                    );

                if (!string.IsNullOrEmpty(response.WarnMessage))
                    throw new Exception(response.WarnMessage);

                var resultOrder = await WebServiceClient
                    .ExecuteRequestForResult<PurchaseOrdersList>(
                        WebServiceRequest.GetPurchaseOrder(PurchaseOrder.OrderID)
                    );
                if (resultOrder.ResultCode != 0)
                {
                    throw new Exception(resultOrder.ErrorMessage);
                }

                foreach (var purchaseOrder in resultOrder.ServiceMessage)
                {
                    this.PurchaseOrder = purchaseOrder;
                    break;
                }

                // The page title follows the order number, which may differ after processing.
                CurrentPage.Title = PurchaseOrder.OrderNumber;

                // The offer to open the linked commissioning order appears only when one exists
                // and the Dispo module is present.
                if (PurchaseOrder.CommissioningOrderID > 0 && HasModule("Dispo"))
                {
                    await _CommonFunctions.ShowConfirmMessage(jalmerexRES.PurchaseOrderOpenCommissioningOrder,
                        jalmerexRES.CommissioningOrder, 0,
                        new Infrastructure.AsyncCommand(OpenCommissioningOrder));
                }

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        public async Task PurchaseOrderTransform()
        {
            IsProgressActive = true;

            // The picker stores its choice under the PurchaseOrderTypes key, which
            // DoPurchaseOrderTransform reads back; the current order type is passed in.
            var picker = await GetPurchaseOrderTypesPicker("PurchaseOrderTypes", this.PurchaseOrder.OrderType, false);

            await _CommonFunctions.ShowInfoWithPicker(jalmerexRES.PurchaseOrderChooseTransformOrderType,
                jalmerexRES.PurchaseOrderTransform, 0,
                new Infrastructure.AsyncCommand(() => DoPurchaseOrderTransform()),
                null, picker);

            IsProgressActive = false;
        }

        private async Task DoPurchaseOrderTransform()
        {
            try
            {
                IsProgressActive = true;

                // Reads the picker's choice through the shared application property; no choice
                // raises the please-choose message.
                var orderType = (PurchaseOrderTypeVO)CommonFunctions.GetApplicationCurrentProperty("PurchaseOrderTypes"); 
                if (orderType == null) 
                    throw new Exception(jalmerexRES.PurchaseOrderPleaseChooseOrderType);

                var result1 = await WebServiceClient
                    .ExecuteRequestForResult<IntegerResult>(
                        WebServiceRequest.SetPurchaseOrderTransform(PurchaseOrder.OrderID, orderType.OrderType)
                    );

                if (!string.IsNullOrEmpty(result1.WarnMessage))
                    throw new Exception(result1.WarnMessage);

                int newOrderID = result1.ServiceMessage.Value;

                // Fails only when the server reports an error and also returns no new ID; for
                // example, ResultCode 2 with new ID 57 still continues to load order 57.
                if ((result1.ResultCode != 0) && newOrderID == 0)
                {
                    throw new Exception(result1.ErrorMessage);
                }

                // Loads the newly created order, so the page switches from the source order to the
                // converted one.
                var resultOrder = await WebServiceClient
                    .ExecuteRequestForResult<PurchaseOrdersList>(
                        WebServiceRequest.GetPurchaseOrder(newOrderID)
                    );

                if (resultOrder.ResultCode != 0)
                {
                    throw new Exception(resultOrder.ErrorMessage);
                }

                foreach (var purchaseOrder in resultOrder.ServiceMessage)
                {
                    this.PurchaseOrder = purchaseOrder;
                    break;
                }

                CurrentPage.Title = PurchaseOrder.OrderNumber;

                // Positions are reloaded for the new order; forceReload is needed since the
                // progress flag is already set.
                await LoadData(true);

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        async Task OpenCommissioningOrder()
        {
            // Without a linked commissioning order there is nothing to open.
            if (PurchaseOrder.CommissioningOrderID == 0)
                return;

            var tmpCommOrder = new CommissionOrderVO();
            // The order is fetched from the web service before the commissioning page is pushed
            // with animation.
            tmpCommOrder = await tmpCommOrder.Load(WebServiceClient, PurchaseOrder.CommissioningOrderID);

            await this.Context.Navigation.PushAsync(new UX.Commissioning.CommissioningOrderPage(tmpCommOrder), true);
        }
        #endregion
    }
}
