/*
 * Drives a paged, searchable list of purchase orders, which can be limited to one referenced
 * entity given by a name and an ID. LoadSearchData starts over at page 1 with an empty list, and
 * LoadMoreData asks for the next page. Both go through LoadData, which appends the server's rows,
 * and IsProgressActive acts as a guard so only one load runs at a time. A fresh search runs when
 * the page appears or the sort changes. Picking an item opens its detail page, and the constructor
 * registers the sort and filter choices under the target "PurchaseOrders".
 */
using System;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results.Purchase;
using elleDor.Services.VO.Purchase;
using elleDor.Resources;
using elleDor.UX.Purchase;
using Infrastructure;
using Xamarin.Forms;

namespace elleDor.Views.Purchase
{
    public class PurchaseOrdersViewModel : BaseViewModel
    {
        private readonly int _refEntityID;

        private PurchaseOrdersList _Purchaseorders;
        public PurchaseOrdersList PurchaseOrders { get => _Purchaseorders; set => SetValue(ref _Purchaseorders, value); }

        private readonly string _refEntity = string.Empty;

        public PurchaseOrdersViewModel(IApp app, IPageInteractionContext context, string refEntity, int refEntityID) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            _refEntity = refEntity;
            _refEntityID = refEntityID;
            Initialize(context.CurrentPage);
            sortTarget = "PurchaseOrders";
            // Keys are the localized labels shown to the user, and values are the sort keys. The
            // customer-number label maps to "SupplierNumber".
            sortTypes = new System.Collections.Generic.Dictionary<string, string>
            {
                {jalmerexRES.PurchaseSortCreationDate, "CreationDate"},
                {jalmerexRES.PurchaseSortDeliveryDate, "DeliveryDate"},
                {jalmerexRES.PurchaseSortOrderNumber, "OrderNumber"},
                {jalmerexRES.PurchaseSortCustomerNumber, "SupplierNumber"},
                {jalmerexRES.PurchaseSortMatchCode, "Matchcode"}
            };
            filterTarget = "PurchaseOrders";
            filterTypes = new System.Collections.Generic.Dictionary<string, string>
            {
                {jalmerexRES.PurchaseFilterAllOrders, "AllOrders"},
                {jalmerexRES.PurchaseFilterOpenOrders, "OpenOrders"},
                {jalmerexRES.PurchaseFilterOrders, "Orders"},
                {jalmerexRES.PurchaseFilterDeliveries, "Deliveries"},
                {jalmerexRES.PurchaseFilterInvoices, "Invoices"}
            };
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            if (init) return;

            await LoadSearchData();
        }


        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        private async Task SendPictures()
        {
            IsProgressActive = true;
            var oMF = new MediaFunctions();
            // Pictures are sent in two passes, one for each of the two kinds named, with the
            // progress flag held across both.
            await oMF.SendPictures(WebServiceClient, Context.CurrentPage, "PurchaseOrders", 0, true);
            await oMF.SendPictures(WebServiceClient, Context.CurrentPage, "PurchaseOrderPos", 0, true);
            IsProgressActive = false;
        }

        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // The exact runtime type is compared, so an item of any other type, including a
                // subclass, opens nothing.
                if (o.GetType() == typeof(PurchaseOrderVO))
                    await Context.Navigation.PushAsync(new PurchaseOrderPage((PurchaseOrderVO) o), true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message, "", 0, null);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            // A call made while another load is running returns at once instead of waiting, so it
            // adds nothing.
            if(IsProgressActive) return;
            IsProgressActive = true;

            Context.CurrentPage.FindByName<CollectionView>("lstPurchaseOrders");

            try
            {
                // With no connection nothing is loaded and no error is shown, so the list stays as
                // it was.
                if (CommonFunctions.IsInternetConnected())
                {
                    var serviceResult = await WebServiceClient.ExecuteRequestForResult<PurchaseOrdersList>(WebServiceRequest.GetPurchaseOrders(SearchText, currentPage, _refEntity, _refEntityID));

                    if (serviceResult.ResultCode != 0) throw new Exception(serviceResult.ErrorMessage);
                    // A list whose RecordCount is 0, as after LoadSearchData, is replaced by one
                    // that carries the server's total. The first page therefore sets the count,
                    // and later pages only append.
                    if (PurchaseOrders.RecordCount == 0) PurchaseOrders = new PurchaseOrdersList {RecordCount = serviceResult.RecordCount};
                    foreach (var fRow in serviceResult.ServiceMessage)
                    {
                        PurchaseOrders.Add(fRow);
                    }
                    // The filter and sort markers follow what the server reports as set, not the
                    // choice made locally.
                    SetFilterSortColor(serviceResult.CurrentSetFilter, serviceResult.CurrentSetOrderBy);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message, "", 0, null);
            }

            IsProgressActive = false;
        }
        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;

            // Example: with 20 rows from page 1, the page becomes 2. If LoadData adds no rows, the
            // count stays at 20 and the page drops back to 1.
            int loaded = PurchaseOrders.Count;
            currentPage += 1;
            await LoadData(false);
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (PurchaseOrders.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            // Resetting to page 1 with an empty list makes LoadData treat the next result as a
            // first page.
            currentPage = 1;
            PurchaseOrders = new PurchaseOrdersList();
            await LoadData(false);
        }

    }
}
