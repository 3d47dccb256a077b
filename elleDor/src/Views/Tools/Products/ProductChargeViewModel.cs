/*
 * Edits a single product charge: the page binds to _charge, and SaveCharge checks the charge
 * number and sends the serialized charge to the server before popping the page. EditMemoText
 * changes the memo through a modal page. RefreshButtonState disables the save and memo buttons
 * while a save or the first load runs and enables them again afterwards.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.VO.Tools.Products;
using elleDor.UX.Tools;
using elleDor.Views.Tools;
using Infrastructure;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace elleDor.Views.Tools.Products
{
    public class ProductChargeViewModel : BaseViewModel
    {
        public ProductChargeVO _charge { get; }

        public ICommand SaveCommand { get; }
        public ICommand BarCodeCommand { get; }

        public ProductChargeViewModel(IApp app, IPageInteractionContext context, ProductChargeVO charge) : base(app, context)
        {
            _charge = charge;
            SaveCommand = new AsyncCommand(SaveCharge);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);

            Initialize(context.CurrentPage);
        }

        public async Task<bool> SaveCharge()
        {
            try
            {
                IsProgressActive = true;
                RefreshButtonState(IsProgressActive);

                // An empty charge number is rejected before any request is made, and the catch
                // below shows the message.
                if (_charge.ChargeNumber.IsNoE())
                {
                    throw new Exception(jalmerexRES.ProductChargesEnterNumber);
                }

                // The charge is sent as _charge.ToString(true) under its ChargeID; success is
                // judged by an empty ErrorMessage, not by a result code.
                var results = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetProductCharge(_charge.ChargeID, _charge.ToString(true)));
                if (!string.IsNullOrEmpty(results.ErrorMessage))
                    throw new Exception(results.ErrorMessage);

                // On success the buttons stay disabled, because the page is popped.
                IsProgressActive = false;
                await Context.CurrentPage.Navigation.PopAsync();
                return true;
            }
            catch (Exception exception)
            {
                IsProgressActive = false;
                RefreshButtonState(IsProgressActive);
                await _CommonFunctions.ShowErrorMessage(exception.Message, jalmerexRES.ProductChargesSavingProductCharge, 2000);
                return false;
            }

        }

        public async void OnButtonClicked(object sender, EventArgs args)
        {
            try
            {
                var btn = sender as Xamarin.Forms.Button;
                // Each scan button's BindingContext holds the name of the Entry that receives the
                // scanned text.
                if (btn != null)
                {
                    var scanText = await _CommonFunctions.ScanBarcode();
                    Context.CurrentPage.FindByName<Entry>((string) btn.BindingContext).Text = scanText;
                }
            }
            catch (Exception exception)
            {
                await _CommonFunctions.ShowErrorMessage(exception.Message);
            }
        }

        private async void ScanBarCodeTask(object sender)
        {
            // The scanned text is written into SearchText.
            SearchText = await new CommonFunctions().ScanBarcode();
        }

        private async Task EditMemoText()
        {
            CommonFunctions.Vibrate();

            var page = new MemoTextPage(_charge.ChargeMemo, "Memotext");
            await Context.Navigation.PushModalAsync(page, false);

            // A false result leaves the memo unchanged.
            var ret = await page.WaitForResult();
            if (!ret)
                return;

            _charge.ChargeMemo = page.Text;

            RefreshButtonState(IsProgressActive);
        }

        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive) return;

            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // init is set only when connected, while loadOnce is set either way, so a
                    // first appearance while offline is not loaded again.
                    init = true;
                }
            }
            catch (Exception e)
            { 
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }

            loadOnce = true;
            IsProgressActive = false;
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // The buttons are disabled around the first load and enabled afterwards on every
            // appearance.
            RefreshButtonState(true);
            if (!loadOnce)
            {
                await LoadData();
            }
            RefreshButtonState(false);
        }


        private void RefreshButtonState(bool disable)
        {
            // Passing true for disable turns both buttons off, and the memo button's look follows
            // the current memo text.
            Context.CurrentPage.FindByName<Button>("cmdSave").IsEnabled = !disable;
            Context.CurrentPage.FindByName<Button>("cmdMemo").IsEnabled = !disable;
            FrontendFunctions.SetMemoButton(Context.CurrentPage.FindByName<Button>("cmdMemo"), _charge.ChargeMemo);
        }
    }
}
