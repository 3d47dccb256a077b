/*
 * Lists the stock session positions for a product, a stock session or both, optionally narrowed to
 * one entity record. Every search, sort change and appearing of the page runs LoadSearchData. That
 * resets the page to one, shows an empty list and calls LoadData, which puts the web service's
 * response in place of the whole list. The request carries ProductID, StockSessionID, EntityName,
 * EntityDataID and SearchText. IsProgressActive acts as the busy flag, and forceReload lets a
 * direct LoadData call go ahead even while that flag is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools.Products;
using Infrastructure;
using Xamarin.Forms;

#pragma warning disable 1998

namespace elleDor.Views.Tools.Products
{
    public class ProductsStockSessionPositionsViewModel : BaseViewModel
    {
        private ProductsStockSessionPosList _prods;
        public ProductsStockSessionPosList ProductStockSessionPos
        {
            get => _prods;
            set => SetValue(ref _prods, value);
        }

        public int ProductID { get; set; }
        public int StockSessionID{ get; set; }
        public string EntityName { get; set; }
        public int EntityDataID { get; set; }

        public ProductsStockSessionPositionsViewModel(IApp app, IPageInteractionContext context, int productid, 
            int stockSessionID, string entityName, int entityDataID) : base (app, context)
        {
            ProductID = productid;
            StockSessionID = stockSessionID;
            EntityName = entityName;
            EntityDataID = entityDataID;
            
            SearchCommand = new AsyncCommand(LoadSearchData);
            Initialize(context.CurrentPage);
            
            sortTarget = "ProductStockSessionPos";
            // Labels come from jalmerexRES and must stay distinct for the initializer to succeed;
            // the values are the sort keys, one of them table-qualified.
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductStockSessionPosSortMovementDate, "ssp.MovementDate"},
                {jalmerexRES.ProductStockSessionPosSortProductNumber, "ProductNumber"},
                {jalmerexRES.ProductStockSessionPosSortMatchCode, "MatchCode"},
                {jalmerexRES.ProductStockSessionPosSortQuantity, "Quantity"},
            };
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public async Task LoadData(bool forceReload = false)
        {
            // forceReload skips the busy check, so two loads can then overlap. Whichever finishes
            // last sets the list, and the first to finish clears IsProgressActive.
            if (IsProgressActive && !forceReload) return;

            IsProgressActive = true;
            try
            {
                // Requests only when the IDs sum above zero. Example: ProductID 0 with
                // StockSessionID 12 gives 12 and loads; both at 0 gives 0, so no request is made
                // and the empty list from LoadSearchData stays.
                if (CommonFunctions.IsInternetConnected() && ProductID + StockSessionID > 0)
                {
                    var runResult = await WebServiceClient.ExecuteRequestForResult<ProductsStockSessionPosList>(WebServiceRequest.GetProductStockSessionPos(ProductID, 
                        StockSessionID, EntityName, EntityDataID, SearchText));

                    if (runResult.ResultCode != 0)
                        throw new Exception(runResult.ErrorMessage);

                    SetFilterSortColor(runResult.CurrentSetFilter, runResult.CurrentSetOrderBy);
                    // The response replaces the list outright rather than being appended, so the
                    // list holds one response at a time.
                    ProductStockSessionPos = runResult.ServiceMessage;
                }
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
            IsProgressActive = false;
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadSearchData();
        }
        
        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;

            currentPage++;
            await LoadData();
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            currentPage = 1;
            // The list is emptied before the request, so while offline, or with both IDs at 0, the
            // page shows no rows.
            ProductStockSessionPos = new ProductsStockSessionPosList();
            await LoadData();
        }
    }
}
