/*
 * Drives a searchable, paged product list that can also send pictures and open a product's detail
 * page. The constructor takes the starting search text, an extra clause passed with every request,
 * and an auto-close flag. LoadSearchData restarts at page one with an empty list, LoadMoreData
 * requests the next page, and LoadData appends each page. loadOnce, set by the first finished
 * load, stops appearing from reloading, so returning from a detail page keeps the list.
 * _loadSucceeded tells LoadMoreData whether to keep the advanced page number. With auto-close on
 * and exactly one product reported by the service, that product is selected in the lstProducts
 * view.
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
    public class ProductsViewModel : BaseViewModel
    {
        /// <summary>
        /// Handed unchanged to every GetProducts request.
        /// </summary>
        private string _addClause;
        private bool _autoClose;
        /// <summary>
        /// Set true only at the end of a load that ran online and got ResultCode 0; LoadMoreData
        /// reads it right after awaiting LoadData.
        /// </summary>
        private bool _loadSucceeded;
        private ProductsList _prods;
        public ProductsList Products
        {
            get => _prods;
            set => SetValue(ref _prods, value);
        }

        public ProductsViewModel(IApp app, IPageInteractionContext context, string search, string addClause, bool autoClose) : base (app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            Initialize(context.CurrentPage);
            Products = new ProductsList();
            _addClause = addClause;
            _autoClose = autoClose;
            SearchText = search;
            
            sortTarget = "Products";
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductsSortProductNumber, "ProductNumber"},
                {jalmerexRES.ProductsSortMatchCode, "MatchCode"},
                {jalmerexRES.ProductsSortEANNumber, "EANNumber"},
            };

            filterTarget = "Products";
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductsFilterAllProducts, "AllProducts"},
                {jalmerexRES.ProductsFilterNoVariants, "NoVariants"},
                {jalmerexRES.ProductsFilterStockProducts, "StockProducts"},
                {jalmerexRES.ProductsFilterResourceLists, "ResourceLists"},
                {jalmerexRES.ProductsFilterFavorites, "Favorites"}
            };
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // loadOnce is set even by an offline attempt, so after the first appearing the list
            // changes only through search, sort or paging.
            if (!loadOnce)
               await LoadData();
        }

        private async Task SendPictures()
        {
            IsProgressActive = true;
            MediaFunctions mediaFunctions = new MediaFunctions();
            // IsProgressActive is held while pictures are sent, so a load started meanwhile
            // returns without loading.
            await mediaFunctions.SendPictures(WebServiceClient, Context.CurrentPage , "Products", 0);
            IsProgressActive = false;
        }

        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // Only an exact ProductVO opens the detail page, and other objects, including
                // subclasses, are ignored. A null argument throws here and is shown as an error
                // message.
                if (o.GetType() == typeof(ProductVO))
                {
                    await Context.Navigation.PushAsync(new ProductPage((ProductVO)o));
                }
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive) return;

            _loadSucceeded = false;
            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    bool autoclose = false;
                    // An empty ProductVO is built only for ToPropertyNames, whose result is sent
                    // with the request.
                    ProductVO vo = new ProductVO();
                    var runResult = await WebServiceClient.ExecuteRequestForResult<ProductsList>(WebServiceRequest.GetProducts(SearchText, currentPage, vo.ToPropertyNames(), _addClause));

                    if (runResult.ResultCode != 0)
                        throw new Exception(runResult.ErrorMessage);

                    if (Products.RecordCount == 0)
                        Products = new ProductsList {RecordCount = runResult.RecordCount};

                    // Decided on the server's total, not on the page size. Example: RecordCount 1
                    // with auto-close on selects that product; RecordCount 2 selects nothing.
                    if (runResult.RecordCount == 1 && _autoClose)
                        autoclose = true;
                        
                    foreach (ProductVO proj in runResult.ServiceMessage)
                    {
                        if (autoclose)
                        {
                            // The page must contain a CollectionView named lstProducts; otherwise
                            // this step throws and the error is shown. The selection is set before
                            // the item is added to Products.
                            CollectionView v = (CollectionView)Context.CurrentPage.FindByName("lstProducts");
                            v.SelectedItem = proj;
                            autoclose = false;
                        }
                        Products.Add(proj);
                    }
                    SetFilterSortColor(runResult.CurrentSetFilter, runResult.CurrentSetOrderBy);
                    _loadSucceeded = true;
                }

                // Set outside the connection check, so an offline first attempt also counts as
                // loaded. An exception skips this line, so a failed first load is tried again on
                // the next appearing.
                loadOnce = true;
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
            IsProgressActive = false;
        }
        
        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;

            currentPage++;
            await LoadData();
            // Example: on page 2, LoadMoreData moves to 3. If that load fails or runs offline it
            // returns to 2, so the next call asks for page 3 again.
            if (!_loadSucceeded)
                currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            // Resetting to page 1 with an empty list lets LoadData take a fresh RecordCount from
            // the server.
            currentPage = 1;
            Products = new ProductsList();
            await LoadData();
        }        
    }
}
