/*
 * Drives the screen for a single commissioning order position. It fills the page's entries, labels
 * and buttons from the position and its order, and lets the user pick source, transfer, target and
 * device warehouses, change the unit, edit the memo, and split, book or cancel the position,
 * sending each change to the web service. Work that leaves the page comes back through
 * CurrentPageOnAppearing, which reads search results and selections stored in application
 * properties, saves them and redraws. The saving, booking, splitting and loading methods share the
 * IsProgressActive flag and return at once while it is set. Saves and bookings send the quantity
 * typed into txtQuantity rather than the model's value.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using elleDor.Services.VO.Tools.Products;
using elleDor.UX.Commissioning;
using elleDor.UX.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace elleDor.Views.Commissioning {
    public class CommissioningOrderPosViewModel : BaseViewModel
    {
        #region properties
        /// <summary>
        /// The order this position belongs to. Its CommissioningType picks which warehouse fields
        /// are shown and which movement text a booking uses, and AskBeforeBooking decides whether
        /// booking asks first.
        /// </summary>
        public CommissionOrderVO _comm { get; set; }
        /// <summary>
        /// The position being edited. It is serialized with ToString(true) for every save and
        /// booking, and LoadData replaces it with the server's copy.
        /// </summary>
        public CommissionOrderPosVO _commpos { get; set; }
        public ProductSerialNumbersList CurrSelectedSerialNumbers { get; set; }
        public ProductStockVO _CurrPS { get; set; }

        private string _warehouse;
        private int _posdecimals;
        private string _statecolor;
        private string _weigth;

        public ICommand OpenCommissionOrderPosDetailsCommand { get; }
        public ICommand BookPositionCommand { get; }
        public ICommand DeletePositionCommand { get; }

        public ICommand OpenVariantsCommand { get; }
        public ICommand ChangeUnitCommand { get; }
        public ICommand SelectSourceWarehouseCommand { get; }
        public ICommand SelectTargetWarehouseCommand { get; }
        public ICommand SelectTransferWarehouseCommand { get; }
        public ICommand SelectSourceWarehouseDeviceCommand { get; }
        /// <summary>
        /// Parses the txtQuantity entry on the current page with the resource culture each time it
        /// is read, so it reflects typing that has not been saved.
        /// </summary>
        public decimal CQuantity { get { return ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text.CDec(jalmerexRES.Culture); } }
        public string Warehouse
        {
            get { return _warehouse; }
            set { SetValue(ref _warehouse, value); }
        }
        public int PosDecimals
        {
            get { return _posdecimals; }
            set { SetValue(ref _posdecimals, value); }
        }
        public string StateColor
        {
            get { return _statecolor; }
            set { SetValue(ref _statecolor, value); }
        }
        public string WeightWithUnit
        {
            get { return _weigth; }
            set { SetValue(ref _weigth, value); }
        }
        private bool _quantityenabled;
        /// <summary>
        /// Handed on to the details page opened by OpenCommissionOrderPosDetails.
        /// </summary>
        public CommissioningOrderPosPage _pageParent { get; set; }
        public bool QuantityEnabled
        {
            get { return _quantityenabled; }
            set { SetValue(ref _quantityenabled, value); }
        }
        #endregion

        #region constructors
        public CommissioningOrderPosViewModel(IApp app, Infrastructure.IPageInteractionContext context, CommissionOrderPosVO commpos, CommissionOrderVO comm, CommissioningOrderPosPage pageParent) : base(app, context)
        {
            _comm = comm;
            _commpos = commpos;
            _pageParent = pageParent;

            this.Initialize(context.CurrentPage);

            WebServiceClient = App.Services.GetService<IWebServiceClient>();

            TakePhotoCommand = new Infrastructure.AsyncCommand(TakePhoto);
            EditMemoTextCommand = new Infrastructure.AsyncCommand(EditMemoText);
            BookPositionCommand = new Infrastructure.AsyncCommand(BookPosition);
            DeletePositionCommand = new Infrastructure.AsyncCommand(DeleteCommissioningPos);
            ChangeUnitCommand = new Infrastructure.AsyncCommand(ChangeUnit);
            OpenCommissionOrderPosDetailsCommand = new Infrastructure.AsyncCommand(OpenCommissionOrderPosDetails);
            SelectSourceWarehouseCommand = new Infrastructure.AsyncCommand(this.SelectSourceWarehouseList);
            SelectSourceWarehouseDeviceCommand = new Infrastructure.AsyncCommand(this.SelectTargetWarehouseDeviceList);
            SelectTargetWarehouseCommand = new Infrastructure.AsyncCommand(this.SelectTargetWarehouseList);
            SelectTransferWarehouseCommand = new Infrastructure.AsyncCommand(this.SelectTransferWarehouseList);

            actionTitle = jalmerexRES.CommissioningOrderPosActionsTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "CommissioningOrderPosOptions";

            // Maps the menu text shown to the user to the action key that OnViewModelActionChanged
            // switches on. The label entry is offered only when the Label module is present, so
            // the menu holds two or three entries.
            actionTypes = new Dictionary<string, string>();
            actionTypes.Add(jalmerexRES.CommissioningOrderPosActionSplitPos, "SplitPos");
            if (HasModule("Label"))
            {
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            }
            actionTypes.Add(jalmerexRES.CommissioningOrderPosActionCancelPos, "CancelPos;red");
        }
        #endregion

        #region events
        /// <summary>
        /// Runs on every appearance: it first applies a pending warehouse search result, then any
        /// selections left by sub-pages, and then redraws.
        /// </summary>
        protected async override void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // When a warehouse search returns, the element name decides which pair of ID and
            // description fields on the position receives the found value and its text.
            if (EntitySearchInteraction() && _commpos != null)
            {
                if (returnFromSearchElementName == "txtSourceWarehouse")
                {
                    _commpos.SourceWarehouseID = searchLastFound.CInt();
                    _commpos.SourceWarehouseDesc = searchLastFoundExt.CStr();
                }
                if (returnFromSearchElementName == "txtTransferWarehouse")
                {
                    _commpos.TransferWarehouseID = searchLastFound.CInt();
                    _commpos.TransferWarehouseDesc = searchLastFoundExt.CStr();
                }
                if (returnFromSearchElementName == "txtTargetWarehouseDevice")
                {
                    _commpos.DestinationWarehouseDeviceID = searchLastFound.CInt();
                    _commpos.DestinationWarehouseDeviceDesc = searchLastFoundExt.CStr();
                }
                if (returnFromSearchElementName == "txtTargetWarehouse")
                {
                    _commpos.DestinationWarehouseID = searchLastFound.CInt();
                    _commpos.DestinationWarehouseDesc = searchLastFoundExt.CStr();
                }
                // The element name is passed as the save field, and autoClose is false so the page
                // stays open after the picked warehouse is saved.
                await SaveCommissioningOrderPos(returnFromSearchElementName, false);
                // Resetting stops the same search result from being applied again on the next
                // appearance.
                EntitySearchResetInteraction();
            }

            // Selections are only picked up while the current page is this page type.
            if (Context.CurrentPage.GetType() == typeof(CommissioningOrderPosPage))
            {
                CommissioningOrderPosPage page = (CommissioningOrderPosPage)Context.CurrentPage;

                // Charges, serial numbers and variants chosen on sub-pages arrive through
                // application properties. Each one is reset after use so that it is applied only
                // once.
                ProductChargesList charges = (ProductChargesList)CommonFunctions.GetApplicationCurrentProperty("SelectedCharges");
                if (charges != null)
                {
                    _commpos.Charges = charges;
                    // The position quantity is replaced by the selection's selectedQuantity,
                    // dropping whatever the model held.
                    _commpos.Quantity = _commpos.Charges.selectedQuantity();
                    CommonFunctions.ResetApplicationCurrentProperty("SelectedCharges");
                }

                ProductSerialNumbersList sernuml = (ProductSerialNumbersList)CommonFunctions.GetApplicationCurrentProperty("SelectedSerials");
                if (sernuml != null)
                {
                    _commpos.SerialNumbers = sernuml;
                    _commpos.Quantity = _commpos.SerialNumbers.selectedQuantity();
                    await _CommonFunctions.ShowInfoMessage(_commpos.SerialNumbers.selectedQuantity().ToString(), "");
                    CommonFunctions.ResetApplicationCurrentProperty("SelectedSerials");
                }


                ProductVariantsList variants = (ProductVariantsList)CommonFunctions.GetApplicationCurrentProperty("SelectedVariants");
                if (variants != null)
                {
                    _commpos.Variants = variants;
                    CommonFunctions.ResetApplicationCurrentProperty("SelectedVariants");
                }

                _ = page.PageResult;
            }

            // Redraws from the model in every case, including when no search result or selection
            // came back.
            UpdateViewFromModel();
        }

        async public override Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                switch (properyName)
                {
                    // Offers four split types with the second preselected and a default quantity
                    // of 1. The dialog's command runs DoSplitCommissioningOrderPos, which reads
                    // the chosen index and the entered quantity back from application properties.
                    case "SplitPos":
                        Picker splitTypes = new Picker();
                        splitTypes.AutomationId = "PosSplitPicker";
                        splitTypes.Items.Add(jalmerexRES.CommissioningOrderPosSplitReduce);
                        splitTypes.Items.Add(jalmerexRES.CommissioningOrderPosSplitSplit);
                        splitTypes.Items.Add(jalmerexRES.CommissioningOrderPosSplitDivide);
                        splitTypes.Items.Add(jalmerexRES.CommissioningOrderPosSplitBatch);
                        splitTypes.SelectedIndex = 1;

                        await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.CommissioningOrderPosSplitMessage, jalmerexRES.CommissioningOrderPosActionSplitPos, 0, new Infrastructure.AsyncCommand(() => this.DoSplitCommissioningOrderPos()), null, jalmerexRES.Quantity, 1.ToString(), splitTypes, true);
                        break;


                    case "CancelPos":
                        if (_commpos == null)
                            return;
                        // Cancelling goes through the booking path, which asks first when the
                        // order requires it.
                        await CancelPosition();
                        break;

                    case "PrintLabel":
                        if (_commpos == null)
                            return;
                        await PrintEntityLabel("esbCommissioningOrderPos", _commpos.CommissioningOrderPosID, _commpos.Description, 0, "Products", _commpos.ProductID);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure in the chosen action is shown as an error message instead of
                // propagating.
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
        }

        public async Task DeleteCommissioningPos()
        {
            // Deletion happens only after the user confirms. DoDeleteCommissioningPos then saves
            // with the cmdDelete field, which closes the page.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.StockSessionPosDeletePos, jalmerexRES.CommissioningOrderPos, 0, new Infrastructure.AsyncCommand(() => this.DoDeleteCommissioningPos()), null, jalmerexRES.Delete, jalmerexRES.Cancel);
        }
        public async Task SelectSourceWarehouseList()
        {
            // This element name matches the one CurrentPageOnAppearing checks when the search
            // returns, so the result lands in the source warehouse fields.
            Context.CurrentPage.CurrentSearchContextElement = "txtSourceWarehouse";
            // Only warehouses listed for this product in vwCommissioningOrderPosWarehouses are
            // offered. For product ID 42 the clause reads w.WarehouseID IN (SELECT x.WarehouseID
            // FROM vwCommissioningOrderPosWarehouses x WHERE x.ProductID=42).
            await GetEntityValue("Warehouses", "txtSourceWarehouse", (Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"), "", StockFunctions.GetWarehouseClause("w.WarehouseID IN (SELECT x.WarehouseID FROM vwCommissioningOrderPosWarehouses x WHERE x.ProductID=" + (_commpos.ProductID).ToString() + ")", _commpos.ProductID, 0, "", false, false), false, _commpos.ProductID);
        }
        public async Task SelectTransferWarehouseList()
        {
            Context.CurrentPage.CurrentSearchContextElement = "txtTransferWarehouse";
            await GetEntityValue("Warehouses", "txtTransferWarehouse", (Entry)Context.CurrentPage.FindByName("txtTransferWarehouse"), "", StockFunctions.GetWarehouseClause("", 0, 0, ""), true, 0);
        }
        public async Task SelectTargetWarehouseDeviceList()
        {
            Context.CurrentPage.CurrentSearchContextElement = "txtTargetWarehouseDevice";
            await GetEntityValue("Warehouses", "txtTargetWarehouseDevice", (Entry)Context.CurrentPage.FindByName("txtTargetWarehouseDevice"), "", StockFunctions.GetWarehouseClause("", 0, 0, "", true, true), true, 0);
        }
        public async Task SelectTargetWarehouseList()
        {
            Context.CurrentPage.CurrentSearchContextElement = "txtTargetWarehouse";
            await GetEntityValue("Warehouses", "txtTargetWarehouse", (Entry)Context.CurrentPage.FindByName("txtTargetWarehouse"), "", StockFunctions.GetWarehouseClause("", 0, 0, ""), true, 0);
        }

        /// <summary>
        /// Looks up a source warehouse from text typed into the entry. An empty entry clears the ID
        /// to 0 without searching; otherwise the text, together with the position's product,
        /// filters the lookup.
        /// </summary>
        public async Task SelectSourceWarehouse()
        {
            Entry txtText = (Entry)Context.CurrentPage.FindByName("txtSourceWarehouse");
            Context.CurrentPage.CurrentSearchContextElement = "txtSourceWarehouse";
            if (txtText.Text.IsNoE())
            {
                _commpos.SourceWarehouseID = 0;
                return;
            }
            await GetEntityValue("Warehouses", "txtSourceWarehouse", txtText, txtText.Text, StockFunctions.GetWarehouseClause("", _commpos.ProductID, 0, txtText.Text, false));
        }

        /// <summary>
        /// Same pattern as SelectSourceWarehouse for the transfer warehouse, without filtering by
        /// product.
        /// </summary>
        public async Task SelectTransferWarehouse()
        {
            Entry txtText = (Entry)Context.CurrentPage.FindByName("txtTransferWarehouse");
            Context.CurrentPage.CurrentSearchContextElement = "txtTransferWarehouse";
            if (txtText.Text.IsNoE())
            {
                _commpos.TransferWarehouseID = 0;
                return;
            }
            await GetEntityValue("Warehouses", "txtTransferWarehouse", txtText, txtText.Text, StockFunctions.GetWarehouseClause("", 0, 0, txtText.Text));
        }
        /// <summary>
        /// Same pattern for the target warehouse device; an empty entry resets the device ID to 0.
        /// </summary>
        public async Task SelectTargetWarehouseDevice()
        {
            Entry txtText = (Entry)Context.CurrentPage.FindByName("txtTargetWarehouseDevice");
            Context.CurrentPage.CurrentSearchContextElement = "txtTargetWarehouseDevice";
            if (txtText.Text.IsNoE())
            {
                _commpos.DestinationWarehouseDeviceID = 0;
                return;
            }
            await GetEntityValue("Warehouses", "txtTargetWarehouseDevice", txtText, txtText.Text, StockFunctions.GetWarehouseClause("", 0, 0, txtText.Text, true, true));
        }
        /// <summary>
        /// Same pattern for the target warehouse; an empty entry resets the destination ID to 0.
        /// </summary>
        public async Task SelectTargetWarehouse()
        {
            Entry txtText = (Entry)Context.CurrentPage.FindByName("txtTargetWarehouse");
            Context.CurrentPage.CurrentSearchContextElement = "txtTargetWarehouse";
            if (txtText.Text.IsNoE())
            {
                _commpos.DestinationWarehouseID = 0;
                return;
            }
            await GetEntityValue("Warehouses", "txtTargetWarehouse", txtText, txtText.Text, StockFunctions.GetWarehouseClause("", 0, 0, txtText.Text));
        }

        private async Task ChangeUnit()
        {
            // The picker is built from the position's product and current unit. After
            // confirmation, DoChangeUnit reads the chosen unit back from the cboProductUnits
            // application property.
            Picker productUnits = await GetProductUnitPicker("cboProductUnits", _commpos.Unit, _commpos.ProductID);
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.StockSessionPosWhichUnit, jalmerexRES.StockSessionPosWhichUnitTitle, 0, new Infrastructure.AsyncCommand(() => this.DoChangeUnit()), null, jalmerexRES.Change, jalmerexRES.Cancel, productUnits);
        }
        #endregion

        #region methods
        private async Task EditMemoText()
        {
            CommonFunctions.Vibrate();
            // The memo editor opens modally and WaitForResult waits until it closes. A false
            // result means the edit was abandoned, and nothing is sent.
            MemoTextPage page = new MemoTextPage(_commpos.MemoText, "Memotext");
            await Context.Navigation.PushModalAsync(page, false);
            bool success = await page.WaitForResult();
            if (!success)
                return;
            WebServiceRequest request = WebServiceRequest.SetCommissioningOrderPosMemoText(_commpos.CommissioningOrderPosID.ToString(), page.Text);
            ServiceResult<Services.Results.StringResult> _res = await WebServiceClient.ExecuteRequestForResult<Services.Results.StringResult>(request);
            if (_res.ResultCode != 0)
            {
                await _CommonFunctions.ShowErrorMessage(_res.ErrorMessage);
            }
            _commpos.MemoText = page.Text;
            FrontendFunctions.SetMemoButton((Button)Context.CurrentPage.FindByName("cmdMemo"), _commpos.MemoText);
        }

        private async Task TakePhoto()
        {
            MediaFunctions mediaFunctions = new MediaFunctions();
            // Photos are stored against the position's ID under the esbCommissioningOrderPos
            // entity name.
            await mediaFunctions.TakePhoto("esbCommissioningOrderPos", _commpos.CommissioningOrderPosID.ToString());
        }

        public async Task BookPosition()
        {
            //check if position has charges and if the charge has variants
            if (_commpos.HasCharges)
            {
                // Charges are fetched from the server only when none are present yet and the
                // position has a variant. Otherwise the existing list is checked as it is.
                if (_commpos.Charges == null || _commpos.Charges.Count == 0)
                {
                    if (_commpos.VariantID > 0)
                        _commpos.Charges = await new CommissioningFunctions(WebServiceClient, Context).GetCommissioningOrderPosCharges(_commpos);
                }
            }

            // Blocked charges are those that are both QA-blocked and checked. With no charges
            // loaded this is null, and booking goes straight ahead.
            IEnumerable<ProductChargeVO> blockedCharges = _commpos.Charges?.Where(charge => charge.esbQABlock && charge.IsChecked);

            if (blockedCharges != null && blockedCharges.Any())
            {
                // Blocked charges A1 and B2, for example, give "A1, B2" for $1. A charge without a
                // state description shows the Unknown text in $2.
                string chargeNumbers = string.Join(", ", blockedCharges.Select(charge => charge.ChargeNumber));

                string chargeStates = string.Join(", ", blockedCharges.Select(charge => charge.QABlockStateDesc.IsNNoE() ? charge.QABlockStateDesc : jalmerexRES.Unknown));

                // Confirming with the red OK still books through Booking(); choosing cancel leaves
                // the position unbooked.
                await _CommonFunctions.ShowConfirmMessage(
                    jalmerexRES.ChargedBlockedSelectText
                        .gsReplace("$1", chargeNumbers)
                        .gsReplace("$2", chargeStates),
                    jalmerexRES.ChargeBlocked, 0,
                    new Infrastructure.AsyncCommand(() => Booking()), null,
                    jalmerexRES.OK + ";red",
                    jalmerexRES.Cancel + ";green"
                    );
            }
            else
                await Booking(false);
        }
        /// <summary>
        /// Runs the same booking path with cancel set, which changes the prompt, the button text
        /// and the success message.
        /// </summary>
        public async Task CancelPosition()
        {
            await Booking(true);
        }

        private async Task DoChangeUnit()
        {
            // Reads the unit chosen in the picker. Saving with the Unit field then reloads the
            // position from the server so that values depending on the unit are refreshed.
            _commpos.Unit = ((ProductUnitVO)CommonFunctions.GetApplicationCurrentProperty("cboProductUnits")).UnitName;
            await SaveCommissioningOrderPos("Unit", false);
        }

        private async Task DoDeleteCommissioningPos()
        {
            await SaveCommissioningOrderPos("cmdDelete");
        }

        private async Task OpenCommissionOrderPosDetails()
        {
            await Context.Navigation.PushAsync(new CommissioningOrderPosDetailsPage(_commpos, _pageParent));
        }

        /// <summary>
        /// Saves the current entries without closing, then sends the split quantity and split type,
        /// and pops the page on success.
        /// </summary>
        public async Task DoSplitCommissioningOrderPos()
        {
            try
            {
                await SaveCommissioningOrderPos("Quantity", false);

                // Save has released the flag by this point unless another operation was already
                // running, in which case the split stops here.
                if (IsProgressActive)
                    return;

                IsProgressActive = true;
                // The quantity entered in the dialog arrives as an application property; zero or
                // negative values abort with the EnterQuantity message.
                int quantity = CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry").CInt();
                if (quantity <= 0)
                {
                    throw new Exception(jalmerexRES.EnterQuantity);
                }

                // The picker index is sent as the split type. With the item order built in
                // OnViewModelActionChanged, 0 is reduce, 1 split, 2 divide and 3 batch.
                int splitType = (int)CommonFunctions.GetApplicationCurrentProperty("PosSplitPickerIndex");
                ServiceResult<Services.Results.StringResult> answer = await WebServiceClient.ExecuteRequestForResult<Services.Results.StringResult>(WebServiceRequest.SetCommissioningOrderPosSplit(_commpos.CommissioningOrderPosID, quantity, splitType));
                if (!String.IsNullOrEmpty(answer.ErrorMessage))
                    throw new Exception(answer.ErrorMessage);

                await Context.CurrentPage.Navigation.PopAsync();

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        /// <summary>
        /// Sends the position to the server with saveField naming what changed. The call does
        /// nothing while another operation holds the progress flag.
        /// </summary>
        public async Task SaveCommissioningOrderPos(string saveField, bool autoClose = true)
        {
            try
            {
                if (IsProgressActive)
                    return;

                IsProgressActive = true;

                // The typed quantity is swapped in only for serialization and restored once the
                // request returns. The server therefore receives the typed value while the model's
                // quantity stays as it was.
                decimal qtemp = _commpos.Quantity;
                _commpos.Quantity = CQuantity;

                ServiceResult<Services.Results.StringResult> answer = await WebServiceClient.ExecuteRequestForResult<Services.Results.StringResult>(WebServiceRequest.SetCommissioningOrderPos(_commpos.CommissioningOrderPosID, saveField, _commpos.ToString(true)));

                _commpos.Quantity = qtemp;

                if (!String.IsNullOrEmpty(answer.ErrorMessage))
                    throw new Exception(answer.ErrorMessage);

                // The flag must be cleared before LoadData, which returns at once while it is set.
                IsProgressActive = false;
                if(saveField == "Unit")
                    await LoadData();

                // Callers that stay on the page, such as searches, unit changes and splits, pass
                // autoClose as false.
                if(autoClose)
                    await Context.CurrentPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        /// <summary>
        /// Reloads the position from the server by its ID and redraws the page from it.
        /// </summary>
        public async Task LoadData()
        {
            if (IsProgressActive)
                return;

            IsProgressActive = true;

            try
            {
                // Without a connection, nothing is loaded and no message is shown.
                if (CommonFunctions.IsInternetConnected())
                {
                    ServiceResult<CommissionOrderPosList> result = await WebServiceClient.ExecuteRequestForResult<CommissionOrderPosList>(WebServiceRequest.GetCommissioningOrderPos(_commpos.CommissioningOrderPosID));

                    if (result.ResultCode != 0)
                    {
                        throw new System.Exception(result.ErrorMessage);
                    }

                    // now update the UI
                    foreach (CommissionOrderPosVO pos in result.ServiceMessage)
                    {
                        // If the service returns several positions, each is drawn in turn and the
                        // last one stays as _commpos.
                        _commpos = pos;
                        UpdateViewFromModel();
                    }
                }
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            // Placed after the catch so that the flag is cleared whether loading succeeded, failed
            // or was skipped offline.
            IsProgressActive = false;
        }

        /// <summary>
        /// Parameterless overload used as the command after the blocked-charge confirmation; it
        /// books without cancelling.
        /// </summary>
        public async Task Booking()
        {
            await Booking(false);
        }

        public async Task Booking(bool cancel)
        {
            string commissioningText = jalmerexRES.CommissionOrderPosAdd;
            string bookingMessage = jalmerexRES.PPSSetState5Text;

            // Formats the typed quantity with the position's UnitDecimals for the confirmation
            // text.
            string sQuantity = CQuantity.gsFormatNumber(_commpos.UnitDecimals);

            // The out parameter overwrites the initial button text with one that fits the order's
            // movement type; a cancel then replaces it with a red OK.
            _commpos.CurrentMovementType((Services.VO.Commissioning.CommissionOrderVO.CommissioningTypes)_comm.CommissioningType, out commissioningText);

            if (cancel)
            {
                bookingMessage = jalmerexRES.CommissioningOrderPosActionCancelPos + "?";
                commissioningText = jalmerexRES.OK + ";red";
            }
            // Orders with AskBeforeBooking show the description, quantity and unit for
            // confirmation; otherwise booking runs immediately.
            if (_comm.AskBeforeBooking)
            {
                await _CommonFunctions.ShowConfirmMessage(bookingMessage + "\n\n " + _commpos.Description + "\n" + sQuantity + " " + _commpos.Unit,
                     jalmerexRES.CommissioningOrderPos, 0,
                    new Infrastructure.AsyncCommand(() => this.DoBooking(cancel)), null, commissioningText, jalmerexRES.Cancel);
            }
            else
            {
                await DoBooking(cancel);
            }

        }
        public async Task DoBooking(bool cancel)
        {
            try
            {
                if (IsProgressActive)
                    return;

                IsProgressActive = true;


                _commpos.Commissioned = cancel;
			    // The typed quantity is written into the model before serialization, unlike
			    // SaveCommissioningOrderPos, which restores the old value.
			    _commpos.Quantity = CQuantity;

                var bookingText = jalmerexRES.BookingSuccessful;
                if (cancel)
                {
                    bookingText = jalmerexRES.PositionSuccessfulCanceled;
                }
                // The whole serialized position goes with the commissioned request. Any error
                // message from the service aborts to an error dialog and leaves the page open.
                ServiceResult<Services.Results.StringResult> answer = await WebServiceClient.ExecuteRequestForResult<Services.Results.StringResult>(WebServiceRequest.SetCommissioningOrderPosCommissioned(_commpos.CommissioningOrderPosID, _commpos.ToString(true)));

                if (!String.IsNullOrEmpty(answer.ErrorMessage))
                    throw new Exception(answer.ErrorMessage);

                await _CommonFunctions.ShowInfoMessage(bookingText, jalmerexRES.CommissioningOrderPos, 2000);
                // The page closes only after the success message has been shown.
                await CloseCurrentPage();

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
        #endregion
        #region helpers
        private void UpdateViewFromModel()
        {
            if (_commpos == null)
                return;
            // The flag is held while the controls are redrawn and released at the end.
            IsProgressActive = true;
            Xamarin.Forms.Label lblQuantity = (Xamarin.Forms.Label)Context.CurrentPage.FindByName("lblQuantity");
            Xamarin.Forms.Entry txtQuantity = (Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtQuantity");
            Xamarin.Forms.Entry sourceWarehouse = (Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtSourceWarehouse");
            Xamarin.Forms.Entry transferWarehouse = (Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtTransferWarehouse");
            Xamarin.Forms.Entry targetWarehouseDevice = (Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtTargetWarehouseDevice");
            Xamarin.Forms.Entry targetWarehouse = (Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtTargetWarehouse");
            Xamarin.Forms.Button start = (Xamarin.Forms.Button)Context.CurrentPage.FindByName("cmdStart");
            Xamarin.Forms.Button stop = (Xamarin.Forms.Button)Context.CurrentPage.FindByName("cmdStop");

            PosDecimals = 0;
            StateColor = _commpos.StateColor.ToString();
            WeightWithUnit = _commpos.WeightWithUnit.ToString();
            // A commissioned position no longer allows its quantity to be edited. Start and stop
            // are also disabled while the position is in transfer.
            QuantityEnabled = !_commpos.Commissioned;

            // All four warehouse entries start hidden, and the order type below reveals the ones
            // it uses. A type not listed keeps them all hidden.
            sourceWarehouse.IsVisible = false;
            transferWarehouse.IsVisible = false;
            targetWarehouseDevice.IsVisible = false;
            targetWarehouse.IsVisible = false;
            start.IsEnabled = !_commpos.Commissioned && !_commpos.IsInTransfer;
            stop.IsEnabled = !_commpos.Commissioned && !_commpos.IsInTransfer;

            switch ((CommissionOrderVO.CommissioningTypes)_comm.CommissioningType)
            {
                // Sales orders pick only the source warehouse.
                case CommissionOrderVO.CommissioningTypes.lSalesOrders:
                    sourceWarehouse.IsVisible = true;
                    sourceWarehouse.Text = _commpos.SourceWarehouseDesc;
                    break;
                // These order types use source, transfer and target warehouses; the device entry
                // appears only with the WWS8 edition.
                case CommissionOrderVO.CommissioningTypes.lStockSessions:
                case CommissionOrderVO.CommissioningTypes.lPPSOrderCommissions:
                case CommissionOrderVO.CommissioningTypes.lPPSOrderCommissionCleanUps:
                case CommissionOrderVO.CommissioningTypes.lTargetStocks:
                    targetWarehouse.IsVisible = true;
                    targetWarehouse.Text = _commpos.DestinationWarehouseDesc;
                    transferWarehouse.IsVisible = true;
                    transferWarehouse.Text = _commpos.TransferWarehouseDesc;
                    targetWarehouseDevice.IsVisible = this.HasEdition("WWS8");
                    targetWarehouseDevice.Text = _commpos.DestinationWarehouseDeviceDesc;
                    sourceWarehouse.IsVisible = true;
                    sourceWarehouse.Text = _commpos.SourceWarehouseDesc;
                    break;
                // These order types use only the target warehouse and, with the WWS8 edition, the
                // device.
                case CommissionOrderVO.CommissioningTypes.lPurchaseOrders:
                case CommissionOrderVO.CommissioningTypes.lProductionOrderFeedbacks:
                case CommissionOrderVO.CommissioningTypes.lCombinations:
                case CommissionOrderVO.CommissioningTypes.lPPSOrders:
                    targetWarehouseDevice.IsVisible = this.HasEdition("WWS8");
                    targetWarehouseDevice.Text = _commpos.DestinationWarehouseDeviceDesc;
                    targetWarehouse.IsVisible = true;
                    targetWarehouse.Text = _commpos.DestinationWarehouseDesc;
                    break;
            }
            lblQuantity.Text = _commpos.QuantityWithUnit;
            txtQuantity.Text = _commpos.SQuantity;
            // Without the esbDispo_AppShowTransferWarehouse permission the transfer warehouse is
            // hidden again. This must happen before the buttons and labels below copy the entries'
            // visibility.
            if (transferWarehouse.IsVisible && !HasPermission("esbDispo_AppShowTransferWarehouse"))
            {
                transferWarehouse.IsVisible = false;
            }

            ((Button)Context.CurrentPage.FindByName("cmdSelectSource")).IsVisible = sourceWarehouse.IsVisible;
            ((Button)Context.CurrentPage.FindByName("cmdSelectTransfer")).IsVisible = transferWarehouse.IsVisible;
            ((Button)Context.CurrentPage.FindByName("cmdSelectTargetDevice")).IsVisible = targetWarehouseDevice.IsVisible;
            ((Button)Context.CurrentPage.FindByName("cmdSelectTarget")).IsVisible = targetWarehouse.IsVisible;
            ((Label)Context.CurrentPage.FindByName("lblSourceWarehouse")).IsVisible = sourceWarehouse.IsVisible;
            ((Label)Context.CurrentPage.FindByName("lblTransferWarehouse")).IsVisible = transferWarehouse.IsVisible;
            ((Label)Context.CurrentPage.FindByName("lblTargetWarehouseDevice")).IsVisible = targetWarehouseDevice.IsVisible;
            ((Label)Context.CurrentPage.FindByName("lblTargetWarehouse")).IsVisible = targetWarehouse.IsVisible;

            FrontendFunctions.SetMemoButton((Xamarin.Forms.Button)Context.CurrentPage.FindByName("cmdMemo"), _commpos.MemoText);
            // Stores the serialized position as the page parameters and sets the search context
            // again for later lookups.
            Context.CurrentPage.PageParamsXML = _commpos.ToString(true);
            Context.CurrentPage.SearchContext = "CommissioningOrderPos";
            IsProgressActive = false;
        }

        #endregion
    }
}
