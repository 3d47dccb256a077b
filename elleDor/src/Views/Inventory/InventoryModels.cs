/*
 * Two view models back the inventory screens. InventoriesViewModel loads a paged list of
 * inventories from the web service, with search, sort and filter menus and an action menu. The
 * action menu pushes a product or warehouse picker page. When the page reappears, the picked
 * ProductVO or WarehouseVO found in PageVO is used to create and open a new inventory.
 * LoadSearchData starts again at page 1 with an empty list, LoadMoreData appends the next page,
 * and IsProgressActive keeps loads from overlapping. InventoryPosViewModel exposes one inventory
 * position to the view, with commands to book it, cancel it or open its details.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Interfaces;
using elleDor.Services.Results.Inventory;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.Services.VO.Tools.Products;
using elleDor.Classes.Tools;
using elleDor.UX.Tools.Products;
using elleDor.UX.Tools.Warehouses;
using elleDor.Services.VO.Inventory;
using elleDor.Services;
using elleDor.Services.VO;
using elleDor.Services.Results;
using elleDor.UX.Inventory;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using elleDor.Resources;

namespace elleDor.Views.Inventory
{
    public class InventoriesViewModel : BaseViewModel
    {
        private InventoryList _inventory;
        /// <summary>
        /// Set to false at the start of every LoadData call and to true only after a fetched page
        /// has been added, so LoadMoreData can tell whether to roll its page number back.
        /// </summary>
        private bool lastLoadOk;

        public InventoryList Inventories
        {
            get
            {
                return _inventory;
            }
            set
            {
                SetValue(ref _inventory, value);
            }
        }

        /// <summary>
        /// The dictionaries map localized menu labels to keys. The action keys "InventoryFast" and
        /// "InventoryWarehouse" must match the case labels in OnViewModelActionChanged and
        /// CurrentPageOnAppearing, or a chosen action does nothing.
        /// </summary>
        public InventoriesViewModel(IApp app, Infrastructure.IPageInteractionContext context) : base(app, context)
        {
            SearchCommand = new Infrastructure.AsyncCommand(LoadSearchData);
            ScanBarCode = new Infrastructure.AsyncCommand(ScanBarCodeTask);
            Initialize(context.CurrentPage);
            
            actionTitle = jalmerexRES.InventoriesActionTitle;
            actionTitleMessage = jalmerexRES.InventoriesActionChooseOption;
            actionTarget = "InventoryActions";
            actionTypes = new Dictionary<string, string>
            {
                { jalmerexRES.InventoriesActionFast, "InventoryFast" },
                { jalmerexRES.InventoriesActionWarehouse, "InventoryWarehouse" }
            };

            sortTarget = "Inventories";
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.InventoriesSortStartDate, "StartDate" },
                { jalmerexRES.InventoriesSortWarehouse, "WarehouseDesc" }
            };

            filterTarget = "Inventories";
            filterTypes = new Dictionary<string, string>
            {
                { jalmerexRES.InventoriesFilterMyOpenInventories, "MyOpenInventories" },
                { jalmerexRES.InventoriesFilterMyInventories, "MyInventories" },
                { jalmerexRES.InventoriesFilterAllOpenInventories, "AllOpenInventories" },
                { jalmerexRES.InventoriesFilterAllInventories, "AllInventories" }
            };
        }

        /// <summary>
        /// After an action, PageVO holds the item picked on the pushed page. The type check is an
        /// exact GetType match, so a subclass of ProductVO or WarehouseVO would not create an
        /// inventory. ActionMenuResetInteraction runs whether or not a matching item was found.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            if (Context.CurrentPage.PageVO != null && returnFromAction) 
            {
                switch (actionLastSelected)
                {
                    case "InventoryFast":
                        if (Context.CurrentPage.PageVO.GetType() == typeof(ProductVO)) 
                        {
                            var vo = (ProductVO)Context.CurrentPage.PageVO;
                            await CreateInventory(vo.ProductID, InventoryFunctions.inventoryOpenType.ProductInventory);
                        }
                        break;
                    case "InventoryWarehouse":
                        if (Context.CurrentPage.PageVO.GetType() == typeof(WarehouseVO))
                        {
                            var vo = (WarehouseVO)Context.CurrentPage.PageVO;
                            await CreateInventory(vo.WarehouseID, InventoryFunctions.inventoryOpenType.WarehouseInventory);
                        }
                        break;
                }
                ActionMenuResetInteraction();
            }
            else
            {
                if (init) return;
                await LoadSearchData();
            }
        }

        /// <summary>
        /// Each picker is pushed with the current page passed twice plus a filter clause. The
        /// product picker is limited to stock product types, and the warehouse picker to active
        /// warehouses of type 1. CurrentPageOnAppearing later reads the selection from PageVO.
        /// </summary>
        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            switch (properyName)
            {
                case "InventoryFast":
                    await Context.Navigation.PushAsync(new ProductsPage(Context.CurrentPage, Context.CurrentPage, "", "p.ProductType IN (SELECT x.ProductTypeID FROM tdProductTypes x WHERE x.IsStock=-1)"));
                    break;
                case "InventoryWarehouse":
                    await Context.Navigation.PushAsync(new WarehousesPage(Context.CurrentPage, Context.CurrentPage, "", "w.WarehouseType=1 AND w.InActive=0", true, 0));
                    break;
            }
        }

        /// <summary>
        /// Sets the progress text for the inventory type, then creates the inventory and opens it
        /// through InventoryFunctions. Any exception is shown as a message. The progress flag is
        /// cleared on both paths, and the method returns 0 either way.
        /// </summary>
        public async Task<int> CreateInventory(int recordID, InventoryFunctions.inventoryOpenType iot)
        {
            switch (iot)
            {
                case InventoryFunctions.inventoryOpenType.ProductInventory:
                    ProgressNotificationText = jalmerexRES.InventoriesCreateProduct + " " + jalmerexRES.PleaseWait;
                    break;
                case InventoryFunctions.inventoryOpenType.WarehouseInventory:
                    ProgressNotificationText = jalmerexRES.InventoriesCreateWarehouse + " " + jalmerexRES.PleaseWait;
                    break;
            }
            IsProgressActive = true;
            try
            {
                var IF = new InventoryFunctions(WebServiceClient, Context);
                var Inventory = await IF.CreateInventory(recordID, iot);
                await IF.OpenInventory(Inventory);
                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                IsProgressActive = false;
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            return 0;
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        /// <summary>
        /// Only an exact InventoryVO opens a detail page; any other object is ignored. Navigation
        /// errors are shown as a message.
        /// </summary>
        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                if (o.GetType() == typeof(InventoryVO))
                {
                    await Context.Navigation.PushAsync(new InventoryPage(((InventoryVO)o)),true); 
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            // Returns at once while another load or creation has the progress flag set, so calls
            // made during a load are dropped rather than queued.
            if (IsProgressActive) return;
            IsProgressActive = true;
            lastLoadOk = false;
            try
            {
                // When offline nothing is fetched and lastLoadOk stays false, but SearchText is
                // still cleared below.
                if (CommonFunctions.IsInternetConnected())
                {
                    var client = WebServiceClient;
                    var result = await client.ExecuteRequestForResult<InventoryList>(WebServiceRequest.GetInventories(SearchText, currentPage));
                    // A nonzero ResultCode is turned into an exception so its ErrorMessage reaches
                    // the error dialog. That jump also skips clearing SearchText.
                    if (result.ResultCode != 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }
                    // Inventories must not be null here, and LoadSearchData guarantees that. A
                    // fresh list has RecordCount 0, so page 1 replaces it with a list carrying the
                    // server total, say 120. Later pages keep that list and append to it. The
                    // check reads the list's RecordCount, not the item count.
                    if (Inventories.RecordCount == 0) Inventories = new InventoryList() { RecordCount = result.RecordCount };
                    foreach (var Inventory in result.ServiceMessage)
                    {
                        Inventories.Add(Inventory);
                    }
                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                    lastLoadOk = true;
                }
                SearchText = string.Empty;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            // loadOnce and the progress flag are reset after both success and failure, so a failed
            // load does not block the next one.
            loadOnce = true;
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;
            // The page is advanced before the request and rolled back if it fails, so a
            // failed load retries that page on the next call.
            var pageBefore = currentPage;
            // For example, page 3 becomes 4 for the request. If LoadData fails or is offline, it
            // goes back to 3.
            currentPage += 1;
            await LoadData(false);
            if (!lastLoadOk) currentPage = pageBefore;
        }

        /// <summary>
        /// Used by the search command, a sort change and the page appearing. Resetting to page 1
        /// with an empty list makes LoadData take its fresh-list branch and record the new total.
        /// </summary>
        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;
            currentPage = 1;
            Inventories = new InventoryList();
            await LoadData(false);
        }
    }

    /// <summary>
    /// Holds one InventoryPosVO, along with the serial number and stock selections in _CurrSN and
    /// _CurrPS. Those two are public and are set from outside this class.
    /// </summary>
    public class InventoryPosViewModel : BaseViewModel
    {
        private Infrastructure.IPageInteractionContext _context;
        public InventoryPosVO _commpos { get; set; }
        public ProductSerialNumberVO _CurrSN { get; set; }
        public ProductStockVO _CurrPS { get; set; }
        private List<InventoryPosVO> _commorderpos;
        private decimal _quantity;
        private string _warehouse;
        private int _posdecimals;
        private string _statecolor;
        private string _weigth;

        public System.Windows.Input.ICommand OpenCommissionOrderPosDetailsCommand { get; }
        public System.Windows.Input.ICommand BookPositionCommand { get; }

        public System.Windows.Input.ICommand CancelPositionCommand { get; }
        public decimal Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                SetValue(ref _quantity, value);
            }
        }

        public string Warehouse
        {
            get
            {
                return _warehouse;
            }
            set
            {
                SetValue(ref _warehouse, value);
            }
        }

        public int PosDecimals
        {
            get
            {
                return _posdecimals;
            }
            set
            {
                SetValue(ref _posdecimals, value);
            }
        }

        public string StateColor
        {
            get
            {
                return _statecolor;
            }
            set
            {
                SetValue(ref _statecolor, value);
            }
        }

        public string WeightWithUnit
        {
            get
            {
                return _weigth;
            }
            set
            {
                SetValue(ref _weigth, value);
            }
        }

        public InventoryPosPage _pageParent { get; set; }

        private bool _quantityenabled;

        public bool QuantityEnabled
        {
            get
            {
                return _quantityenabled;
            }
            set
            {
                SetValue(ref _quantityenabled, value);
            }
        }

        /// <summary>
        /// The web service client comes from the app's service container. The view is filled from
        /// the position before the commands are created.
        /// </summary>
        public InventoryPosViewModel(IApp app, Infrastructure.IPageInteractionContext context, InventoryPosVO commpos,  InventoryPosPage pageParent) : base(app, context)
        {
            _commpos = commpos;
            _context = context;
            _pageParent = pageParent;

            WebServiceClient = App.Services.GetService<IWebServiceClient>();
            UpdateViewFromModel();
            
            BookPositionCommand = new Infrastructure.AsyncCommand(BookPosition);
            CancelPositionCommand = new Infrastructure.AsyncCommand(CancelPosition);
            OpenCommissionOrderPosDetailsCommand = new Infrastructure.AsyncCommand(OpenCommissionOrderPosDetails);
        }

        public async Task BookPosition()
        {
            await Booking(false);
        }

        public async Task CancelPosition()
        {
            await Booking(true);
        }

        /// <summary>
        /// Pushes the details page with the same position object and parent page, so both pages
        /// work on one shared instance.
        /// </summary>
        private async Task OpenCommissionOrderPosDetails()
        {
            await _context.Navigation.PushAsync(new InventoryPosDetailsPage(_commpos, _pageParent));
        }

        /// <summary>
        /// Shared by the book and cancel commands. The variant comes from the selected stock entry
        /// when one is set, otherwise from the position. The serial number comes from the selected
        /// serial's IdentGroup. After that, the current page is popped. Errors, including a null
        /// IdentGroup, are shown as a message.
        /// </summary>
        public async Task Booking(bool cancel)
        {
            try
            {
                CommonFunctions.Vibrate(0);
                var variantID = _commpos.VariantID;

                var serNo = string.Empty;

                if (_CurrPS != null)
                {
                    if (variantID != _CurrPS.VariantID)
                    {
                        variantID = _CurrPS.VariantID;
                    }
                }
                if (_CurrSN != null)
                {
                    serNo = _CurrSN.IdentGroup.ToString();
                }

                await _context.CurrentPage.Navigation.PopAsync();

            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same overlap guard as the list view model. The view is refreshed from the model
        /// only while connected, and the progress flag is cleared even after an error.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive) return;
            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    UpdateViewFromModel();
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            IsProgressActive = false;
        }

        private void UpdateViewFromModel()
        {

        }
    }
}
