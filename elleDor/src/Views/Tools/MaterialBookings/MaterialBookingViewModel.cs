/*
 * Drives the page for a single material booking. When the page first appears it fills a new
 * booking from the product the page carries, then loads the product's units and defaults the
 * source warehouse. Book and Save both collect the date, unit and quantity from named page
 * controls into the shared _mat and send it to the web service. The only difference between them
 * is the process flag. Warehouse pickers go through the base class search, and the chosen value is
 * written back into _mat when the page reappears. RefreshButtonState keeps the buttons and
 * warehouse fields in line with _mat and the read-only flag.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools;
using elleDor.UX.Tools.Products;
using Xamarin.Forms;

namespace elleDor.Views.Tools.MaterialBookings
{
    public class MaterialBookingViewModel : BaseViewModel
    {
        #region variables

        /// <summary>
        /// When true, RefreshButtonState keeps Book, Save and Memo disabled. Stock and Documents
        /// still follow the busy state.
        /// </summary>
        private readonly bool _readOnly;

        /// <summary>
        /// The booking being edited. The first appearance can replace it with the record the
        /// service returns, so other code should not keep its own reference.
        /// </summary>
        public MaterialBookingVO _mat { get; set; }

        public WarehousesList _warehouses;
        public ProductUnitList _units;

        public ICommand BookCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand ProductStockCommand { get; }
        public ICommand ProductDispoCommand { get; }
        public ICommand ProductDocumentsCommand { get; }
        public ICommand OpenSupportCaseCommand { get; }
        public ICommand SelectSourceWarehouseCommand { get; }
        public ICommand SelectTargetWarehouseCommand { get; }

        public MaterialBookingPage _page;
        #endregion

        #region constructors

        /// <summary>
        /// Initialize runs before the page cast, and the cast requires the current page to be a
        /// MaterialBookingPage. The memo command is assigned here but declared in the base class.
        /// </summary>
        public MaterialBookingViewModel(IApp app, IPageInteractionContext context, MaterialBookingVO mat, bool readOnly = false) : base(app, context)
        {
            _readOnly = readOnly;
            this._mat = mat;
            BookCommand = new AsyncCommand(BookMaterialBooking);
            SaveCommand = new AsyncCommand(SaveMaterialBooking);
            ProductStockCommand = new AsyncCommand(OpenProductStock);
            ProductDispoCommand = new AsyncCommand(OpenProductDispo);
            ProductDocumentsCommand = new AsyncCommand(OpenProductDocuments);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);
            SelectSourceWarehouseCommand = new AsyncCommand(SelectSourceWarehouseList);
            SelectTargetWarehouseCommand = new AsyncCommand(SelectTargetWarehouseList);

            Initialize(context.CurrentPage);

            _page = (MaterialBookingPage)context.CurrentPage;
        }

        #endregion

        #region methodes

        public async Task BookMaterialBooking()
        {
            await ProcessMaterialBooking(true);
        }

        public async Task SaveMaterialBooking()
        {
            await ProcessMaterialBooking(false);
        }

        /// <summary>
        /// Returns true only after the service accepts the booking and the page is popped. Any
        /// thrown or service error goes to the catch, which clears the busy state, re-enables the
        /// buttons, shows the message and returns false.
        /// </summary>
        public async Task<bool> ProcessMaterialBooking(bool process)
        {
            try
            {
                
                IsProgressActive = true;
                RefreshButtonState(IsProgressActive);

                // An unset date still holds DateTime.MinValue. Throwing here skips the request and
                // shows the localized date prompt through the catch.
                if (_mat.Date == DateTime.MinValue) throw new Exception(jalmerexRES.MaterialBookingEnterDate);
                ProductUnitVO pu = (ProductUnitVO)((Picker)Context.CurrentPage.FindByName("cboProductUnits")).SelectedItem;
                // With no unit picked, an empty unit object is used instead, so StockUnit takes
                // whatever UnitName that object defaults to.
                if (pu == null) pu = new ProductUnitVO();

                // True from Book and false from Save. This flag is the only difference between the
                // two commands.
                _mat.DoProcess = process;
                _mat.StockUnit = pu.UnitName;
                // The quantity comes from the entry text, parsed with the resource culture rather
                // than the device culture.
                _mat.Quantity = DataTypeFunctions.CDec((((InputView)Context.CurrentPage.FindByName("txtQuantity")).Text), jalmerexRES.Culture);
                // A chosen source warehouse also becomes the default. For example, source 7 sets
                // the default to 7, while source 0 leaves the loaded default as it is. LoadData
                // does the reverse when the source is 0.
                if (_mat.SourceWarehouseID > 0) _mat.DefaultWarehouseID = _mat.SourceWarehouseID;

                // The booking is sent serialized through _mat.ToString(true). A non-empty
                // ErrorMessage alone counts as failure; ResultCode is not checked here.
                ServiceResult<StringResult> sRet = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetMaterialBooking(_mat.MaterialBookingID, _mat.ToString(true)));
                if (!string.IsNullOrEmpty(sRet.ErrorMessage))
                {
                    throw new Exception(sRet.ErrorMessage);
                }

                IsProgressActive = false;
                await ((Page)Context.CurrentPage).Navigation.PopAsync();

                return true;
            }
            catch (Exception ex)
            {
                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);
                await _CommonFunctions.ShowErrorMessage(ex.Message, jalmerexRES.MaterialBookingSavingMaterialBooking, 3000);
                return false;
            }
        }

        /// <summary>
        /// The source list is narrowed by the booking's product and variant and is not
        /// quick-selected. The target list below passes zero for both and uses quick select.
        /// </summary>
        public async Task SelectSourceWarehouseList()
        {
            Entry entry = (Entry)Context.CurrentPage.FindByName("txtSourceWarehouse");
            await GetEntityValue("Warehouses", "txtSourceWarehouse", entry, "", StockFunctions.GetWarehouseClause("", _mat.ProductID, _mat.VariantID, "", false, false), false, _mat.ProductID);
        }
        public async Task SelectTargetWarehouseList()
        {
            Entry entry = (Entry)Context.CurrentPage.FindByName("txtTargetWarehouse");
            await GetEntityValue("Warehouses", "txtTargetWarehouse", entry, "", StockFunctions.GetWarehouseClause("", 0, 0, "", false, false), quickselect: true);
        }
        /// <summary>
        /// Like the list pickers, but the current entry text is used both as the search value and
        /// inside the warehouse clause.
        /// </summary>
        public async Task SelectSourceWarehouse()
        {
            Entry entry = (Entry)Context.CurrentPage.FindByName("txtSourceWarehouse");
            await GetEntityValue("Warehouses", "txtSourceWarehouse", entry, entry.Text, StockFunctions.GetWarehouseClause("", _mat.ProductID, _mat.VariantID, entry.Text, false, false), quickselect: true);
        }

        public async Task SelectTargetWarehouse()
        {
            Entry entry = (Entry)Context.CurrentPage.FindByName("txtTargetWarehouse");
            await GetEntityValue("Warehouses", "txtTargetWarehouse", entry, entry.Text, StockFunctions.GetWarehouseClause("", 0, 0, entry.Text, false, false), quickselect: true);
        }

        private async Task OpenProductStock()
        {
            CommonFunctions.Vibrate();
            await Context.Navigation.PushAsync(new ProductStock(_mat.ProductID, _mat.VariantID), true);
        }

        private async Task OpenProductDispo()
        {
            CommonFunctions.Vibrate();
            await Context.Navigation.PushAsync(new ProductPlannings(_mat.ProductID, _mat.VariantID), true);
        }

        private async Task OpenProductDocuments()
        {
            CommonFunctions.Vibrate();
            await Context.Navigation.PushAsync(new UX.Tools.Documents.EntityDocuments("Products", _mat.ProductID), false);
        }

        /// <summary>
        /// Changes are kept only when the modal memo page reports a true result. Refreshing
        /// afterwards lets SetMemoButton reflect the new memo.
        /// </summary>
        private async Task EditMemoText()
        {
            CommonFunctions.Vibrate();
            MemoTextPage page = new MemoTextPage(_mat.Memo, "Memotext");
            await Context.Navigation.PushModalAsync(page, false);
            if (!await page.WaitForResult()) return;

            _mat.Memo = page.Text;
            RefreshButtonState(IsProgressActive);
        }

        /// <summary>
        /// Works only while online. It fills the unit picker from the service and selects the unit
        /// whose name matches _mat.StockUnit. Sets init only on success, so an offline or failed
        /// load lets the next appearance run the setup again.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    Picker cboProductUnits = (Picker)Context.CurrentPage.FindByName("cboProductUnits");
                    var r = await WebServiceClient.ExecuteRequestForResult<ProductUnitList>((WebServiceRequest.GetProductUnits(_mat.ProductID)));
                    if (r.ResultCode != 0)
                    {
                        throw new Exception(r.ErrorMessage);
                    }

                    // An existing list is kept and the loaded units are appended to it.
                    // RecordCount is taken only when the list is first created.
                    if (_units == null) _units = new ProductUnitList { RecordCount = r.RecordCount };
                    foreach (var unit in r.ServiceMessage)
                    {
                        _units.Add(unit);
                    }
                    if (_units != null)
                    {
                        cboProductUnits.ItemsSource = _units;
                        foreach (ProductUnitVO rec in _units)
                        {
                            if (rec.UnitName == _mat.StockUnit)
                            {
                                cboProductUnits.SelectedItem = rec;
                                break;
                            }
                        }
                    }

                    if (_mat.SourceWarehouseID == 0)
                    {
                        _mat.SourceWarehouseID = _mat.DefaultWarehouseID;
                        _mat.SourceWarehouseDesc = _mat.DefaultWarehouseDesc;
                    }

                    init = true;
                }

            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            loadOnce = true;
            IsProgressActive = false;
        }

        /// <summary>
        /// When the page reappears after setup, only search results are applied. Setup runs only
        /// while init is still false.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Runs before the init check, so a value chosen on a warehouse search page is applied
            // once when this page appears again.
            if (EntitySearchInteraction())
            {
                if (returnFromSearchElementName == "txtSourceWarehouse" && _mat != null)
                {
                    _mat.SourceWarehouseID = DataTypeFunctions.CInt(searchLastFound);
                    _mat.SourceWarehouseDesc = DataTypeFunctions.CStr(searchLastFoundExt);
                }
                if (returnFromSearchElementName == "txtTargetWarehouse" && _mat != null)
                {
                    _mat.TargetWarehouseID = DataTypeFunctions.CInt(searchLastFound);
                    _mat.TargetWarehouseDesc = DataTypeFunctions.CStr(searchLastFoundExt);
                }
                EntitySearchResetInteraction();
            }
            if (init) return;

            RefreshButtonState(true);
            // Fill MaterialBookingObject
            if (_page.PageVO != null && _mat.MaterialBookingID == 0)
            {
                IsProgressActive = true;
                ProductVO mat = (ProductVO)_page.PageVO;
                _mat.ProductID = mat.ProductID;
                _mat.VariantID = mat.VariantID;
                // For a variant, the description editor shows the variant's description instead of
                // the default text.
                if (_mat.VariantID > 0) ((Editor)Context.CurrentPage.FindByName("txtDescription")).Text = mat.VariantDesc;

                // The booking, still with ID zero, goes through SetMaterialBooking. Each non-null
                // record in the reply replaces _mat and refreshes the quantity entry and the page
                // title, so the last non-null record wins.
                var r = await WebServiceClient.ExecuteRequestForResult<MaterialBookingsList>((WebServiceRequest.SetMaterialBooking(_mat.MaterialBookingID, _mat.ToString(true))));
                foreach (var matv in r.ServiceMessage)
                {
                    if (matv != null)
                    {
                        _mat = matv;
                        OnPropertyChanged(nameof(_mat));

                        ((Entry)Context.CurrentPage.FindByName("txtQuantity")).Text = _mat.Quantity.ToString();
                        ((Page)Context.CurrentPage).Title = _mat.ProductMatchCode;
                    }
                }
            }

            await LoadData();
            RefreshButtonState(false);
        }

        /// <summary>
        /// Passing true disables every button. Save stays off for a booking that is processed or
        /// has a StockSessionPosID above 0, even when not read-only. The warehouse entries are also
        /// rewritten from _mat, which shows values picked on a search page.
        /// </summary>
        private void RefreshButtonState(bool disable)
        {
            ((Button)Context.CurrentPage.FindByName("cmdBook")).IsEnabled = !disable && !_readOnly;
            ((Button)Context.CurrentPage.FindByName("cmdSave")).IsEnabled = !disable && !_readOnly;
            ((Button)Context.CurrentPage.FindByName("cmdMemo")).IsEnabled = !disable && !_readOnly;

            ((Button)Context.CurrentPage.FindByName("cmdStock")).IsEnabled = !disable;
            ((Button)Context.CurrentPage.FindByName("cmdDocuments")).IsEnabled = !disable;

            FrontendFunctions.SetMemoButton(((Button)Context.CurrentPage.FindByName("cmdMemo")), _mat.Memo);

            if (_mat.Processed || _mat.StockSessionPosID > 0)
            {
                ((Button)Context.CurrentPage.FindByName("cmdSave")).IsEnabled = false;
            }
            ((Entry)Context.CurrentPage.FindByName("txtSourceWarehouse")).Text = _mat.SourceWarehouseDesc;
            ((Entry)Context.CurrentPage.FindByName("txtTargetWarehouse")).Text = _mat.TargetWarehouseDesc;
        }
        #endregion
    }
}
