/*
 * Shows and edits the positions of one stock session through a web service. LoadData pulls the
 * positions page by page into StockSessionPositions. A new position starts in AddProduct, which
 * asks for a movement type and opens the product list; when that page returns,
 * CurrentPageOnAppearing builds the position from the chosen product and saves it. _stockpos is
 * the current position, and most commands read or change it. Every server write goes through
 * ProcessStockSession, which on success reloads the list with LoadData(true) and reselects the
 * saved row through selectPosID. RefreshButtonState then sets which warehouse and quantity
 * controls show and can be used, based on CurrPosID and the movement type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using elleDor.Interfaces;
using elleDor.Classes.Tools;
using elleDor.Services;
using elleDor.Services.VO.Stock;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Stock;
using elleDor.Services.Results.Tools;
using elleDor.Services.Results.Tools.Products;
using elleDor.Resources;

namespace elleDor.Views.Stock
{
    /// <summary>
    /// Commands such as OpenVariants, ChangeUnit and the warehouse selectors use _stockpos without
    /// checking it, so a position must be current before they run.
    /// </summary>
    public class StockSessionViewModel : BaseViewModel
    {
        private ProductChargesList _selectedProductCharges;
        public ProductChargesList SelectedProductCharges
        {
            get => _selectedProductCharges;
            set => SetValue(ref _selectedProductCharges, value);
        }

        private ProductSerialNumbersList _selectedProductSerialNumbers;
        public ProductSerialNumbersList SelectedProductSerialNumbers
        {
            get => _selectedProductSerialNumbers;
            set => SetValue(ref _selectedProductSerialNumbers, value);
        }

        private StockSessionPosList _stockposlist;
        /// <summary>
        /// Source for the positions list. A forced LoadData replaces it, and later pages are added
        /// to the same instance.
        /// </summary>
        public StockSessionPosList StockSessionPositions
        {
            get => _stockposlist;
            set => SetValue(ref _stockposlist, value);
        }

        public WarehousesList _warehouses;

        /// <summary>
        /// Reads and writes the txtQuantity entry directly, parsing with the resource culture. The
        /// setter does nothing while there is no current position, because formatting needs the
        /// position's BaseDecimals. ProcessStockSession saves whatever the entry holds, so a value
        /// set here is the quantity that gets sent.
        /// </summary>
        public decimal CQuantity
        {
            get { return DataTypeFunctions.CDec(((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text, jalmerexRES.Culture); }
            set {
                if (_stockpos != null)
                { ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = DataTypeFunctions.gsFormatNumber(value, _stockpos.BaseDecimals); }
            }
        }

        /// <summary>
        /// Warehouse whose stock the charge and serial pages work against. It is the source
        /// warehouse for outgoing and every other movement type, 0 for incoming, and 0 when no
        /// position is current. For example, an outgoing position with source warehouse 7 gives 7.
        /// </summary>
        public int WarehouseID
        {
            get {
                if (_stockpos == null)
                { return 0; }
                else
                {
                    switch (_stockpos.MovementType)
                    {
                        case (int)StockSessionPosVO.MovementTypes.OutgoingMovement:
                            return _stockpos.SourceWarehouseID;
                        case (int)StockSessionPosVO.MovementTypes.IncomingMovement:
                            return 0;
                        default:
                            return _stockpos.SourceWarehouseID;
                    }
                }
            }
        }

        /// <summary>
        /// A value above 0 means a position is being edited, and RefreshButtonState enables the
        /// edit controls only then. LoadSearchData and DoAddProduct set it to 0.
        /// </summary>
        public int CurrPosID { get; set; }

        /// <summary>
        /// PosID the server returned after a position save. LoadData selects the row with this ID
        /// after reloading.
        /// </summary>
        public int selectPosID { get; set; }

        /// <summary>
        /// Movement type number, as a string, picked in AddProduct. It is read when the picked
        /// product returns to this page.
        /// </summary>
        public string SelectedBookingType { get; set; }

        /// <summary>
        /// Session fixed at construction. Its SessionID keys the session-level requests, the
        /// position loads and new positions.
        /// </summary>
        public StockSessionVO _stock { get; }

        public StockSessionPosVO _stockpos { get; set; }

        public ICommand InfoCommand { get; }

        public ICommand SaveStockSessionPosCommand { get; }

        public ICommand DeleteStockSessionPosCommand { get; }

        public ICommand OpenVariantsCommand { get; }

        public ICommand ChangeUnitCommand { get; }

        public ICommand ProcessStockSessionCommand { get; }

        public ICommand DeleteStockSessionCommand { get; }

        public ICommand AddProductCommand { get; }

        public ICommand SelectSourceWarehouseCommand { get; }
        public ICommand SelectTargetWarehouseCommand { get; }

        /// <summary>
        /// Sets up commands, sort and filter options, and the action menu for this session. Each
        /// command is an AsyncCommand around one of the methods below.
        /// </summary>
        public StockSessionViewModel(IApp app, Infrastructure.IPageInteractionContext context, StockSessionVO stock)
            : base(app, context)
        {

            _stock = stock;

            Initialize(context.CurrentPage);

            // Every request in ProcessStockSession and LoadData uses this client.
            this.WebServiceClient = App.Services.GetService<IWebServiceClient>();
            
            SearchCommand = new Infrastructure.AsyncCommand(LoadSearchData);
            ScanBarCode = new Infrastructure.AsyncCommand(this.ScanBarCodeTask);

            SaveStockSessionPosCommand = new Infrastructure.AsyncCommand(DoSaveStockSessionPos);
            DeleteStockSessionPosCommand = new Infrastructure.AsyncCommand(DeleteStockSessionPos);
            OpenVariantsCommand = new Infrastructure.AsyncCommand(OpenVariants);
            ChangeUnitCommand = new Infrastructure.AsyncCommand(ChangeUnit);
            InfoCommand = new Infrastructure.AsyncCommand(OpenStockSessionPosDetails);

            ProcessStockSessionCommand = new Infrastructure.AsyncCommand(SaveStockSession);
            DeleteStockSessionCommand = new Infrastructure.AsyncCommand(DeleteStockSession);
            AddProductCommand = new Infrastructure.AsyncCommand(AddProduct);

            SelectSourceWarehouseCommand = new Infrastructure.AsyncCommand(SelectSourceWarehouseList);
            SelectTargetWarehouseCommand = new Infrastructure.AsyncCommand(SelectTargetWarehouseList);

            // Sorting Parameters
            sortTarget = "StockSessionPos";
            // Maps each displayed label to the sort key for the StockSessionPos target. The
            // warehouse entry sorts by two columns, source then target description.
            sortTypes = new Dictionary<string, string>() {
                {jalmerexRES.StockSessionPosSortPos, "PosID"},
                {jalmerexRES.StockSessionPosSortProductNumber, "ProductNumber" },
                {jalmerexRES.StockSessionPosSortMatchCode, "ProductMatchCode" },
                {jalmerexRES.StockSessionPosSortWarehouse, "SourceWarehouseDesc, TargetWarehouseDesc" },
            };

            filterTarget = "StockSessionPos";
            // Maps each displayed label to the filter key for the StockSessionPos target.
            filterTypes = new Dictionary<string, string>() {
                {jalmerexRES.StockSessionPosFilterAllPositions, "AllPositions" },
                {jalmerexRES.StockSessionPosFilterNewPositions, "NewPositions" },
                {jalmerexRES.StockSessionPosFilterBookedPositions, "BookedPositions" },
                {jalmerexRES.StockSessionPosFilterErrorPositions, "ErrorPositions" },
            };

            // Entity Options
            actionTitle = jalmerexRES.StockSessionPosActionTitle;
            actionTarget = "StockSessionOptions";
            // Label printing is offered only when the Label module is present. A new task is
            // always offered.
            actionTypes = new Dictionary<string, string>();
            if (HasModule("Label"))
            {
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintEntityLabel");
            }
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
            // Process and delete are offered only for sessions that are not read-only. NewTask is
            // always added first, so the count check always holds and an "Empty" entry always
            // comes before these two.
            if (!stock.ReadOnly)
            {
                if (actionTypes.Count > 0) { actionTypes.Add("Empty", "Empty"); }
                actionTypes.Add(jalmerexRES.StockSessionPosActionProcess, "StockSessionProcess;green");
                actionTypes.Add(jalmerexRES.StockSessionPosActionDelete, "StockSessionDelete;red");
            }

        }

        /// <summary>
        /// Runs the action chosen from the session menu, matched by its key.
        /// </summary>
        public async override Task OnViewModelActionChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case "PrintEntityLabel":
                    // A label needs a current position; without one an info message is shown and
                    // nothing prints.
                    if (_stockpos == null) { await this._CommonFunctions.ShowInfoMessage(jalmerexRES.StockSessionPosPleaseMarkPosition); return; };
                    await this.PrintEntityLabel("Products", _stockpos.ProductID, _stockpos.ProductMatchCode, 0, "", 0, 1);
                    break;
                case "StockSessionProcess":
                    await this.SaveStockSession();
                    break;
                case "StockSessionDelete":
                    await this.DeleteStockSession();
                    break;
                case "NewTask":
                    // Creates a task linked to this session, and opens it only when creation
                    // returned a task.
                    TaskVO createTask = await this._TaskFunctions.TaskCreate("", "StockSessions", this._stock.SessionID);
                    if (createTask!=null) { await this._TaskFunctions.OpenTask(createTask); }
                    break;
            }

        }

        /// <summary>
        /// Handles each return to this page: from the warehouse search, from the product picker,
        /// and from the charge, serial or variant pages. Because the handler is async void, its
        /// callers cannot await it or see its errors, so the whole body is wrapped and errors are
        /// shown as messages.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            try {
                // Rückkehr aus Search-Interaction
                if (EntitySearchInteraction() && _stockpos != null)
                {
                    // The search field name decides which side, source or target, takes the found
                    // ID and description. The reset afterwards stops the same result from being
                    // applied on the next appearing.
                    if (returnFromSearchElementName == "txtSourceWarehouse")
                    {
                        _stockpos.SourceWarehouseID = DataTypeFunctions.CInt(searchLastFound);
                        _stockpos.SourceWarehouseDesc = DataTypeFunctions.CStr(searchLastFoundExt);
                    }
                    if (returnFromSearchElementName == "txtTargetWarehouse")
                    {
                        _stockpos.TargetWarehouseID = DataTypeFunctions.CInt(searchLastFound);
                        _stockpos.TargetWarehouseDesc = DataTypeFunctions.CStr(searchLastFoundExt);
                    }
                    EntitySearchResetInteraction();
                }

                // Rückkehr aus ScanBarCodeInteraction
                if (this.Context.CurrentPage.PageVO != null && this.Context.CurrentPage.PageVO.GetType() == typeof(ProductVO))
                {
                        // Produkt in Stock-Position anhängen
                        StockSessionPosVO newpos = new StockSessionPosVO();
                        // A product picked in the ProductsPage that DoAddProduct opened comes back
                        // as PageVO, and a new position for this session is built from it.
                        ProductVO product = (ProductVO)Context.CurrentPage.PageVO;
                        newpos.ProductID = product.ProductID;
                        newpos.VariantID = product.VariantID;
                        newpos.SessionID = _stock.SessionID;
                        newpos.MovementType = DataTypeFunctions.CInt(SelectedBookingType);
                        // When the chosen booking type converts to 0, the page's int parameter
                        // supplies the movement type.
                        if (newpos.MovementType == 0) { newpos.MovementType = this.Context.CurrentPage.PageIntParameter; };
                        _stockpos = newpos;
                        // Clearing PageVO and the list selection stops a later appearing from
                        // adding the same product again.
                        Context.CurrentPage.PageVO = null;
                        ((CollectionView)Context.CurrentPage.FindByName("lstStockSessionPositions")).SelectedItem = null;
                        // The new position is saved and booked at once, which reloads the list and
                        // selects the row the server returned.
                        await this.ProcessStockSession("SaveStockSessionPos", true);
                        this.ActionMenuResetInteraction();
                }

                // Prevent first reload of View
                if (init) { return; }

                // Initial Load
                if (!loadOnce) { await LoadSearchData(); }

                // Prüfen ob es ein Ergebnis gab von Variantsselect
                if (_stockpos != null && Context.CurrentPage.GetType() == typeof(elleDor.UX.Stock.StockSessionPage))
                {
                    // Handles the result of the charge, serial or variant pages for the current
                    // position.
                    var page = ((elleDor.UX.Stock.StockSessionPage)Context.CurrentPage);
                    // The charge and serial number pages hand their selection back through the
                    // application properties, the variants page through PageResult.
                    page.PageResult = CommonFunctions.GetApplicationCurrentProperty("SelectedCharges") ?? CommonFunctions.GetApplicationCurrentProperty("SelectedSerials") ?? page.PageResult;
                    // Cleared so the same selection is not applied on a later appearing.
                    CommonFunctions.ResetApplicationCurrentProperty("SelectedCharges");
                    CommonFunctions.ResetApplicationCurrentProperty("SelectedSerials");
                    if (page.PageResult == null) { return; }
                    if (page.PageResult.GetType() == typeof(ProductChargesList))
                    {
                        _stockpos.Charges =(ProductChargesList)page.PageResult;
                        // The quantity entry takes the total of the picked charges, so the next
                        // save sends that amount. Serial numbers work the same way below.
                        CQuantity = _stockpos.Charges.selectedQuantity();
                    }
                    if (page.PageResult.GetType() == typeof(ProductSerialNumbersList))
                    {
                        _stockpos.SerialNumbers = (ProductSerialNumbersList)page.PageResult;
                        CQuantity = _stockpos.SerialNumbers.selectedQuantity();
                    }
                    if (page.PageResult.GetType() == typeof(ProductVariantsList))
                    {
                        _stockpos.Variants = (ProductVariantsList)page.PageResult;
                    }
                    // Cleared so the result is handled only once.
                    page.PageResult = null;
                }
            } catch (Exception e) { await this._CommonFunctions.ShowErrorMessage(e.Message); }
        }

        /// <summary>
        /// Any sort change reloads from the first page.
        /// </summary>
        public async override Task OnViewModelSortedChanged(string propertyName = null) { await this.LoadSearchData(); }

        private async Task OpenStockSessionPosDetails()
        {
            // Opens the details page for the current position.
            await this.Context.Navigation.PushAsync(new elleDor.UX.Stock.StockSessionPosDetailsPage(_stockpos));
        }

        /// <summary>
        /// Can push more than one page in turn: a position with both charges and serial numbers
        /// gets both pages. The variants page opens only when the position has no charges.
        /// </summary>
        private async Task OpenVariants()
        {
            if (_stockpos.HasCharge)
            {
                await this.Context.Navigation.PushAsync(new elleDor.UX.Tools.Products.ProductChargesPage(_stockpos.ProductID, 0, WarehouseID, _stockpos.Quantity, _stockpos.Charges, Context.CurrentPage, Context.CurrentPage, "", "", 0, false));
            }
            if (_stockpos.HasSerialNumbers)
            {
                // The serial page gets a true flag when the position has a source warehouse above
                // 0.
                await this.Context.Navigation.PushAsync(new elleDor.UX.Tools.Products.ProductSerialNumbersPage(_stockpos.ProductID, 0, 0, 0, _stockpos.SerialNumbers, Context.CurrentPage, Context.CurrentPage, (_stockpos.SourceWarehouseID>0), WarehouseID));
            }
            if (_stockpos.HasVariants && !_stockpos.HasCharge)
            {
                // The variants page gets the target warehouse, or 0 when the position is marked
                // AddPosition.
                int wh=_stockpos.TargetWarehouseID;
                if (_stockpos.AddPosition ) { wh = 0; }
                await this.Context.Navigation.PushAsync(new elleDor.UX.Tools.Products.ProductVariantsPage(_stockpos.ProductID, _stockpos.VariantID, wh, false, _stockpos.Variants, Context.CurrentPage, Context.CurrentPage));
            }
        }

        /// <summary>
        /// The list pickers pass an empty search text. The source list is limited by the position's
        /// product and variant, while the target list passes zeros for both.
        /// </summary>
        public async Task SelectSourceWarehouseList()
        {
            Entry inputEntry = ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"));
            await this.GetEntityValue("Warehouses", "txtSourceWarehouse", inputEntry, "", StockFunctions.GetWarehouseClause("", _stockpos.ProductID, _stockpos.VariantID, "", false, false));
        }
        public async Task SelectTargetWarehouseList()
        {
            Entry inputEntry = ((Entry)Context.CurrentPage.FindByName("txtTargetWarehouse"));
            await this.GetEntityValue("Warehouses", "txtTargetWarehouse", inputEntry, "", StockFunctions.GetWarehouseClause("", 0, 0, "", false, false));
        }

        /// <summary>
        /// Same as the list pickers, but searches with the text already typed into the entry.
        /// </summary>
        public async Task SelectSourceWarehouse()
        {
            Entry inputEntry = ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"));
            await this.GetEntityValue("Warehouses", "txtSourceWarehouse", inputEntry, inputEntry.Text, StockFunctions.GetWarehouseClause("", _stockpos.ProductID, _stockpos.VariantID, "", false, false));
        }
        public async Task SelectTargetWarehouse()
        {
            Entry inputEntry = ((Entry)Context.CurrentPage.FindByName("txtTargetWarehouse"));
            await this.GetEntityValue("Warehouses", "txtTargetWarehouse", inputEntry, inputEntry.Text, StockFunctions.GetWarehouseClause("", 0, 0, "", false, false));
        }

        /// <summary>
        /// Builds a unit picker preset to the current unit and shows it in a confirmation. On
        /// confirm, DoChangeUnit reads the chosen unit from the "cboProductUnits" application
        /// property.
        /// </summary>
        private async Task ChangeUnit()
        {
            Picker cboProductUnits = await GetProductUnitPicker("cboProductUnits", _stockpos.Unit, _stockpos.ProductID);
            await this._CommonFunctions.ShowConfirmMessage(jalmerexRES.StockSessionPosWhichUnit, jalmerexRES.StockSessionPosWhichUnitTitle, 0, new Infrastructure.AsyncCommand(DoChangeUnit), null, jalmerexRES.Change, jalmerexRES.Cancel, cboProductUnits);
        }

        /// <summary>
        /// Asks for confirmation first; DoSaveStockSession runs only on confirm.
        /// </summary>
        public async Task SaveStockSession()
        {
            await this._CommonFunctions.ShowConfirmMessage(jalmerexRES.StockSessionPosReallyProcess, jalmerexRES.StockSession, 0, new Infrastructure.AsyncCommand(DoSaveStockSession));
        }

        public async Task DeleteStockSession()
        {
            await this._CommonFunctions.ShowConfirmMessage(jalmerexRES.StockSessionPosReallyDelete, jalmerexRES.StockSession, 0, new Infrastructure.AsyncCommand(DoDeleteStockSession), null, jalmerexRES.Delete, jalmerexRES.Cancel );
        }

        public async Task DeleteStockSessionPos()
        {
            await this._CommonFunctions.ShowConfirmMessage(jalmerexRES.StockSessionPosDeletePos, jalmerexRES.StockSessionPos, 0, new Infrastructure.AsyncCommand(DoDeleteStockSessionPos), null, jalmerexRES.Delete, jalmerexRES.Cancel);
        }

        /// <summary>
        /// Offers incoming, outgoing and transfer movements; stock check is not offered here. The
        /// chosen value string reaches DoAddProduct as its sender.
        /// </summary>
        public async Task AddProduct()
        {
            Dictionary<string, string> actions = new Dictionary<string, string>() {
                { jalmerexRES.StockSessionAddProductAdd, ((int)StockSessionPosVO.MovementTypes.IncomingMovement).ToString() },
                { jalmerexRES.StockSessionAddProductRemove, ((int)StockSessionPosVO.MovementTypes.OutgoingMovement).ToString() },
                { jalmerexRES.StockSessionAddProductChange, ((int)StockSessionPosVO.MovementTypes.TransferMovement).ToString() },
        };
            await _CommonFunctions.ShowListMessage(jalmerexRES.StockSessionAddProduct, jalmerexRES.StockSessionPosMovementType, actions, new Infrastructure.AsyncCommand( DoAddProduct));
        }
        public async Task DoAddProduct(object sender)
        {
            // Keeps the chosen type for when the product returns. Resetting CurrPosID and
            // refreshing disables the edit controls and sets the quantity to 0 while the picker is
            // open.
            this.SelectedBookingType = (string)sender;
            this.CurrPosID = 0;
            this.RefreshButtonState();
            // The product list is limited to product types flagged as stock.
            await this.Context.Navigation.PushAsync(new elleDor.UX.Tools.Products.ProductsPage(this.Context.CurrentPage, this.Context.CurrentPage, "", "p.ProductType IN (SELECT x.ProductTypeID FROM tdProductTypes x WHERE x.IsStock=-1)"));
        }

        /// <summary>
        /// These wrappers are the confirmation callbacks and pick the server action by name.
        /// </summary>
        private async Task DoSaveStockSession() { await ProcessStockSession("SaveStockSession", true); }

        private async Task DoDeleteStockSession() { await ProcessStockSession("DeleteStockSession", true); }

        private async Task DoSaveStockSessionPos() { await ProcessStockSession("SaveStockSessionPos", true); }

        private async Task DoDeleteStockSessionPos() { await ProcessStockSession("DeleteStockSessionPos", true); }

        private async Task DoChangeUnit() {
            // Saves the new unit without booking it, unlike the other position saves.
            this._stockpos.Unit = ((ProductUnitVO)CommonFunctions.GetApplicationCurrentProperty("cboProductUnits")).UnitName;
            await ProcessStockSession("SaveStockSessionPos", false);
        }

        /// <summary>
        /// Central dispatcher for all server actions. Any error message from the server is thrown
        /// and then shown in the catch block. IsProgressActive is cleared there on failure. On
        /// success, the forced LoadData clears it; a session delete clears it before leaving the
        /// page.
        /// </summary>
        private async Task ProcessStockSession(string type, bool doProcess=true)
        {
            // Each case throws the server's error text when it is not empty, so the rest of that
            // case is skipped.
            try
            {
                IsProgressActive = true;
                var sr2 = new elleDor.Interfaces.ServiceResult<elleDor.Services.Results.StringResult>();
                switch (type)
                {
                    case "SaveStockSession":
                        sr2 = await WebServiceClient.ExecuteRequestForResult<elleDor.Services.Results.StringResult>(WebServiceRequest.SetSaveStockSession(this._stock.SessionID));
                        if (!string.IsNullOrEmpty(sr2.ErrorMessage)) { throw new Exception(sr2.ErrorMessage); }
                        await this.LoadData(true);
                        break;
                    case "SaveStockSessionPos":
                        // The quantity always comes from the entry, so both typed values and those
                        // set through CQuantity reach the server. The position is sent as its
                        // ToString(true) text.
                        _stockpos.Quantity = DataTypeFunctions.CDec(((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text, jalmerexRES.Culture);
                        sr2 = await WebServiceClient.ExecuteRequestForResult<elleDor.Services.Results.StringResult>(WebServiceRequest.SetProcessStockSessionPos(this._stockpos.PosID, this._stockpos.ToString(true), doProcess));
                        if (!string.IsNullOrEmpty(sr2.ErrorMessage)) { throw new Exception(sr2.ErrorMessage); }
                        // The server returns the saved PosID, and the reload below selects that
                        // row.
                        this.selectPosID = DataTypeFunctions.CInt(sr2.ReturnValue);
                        await this.LoadData(true);
                        break;
                    case "DeleteStockSession":
                        sr2 = await WebServiceClient.ExecuteRequestForResult<elleDor.Services.Results.StringResult>(WebServiceRequest.SetDeleteStockSession(this._stock.SessionID)); ;
                        if (!string.IsNullOrEmpty(sr2.ErrorMessage)) { throw new Exception(sr2.ErrorMessage); }
                        IsProgressActive = false;
                        // After a session delete the page is closed instead of reloaded.
                        await this.Context.Navigation.PopAsync();
                        break;
                    case "DeleteStockSessionPos":
                        sr2 = await WebServiceClient.ExecuteRequestForResult<elleDor.Services.Results.StringResult>(WebServiceRequest.SetDeleteStockSessionPos(this._stockpos.PosID)); ;
                        if (!string.IsNullOrEmpty(sr2.ErrorMessage)) { throw new Exception(sr2.ErrorMessage); }
                        await this.LoadData(true);
                        break;
                }
            }
            catch (Exception e) { await this._CommonFunctions.ShowErrorMessage(e.Message); IsProgressActive = false; }
        }

        /// <summary>
        /// Works in two passes. First, every edit control is enabled only when CurrPosID is above
        /// 0. Then, with a current position, both warehouse entries are made visible and disabled,
        /// and the movement type decides which stay visible and editable. For example, an incoming
        /// position with CurrPosID 5 shows the target warehouse as editable and hides the source.
        /// Select buttons and labels follow their entry's visibility.
        /// </summary>
        public void RefreshButtonState()
        {
            bool IsPositonEdit = (this.CurrPosID>0);
            Entry inputSourceWarehouse = ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse"));
            Entry inputTargetWarehouse = ((Entry)Context.CurrentPage.FindByName("txtTargetWarehouse"));
            Button cmdSelectSource = ((Button)Context.CurrentPage.FindByName("cmdSelectSource"));
            Button cmdSelectTarget = ((Button)Context.CurrentPage.FindByName("cmdSelectTarget"));
            
            // When no position is being edited, the quantity is reset to 0.
            if (!IsPositonEdit) { ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = "0"; }
            inputSourceWarehouse.IsEnabled = IsPositonEdit;
            inputTargetWarehouse.IsEnabled = IsPositonEdit;
            cmdSelectSource.IsEnabled = IsPositonEdit;
            cmdSelectTarget.IsEnabled = IsPositonEdit;
            ((Entry)Context.CurrentPage.FindByName("txtQuantity")).IsEnabled = IsPositonEdit;

            ((Button)Context.CurrentPage.FindByName("cmdDecQuantity")).IsEnabled = IsPositonEdit;
            ((Button)Context.CurrentPage.FindByName("cmdIncQuantity")).IsEnabled= IsPositonEdit;
            ((Button)Context.CurrentPage.FindByName("cmdDeletePos")).IsEnabled = IsPositonEdit;
            ((Button)Context.CurrentPage.FindByName("cmdVariants")).IsEnabled = IsPositonEdit;
            ((Button)Context.CurrentPage.FindByName("cmdChangeUnit")).IsEnabled = IsPositonEdit;
            ((Button)Context.CurrentPage.FindByName("cmdSavePos")).IsEnabled = IsPositonEdit;
            ((Button)Context.CurrentPage.FindByName("cmdInfo")).IsEnabled = IsPositonEdit;

            if (_stockpos != null)
            {
                inputSourceWarehouse.IsEnabled = false;
                inputTargetWarehouse.IsEnabled = false;
                inputSourceWarehouse.IsVisible = true;
                inputTargetWarehouse.IsVisible = true;
                // Types not listed here keep both entries visible and disabled.
                switch (_stockpos.MovementType)
                {
                    case (int)StockSessionPosVO.MovementTypes.OutgoingMovement:
                        inputSourceWarehouse.Text = _stockpos.SourceWarehouseDesc;
                        inputSourceWarehouse.IsEnabled = IsPositonEdit;
                        inputTargetWarehouse.IsVisible = false;
                        break;
                    case (int)StockSessionPosVO.MovementTypes.IncomingMovement:
                        inputTargetWarehouse.Text = _stockpos.TargetWarehouseDesc;
                        inputTargetWarehouse.IsEnabled = IsPositonEdit;
                        inputSourceWarehouse.IsVisible = false;
                        break;
                    case (int)StockSessionPosVO.MovementTypes.TransferMovement:
                    case (int)StockSessionPosVO.MovementTypes.StockCheckMovement:
                        inputTargetWarehouse.IsEnabled = IsPositonEdit;
                        inputSourceWarehouse.Text = _stockpos.SourceWarehouseDesc;
                        inputTargetWarehouse.Text = _stockpos.TargetWarehouseDesc;
                        // For a stock check, the target is shown but never editable.
                        if (_stockpos.MovementType == (int)StockSessionPosVO.MovementTypes.StockCheckMovement) { inputTargetWarehouse.IsEnabled = false; }
                        inputSourceWarehouse.IsEnabled = IsPositonEdit;
                        break;
                }
                cmdSelectSource.IsVisible = inputSourceWarehouse.IsVisible;
                cmdSelectTarget.IsVisible = inputTargetWarehouse.IsVisible;
                ((Label)Context.CurrentPage.FindByName("lblSourceWarehouse")).IsVisible = inputSourceWarehouse.IsVisible;
                ((Label)Context.CurrentPage.FindByName("lblTargetWarehouse")).IsVisible = inputTargetWarehouse.IsVisible;
                ((Button)Context.CurrentPage.FindByName("cmdVariants")).IsVisible = (_stockpos.HasSerialNumbers || _stockpos.HasVariants || _stockpos.HasCharge);
            }
        }

        /// <summary>
        /// Loads one page of positions for the current search text. A call made while busy is
        /// skipped unless forced, and a forced call starts from an empty list.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive && !forceReload) { return; }
            if (forceReload) { StockSessionPositions = new StockSessionPosList(); } 
            
            IsProgressActive = true;
            try
            {
                // Without a connection no request is made, but the search text is still cleared
                // and loadOnce is set.
                if (CommonFunctions.IsInternetConnected())
                {
                    var records = await this.WebServiceClient.ExecuteRequestForResult<StockSessionPosList>(WebServiceRequest.GetStockSessionPos(_stock.SessionID, this.SearchText, currentPage));
                    // A non-zero result code is thrown and shown by the catch below.
                    if (records.ResultCode != 0) { throw new Exception(records.ErrorMessage); }
                    SetFilterSortColor(records.CurrentSetFilter, records.CurrentSetOrderBy);
                    // An empty list is replaced by one carrying the server's total record count.
                    // Otherwise rows are added to the existing list.
                    if (StockSessionPositions.RecordCount == 0) { StockSessionPositions = new StockSessionPosList() { RecordCount = records.RecordCount }; };
                    // Starts as a blank position, so a match is made only when selectPosID is
                    // above 0. For example, with selectPosID 0 the blank item's PosID of 0 is
                    // equal to it, but the check for a value above 0 fails, so nothing is
                    // selected.
                    var selectItem = new StockSessionPosVO(); 
                    foreach (StockSessionPosVO thisRow in records.ServiceMessage)
                    {
                        if (thisRow.PosID == selectPosID) { selectItem = thisRow; }
                        StockSessionPositions.Add(thisRow);
                    }
                    if (selectItem.PosID == selectPosID && selectItem.PosID > 0 ) { ((CollectionView)Context.CurrentPage.FindByName("lstStockSessionPositions")).SelectedItem = selectItem; }
                }
                SearchText = String.Empty;
                this.loadOnce = true;
            }
            catch (Exception e) { await this._CommonFunctions.ShowErrorMessage(e.Message); }
            // Runs after both success and failure, so the controls update and the busy flag always
            // clears.
            this.RefreshButtonState();
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) { return; }
            // The count before the load tells whether the new page added anything.
            int loaded = StockSessionPositions.Count;
            currentPage = currentPage + 1;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (StockSessionPositions.Count == loaded) currentPage--;
        }

        /// <summary>
        /// Starts a new search from page 1 with an empty list and no position in edit. A call made
        /// while a load is running is ignored.
        /// </summary>
        public async Task LoadSearchData()
        {
            if (IsProgressActive) { return; }
            currentPage = 1;
            this.StockSessionPositions = new StockSessionPosList();
            this.CurrPosID = 0;
            await LoadData();
        }

    }
}
