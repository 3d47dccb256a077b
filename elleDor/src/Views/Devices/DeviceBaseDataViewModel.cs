/*
 * Backs the device base-data page. The view model either receives an already loaded device,
 * optionally with its service and service products, or only a device ID, and in the ID case it
 * fetches the data when the page first appears. After a load it replaces the page's binding
 * context with a new instance built from that data, so the new instance starts initialized and
 * only refreshes its buttons. Commands open the map, phone dialer, mail client, documents, memo
 * editor and camera, and the action menu prints a label or creates a task. RefreshButtonState
 * reads the current device and the page's named buttons, so it needs a non-null device.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Devices;
using elleDor.Services.VO.Devices;
using elleDor.Services.VO.Tools;
using elleDor.UX.Devices;
using elleDor.UX.Tools.Documents;

namespace elleDor.Views.Devices
{
    public class DeviceBaseDataViewModel : BaseViewModel
    {

        private List<DeviceVO> _devs;

        private DeviceServiceProductList _devservprods;

        public DeviceVO _dev { get; set; }

        public DeviceServiceVO _devserv { get; set; }

        public DeviceServiceProductVO _currDeviceServiceProduct { get; set; }

        public DeviceServiceProductList DeviceServiceProducts
        {
            get => _devservprods;
            set{SetValue(ref _devservprods,value,"DeviceServiceProducts");}
        }

        /// <summary>
        /// A value of 0 means no device ID is known, and TakePhoto then does nothing.
        /// </summary>
        public int _devid { get; set; } = 0;

        public string _referenceEntity { get; set; } = string.Empty;

        public int _referenceEntityID { get; set; } = 0;

        public ICommand DeviceLocationCommand { get; }
        public ICommand OpenDocumentsCommand { get; }
        public ICommand StartPhoneCallCommand { get; }
        public ICommand EMailCommand { get; }

        public string DeviceProductNumberFormatted { get { 
                if (_dev == null)
                    return string.Empty;
                return jalmerexRES.DeviceNumber + " / " + jalmerexRES.ProductNumber; } }
        public string DeviceProductNumberFormattedValue { get { 
                if (_dev == null)
                    return string.Empty;
                return _dev.DeviceNumber + " / " + _dev.ProductNumber; } }

        public string DeviceSerialNumberFormatted { get
            {
                if (_dev == null)
                    return string.Empty;
                return jalmerexRES.SerialNumber + " / " + jalmerexRES.InventoryNumber;
            } }
        public string DeviceSerialNumberFormattedValue { get {
                if (_dev == null)
                    return string.Empty;
                return _dev.DeviceSerialNumber + " / " + _dev.InventoryNumber; } }



        public DeviceBaseDataViewModel(IApp app, Infrastructure.IPageInteractionContext context, DeviceVO dev,DeviceServiceVO devserv,DeviceServiceProductList devservprods, int devid = 0, string referenceEntity = "", int referenceEntityID = 0) : base(app, context)
        {

            _dev = dev;
            // init is true only when a device is passed in, and CurrentPageOnAppearing then skips
            // loading and only refreshes the buttons.
            init = _dev != null;

            // Only a zero ID is replaced by the supplied device's ID: devid 0 with device 17 gives
            // _devid 17, while an explicit non-zero devid is kept as given.
            if (devid == 0 && init)
                devid = dev.DeviceID;

            _devid = devid;
            _devserv = devserv;
            _devservprods = devservprods;
            _referenceEntity = referenceEntity;
            _referenceEntityID = referenceEntityID;

            // When IsNoE finds no reference entity, the device becomes its own reference as
            // "esbDevices" with _devid, and TakePhoto attaches photos to that reference.
            if (_referenceEntity.IsNoE())
            {
                _referenceEntity = "esbDevices";
                _referenceEntityID = _devid;
            }

            Initialize(context.CurrentPage);

            SearchCommand = new Infrastructure.AsyncCommand(LoadData);
            ScanBarCode = new Infrastructure.AsyncCommand(ScanBarCodeTask);
            DeviceLocationCommand = new Command(ExternalNavigateToHandler);
            OpenDocumentsCommand = new Infrastructure.AsyncCommand(OpenDocuments);
            TakePhotoCommand = new Infrastructure.AsyncCommand(TakePhoto);

            // These lambdas read _dev when they run, not when they are created, so they use
            // whichever device is current at the time of the tap.
            StartPhoneCallCommand = new Command(async () => await Launcher.OpenAsync("tel:" + _dev.CustomerPhoneNr));
            // Uri.EscapeDataString percent-encodes the subject, for example a space as %20 and ':'
            // as %3A, so it fits into the mailto query string.
            EMailCommand = new Command(async() => await Launcher.OpenAsync("mailto:" + _dev.CustomerEMail +
                                                                  "?subject=" + System.Uri.EscapeDataString(_dev.DeviceNumber+ ": " + _dev.DeviceName)));

            EditMemoTextCommand = new Infrastructure.AsyncCommand(EditMemoText);

            // In the action menu the keys are localized labels shown to the user, and the values
            // are the identifiers that OnViewModelActionChanged switches on. Label printing is
            // offered only when the "Label" module is present.
            actionTitle = jalmerexRES.DevicesActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "DeviceOptions";
            actionTypes = new Dictionary<string, string>();
            if (HasModule("Label"))
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }

        /// <summary>
        /// Runs with the identifier chosen in the action menu and ignores any identifier it does
        /// not match. Exceptions are shown as an error message and are not passed on to the caller.
        /// </summary>
        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                switch (properyName)
                {
                    case "PrintLabel":
                        await PrintEntityLabel("esbDevices", _dev.DeviceID, _dev.DeviceNumber);
                        break;
                    case "NewTask":
                        // TaskCreate can return null, and a task is opened only when one was
                        // actually created.
                        TaskVO task = await _TaskFunctions.TaskCreate("", "esbDevices", _dev.DeviceID);
                        if (task != null)
                            await _TaskFunctions.OpenTask(task);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        private async Task TakePhoto()
        {
            // Without a device ID there is nothing to attach a photo to, so the method returns
            // before the progress indicator is shown.
            if (_devid == 0)
                return;

            IsProgressActive = true;

            MediaFunctions mediaFunctions = new MediaFunctions();

            // The photo is stored against the reference entity and its ID as a string, for example
            // "esbDevices" and "17" for a device opened directly.
            await mediaFunctions.TakePhoto(_referenceEntity, _referenceEntityID.ToString(),"","");
            IsProgressActive = false;
        }

        /// <summary>
        /// Öffnet das Fenster zum Bearbeiten des Memofeldes
        /// </summary>
        private async Task EditMemoText()
        {

            CommonFunctions.Vibrate();

            // The modal editor starts with the current memo text, and WaitForResult returning
            // false ends the method with nothing sent or changed.
            elleDor.UX.Tools.MemoTextPage page = new elleDor.UX.Tools.MemoTextPage(_dev.MemoText, "Memotext");

            await Context.Navigation.PushModalAsync(page, false);

            if (!await page.WaitForResult())
                return;

            var request = WebServiceRequest.SetDeviceMemoText(this._dev.DeviceID, page.Text);

            var result = await WebServiceClient.ExecuteRequestForResult<Services.Results.StringResult>(request);
            if (result.ResultCode != 0)
                await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);

            // The local copy is updated so RefreshButtonState can set the memo button from the new
            // text.
            _dev.MemoText = page.Text;
            RefreshButtonState();
        }

        /// <summary>
        /// The command handler is async void, so it has no task that a caller could observe, and
        /// all errors are caught and shown inside it.
        /// </summary>
        private async void ExternalNavigateToHandler()
        {
            try
            {
                CommonFunctions.Vibrate();

                // The error is raised as an exception so that the catch below shows it with the
                // loading-error prefix.
                if (_dev.AddressMapLat + _dev.AddressMapLng == decimal.Zero)
                    throw new System.Exception(jalmerexRES.DevicesNoAddressCoordinates);

                var s = new MapLaunchOptions
                {
                    Name = _dev.DeviceNumber + " - " + _dev.DeviceName
                };

                // Map.OpenAsync takes doubles, so the decimal coordinates are converted.
                await Map.OpenAsync((double)_dev.AddressMapLat, (double)_dev.AddressMapLng, s);
            }
            catch (System.Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.DevicesErrorLoadingData + ": " + e.Message);
            }
        }



        private async Task OpenDocuments()
        {            
            await Context.Navigation.PushAsync(new EntityDocuments("esbDevices", _dev.DeviceID));
        }

        /// <summary>
        /// An initialized instance only refreshes its buttons. Otherwise the data is loaded once,
        /// because LoadData sets loadOnce after its first attempt, whether that attempt succeeds or
        /// fails.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            if (init)
            {
                RefreshButtonState();
                return;
            }

            if (!loadOnce)
                await LoadData();
        }

        public async Task LoadData()
        {
            // IsProgressActive guards against overlapping loads, and a call made while a load runs
            // returns at once.
            if (IsProgressActive)
                return;

            IsProgressActive = true;
            try
            {
                // Without an internet connection no request is made, but loadOnce is still set at
                // the end, so appearing again does not retry.
                if (CommonFunctions.IsInternetConnected())
                {
                    var result = await WebServiceClient.ExecuteRequestForResult<DeviceList>(WebServiceRequest.GetDevice(this._devid));
                    // A non-zero ResultCode is turned into an exception, so every service failure
                    // takes the same catch path and message.
                    if (result.ResultCode != 0) throw new System.Exception(result.ErrorMessage);

                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);

                    foreach (var item in result.ServiceMessage)
                    {
                        _dev = item;
                    }

    
                    // Service and service-product data are fetched only when the reference entity
                    // is exactly "SupportCases". string.Equals compares ordinally and is
                    // case-sensitive.
                    if (string.Equals(this._referenceEntity, "SupportCases"))
                    {
                        var result2 = await WebServiceClient.ExecuteRequestForResult<DeviceServiceList>(WebServiceRequest.GetDeviceService(this._dev.DeviceID, SearchText, 0, this._referenceEntity, this._referenceEntityID));
                        if (result2.ResultCode != 0) throw new System.Exception(result2.ErrorMessage);
                        foreach (var item in result2.ServiceMessage)
                        {
                            _devserv = item;

                            
                            // The products depend on the service's ServiceTypeID, so they can only
                            // be requested after the service has been assigned.
                            var result3 = await WebServiceClient.ExecuteRequestForResult<DeviceServiceProductList>(WebServiceRequest.GetDeviceServiceProducts(this._devserv.ServiceTypeID));
                            if (result3.ResultCode != 0) throw new System.Exception(result3.ErrorMessage);

                            DeviceServiceProducts = new DeviceServiceProductList();
                            if (DeviceServiceProducts.RecordCount == 0) DeviceServiceProducts = new DeviceServiceProductList() { RecordCount = result3.RecordCount };
                            foreach (var item2 in result3.ServiceMessage)
                            {
                                DeviceServiceProducts.Add(item2);
                            }
                        }
                    }

                    // The page gets a new view model built from the loaded data. Because it
                    // receives a device, it starts with init set and does not load again. The
                    // reference entity is passed on so photos and reloads keep using it.
                    Context.CurrentPage.BindingContext = new DeviceBaseDataViewModel(this.App, Context, this._dev, this._devserv, this.DeviceServiceProducts, this._devid, this._referenceEntity, this._referenceEntityID);
                }
                // The buttons are refreshed on this instance, even though the page's binding
                // context may already be the new instance.
                RefreshButtonState();
            }

            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.DevicesErrorLoadingData + ": " + ex.Message);
            }
            // Both flags are reset after the catch, so a failed load still counts as done and the
            // progress indicator is cleared.
            loadOnce = true;
            IsProgressActive = false;
        }


        /// <summary>
        /// Each button is looked up by its XAML name on the current page, so the page must define
        /// these four names.
        /// </summary>
        private void RefreshButtonState()
        {
            // The location button follows the same zero-sum coordinate rule as the navigation
            // handler: any non-zero sum enables it.
            Context.CurrentPage.FindByName<Button>("cmdDeviceLocation").IsEnabled = (_dev.AddressMapLat + _dev.AddressMapLng) != decimal.Zero;
            Context.CurrentPage.FindByName<Button>("cmdPhoneCall").IsEnabled = !string.IsNullOrEmpty(_dev.CustomerPhoneNr);
            Context.CurrentPage.FindByName<Button>("cmdMail").IsEnabled = !string.IsNullOrEmpty(_dev.CustomerEMail);
            FrontendFunctions.SetMemoButton(Context.CurrentPage.FindByName<Button>("cmdMemo"), _dev.MemoText);
        }
    }
}
