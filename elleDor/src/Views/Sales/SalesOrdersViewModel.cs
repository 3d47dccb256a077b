/*
 * Shows sales orders fetched from the web service one page at a time, optionally limited to a
 * single reference entity. Appearing, searching and changing the sort all lead to LoadSearchData,
 * which resets the page counter and list and then calls LoadData. LoadMoreData moves to the next
 * page and steps back if nothing arrived. IsProgressActive is a shared guard, so a load that
 * starts while another runs returns at once instead of waiting. Tapping an order pushes its detail
 * page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Sales;
using elleDor.UX.Sales;
using Infrastructure;
using Xamarin.Forms;

namespace elleDor.Views.Sales
{
    /// <summary>
    /// Paged, sortable and filterable sales order list, optionally limited to orders of one
    /// reference entity.
    /// </summary>
    public class SalesOrdersViewModel : BaseViewModel
    {
        /// <summary>
        /// LoadData and LoadMoreData read this list without a null check, so it must be set, as
        /// LoadSearchData does, before they run.
        /// </summary>
        SalesOrdersList _Salesorders;
        /// <summary>
        /// Sent with _refEntity in every GetSalesOrders request to limit the orders to that entity.
        /// </summary>
        private readonly int _refEntityID;
        private readonly string _refEntity = string.Empty;
        public SalesOrdersList SalesOrders { get => _Salesorders; set => SetValue(ref _Salesorders, value); }

        public SalesOrdersViewModel(IApp app, IPageInteractionContext context, string refEntity, int refEntityID) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            // Sends pending pictures for order headers first, then for order positions.
            SendPicturesCommand = new AsyncCommand(SendPictures);

            _refEntity = refEntity;
            _refEntityID = refEntityID;

            Initialize(context.CurrentPage);

            sortTarget = "SalesOrders";
            // Keys are localized display texts, so two resources with the same text would make the
            // dictionary initializer throw.
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.SalesSortCreationDate, "CreationDate" },
                { jalmerexRES.SalesSortDeliveryDate, "DeliveryDate" },
                { jalmerexRES.SalesSortOrderNumber, "OrderNumber" },
                { jalmerexRES.SalesSortCustomerNumber, "CustomerNumber" },
                { jalmerexRES.SalesSortMatchCode, "Matchcode" }
            };
            filterTarget = "SalesOrders";
            filterTypes = new Dictionary<String, String>
            {
               { jalmerexRES.SalesFilterAllOrders, "AllOrders" },
               { jalmerexRES.SalesFilterOpenOrders, "OpenOrders" },
               { jalmerexRES.SalesFilterOffers, "Offers" },
               { jalmerexRES.SalesFilterOrders, "Orders" },
               { jalmerexRES.SalesFilterDeliveries, "Deliveries" },
               { jalmerexRES.SalesFilterInvoices, "Invoices" }
            };
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // When init is set, the page does not reload on appearing.
            if (init) { return; }
            await LoadSearchData();
        }

        /// <summary>
        /// A sort change reloads from page 1 instead of reordering the orders already loaded.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        private async Task SendPictures()
        {
            // The flag is set without a check, and while it is set every load returns at once
            // until both uploads finish.
            this.IsProgressActive = true;
            MediaFunctions oMF = new MediaFunctions();
            await oMF.SendPictures(this.WebServiceClient, this.Context.CurrentPage, "SalesOrders", 0, true);
            await oMF.SendPictures(this.WebServiceClient, this.Context.CurrentPage, "SalesOrderPos", 0, true);
            IsProgressActive = false;
        }

        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // Exact type check, so subclasses open no page; a null o throws inside the try and
                // is shown as an error.
                if (o.GetType() == typeof(Services.VO.Sales.SalesOrderVO))
                {
                    await Context.Navigation.PushAsync(new SalesOrderPage((Services.VO.Sales.SalesOrderVO)o), true);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            // A call made while a load runs is dropped, not queued.
            if (IsProgressActive) { return; }
            IsProgressActive = true;
            // Looked up but not used in the load.
            var cvList = (CollectionView)Context.CurrentPage.FindByName("lstSalesOrders");
            try
            {
                // When offline, nothing is fetched and no message appears; the unchanged count
                // makes LoadMoreData step the page back.
                if (CommonFunctions.IsInternetConnected())
                {
                    ServiceResult<SalesOrdersList> oResult = await
                        WebServiceClient.ExecuteRequestForResult<SalesOrdersList>(WebServiceRequest.GetSalesOrders(this.SearchText, this.currentPage, _refEntity, _refEntityID));
                    // A nonzero result code becomes an exception, so the catch below shows the
                    // service's message.
                    if (oResult.ResultCode != 0) { throw new Exception(oResult.ErrorMessage); }
                    // The first page sets the total count; later pages only append.
                    if (this.SalesOrders.RecordCount == 0) this.SalesOrders = new SalesOrdersList() { RecordCount = oResult.RecordCount };
                    foreach (Services.VO.Sales.SalesOrderVO oVO in oResult.ServiceMessage)
                    {
                        this.SalesOrders.Add(oVO);
                    }
                    // Marks the filter and sort that the service reports as applied.
                    SetFilterSortColor(oResult.CurrentSetFilter, oResult.CurrentSetOrderBy);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            // Reached after a success and after a shown error alike, so the guard is released for
            // the next load.
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) { return; }
            int loaded = SalesOrders.Count;
            // Example: 20 orders from pages 1 and 2 lead to a request for page 3; if the count
            // stays at 20, currentPage returns to 2.
            currentPage += 1;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (SalesOrders.Count == loaded) currentPage--;
        }

        /// <summary>
        /// Resets paging and the list; this also creates the list that LoadData expects to exist.
        /// </summary>
        public async Task LoadSearchData()
        {
            if (IsProgressActive) { return; }
            // A new search starts at page 1 with an empty list whose RecordCount is 0, so LoadData
            // takes the total count from the new result.
            currentPage = 1;
            this.SalesOrders = new SalesOrdersList();
            await LoadData();
        }
    }
}
