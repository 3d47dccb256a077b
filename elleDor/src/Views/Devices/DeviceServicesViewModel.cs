/*
 * Lists the service records of one device and lets the user open one of them or create a new one.
 * When the page appears, a fresh search runs unless init is set. LoadSearchData resets the page
 * counter and the list before LoadData requests the services and appends them. Both the detail and
 * the new-service actions push the same service page, the new one with a null service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Devices;
using elleDor.Services.VO.Devices;
using elleDor.UX.Devices;

namespace elleDor.Views.Devices
{
    public class DeviceServicesViewModel : BaseViewModel
    {
        // Private

        private readonly DeviceVO _dev;
        /// <summary>
        /// The list is null until LoadSearchData first creates it, and LoadData reads its
        /// RecordCount, so LoadData must run after LoadSearchData.
        /// </summary>
        private DeviceServiceList _devservice;
        public DeviceServiceList DeviceService
        {
            get => _devservice;
            set { SetValue(ref _devservice, value, "DeviceService"); }
        }

        public ICommand NewDeviceServiceCommand { get; }

        public DeviceServicesViewModel(IApp app, Infrastructure.IPageInteractionContext context, DeviceVO dev) :
            base(app, context)
        {

            SearchCommand = new Infrastructure.AsyncCommand(LoadSearchData);
            NewDeviceServiceCommand = new Infrastructure.AsyncCommand(NewDeviceService);
            _dev = dev;

            Initialize(context.CurrentPage);

        }



        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            if (init)
                return;

            await LoadSearchData();
        }

        public override async Task OnOpenDetailPage(object devservice)
        {
            try
            {
               
                // Only an exact DeviceServiceVO opens a page, and a selected object of any other
                // type is ignored.
                if (devservice.GetType() == typeof(Services.VO.Devices.DeviceServiceVO))
                    await Context.Navigation.PushAsync(new UX.Devices.DeviceServicePage( _dev,(Services.VO.Devices.DeviceServiceVO)devservice));
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public async Task NewDeviceService()
        {
            try
            {
                // Passing null as the service makes the page start a new service for this device.
                await Context.Navigation.PushAsync(new UX.Devices.DeviceServicePage(_dev, null));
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
                    // The request sends the device ID and the search text, with 0 and an empty
                    // reference entity as its remaining arguments.
                    var result = await WebServiceClient.ExecuteRequestForResult<DeviceServiceList>(WebServiceRequest.GetDeviceService(_dev.DeviceID, SearchText, 0, "",0));
                    if (result.ResultCode != 0) throw new System.Exception(result.ErrorMessage);

                    // When the list still has RecordCount 0, as after LoadSearchData, it is
                    // replaced by one carrying the server's total. Items are then appended to
                    // whichever list is current.
                    if (DeviceService.RecordCount == 0) DeviceService = new DeviceServiceList() { RecordCount = result.RecordCount };
                    foreach (var item in result.ServiceMessage)
                    {
                        DeviceService.Add(item);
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

        /// <summary>
        /// Adds to currentPage and loads again, unless a load is already running.
        /// </summary>
        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;
            currentPage++;
            await LoadData();
        }


        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;
            // The page counter and the list are reset together, so the next LoadData fills an
            // empty list from the first page.
            currentPage = 1;
            DeviceService = new DeviceServiceList();
            await LoadData();
        }
    }
}
