/*
 * Drives the inventory-count screen for one inventory. It pages that inventory's positions from
 * the web service into a bindable list and keeps one selected position, whose counted quantity is
 * edited in the page's quantity entry. Counts, bulk count options, close and cancel go back to the
 * service. Buttons and options-menu entries lead either to ProcessInventory for inventory-wide
 * actions or to DoConfirmBalanceCount for the selected position, and each successful call reloads
 * the list or leaves the page. _invpos and CurrInventoryPosID hold the selection, and
 * IsProgressActive keeps loads from overlapping. Results from pushed pages (a picked product,
 * charges or serial numbers) are read back when this page appears again.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Services.Results;
using elleDor.Services.VO;
using elleDor.Services.VO.Inventory;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Inventory;
using elleDor.Services.Results.Tools.Products;
using elleDor.Resources;
using elleDor.Interfaces;
using elleDor.UX;
using elleDor.UX.Inventory;
using elleDor.UX.Tools.Products;
using WebServiceRequest = elleDor.Services.WebServiceRequest;
using Infrastructure;

namespace elleDor.Views.Inventory
{
    /// <summary>
    /// Works against named controls on the current page (txtQuantity, the cmd buttons and
    /// lstInventoryPositions), so those controls must exist there; otherwise the cast yields null
    /// and the next property access throws.
    /// </summary>
    public class InventoryViewModel : BaseViewModel
    {
        private ProductChargesList _selectedProductCharges;
        public ProductChargesList SelectedProductCharges { get => _selectedProductCharges; set => SetValue(ref _selectedProductCharges, value); }

        private ProductSerialNumbersList _selectedProductSerialNumbers;
        public ProductSerialNumbersList SelectedProductSerialNumbers { get => _selectedProductSerialNumbers; set => SetValue(ref _selectedProductSerialNumbers, value); }

        #region Liste der Inventurpositionen
        /// <summary>
        /// Replaced by a new empty list on a fresh search or forced reload, then filled page by
        /// page by LoadData; its RecordCount holds the server's total, taken from the first page's
        /// response.
        /// </summary>
        private InventoryPosList _invposlist;
        public InventoryPosList InventoryPositions
        {
            get => _invposlist;
            set => SetValue(ref _invposlist, value);
        }
        #endregion

        /// <summary>
        /// Id of the selected position, 0 when none is selected; RefreshButtonState enables the
        /// quantity controls only when it is nonzero.
        /// </summary>
        public int CurrInventoryPosID { get; set; }

        /// <summary>
        /// The inventory being counted; its InventoryID goes into every request, and its
        /// IsAppInventory and IsFastCounted flags decide whether close and cancel are offered in
        /// the options menu.
        /// </summary>
        public InventoryVO _inv { get; }
        /// <summary>
        /// The selected position, or null when none is selected; set by SetCurrentInventoryPos and
        /// cleared after a count is confirmed or reset. Label printing, the variants pages and the
        /// quantity write-back all read it.
        /// </summary>
        public InventoryPosVO _invpos { get; set; }

        #region Commands & Actions

        /// <summary>
        /// Kommando für Infoanzeige in ContentPage
        /// </summary>
        public ICommand InfoCommand { get; }

        /// <summary>
        /// Kommando für Bestandserfassung bestätigen
        /// </summary>
        public ICommand ConfirmBalanceCountCommand { get; }

        /// <summary>
        /// Kommando für Bestandserfassung abbrechen
        /// </summary>
        public ICommand CancelBalanceCountCommand { get; }

        /// <summary>
        /// Kommando für Varianten, Seriennummern, Chargen öffnen
        /// </summary>
        public ICommand OpenVariantsCommand { get; }

        /// <summary>
        /// Kommando für Etikett drucken
        /// </summary>
        public ICommand LabelPrintCommand { get; }

        /// <summary>
        /// Kommando für Optionen in ContextPage
        /// </summary>
        public ICommand OptionsCommand { get; }

        /// <summary>
        /// Kommando für Neue Inventurposition hinzufügen
        /// </summary>
        public ICommand AddInventoryPosCommand { get; }

        /// <summary>
        /// Kommando für Inventur abschliessen
        /// </summary>
        public ICommand CloseInventoryCommand { get; }

        /// <summary>
        /// Kommando für Inventur abbrechen
        /// </summary>
        public ICommand CancelInventoryCommand { get; }


        #endregion

        #region Zählmenge

        /// <summary>
        /// Has no backing field: reading parses the current text of the page's txtQuantity entry
        /// with the resource culture, so the value is whatever the user has typed at that moment.
        /// </summary>
        public decimal CBalanceCount
        {
            get => DataTypeFunctions.CDec(((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text, jalmerexRES.Culture);
            set
            {
                // Formatting needs the selected position's BaseDecimals, so while no position is
                // selected a write is silently dropped.
                if (_invpos != null)
                {
                    ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = DataTypeFunctions.gsFormatNumber(value, _invpos.BaseDecimals);
                }
            }
        }

        #endregion

        #region Konstruktor

        /// <summary>
        /// Wires each command to its handler and builds the sort, filter and options tables, each
        /// keyed by a localized label and mapping to the code that is handed back when that entry
        /// is chosen.
        /// </summary>
        public InventoryViewModel(IApp app, IPageInteractionContext context, InventoryVO inv)
            : base(app, context)
        {
            _inv = inv;

            Initialize(context.CurrentPage);

            //Kommando für Seach Button  
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            ConfirmBalanceCountCommand = new AsyncCommand(DoConfirmBalanceCount);
            CancelBalanceCountCommand = new AsyncCommand(DoCancelBalanceCount);
            OpenVariantsCommand = new AsyncCommand(OpenVariants);
            LabelPrintCommand = new AsyncCommand(PrintInventoryPosLabel);
            AddInventoryPosCommand = new AsyncCommand(AddInventoryPos);
            CloseInventoryCommand = new AsyncCommand(CloseInventory);
            CancelInventoryCommand = new AsyncCommand(CancelInventory);

            //Sortierung
            sortTarget = "InventoryPos";
            // Each value is the sort key for its label; sortTarget ties this table to the
            // inventory-position list.
            sortTypes = new Dictionary<string, string>()
            {
                { jalmerexRES.InventorySortPosition,       "PosID" },
                { jalmerexRES.InventorySortProductNumber,  "ProductNumber" },
                { jalmerexRES.InventorySortEANNumber,      "EANNumber" },
                { jalmerexRES.InventorySortManufacturer,   "ManufacturerNumber" },
                { jalmerexRES.InventorySortMatchCode,      "ProductMatchCode" },
                { jalmerexRES.InventorySortProductGroup,   "ProductGroupDesc" },
                { jalmerexRES.InventorySortProductGroupTree, "ProductGroupTree" },
                { jalmerexRES.InventorySortProductGroupInternal, "ProductGroupName" },
                { jalmerexRES.InventorySortWarehouse,      "WarehouseDesc" },
            };

            //Filter
            filterTarget = "InventoryPos";
            // Three filters: all positions, uncounted ones and counted ones.
            filterTypes = new Dictionary<string, string>()
            {
                { jalmerexRES.InventoryFilterAll,            "AllPositions" },
                { jalmerexRES.InventoryFilterUncount,        "UncountPositions" },
                { jalmerexRES.InventoryFilterCount,          "CountPositions" },
            };

            //Funktionsmenü
            actionTitle = jalmerexRES.InventoryActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "InventoryOptions";
            // Keys must be unique because Add throws on a duplicate, which is why the two
            // separator entries use the distinct keys "Empty1" and "Empty2" but share the value
            // "Empty".
            actionTypes = new Dictionary<string, string>();
            actionTypes.Add(jalmerexRES.InventoryActionNewProduct, "NewProduct");
            actionTypes.Add("Empty1", "Empty");
            actionTypes.Add(jalmerexRES.InventoryActionSetBookingCount, "SetBookingCount");
            actionTypes.Add(jalmerexRES.InventoryActionSetZeroCount, "SetZeroCount");
            // Label printing is offered only when the Label module is present, matching the
            // visibility of the label button in RefreshButtonState.
            if (HasModule("Label")) actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");

            // Close and cancel are offered only for app or fast-counted inventories; their
            // ";green" and ";red" suffixes are not part of the names that OnViewModelActionChanged
            // matches.
            if (_inv.IsAppInventory || _inv.IsFastCounted)
            {
                actionTypes.Add("Empty2", "Empty");
                actionTypes.Add(jalmerexRES.InventoryActionClose, "InventoryClose;green");
                actionTypes.Add(jalmerexRES.InventoryActionCancel, "InventoryCancel;red");
            }
        }

        /// <summary>
        /// Switches on the code of the chosen options entry; codes with no case, such as "Empty",
        /// do nothing. An exception from any handler is shown as an error message instead of being
        /// passed on.
        /// </summary>
        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                switch (properyName)
                {
                    case "SetBookingCount":
                        await SetBookingCount();
                        break;
                    case "SetZeroCount":
                        await SetZeroCount();
                        break;
                    case "PrintLabel":
                        await PrintInventoryPosLabel();
                        break;
                    case "NewProduct":
                        await AddInventoryPos();
                        break;
                    case "InventoryClose":
                        await CloseInventory();
                        break;
                    case "InventoryCancel":
                        await CancelInventory();
                        break;
                    case "NewTask":
                        // The new task is linked to this inventory by entity name and InventoryID;
                        // a null result means no task was created, so nothing is opened.
                        TaskVO newtask = await _TaskFunctions.TaskCreate("", entity:"Inventories", entityDataID:_inv.InventoryID);
                        if (newtask == null) return;

                        await _TaskFunctions.OpenTask(newtask);
                        break;
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

        }

        /// <summary>
        /// Prints a product label for the selected position and shows a hint instead when no
        /// position is selected.
        /// </summary>
        private async Task PrintInventoryPosLabel()
        {
            if (_invpos == null)
            {
                await _CommonFunctions.ShowInfoMessage(jalmerexRES.InventoryPleaseMarkPosition);
                return;
            }

            // The position's count goes through CInt, so the label quantity is a whole number even
            // when the count has decimals.
            await PrintEntityLabel("Products", _invpos.ProductID, _invpos.ProductNumber, 0, "InventoryPos", _invpos.PosID, DataTypeFunctions.CInt(_invpos.BalanceCount));
        }

        private async Task AddInventoryPos()
        {
            // Opens the product picker, limited by the SQL filter to product types with IsStock =
            // -1. The picked ProductVO comes back in PageVO, and CurrentPageOnAppearing adds it
            // through ProcessInventory("AddProduct").
            await Context.Navigation.PushAsync(new ProductsPage(Context.CurrentPage, Context.CurrentPage, "", "p.ProductType IN (SELECT x.ProductTypeID FROM tdProductTypes x WHERE x.IsStock=-1)"));
        }

        private async Task SetBookingCount()
        {
            // Asks for confirmation first; DoSetBookingCount runs only through the dialog's
            // command.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.InventorySetBookingCount, jalmerexRES.InventorySetBookingCountTitle, 0, new AsyncCommand(DoSetBookingCount));
        }

        private async Task DoSetBookingCount()
        {
            await ProcessInventory("SetBookingCount");
        }


        private async Task SetZeroCount()
        {
            // Same confirm-then-run pattern as SetBookingCount, here for setting counts to zero.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.InventorySetZeroCount, jalmerexRES.InventorySetZeroCountTitle, 0, new AsyncCommand(DoSetZeroCount));
        }

        private async Task DoSetZeroCount()
        {
            await ProcessInventory("SetZeroCount");
        }


        /// <summary>
        /// Pushes the charge page, the serial-number page, or both in turn when a position has
        /// both. Their selections come back as the application properties "SelectedCharges" and
        /// "SelectedSerials", which CurrentPageOnAppearing reads. A position with variants but no
        /// charges only gets an info message.
        /// </summary>
        private async Task OpenVariants()
        {
            if (_invpos.HasCharge)
            {
                // The current page is cast to InventoryPage, so this command must be run from that
                // page.
                await Context.Navigation.PushAsync(new ProductChargesPage(_invpos.ProductID, _invpos.VariantID, _invpos.WarehouseID, 0, _invpos.Charges, null, (InventoryPage)Context.CurrentPage, "", "InventoryPosVariants", _invpos.PosID, false));
            }

            if (_invpos.HasSerialNumbers)
            {
                await Context.Navigation.PushAsync(new ProductSerialNumbersPage(_invpos.ProductID, _invpos.VariantID, 0, 0, _invpos.SerialNumbers, null, (InventoryPage)Context.CurrentPage));
            }

            if (_invpos.HasVariants && !_invpos.HasCharge)
            {
                await _CommonFunctions.ShowInfoMessage(jalmerexRES.FunctionNotImplemented);
            }
        }

        /// <summary>
        /// Saves the quantity typed for the selected position.
        /// </summary>
        private async Task DoConfirmBalanceCount()
        {
            await DoConfirmBalanceCount(false);
        }

        /// <summary>
        /// Sends the same request with resetCount set, which resets the position's count.
        /// </summary>
        private async Task DoCancelBalanceCount()
        {
            await DoConfirmBalanceCount(true);
        }

        /// <summary>
        /// resetCount false saves the entered quantity, true resets the position's count; both send
        /// the quantity field, the selected variants and the selected serial numbers.
        /// </summary>
        private async Task DoConfirmBalanceCount(bool resetCount)
        {
            try
            {
                // With no position selected, nothing is sent and the progress indicator is left
                // unchanged.
                if (_invpos == null) return;

                IsProgressActive = true;

                // CBalanceCount is read from the entry at send time; when the position has no
                // serial-number list, null is sent in place of the selection string.
                ServiceResult<elleDor.Services.Results.StringResult> responseresult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetInventoryPosBalanceCount(_invpos.PosID, CBalanceCount, resetCount, _invpos.SelectedVariants, _invpos.SerialNumbers?.selectedSerialNumbersString()));

                // Here a failure shows up as a non-empty ErrorMessage; LoadData instead checks
                // ResultCode.
                if (!String.IsNullOrEmpty(responseresult.ErrorMessage))
                {
                    throw new Exception(responseresult.ErrorMessage);
                }

                // Clears the selection before reloading, so after the reload the quantity controls
                // stay disabled unless the server marks a position with SetCurrentSelected.
                _invpos = null;
                CurrInventoryPosID = 0;
                // Must be reset before LoadSearchData, which returns at once while
                // IsProgressActive is true.
                IsProgressActive = false;
                await LoadSearchData();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }

        }

        /// <summary>
        /// Schliesst die Inventur
        /// </summary>
        private async Task CloseInventory()
        {
            // Asks for confirmation before DoCloseInventory runs.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.InventoryClose, jalmerexRES.InventoryCloseTitle, 0, new AsyncCommand(DoCloseInventory));
        }

        /// <summary>
        /// Bricht die Inventur ab
        /// </summary>
        private async Task CancelInventory()
        {
            // The extra arguments label and colour the answers, Yes in red and No in green, so the
            // warning colour sits on the destructive answer.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.InventoryCancel, jalmerexRES.InventoryCancelTitle, 0, new AsyncCommand(DoCancelInventory), null, jalmerexRES.Yes + ";red", jalmerexRES.No + ";green");
        }

        private async Task DoCloseInventory()
        {
            await ProcessInventory("CloseInventory");
        }

        private async Task DoCancelInventory()
        {
            await ProcessInventory("CancelInventory");
        }


        /// <summary>
        /// Runs one inventory-wide service action chosen by type; recordID is used only by
        /// "AddProduct". Product and count-option actions reload from page 1 through
        /// LoadData(true), which is needed because IsProgressActive is already true. Close and
        /// cancel leave the page. Any error is shown as a message and the progress flag is cleared.
        /// </summary>
        private async Task ProcessInventory(string type, int recordID = 0)
        {
            try
            {
                IsProgressActive = true;

                //Variable für Serviceergebnis
                ServiceResult<StringResult> responseresult;

                switch (type)
                {
                    case "AddProduct":
                        // recordID is the ProductID of the product picked on ProductsPage.
                        responseresult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetInventoryAddProduct(_inv.InventoryID, recordID));
                        if (!String.IsNullOrEmpty(responseresult.ErrorMessage))
                        {
                            throw new Exception(responseresult.ErrorMessage);
                        }
                        await LoadData(true);  //Daten neu laden
                        break;

                    case "SetBookingCount":
                        responseresult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetInventoryOption(_inv.InventoryID, "1"));
                        if (!String.IsNullOrEmpty(responseresult.ErrorMessage))
                        {
                            throw new Exception(responseresult.ErrorMessage);
                        }
                        await LoadData(true);  //Daten neu laden
                        break;

                    case "SetZeroCount":
                        responseresult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetInventoryOption(_inv.InventoryID, "2"));
                        if (!String.IsNullOrEmpty(responseresult.ErrorMessage))
                        {
                            throw new Exception(responseresult.ErrorMessage);
                        }
                        await LoadData(true);  //Daten neu laden
                        break;

                    case "CloseInventory":
                        responseresult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetInventoryClose(_inv.InventoryID));
                        if (!String.IsNullOrEmpty(responseresult.ErrorMessage))
                        {
                            throw new Exception(responseresult.ErrorMessage);
                        }
                        // Cleared before leaving the page, since nothing after the pop on this
                        // path resets it.
                        IsProgressActive = false;
                        await Context.Navigation.PopAsync();  //Navigation ein Seite zurück
                        break;

                    case "CancelInventory":
                        responseresult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetInventoryCancel(_inv.InventoryID));
                        if (!String.IsNullOrEmpty(responseresult.ErrorMessage))
                        {
                            throw new Exception(responseresult.ErrorMessage);
                        }
                        // Same order as the close path: clear progress, then pop back one page.
                        IsProgressActive = false;
                        await Context.Navigation.PopAsync();  //Navigation ein Seite zurück
                        break;
                }

            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }

        #endregion



        /// <summary>
        /// Wenn die Seite oder eine neue Inhaltsseite geöffnet wird.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Runs on every appearance, including the return from the product, charge and
            // serial-number pages, which is how their results reach this view model.
            try
            {
                // Nothing is done while init is set.
                if (init) return;

                // Only the first appearance loads; loadOnce is set once a load finishes without an
                // exception, even offline, so later appearances keep the current list.
                if (!loadOnce)
                {
                    await LoadSearchData();
                }

                // The type check is exact, so only a plain ProductVO counts as a product picked
                // for adding.
                if (Context.CurrentPage.PageVO != null && Context.CurrentPage.PageVO.GetType() == typeof(ProductVO))
                {
                    ProductVO _articleVO = (ProductVO)Context.CurrentPage.PageVO;
                    await ProcessInventory("AddProduct", _articleVO.ProductID);
                    // Cleared after use so that appearing again does not add the same product
                    // twice.
                    Context.CurrentPage.PageVO = null;
                }



                // Applies returned selections only when a position is selected and this inventory
                // page is the current page.
                if (_invpos != null && Context.CurrentPage.GetType() == typeof(InventoryPage))
                {
                    //Paket oder Charge wurde eingegeben
                    if (CommonFunctions.GetApplicationCurrentProperty("SelectedCharges") is ProductChargesList)
                    {
                        // The picked charges replace the position's list, and their selected
                        // quantity becomes the count.
                        _invpos.Charges = (ProductChargesList)CommonFunctions.GetApplicationCurrentProperty("SelectedCharges");
                        _invpos.BalanceCount = _invpos.Charges.selectedQuantity();
                        // Resetting the property means the selection is applied only once.
                        CommonFunctions.ResetApplicationCurrentProperty("SelectedCharges");
                    }

                    //Seriennummer wurde eingegeben
                    if (CommonFunctions.GetApplicationCurrentProperty("SelectedSerials") is ProductSerialNumbersList)
                    {
                        // When both charges and serials came back, this assignment runs last, so
                        // the serial-number quantity is the count that is kept.
                        _invpos.SerialNumbers = (ProductSerialNumbersList)CommonFunctions.GetApplicationCurrentProperty("SelectedSerials");
                        _invpos.BalanceCount = _invpos.SerialNumbers.selectedQuantity();
                        CommonFunctions.ResetApplicationCurrentProperty("SelectedSerials");
                    }

                    // Writes the new count into the quantity entry using the position's decimals.
                    CBalanceCount = _invpos.BalanceCount;

                }

            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Wenn in der Sortierung etwas geändert wird, was sicher auf diese View/ViewModel bezieht
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            // A changed sort restarts the list at page 1.
            await LoadSearchData();
        }



        public async Task SelectInventoryPos(InventoryPosVO invpos)
        {
            
        }

        /// <summary>
        /// Enables the quantity and confirm controls only for an open selected position. For
        /// example, with CurrInventoryPosID 5 and a closed _invpos, hasPos is false; with no
        /// _invpos and id 0, it is also false.
        /// </summary>
        public void RefreshButtonState()
        {
            bool hasPos = CurrInventoryPosID > 0;
            // Once a position is held, its closed flag decides, and any nonzero id is enough.
            if (_invpos != null) hasPos = !_invpos.IsClosed && CurrInventoryPosID != 0;

            ((Entry)Context.CurrentPage.FindByName("txtQuantity")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdDecQuantity")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdIncQuantity")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdResetConfirm")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdVariants")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdConfirm")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdLabelPrint")).IsEnabled = hasPos;
            ((Button)Context.CurrentPage.FindByName("cmdLabelPrint")).IsVisible = HasModule("Label");

            // Visibility of the variants button changes only while a position is selected;
            // otherwise it keeps its last state.
            if (_invpos != null)
                ((Button)Context.CurrentPage.FindByName("cmdVariants")).IsVisible = _invpos.HasSerialNumbers || _invpos.HasVariants || _invpos.HasCharge;
        }

        /// <summary>
        /// Makes invpos the selected position, shows its count and updates the buttons.
        /// </summary>
        public void SetCurrentInventoryPos(InventoryPosVO invpos)
        {
            CurrInventoryPosID = invpos.InventoryPosID;
            // Set before the entry is written so that BaseDecimals comes from the new position.
            _invpos = invpos;
            ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = DataTypeFunctions.gsFormatNumber(invpos.BalanceCount, _invpos.BaseDecimals);

            RefreshButtonState();
        }


        /// <summary>
        /// Lädt die Daten vom Webserver in die Collection und setzt die Einstellungen in der UI.
        /// </summary>
        /// <returns></returns>
        public async Task LoadData(bool forceReload = false)
        {
            // forceReload lets callers that already set IsProgressActive, like ProcessInventory,
            // still load, from the first page; other calls during a load are dropped.
            if (IsProgressActive && !forceReload) return;
            // A forced reload starts again at page 1 with an empty list.
            if (forceReload)
            {
                currentPage = 1;
                InventoryPositions = new InventoryPosList();
            }

            IsProgressActive = true;

            try
            {
                // With no connection nothing is requested, but the load still counts as done and
                // loadOnce is set.
                if (CommonFunctions.IsInternetConnected())
                {
                    // Asks for one page of positions, filtered by the current SearchText.
                    ServiceResult<InventoryPosList> responseresult = await WebServiceClient.ExecuteRequestForResult<InventoryPosList>(WebServiceRequest.GetInventoryPos(_inv.InventoryID, SearchText, currentPage));

                    if (responseresult.ResultCode != 0)
                    {
                        throw new Exception(responseresult.ErrorMessage);
                    }

                    // An empty list means this is the first page, so a new list is created
                    // carrying the server's total RecordCount; later pages are appended.
                    if (InventoryPositions.RecordCount == 0)
                    {
                        InventoryPositions = new InventoryPosList() { RecordCount = responseresult.RecordCount };
                    }

                    foreach (InventoryPosVO item in responseresult.ServiceMessage)
                    {
                        InventoryPositions.Add(item);

                        // The server may mark one position to select, which becomes both the
                        // current position and the selected item in the list.
                        if (item.SetCurrentSelected)
                        {
                            SetCurrentInventoryPos(item);
                            ((CollectionView)Context.CurrentPage.FindByName("lstInventoryPositions")).SelectedItem = item;
                        }
                    }

                    // Updates the filter and sort indicators from the filter and order the server
                    // reports as active.
                    SetFilterSortColor(responseresult.CurrentSetFilter, responseresult.CurrentSetOrderBy);
                }

                // SearchText is cleared after every load, so a following LoadMoreData request is
                // sent without it.
                SearchText = string.Empty;
                loadOnce = true;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            // Runs after a failure too, so the buttons always match the selection.
            RefreshButtonState();

            IsProgressActive = false;
        }

        /// <summary>
        /// Lädt die nächste Seite der Inventurpositionen.
        /// </summary>
        /// <returns></returns>
        public async Task LoadMoreData()
        {
            // No next page is requested while a load is running.
            if (IsProgressActive) return;

            int loaded = InventoryPositions.Count;
            // For example, with 40 positions loaded on page 2, page 3 is requested; if none are
            // added, currentPage goes back to 2.
            currentPage++;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (InventoryPositions.Count == loaded) currentPage--;
        }

        /// <summary>
        /// Sucht die Daten dem Webserver anhand von angebenen Filter
        /// </summary>
        /// <returns></returns>
        public async Task LoadSearchData()
        {
            // Ignored while a load is running.
            if (IsProgressActive) return;

            currentPage = 1;
            InventoryPositions = new InventoryPosList();
            // With the id at 0, RefreshButtonState disables the quantity controls even if _invpos
            // is still set, because it requires a nonzero id.
            CurrInventoryPosID = 0;
            await LoadData();
        }
    }
}
