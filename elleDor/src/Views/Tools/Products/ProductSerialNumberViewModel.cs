/*
 * Lets the user save one product serial number, or a batch of them, and then close the page. Both
 * save paths end in SaveSerialNumber. It validates the _sn value object, sends it to the web
 * service, and uses the returned string to fetch the serials that were just saved. It appends
 * those serials to SelectedSerialNumbers and stores the collection as the application property
 * "SelectedSerialNumbers" before closing. The batch path first asks for a count in a dialog and
 * then reuses the same save path. While a request runs, the Save and Save-multiple buttons are
 * disabled.
 */
using System.Threading.Tasks;
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Infrastructure;
using elleDor.Services;
using elleDor.Interfaces;
using elleDor.Classes.Tools;
using elleDor.Services.VO.Tools.Products;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO;
using elleDor.Services.Results;

namespace elleDor.Views.Tools.Products
{
    public class ProductSerialNumberViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for SelectedSerialNumbers. The setter goes through SetValue, so replacing
        /// the whole list reaches the bindings.
        /// </summary>
        private ProductSerialNumbersList _sserial;

        public ProductSerialNumberVO _sn
        {
            get;
        }

        public ProductSerialNumbersList SelectedSerialNumbers
        {
            get
            {
                return _sserial;
            }
            set { SetValue(ref _sserial, value); }
        }

        public ICommand SaveCommand { get; }
        public ICommand SaveMultipleCommand { get; }

        public ICommand BarCodeCommand { get; }

        public ProductSerialNumberViewModel(
            IApp app, IPageInteractionContext context, ProductSerialNumberVO sn)
            : base(app, context)
        {
            // Every save reads and serializes this object, so the page's entries must edit it
            // directly. The constructor does not check it for null, and both saves dereference it.
            _sn = sn;

            // Starts with an empty list whose RecordCount is 0. The first successful save
            // therefore swaps in a list that carries the server's count.
            SelectedSerialNumbers = new ProductSerialNumbersList();

            SaveCommand = new AsyncCommand(SaveSerialNumber);
            SaveMultipleCommand = new AsyncCommand(SaveMultipleSerialNumbers);

            Initialize(context.CurrentPage);
        }


        /// <summary>
        /// Saves through SetProductSerialNumber and passes the serial ID and _sn.ToString(true). It
        /// then passes the returned string into GetProductSerialNumbers, together with the product,
        /// the variant and currentPage, to load the matching serials. Any non-zero ResultCode or
        /// blank serial is turned into an exception, which the catch block shows as a timed error
        /// dialog. In that case the buttons are re-enabled and the result is false.
        /// </summary>
        public async Task<bool> SaveSerialNumber()
        {
            try
            {
                IsProgressActive = true;

                // The buttons stay disabled on success, because the page closes at the end.
                RefreshButtonState(IsProgressActive);

                if (_sn.SerialNumber.IsNoE())
                    throw new Exception(Resources.jalmerexRES.ProductSerialNumbersEnterNumber);

                var service = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetProductSerialNumber(
                        _sn.SerialID, _sn.ToString(true)));

                if (service.ResultCode != 0)
                    throw new Exception(service.ErrorMessage);

                // Serial was saved successfully
                var strResult = service.ServiceMessage.Value;

                // Get the Serials and add them to the Collection
                var serviceNEW = await WebServiceClient.ExecuteRequestForResult<ProductSerialNumbersList>(
                    WebServiceRequest.GetProductSerialNumbers(
                        _sn.ProductID, _sn.VariantID, "", currentPage, 0, false, strResult, 0, 0));

                if (serviceNEW.ResultCode != 0)
                    throw new Exception(serviceNEW.ErrorMessage);

                // The list is replaced only while it holds no record count, so serials from
                // earlier saves on this page are kept.
                if (SelectedSerialNumbers.RecordCount == 0)
                    SelectedSerialNumbers = new ProductSerialNumbersList { RecordCount = serviceNEW.RecordCount };

                foreach (ProductSerialNumberVO _sn in serviceNEW.ServiceMessage)
                    SelectedSerialNumbers.Add(_sn);

                IsProgressActive = false;

                // Other code can read the accumulated serials from this application property after
                // the page closes.
                CommonFunctions.SetApplicationCurrentProperty("SelectedSerialNumbers",
                    SelectedSerialNumbers);

                await CloseCurrentPage();

                return true;
            }
            catch (Exception lException)
            {
                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);

