/*
 * Shows a product variant's stock per warehouse, with sort and filter choices. SearchCommand,
 * appearing and each sort change all go through LoadSearchData, which puts an empty list in place
 * and then calls LoadData. LoadData fetches the stock for ProductID, VariantID and the search text
 * and appends the rows. IsProgressActive, shared with the base view model, makes any call that
 * arrives during a load return at once.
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
    public class ProductStockViewModel : BaseViewModel
    {
        private ProductStockList _stock;
        public ProductStockList ProductStocks
        {
            get => _stock;
            set => SetValue(ref _stock, value);
        }

        public int ProductID { get; set; }
        public int VariantID { get; set; }        

        public ProductStockViewModel(IApp app, IPageInteractionContext context, int productid, int variantid, int referenceentityid, int referenceentitydataid) : base (app, context)
        {
            ProductID = productid;
            VariantID = variantid;
            
            SearchCommand = new AsyncCommand(LoadSearchData);
            Initialize(context.CurrentPage);
            
            sortTarget = "ProductStocks";
            // Sort values are written as SQL expressions, one of them an aggregate. The keys are
            // localized labels from jalmerexRES and must differ, or the initializer throws.
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductStocksSortWarehouse, "w.WarehouseDesc"},
                {jalmerexRES.ProductStocksSortWarehouseQuantity, "SUM(sw.WarehouseQuantity)" }
            };

            filterTarget = "ProductStocks";
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductStocksFilterAllStocks, "AllStocks"},
                {jalmerexRES.ProductStocksFilterStandardWarehouses, "StandardWarehouses"},                
                {jalmerexRES.ProductStocksFilterStockDevices, "StockDevices"}
            };
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadSearchData();
        }

        public async Task LoadData()
        {
            if (IsProgressActive) return;

            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // The trailing arguments are fixed at 0, so the request depends only on
                    // ProductID, VariantID and SearchText.
                    var runResult = await WebServiceClient.ExecuteRequestForResult<ProductStockList>(WebServiceRequest.GetProductStock(ProductID, VariantID, SearchText, 0, 0));

                    if (runResult.ResultCode != 0)
                        throw new Exception(runResult.ErrorMessage);
                    
                    // Relies on LoadSearchData having set an empty list first. If LoadData is
                    // called before that, ProductStocks is null here, and the
                    // NullReferenceException is shown as an error message.
                    if (ProductStocks.RecordCount == 0)
                        ProductStocks = new ProductStockList {RecordCount = runResult.RecordCount};
                    foreach (ProductStockVO proj in runResult.ServiceMessage)
                    {
                        ProductStocks.Add(proj);
                    }
                    // Applied after the rows, so the sort and filter markers reflect what the
                    // service reports it used.
                    SetFilterSortColor(runResult.CurrentSetFilter, runResult.CurrentSetOrderBy);
                }
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
            IsProgressActive = false;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            currentPage = 1;
            // The busy check comes before this reset, so a search during a load leaves the current
            // rows untouched.
            ProductStocks = new ProductStockList();
            await LoadData();
        }        
    }
}
