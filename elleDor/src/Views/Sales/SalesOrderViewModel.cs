/*
 * Drives the sales order page: it loads the order's lines page by page from the web service, keeps
 * one line selected, and lets the user change its quantity, confirm or delete it. It also
 * processes, transforms, prints, signs and attaches documents to the whole order. Each write goes
 * to the server first; the order header or line list is then fetched again, so the page shows the
 * server's state rather than local edits. IsProgressActive acts as a shared busy flag. LoadData
 * skips while it is set unless forced, so callers that already set it pass forceReload. Leaving
 * the page asks the server to release the order's locks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Sales;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Sales;
using elleDor.UX.Commissioning;
using elleDor.UX.Sales;
using elleDor.UX.Tools;
using elleDor.UX.Tools.Documents;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace elleDor.Views.Sales
{
    public class SalesOrderViewModel : BaseViewModel
    {

        private SalesOrderPosList _pos = null;
        private SalesOrderVO _order = null;
        public Dictionary<string, string> _bt = null;

        /// <summary>
        /// Parses whatever text the txtQuantity entry currently holds, so it can differ from
        /// PosQuantity while the user is still typing.
        /// </summary>
        public decimal CQuantityOpen
        {
            get
            {
                return DataTypeFunctions.CDec(Context.CurrentPage.FindByName<Entry>("txtQuantity").Text);
            }
        }

        /// <summary>
        /// The setter raises a change notification after SetValue, so bindings to the header
        /// refresh whenever a fetched order replaces it.
        /// </summary>
        public SalesOrderVO SalesOrder
        {
            set
            {
                SetValue(ref _order, value);
                OnPropertyChanged();
            }
            get
            {
                return _order;
            }
        }
        /// <summary>
        /// Id of the selected line; 0 means no selection, which RefreshButtonState treats as
        /// disabled when no line object is held.
        /// </summary>
        public int CurrSalesOrderPosID { set; get; }
        /// <summary>
        /// Snapshot of CurrSalesOrderPosID taken before each reload, so the same line can be
        /// selected again in the new list.
        /// </summary>
        public int LastSalesOrderPosID { set; get; }
        public SalesOrderPosVO _SalesOrderPos { set; get; } = null;
        /// <summary>
        /// The selected line, under the name the page uses.
        /// </summary>
        public SalesOrderPosVO ActivePos => _SalesOrderPos;

        public SalesOrderPosList SalesOrderPos
        {
            set
            {
                SetValue(ref _pos, value);
                OnPropertyChanged();
            }
            get
            {
                return _pos;
            }
        }

        /// <summary>
        /// Re-entry guard for the PosQuantity setter, so a binding that writes back during
        /// OnPropertyChanged does not loop.
        /// </summary>
        bool inPropertyChange = false;

        /// <summary>
        /// Reads and writes the selected line's Quantity directly. With no selection it reads 0 and
        /// writes are ignored.
        /// </summary>
        public decimal PosQuantity
        {
            set
            {
                if (_SalesOrderPos != null)
                    if (!inPropertyChange)
                    {
                        inPropertyChange = true;
                        _SalesOrderPos.Quantity = value;
                        OnPropertyChanged();
                        inPropertyChange = false;
                    }
            }
            get
            {
                if (_SalesOrderPos != null)
                    return _SalesOrderPos.Quantity;
                return 0;
            }
        }
        public ICommand RefreshSalesOrderPosCommand { get; }
        public ICommand StartEmployeeTimeCommand { get; }
        public ICommand StartProtocolCommand { get; }
        public ICommand ConfirmPositionCommand { get; }
        public ICommand DeletePositionCommand { get; }
        public ICommand PosDetailsCommand { get; }
        public ICommand OpenDocumentsCommand { get; }
        public ICommand OpenSalesOrderDetailsCommand { get; }
        public ICommand OpenSalesOrderTasksCommand { get; }
        public ICommand IncQuantityCommand { get; }
        public ICommand DecQuantityCommand { get; }
        /// <summary>
        /// Run by the page when it appears or disappears. The page's Appearing and Disappearing
        /// events already reach the hooks below (Initialize), so these add nothing; running the
        /// hooks here too would load twice and release the locks twice.
        /// </summary>
        public ICommand AppearingCommand { get; }
        public ICommand DisappearingCommand { get; }

        public Dictionary<string, string> bdeUsers;
        public bool multiUser = true;

        public SalesOrderViewModel(elleDor.Interfaces.IApp app, Infrastructure.IPageInteractionContext context, SalesOrderVO order)
            : base(app, context)
        {
            // Assigned before the commands are built, since Initialize and later loads read
            // SalesOrder.OrderID.
            SalesOrder = order;

            RefreshSalesOrderPosCommand = new AsyncCommand(LoadSearchData);
            TakePhotoCommand = new AsyncCommand(TakePhoto);
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            OpenDocumentsCommand = new AsyncCommand(OpenDocuments);
            IncQuantityCommand = new Command(IncQuantity);
            DecQuantityCommand = new Command(DecQuantity);
            ConfirmPositionCommand = new AsyncCommand(ConfirmSalesOrderPos);
            DeletePositionCommand = new AsyncCommand(DeleteSalesOrderPos);
            PosDetailsCommand = new AsyncCommand(PosDetails);
            OpenSalesOrderDetailsCommand = new AsyncCommand(OpenSalesOrderDetails);
            AppearingCommand = new Command(() => { });
            DisappearingCommand = new Command(() => { });

            Initialize(context.CurrentPage);

            // sort / filter 
            sortTarget = "SalesOrderPos";
            // Maps each localized label to the key the base class passes back when sorting, for
            // example the PosIndex label gives "PosIndex".
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.SalesPosSortPosIndex,"PosIndex" },
                { jalmerexRES.SalesPosSortName1,"Name1" },
            };
            filterTarget = "SalesOrderPos";
            filterTypes = new Dictionary<string, string>
            {
                { jalmerexRES.SalesPosFilterAllPositions,"AllPositions" },
                 { jalmerexRES.SalesPosFilterOpenPositions,"OpenPositions" },
            };

            // menu
            actionTitle = jalmerexRES.SalesOrderActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "SalesOptions";
            actionTypes = new Dictionary<string, string>();
            // Values carry an optional ";color" suffix after the action key. The "Empty" entries
            // need distinct keys ("Empty1", "Empty2"), because Dictionary.Add throws on a
            // duplicate key.
            actionTypes.Add(jalmerexRES.SalesOrderProcess, "SalesOrderProcess;green");
            actionTypes.Add(jalmerexRES.SalesOrderTransform, "SalesOrderTransform;blue");
            actionTypes.Add("Empty1", "Empty");
            actionTypes.Add(jalmerexRES.SalesOrderDetails, "SalesDetails");
            actionTypes.Add(jalmerexRES.SalesOrderDocuments, "SalesDocuments");
            actionTypes.Add(jalmerexRES.SalesOrderSignature, "SalesSignature");
            actionTypes.Add("Empty2", "Empty");
            actionTypes.Add(jalmerexRES.SalesOrderPrint, "SalesOrderPrint");
            actionTypes.Add(jalmerexRES.SalesOrderDownload, "SalesOrderDownload");
            // The label print action appears only when the Label module is present.
            if (HasModule("Label"))
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");

        }

        /// <summary>
        /// init is set only after a successful LoadData. A return to the page after that, for
        /// example from a pushed details page, only refreshes the button state and keeps the loaded
        /// list.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            if (init)
            {
                RefreshButtonState();
                return;
            }
            if (!loadOnce)
            {
                await LoadData();
            }
        }

        /// <summary>
        /// Each time the page disappears, including when a child page is pushed, the server is
        /// asked to release the order's locks.
        /// </summary>
        protected override async void CurrentPageOnDisappearing(object sender, System.EventArgs eventArgs)
        {
            await DoReleaseLocks();
        }

        #region AppFunctions
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public override async Task OnViewModelActionChanged(string propertyName = null)
        {
            try
            {

                // Any OrderState other than 1 blocks print, download and transform. The exception
                // is caught below and its text is shown as an error.
                if (SalesOrder.OrderState != 1)
                {
                    if (propertyName == "SalesOrderPrint" | propertyName == "SalesOrderDownload" | propertyName == "SalesOrderTransform")
                        throw new System.Exception(jalmerexRES.SalesOrderPleaseProcess);
                }

                // Keys not listed here, such as the "Empty" spacer entries, fall through and do
                // nothing.
                switch (propertyName)
                {
                    case "SalesDocuments":
                        await OpenDocuments();
                        break;
                    case "SalesSignature":
                        await ConfirmSignature();
                        break;
                    case "SalesOrderProcess":
                        await SalesOrderProcess();
                        break;
                    case "SalesOrderTransform":
                        await SalesOrderTransform();
                        break;
                    case "SalesDetails":
                        await OpenSalesOrderDetails();
                        break;
                    case "SalesOrderPrint":
                    case "SalesOrderDownload":
                        bool downloadOnly = propertyName == "SalesOrderDownload";
                        await PrintEntity("SalesOrders", SalesOrder.OrderID, SalesOrder.OrderNumber,
                            SalesOrder.PrintFormID, downloadOnly);
                        break;
                    case "PrintLabel":
                        await PrintEntityLabel("SalesOrders", SalesOrder.OrderID, SalesOrder.OrderNumber);
                        break;
                    // TaskCreate can return null; the new task is opened only when one was
                    // created.
                    case "NewTask":
                        {
                            var tsk = await _TaskFunctions.TaskCreate("", "SalesOrders", SalesOrder.OrderID);
                            if (tsk != null)
                                await _TaskFunctions.OpenTask(tsk);
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Enables the quantity and line buttons only for an editable line. With a line held, the
        /// ID check is replaced by: neither completion flag set and the order not read-only. With
        /// no line held, the result is CurrSalesOrderPosID &gt; 0.
        /// </summary>
        public void RefreshButtonState()
        {
            bool enabled = ((CurrSalesOrderPosID > 0));

            if (_SalesOrderPos != null)
                enabled = !_SalesOrderPos.PosCompleted && !_SalesOrderPos.PosCompleted1 && !SalesOrder.IsReadOnly;

            Context.CurrentPage.FindByName<Entry>("txtQuantity").IsEnabled = enabled;

            // Assigning the line's own quantity again goes through PosQuantity, which raises the
            // change notification that refreshes the bound quantity entry.
            if (_SalesOrderPos != null)
                PosQuantity = _SalesOrderPos.Quantity;

            Context.CurrentPage.FindByName<Button>("cmdDecQuantity").IsEnabled = enabled;
            Context.CurrentPage.FindByName<Button>("cmdIncQuantity").IsEnabled = enabled;
            Context.CurrentPage.FindByName<Button>("cmdDelete").IsEnabled = enabled;
            Context.CurrentPage.FindByName<Button>("cmdConfirm").IsEnabled = enabled;
            Context.CurrentPage.FindByName<Button>("cmdInfo").IsEnabled = enabled;
            // The info button is always hidden, whatever enabled says.
            Context.CurrentPage.FindByName<Button>("cmdInfo").IsVisible = false;

        }

        /// <summary>
        /// forceReload lets callers that already set IsProgressActive (confirm, transform) reload
        /// anyway.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive && !forceReload)
                return;

            IsProgressActive = true;

            try
            {
                var lst = Context.CurrentPage.FindByName<CollectionView>("lstSalesOrderPos");
                // The selection is saved before the list is replaced, then matched by OrderPosID
                // below. If the previous line is gone, both the ID and the line end up cleared.
                LastSalesOrderPosID = CurrSalesOrderPosID;

                var ret = await WebServiceClient.ExecuteRequestForResult<SalesOrderPosList>(
                    WebServiceRequest.GetSalesOrderPositions(SalesOrder.OrderID, SearchText, currentPage)
                    );
                // A non-zero ResultCode becomes an exception, so the old list stays and init stays
                // false.
                if (ret.ResultCode != 0)
                    throw new System.Exception(ret.ErrorMessage);

                SalesOrderPos = ret.ServiceMessage;

                SetFilterSortColor(ret.CurrentSetFilter, ret.CurrentSetOrderBy);

                CurrSalesOrderPosID = 0;
                _SalesOrderPos = null;
                // The loop does not break, so if two entries shared an OrderPosID the last one
                // would be selected.
                foreach (SalesOrderPosVO obj in SalesOrderPos)
                {
                    if (obj.OrderPosID == LastSalesOrderPosID)
                    {
                        CurrSalesOrderPosID = obj.OrderPosID;
                        _SalesOrderPos = obj;
                        lst.SelectedItem = obj;
                    }
                }

                RefreshButtonState();

                init = true;

            }
            catch (System.Exception ex)
            {
                // The failure text is also kept on the order as CurrentError.
                SalesOrder.CurrentError = ex.Message;
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.SalesOrderErrorLoadingData + ": " + ex.Message);
            }
            // Runs after success or failure alike, so a read-only order shows its warning on every
            // load.
            if (SalesOrder.IsReadOnly)
                await _CommonFunctions.ShowWarnMessage(SalesOrder.IsReadOnlyMsg);
            IsProgressActive = false;
        }

        /// <summary>
        /// Advances to the next server page; when busy it returns before incrementing, so no page
        /// is skipped.
        /// </summary>
        public async Task LoadMoreData()
        {
            if (IsProgressActive)
                return;
            currentPage++;
            await LoadData();
        }

        /// <summary>
        /// Restarts from page 1 with the current SearchText; used for refresh, search and sort
        /// changes.
        /// </summary>
        public async Task LoadSearchData()
        {
            if (IsProgressActive)
                return;
            currentPage = 1;
            await LoadData();
        }

        private void IncQuantity()
        {
            if (_SalesOrderPos == null)
                return;
            // Steps the quantity according to the line's QuantityDecimals and assigns it through
            // PosQuantity so the entry updates.
            PosQuantity = DataTypeFunctions.IncrementNumber(_SalesOrderPos.Quantity, _SalesOrderPos.QuantityDecimals);
        }

        private void DecQuantity()
        {
            if (_SalesOrderPos == null)
                return;
            // Same step as IncQuantity, with the third argument true to decrement.
            PosQuantity = DataTypeFunctions.IncrementNumber(_SalesOrderPos.Quantity, _SalesOrderPos.QuantityDecimals, true);
        }

        private async Task TakePhoto()
        {

            MediaFunctions mf = new MediaFunctions();
            string refType = "SalesOrders";
            string refKey = SalesOrder.OrderID.ToString();

            if (_SalesOrderPos != null)
            {
                refType = "SalesOrderPos";
                refKey = _SalesOrderPos.OrderPosID.ToString();
            }

            await mf.TakePhoto(refType, refKey, "");

        }

        private async Task OpenDocuments()
        {
            await Context.Navigation.PushAsync(new EntityDocuments("SalesOrders", SalesOrder.OrderID));
        }

        /// <summary>
        /// Opens the product of the selected line.
        /// </summary>
        private async Task PosDetails()
        {
            try
            {
                if (_SalesOrderPos == null)
                    return;

                // Passes a "Products;<ProductID>" command string to the task functions to open the
                // product.
                await _TaskFunctions.OpenTaskCommand("Products;" + _SalesOrderPos.ProductID);
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        private async Task OpenSalesOrderDetails()
        {
            await Context.Navigation.PushAsync(new SalesOrderDetails(SalesOrder));
        }

        private async Task SalesOrderProcess()
        {
            // Processing runs only through the dialog's command, after the user confirms.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.SalesOrderProcessConfirmMessage,
                jalmerexRES.SalesOrderProcessConfirmMessageTitle, 0, new AsyncCommand(DoSalesOrderProcess));
        }

        private async Task ConfirmSalesOrderPos()
        {
            try
            {
                if (_SalesOrderPos == null)
                    return;

                await DoConfirmSalesOrderPos(null);

            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

        }

        private async Task DeleteSalesOrderPos()
        {
            try
            {
                if (_SalesOrderPos == null)
                    return;

                // The line is marked deleted before asking. Cancelling resets the flag. Confirming
                // sends the flagged line through DoConfirmSalesOrderPos, so deletion is a save of
                // this flag.
                _SalesOrderPos.PosDeleted = true;

                await _CommonFunctions.ShowConfirmMessage(jalmerexRES.SalesOrderDeletePosConfirmMessage,
                    jalmerexRES.SalesOrderDeletePosConfirmMessageTitle, 0, new AsyncCommand(DoConfirmSalesOrderPos),
                    new Command(() => { _SalesOrderPos.PosDeleted = false; }), jalmerexRES.Delete);

            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Saves the selected line, reloads the list, then fetches the order header again so values
        /// such as OrderSum reflect the change.
        /// </summary>
        private async Task DoConfirmSalesOrderPos(object sender)
        {
            try
            {

                if (_SalesOrderPos == null)
                    return;

                IsProgressActive = true;

                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetSalesOrderPos(SalesOrder.OrderID, _SalesOrderPos.OrderPosID, _SalesOrderPos.ToString(true)) 
                    );
                // A non-empty WarnMessage counts as failure and stops before the reload.
                if (!string.IsNullOrEmpty(result.WarnMessage))
                    throw new System.Exception(result.WarnMessage);

                // Forced, because IsProgressActive was set above and would otherwise make LoadData
                // return at once.
                await LoadData(true);

                var x = await WebServiceClient.ExecuteRequestForResult<SalesOrdersList>(
                    WebServiceRequest.GetSalesOrder(SalesOrder.OrderID));
                if (x.ResultCode != 0)
                    throw new System.Exception(x.ErrorMessage);

                // Only the first order in the returned list is used.
                foreach (var i in x.ServiceMessage)
                {
                    SalesOrder = i;
                    SalesOrder.OrderSum = i.OrderSum;
                    break;
                }

                IsProgressActive = false;

            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }

        }

        /// <summary>
        /// Tells the server to release the locks this page holds on the order; failures are only
        /// shown as an error message.
        /// </summary>
        private async Task DoReleaseLocks()
        {

            try
            {

                IsProgressActive = true;

                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetSalesOrderReleaseLocks(SalesOrder.OrderID) 
                    );
                if (!string.IsNullOrEmpty(result.WarnMessage))
                    throw new System.Exception(result.WarnMessage);

                IsProgressActive = false;

            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }

        }

        private async Task DoSalesOrderProcess()
        {

            try
            {

                // "$1" in the resource text is replaced with the order number for the busy notice.
                ProgressNotificationText = jalmerexRES.SalesOrderBeingProcessed.gsReplace("$1", SalesOrder.OrderNumber)
                    + " " + jalmerexRES.PleaseWait;
                IsProgressActive = true;

                // Set before the order is serialized, so the request sent to the server carries
                // ProcessFinal as true.
                SalesOrder.ProcessFinal = true;
                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetSalesOrderProcess(SalesOrder.OrderID, SalesOrder.ToString(true)) 
                    );
                if (!string.IsNullOrEmpty(result.WarnMessage))
                    throw new System.Exception(result.WarnMessage);

                var x = await WebServiceClient.ExecuteRequestForResult<SalesOrdersList>(
                    WebServiceRequest.GetSalesOrder(SalesOrder.OrderID));
                if (x.ResultCode != 0)
                    throw new System.Exception(x.ErrorMessage);

                foreach (var i in x.ServiceMessage)
                {
                    SalesOrder = i;
                    break;
                }

                // The page title follows the order number of the order fetched again.
                CurrentPage.Title = SalesOrder.OrderNumber;

                // After processing, the user is offered its commissioning order only if one exists
                // and the Dispo module is available.
                if (SalesOrder.CommissioningOrderID > 0 && HasModule("Dispo"))
                {
                    await _CommonFunctions.ShowConfirmMessage(jalmerexRES.SalesOrderOpenCommissioningOrder, jalmerexRES.CommissioningOrder,
                        0, new AsyncCommand(OpenCommissioningOrder));
                }

                IsProgressActive = false;

            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }

        }

        /// <summary>
        /// The picker and DoSalesOrderTransform share the "SalesOrderTypes" application property:
        /// the picker stores the choice there and the transform reads it back.
        /// </summary>
        public async Task SalesOrderTransform()
        {
            IsProgressActive = true;

            var order = await GetSalesOrderTypesPicker("SalesOrderTypes",
                 SalesOrder.OrderType, false);

            await _CommonFunctions.ShowInfoWithPicker(jalmerexRES.SalesOrderChooseTransformOrderType
                , jalmerexRES.SalesOrderTransform, 0,
                new AsyncCommand(() =>
                   {
                       return DoSalesOrderTransform();
                   }
                ), null, order);

            // Runs once the dialog call returns, clearing the busy flag set before the picker was
            // built.
            IsProgressActive = false;
        }


        private async Task ConfirmSignature()
        {
            // The name prompt is prefilled with any signature name already stored on the order.
            await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.SalesOrderSignatureWhoIsSigning
              , jalmerexRES.SalesOrderSignature, 0,
              new AsyncCommand(OpenSignaturePage),
                null, jalmerexRES.SalesOrderSignaturePleaseEnterName,
                SalesOrder.CustomerSignatureName);
        }

        private async Task OpenSignaturePage()
        {
            // Reads the name typed into the entry dialog from the "InfoViewEntry" application
            // property.
            SalesOrder.CustomerSignatureName = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");
            // Cleared so a later serialization of the order does not carry a final-processing flag
            // from this signature path.
            SalesOrder.ProcessFinal = false;
            await Context.Navigation.PushAsync(new SignaturePage("SalesOrders", SalesOrder.OrderID,
                SalesOrder.CustomerSignatureName), false);
        }

        private async Task DoSalesOrderTransform()
        {

            try
            {

                IsProgressActive = true;

                SalesOrderTypeVO ot = (SalesOrderTypeVO)CommonFunctions.GetApplicationCurrentProperty("SalesOrderTypes");
                if (ot == null)
                    throw new System.Exception(jalmerexRES.SalesOrderPleaseChooseOrderType);

                var ret = await WebServiceClient.ExecuteRequestForResult<IntegerResult>(
                    WebServiceRequest.SetSalesOrderTransform(SalesOrder.OrderID, ot.OrderType) 
                    );
                if (!string.IsNullOrEmpty(ret.WarnMessage))
                    throw new System.Exception(ret.WarnMessage);

                int orderID = ret.ServiceMessage.Value;
                // Fails only when the result code is bad and no ID came back. For example,
                // ResultCode 1 with ID 0 throws, but ResultCode 1 with ID 42 carries on and opens
                // order 42.
                if (ret.ResultCode != 0 && orderID == 0)
                    throw new System.Exception(ret.ErrorMessage);

                var x = await WebServiceClient.ExecuteRequestForResult<SalesOrdersList>(
                    WebServiceRequest.GetSalesOrder(orderID));
                if (x.ResultCode != 0)
                    throw new System.Exception(x.ErrorMessage);

                foreach (var i in x.ServiceMessage)
                {
                    // The page switches to the new order that the transform created, and the lines
                    // are then loaded for it.
                    SalesOrder = i;
                    break;
                }

                CurrentPage.Title = SalesOrder.OrderNumber;

                await LoadData(true);
                IsProgressActive = false;

            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }

        }

        private async Task OpenCommissioningOrder()
        {

            // Nothing opens when the order has no commissioning order.
            if (SalesOrder.CommissioningOrderID == 0)
                return;

            CommissionOrderVO cord = new CommissionOrderVO();
            cord = await cord.Load(WebServiceClient, SalesOrder.CommissioningOrderID);
            await Context.Navigation.PushAsync(new CommissioningOrderPage(cord), true);

        }


        #endregion


    }
}
