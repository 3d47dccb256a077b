/*
 * Backs the address list page: it fetches addresses from the web service one page at a time,
 * filtered by the search text and an extra clause passed by the caller. LoadSearchData starts
 * again at page 1 with an empty list, while LoadMoreData asks for the next page and appends its
 * entries. When autoClose is set and the server reports exactly one record, that record is
 * selected in the list. Sort and filter menus are filled from label-to-key dictionaries, and a
 * tapped AddressVO opens its detail page.
 */
using System;
using System.Collections.Generic;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results.Tools.Addresses;
using elleDor.Services.VO.Tools.Addresses;
using elleDor.UX.Tools.Addresses;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Resources;
using System.Threading.Tasks;
using Infrastructure;
using elleDor.Services.Results;

namespace elleDor.Views.Tools.Addresses
{
    public class AddressesViewModel : BaseViewModel
    {
        /// <summary>
        /// _addClause and _autoClose are fixed by the constructor and used on every load.
        /// </summary>
        private AddressList _addresses;
        private String _addClause;
        private bool _autoClose = false;
        public AddressList Addresses { get => _addresses; set => SetValue(ref _addresses, value); }

        public AddressesViewModel(IApp app, IPageInteractionContext context, string search, String addClause, bool autoClose) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            Initialize(context.CurrentPage);
            this.Addresses = new AddressList();
            _addClause = addClause;
            _autoClose = autoClose;
            this.SearchText = search;
            sortTarget = "Addresses";
            // The values of these dictionaries, not the translated labels, are the keys for
            // sorting and filtering on the "Addresses" target.
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.AddressesSortAddressNumber, "AddressNumber" },
                { jalmerexRES.AddressesSortMatchCode, "MatchCode" },
                { jalmerexRES.AddressesSortCity, "City" },
            };
            filterTarget = "Addresses";
            filterTypes = new Dictionary<String, String>
            {
               { jalmerexRES.AddressesFilterAllAddresses, "AllAddresses" },
               { jalmerexRES.AddressesFilterCustomers, "Customers" },
               { jalmerexRES.AddressesFilterSuppliers, "Suppliers" },
               { jalmerexRES.AddressesFilterFavorites, "Favorites" },
            };
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            // Any sort change reloads from page 1 with an empty list.
            await LoadSearchData();
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            if (!loadOnce)
            {
                // LoadData sets loadOnce only when no exception occurs, so a failed first load is
                // tried again the next time the page appears.
                await LoadData();
            }
        }

        private async Task SendPictures()
        {
            this.IsProgressActive = true;
            MediaFunctions oMF = new MediaFunctions();
            await oMF.SendPictures(this.WebServiceClient, this.Context.CurrentPage, "Addresses", 0, false);
            IsProgressActive = false;
        }

        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // The exact type must match, so objects of a type derived from AddressVO open no
                // page. A null argument throws, and the error is shown.
                if (o.GetType() == typeof(AddressVO))
                {
                    await Context.Navigation.PushAsync(new AddressPage((AddressVO)o), true);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            if (this.IsProgressActive) { return; }
            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    bool SELECTAUTO = false;
                    AddressVO oAddr = new AddressVO();
                    // The list of field names is taken from a blank AddressVO and sent along with
                    // the search text, current page number and extra clause.
                    ServiceResult<AddressList> oResult = await WebServiceClient.ExecuteRequestForResult<AddressList>(WebServiceRequest.GetAddresses(this.SearchText,this.currentPage,oAddr.ToPropertyNames(),_addClause));
                    if (oResult.ResultCode != 0) { throw new Exception(oResult.ErrorMessage); }
                    // While Addresses.RecordCount is 0, a new list carrying the server's total
                    // replaces it. Otherwise the entries of this page are appended to the list
                    // already shown.
                    if (this.Addresses.RecordCount == 0) this.Addresses = new AddressList() { RecordCount = oResult.RecordCount };

                    // The flag is cleared after the first entry, so at most one item is selected.
                    // That item is selected before it is added to the list.
                    SELECTAUTO = (oResult.RecordCount == 1 && _autoClose);
                    foreach (AddressVO oEntry in oResult.ServiceMessage)
                    {
                        if (SELECTAUTO)
                        {
                            ((CollectionView)Context.CurrentPage.FindByName("lstAddresses")).SelectedItem = oEntry;
                            SELECTAUTO = false;
                        }
                        this.Addresses.Add(oEntry);
                    }
                    SetFilterSortColor(oResult.CurrentSetFilter, oResult.CurrentSetOrderBy);
                }
                loadOnce = true;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            // The progress check comes before the page increment, because LoadData would otherwise
            // return early while the page number still advanced.
            if (IsProgressActive) { return; }
            int loaded = Addresses.Count;
            currentPage += 1;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Addresses.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) { return; }
            // Search starts over from the first page with an empty list, so results from the
            // previous search are not mixed in.
            currentPage = 1;
            this.Addresses = new AddressList();
            await LoadData();
        }
    }
}
