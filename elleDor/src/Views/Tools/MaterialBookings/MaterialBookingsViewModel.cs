/*
 * Lists the material bookings of one entity, page by page, with server-side search, sort and
 * filter. LoadSearchData starts over at page 1 with an empty list, and LoadMoreData appends the
 * next page. Both go through LoadData, which refuses to run while a load is in progress. The
 * selected booking in _mat decides which buttons are enabled and what Open and Delete act on. Add
 * hands a new booking page for the same entity to a product picker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using Infrastructure;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools;
using elleDor.UX.Tools.Products;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace elleDor.Views.Tools.MaterialBookings
{
    public class MaterialBookingsViewModel : BaseViewModel
    {
        #region variables
        private readonly bool _readOnly;

        private MaterialBookingsList _mats;
        public MaterialBookingsList MaterialBookings
        {
            get { return _mats; }
            set { SetValue(ref _mats, value); }
        }
        public MaterialBookingVO _mat { get; set; }

        /// <summary>
        /// True only when an entity name is given and its ID is above zero. Only then can the Add
        /// button be shown.
        /// </summary>
        private bool hasentity;
        public string EntityName { get; set; }
        public int EntityDataID { get; set; }
 
        public ICommand StartMaterialBookingCommand { get; }
        public ICommand StopMaterialBookingCommand { get; }
        public ICommand DeleteMaterialBookingCommand { get; }
        public ICommand AddMaterialBookingCommand { get; }
        public ICommand OpenMaterialBookingCommand { get; }
        #endregion
        
        #region constructors

        public MaterialBookingsViewModel(IApp app, IPageInteractionContext context, string entityname, int entitydataid, bool readOnly = false) : base(app, context)
        {
            _readOnly = readOnly;

            SearchCommand = new AsyncCommand(LoadSearchData);
            DeleteMaterialBookingCommand = new AsyncCommand(DeleteMaterialBooking);
            AddMaterialBookingCommand = new AsyncCommand(AddMaterialBooking);
            OpenMaterialBookingCommand = new AsyncCommand(OpenMaterialBooking);

            EntityName = entityname;
            EntityDataID = entitydataid;
            hasentity = !string.IsNullOrEmpty(EntityName) && EntityDataID > 0;

            Initialize(context.CurrentPage);

            // Sorts & Filters
            sortTarget = "MaterialBookings";
            // The keys are the localized labels shown to the user, and the values are the field
            // names used for sorting. The filter map below follows the same pattern.
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.MaterialBookingSortDate, "Date"},
                {jalmerexRES.MaterialBookingSortProductNumber, "ProductNumber"},
                {jalmerexRES.MaterialBookingSortSourceWarehouse, "SourceWarehouseDesc"},
                {jalmerexRES.MaterialBookingSortTargetWarehouse, "TargetWarehouseDesc"},
            };
            filterTarget = "MaterialBookings";
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.MaterialBookingFilterAllBookings, "AllBookings"},
                {jalmerexRES.MaterialBookingFilterOpenBookings, "OpenBookings"},
                {jalmerexRES.MaterialBookingFilterBookedBookings, "BookedBookings"},
            };
        }

        #endregion
 
        #region methodes

        public async Task LoadData(bool forceReload = false)
        {
            // Skipping here prevents overlapping requests. Both LoadSearchData and LoadMoreData
            // check this flag too.
            if (IsProgressActive) return;
            IsProgressActive = true;

            CollectionView lst = (CollectionView)Context.CurrentPage.FindByName("lstMaterialBookings");
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    var r = await WebServiceClient.ExecuteRequestForResult<MaterialBookingsList>((WebServiceRequest.GetEntityMaterialBookings(EntityName, EntityDataID, SearchText, currentPage)));
                    if (r.ResultCode != 0)
                    {
                        throw new Exception(r.ErrorMessage);
                    }

                    // LoadSearchData supplies a list with no RecordCount. On the first page this
                    // swaps in a list carrying the server total. Later pages find a non-zero total
                    // and append to the list already there.
                    if (MaterialBookings.RecordCount == 0) MaterialBookings = new MaterialBookingsList { RecordCount = r.RecordCount };
                    SetFilterSortColor(r.CurrentSetFilter, r.CurrentSetOrderBy);

                    foreach (var docv in r.ServiceMessage)
                    {
                        MaterialBookings.Add(docv);

                        // After a reload, the booking with the same ID as the selected one
                        // replaces _mat and is selected again in the list.
                        if (_mat is not null)
                            if (docv.MaterialBookingID == _mat.MaterialBookingID)
                            {
                                _mat = docv;
                                lst.SelectedItem = _mat;
                            }
                       
                    }
 
                }
                // Also runs when offline, so the buttons always match the current selection and
                // entity.
                RefreshButtonState();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            loadOnce = true;
            IsProgressActive = false;
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // -> Switch Sort/Filter / BackButton -> No Initialize
            if (init) return;

            await LoadSearchData();
        }

        /// <summary>
        /// A changed sort or filter restarts from page 1. The server reports the active filter and
        /// order back, and SetFilterSortColor applies them.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;
            // For example, with 20 bookings on page 1, the page moves to 2. If LoadData adds
            // nothing, the count stays 20 and the page goes back to 1.
            int loaded = MaterialBookings.Count;
            currentPage++;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (MaterialBookings.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            currentPage = 1;
            // Assigning through the property raises the change notification before the new data
            // arrives.
            MaterialBookings = new MaterialBookingsList();
            await LoadData();
        }

        /// <summary>
        /// Add is hidden unless there is an entity and the view is not read-only. Edit needs a
        /// selected booking. Delete needs a selected booking and not read-only. For example,
        /// read-only with a selection gives Edit on, Delete off and Add hidden.
        /// </summary>
        public void RefreshButtonState()
        {
            Button cmdadd = (Button)Context.CurrentPage.FindByName("cmdAdd");
            Button cmdedit = (Button)Context.CurrentPage.FindByName("cmdEdit");
            Button cmddelete = (Button)Context.CurrentPage.FindByName("cmdDelete");

            cmdadd.IsVisible = false;

            cmdedit.IsEnabled = false;
            cmddelete.IsEnabled = false;

            if (hasentity || _mat is not null)
            {
                cmdadd.IsVisible = hasentity && !_readOnly;

                if (_mat is not null)
                {
                    cmdedit.IsEnabled = true;
                    cmddelete.IsEnabled = !_readOnly;
                } 
            }
        }

        private async Task OpenMaterialBooking()
        {
            var list = (CollectionView)Context.CurrentPage.FindByName("lstMaterialBookings");
            MaterialBookingVO mat = (MaterialBookingVO)list.SelectedItem;
            if (mat != null) await Context.Navigation.PushAsync(new MaterialBookingPage(mat, _readOnly), true);
        }

        private async Task AddMaterialBooking()
        {
            // Without the permission named below, the product list is not restricted by this
            // clause.
            string matclause = "p.IsStock=-1";
            if (!App.Settings.HasPermission("esbSupport_AppAddOnlyStockMaterial")) matclause = "";
                
            // The booking page gets a VO with the entity and booking ID zero, which its view model
            // treats as a new booking filled from the picked product. The last argument is true
            // when the user lacks the auto-close permission.
            ProductsPage page = new ProductsPage((BaseContentPage)new  MaterialBookingPage(new MaterialBookingVO() { EntityName = EntityName, EntityDataID = EntityDataID }), Context.CurrentPage, "", matclause, (!App.Settings.HasPermission("esbMatBook_AutoCloseOnAddNewMaterial")));
            await Context.Navigation.PushAsync(page, true);
        }

        private async Task DeleteMaterialBooking()
        {
            // DoDeleteMaterialBooking is handed to the confirmation dialog as a command, so the
            // delete runs from there rather than here.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.MaterialBookingDeleteMaterialBooking, jalmerexRES.MaterialBookingDeleteMaterialBookingTitle, 0, new AsyncCommand(DoDeleteMaterialBooking), null, jalmerexRES.Delete);
        }

        private async Task DoDeleteMaterialBooking()
        {
            // The list reloads from page 1 whether or not the delete succeeded.
            await MaterialBookingDelete(_mat.MaterialBookingID);
            await LoadSearchData();
        }

        public async Task MaterialBookingDelete(int MaterialBookingID)
        {

            CommonFunctions oComm = new CommonFunctions();

            ServiceResult<StringResult> sRet = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetMaterialBookingDelete(MaterialBookingID));
            // ResultCode 0 counts as success and only vibrates the device. Any other code shows
            // the service's error message.
            if (sRet.ResultCode == 0)
            {
                CommonFunctions.Vibrate();
            }
            else
            {
                await oComm.ShowErrorMessage(sRet.ErrorMessage);
            }

        }
        #endregion
    }
}
