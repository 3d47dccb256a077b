/*
 * Shows a paged, sortable list of devices, optionally limited to a reference entity and its ID.
 * LoadSearchData starts again from page 1 with an empty list, LoadMoreData requests the next page
 * and LoadData appends the returned devices. A change of sort order reloads from the start,
 * selecting a device pushes its device page, and SendPictures hands pictures to the media
 * functions for "esbDevices".
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Devices;
using elleDor.UX.Devices;
using Xamarin.Forms;

namespace elleDor.Views.Devices
{
    public class DevicesViewModel : BaseViewModel
    {
        // Private
        private readonly int _refEntityID = 0;

        private DeviceList _devices;

        public DeviceList Devices
        {
            get => _devices;
            set { SetValue(ref _devices, value, "Devices"); }
        }

        private readonly string _refEntity = string.Empty;

        public DevicesViewModel(IApp app, Infrastructure.IPageInteractionContext context, string refEntity,int refEntityID) :
            base(app, context)
        {
            SearchCommand = new Infrastructure.AsyncCommand(LoadSearchData);
            ScanBarCode = new Infrastructure.AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new Infrastructure.AsyncCommand(SendPictures); 
            _refEntity = refEntity;
            _refEntityID = refEntityID;

            Initialize(context.CurrentPage);

            // The keys are localized labels shown in the sort menu, and the values are the sort
            // identifiers for the "Devices" target.
            sortTarget = "Devices";
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.DevicesSortDeviceNumber, "DeviceNumber" },
                { jalmerexRES.DevicesSortDeviceName, "DeviceName" },
                { jalmerexRES.DevicesSortNextService, "NextService" },
                { jalmerexRES.DevicesSortProductNumber, "ProductNumber" }
            };
           
        }

        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            if (init)
                return;

            await LoadSearchData();
        }

        /// <summary>
        /// Any sort change reloads from page 1, so the pages already loaded are discarded.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        private async Task SendPictures()
        {
            IsProgressActive = true;

            MediaFunctions mediaFunctions = new MediaFunctions();

            // IsProgressActive is set around the call so the page shows progress while the
            // pictures are handled.
            await mediaFunctions.SendPictures(WebServiceClient, Context.CurrentPage, "esbDevices", 0, false);
            IsProgressActive = false;
        }

        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // Only an exact DeviceVO opens the device page, and any other selected object is
                // ignored.
                if (o.GetType() == typeof(Services.VO.Devices.DeviceVO))
                    await Context.Navigation.PushAsync(new UX.Devices.DevicePage((Services.VO.Devices.DeviceVO)o));
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive)
                return;

            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // The current page number is sent with the search text and the reference
                    // filter, so LoadMoreData's increment selects which page is fetched.
                    var result = await WebServiceClient.ExecuteRequestForResult<DeviceList>(WebServiceRequest.GetDevices(SearchText, currentPage, _refEntity,_refEntityID));
                    if (result.ResultCode != 0) throw new System.Exception(result.ErrorMessage);

                    // A list with RecordCount 0 is replaced by one carrying the server's total,
                    // for example 250. Later pages keep that count and only append items.
                    if (Devices.RecordCount == 0) Devices = new DeviceList() { RecordCount = result.RecordCount };
                    foreach (var item in result.ServiceMessage)
                    {
                        Devices.Add(item);
                    }

                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                }
            }

            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;
            // For example, with 20 devices loaded the page moves from 1 to 2. If the count is
            // still 20 afterwards, the page goes back to 1.
            int loaded = Devices.Count;
            currentPage++;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Devices.Count == loaded) currentPage--;
        }


        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;
            currentPage = 1;
            // A fresh list has RecordCount 0, so LoadData takes the first-page branch and stores
            // the server's total count.
            Devices = new DeviceList();
            await LoadData();
        }
    }
}