                await _CommonFunctions.ShowErrorMessage(
                    lException.Message, Resources.jalmerexRES.ProductSerialNumbersSavingSerialNumber, 2000);

                return false;
            }
        }

        /// <summary>
        /// Checks only that a start number was entered, then opens an entry dialog prefilled with
        /// "1". Confirming the dialog runs DoSaveMultipleSerialNumbers, which does the actual save.
        /// </summary>
        public async Task<bool> SaveMultipleSerialNumbers()
        {
            try
            {
                IsProgressActive = true;

                RefreshButtonState(IsProgressActive);

                if (_sn.SerialNumber.IsNoE())
                    throw new Exception(Resources.jalmerexRES.ProductSerialNumbersEnterStartNumber);

                await _CommonFunctions.ShowInfoWithEntry(
                   Resources.jalmerexRES.ProductSerialNumbersHowManySerialNumbers,
                   Resources.jalmerexRES.ProductSerialNumbersGeneratingSerialNumbers,
                   0,
                   new AsyncCommand(() =>
                   {
                       return DoSaveMultipleSerialNumbers();
                   }),
                   null,
                   Resources.jalmerexRES.ProductSerialNumbersEnterSerialNumbers,
                   "1",
                   null,
                   true);

                // The dialog waits for the user, so the buttons come back while it is open; the
                // save itself shows its progress again. Returns true once the dialog is shown,
                // whether or not the user goes on to save.
                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);
                return true;

            }
            catch (Exception lException)
            {
                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);

                await _CommonFunctions.ShowErrorMessage(
                    lException.Message, Resources.jalmerexRES.ProductSerialNumbersSavingSerialNumber, 2000);

                return false;
            }

        }

        /// <summary>
        /// Reads the number the user typed from the application property "InfoViewEntry" and sets
        /// it as _sn.GenerationCount. It then runs the normal single-save path, so one request
        /// covers the whole batch. Conversion failures are swallowed and return false without a
        /// message.
        /// </summary>
        public async Task<bool> DoSaveMultipleSerialNumbers()
        {
            try
            {
                _sn.GenerationCount = DataTypeFunctions.CInt(
                    CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"));

                return await SaveSerialNumber();

            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Scans a barcode into an Entry on the page. The clicked button's BindingContext must be
        /// the Entry's x:Name string. If no Entry has that name, the Text assignment throws and the
        /// message is shown.
        /// </summary>
        public async void OnButtonClicked(object sender, EventArgs args)
        {
            try
            {
                var btn = sender as Button;
                if (btn != null)
                {
                    var strResult = await _CommonFunctions.ScanBarcode("");

                    var txt = (Entry)Context.CurrentPage.FindByName((string)btn.BindingContext);
                    txt.Text = strResult;
                }
            }
            catch (Exception lException)
            {
                await _CommonFunctions.ShowErrorMessage(lException.Message, "");
            }

        }

        private async void ScanBarCodeTask(object sender)
        {
            this.SearchText = await new CommonFunctions().ScanBarcode("");
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {

        }

        /// <summary>
        /// Both buttons are found by name, so the page must define cmdSave and cmdSaveMultiple.
        /// Otherwise the assignments below throw.
        /// </summary>
        private void RefreshButtonState(bool disable)
        {
            var btnSave = (Button)Context.CurrentPage.FindByName("cmdSave");
            var btnSaveMultiple = (Button)Context.CurrentPage.FindByName("cmdSaveMultiple");

            btnSave.IsEnabled = !disable;
            btnSaveMultiple.IsEnabled = !disable;
        }
    }
}
