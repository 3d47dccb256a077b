/*
 * Backs the detail page of one address: it loads the address's contacts from the web service and
 * offers commands for the map, documents, photos, phone calls, mail, the memo text and an action
 * menu. Most commands act on the chosen contact when _currContact is set and on the address
 * otherwise, and RefreshButtonState applies the same choice to the page's buttons. LoadData runs
 * when the page first appears, is skipped while another load is in progress and clears the chosen
 * contact each time it reloads. Web service failures are caught and shown as error messages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results.Tools.Addresses;
using elleDor.Services.VO.Tools.Addresses;
using elleDor.UX.Tools;
using elleDor.UX.Tools.Documents;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Resources;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Infrastructure;

namespace elleDor.Views.Tools.Addresses
{
    public class AddressBaseDataViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled by nothing in this class.
        /// </summary>
        List<AddressVO> _addresses;
        AddressContactsList _contacts;
        public AddressContactVO _currContact { get; set; }

        public AddressVO _address { get; set; }
        public int _addressID { get; set; }
        public AddressContactsList Contacts { get => _contacts; set => SetValue(ref _contacts, value); }

        public string _referenceEntity { get; set; }
        public int _referenceEntityID { get; set; }
        public ICommand AddressLocationCommand { get; }
        public ICommand OpenDocumentsCommand { get; }
        public ICommand StartPhoneCallCommand { get; }
        public ICommand EMailCommand { get; }

        /// <summary>
        /// When addressID is 0 it is taken from the address. For example, an address with AddressID
        /// 42 and no addressID argument gives _addressID 42. With a null address it stays 0.
        /// </summary>
        public AddressBaseDataViewModel(IApp app, IPageInteractionContext context, AddressVO address, int addressID = 0, string referenceEntity = "", int referenceEntityID = 0) : base(app, context)
        {
            _address = address;

            // init records whether an address object was passed.
            init = _address != null;

            if (addressID == 0 && init) { addressID = address.AddressID; }
            _addressID = addressID;

            _referenceEntity = referenceEntity;
            _referenceEntityID = referenceEntityID;
            // Without a caller-supplied reference, photos are filed under "Addresses" with this
            // address's ID. A caller can pass another entity and ID so that photos go to that
            // entity instead.
            if (_referenceEntity.IsNoE())
            {
                _referenceEntity = "Addresses";
                _referenceEntityID = _addressID;
            }
            Initialize(context.CurrentPage);
            Contacts = new AddressContactsList();

            SearchCommand = new AsyncCommand(LoadData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            AddressLocationCommand = new Command(ExternalNavigateToHandler);
            OpenDocumentsCommand = new AsyncCommand(OpenDocuments);
            TakePhotoCommand = new AsyncCommand(TakePhoto);
            StartPhoneCallCommand = new AsyncCommand(DailNumber);
            EMailCommand = new AsyncCommand(SendMail);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);

            actionTitle = jalmerexRES.AddressActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "AddressOptions";
            actionTypes = new Dictionary<string, string>();
            // The label action is offered only when the Label module is present. The new-task
            // action is always offered. The values added here are the keys that
            // OnViewModelActionChanged switches on.
            if (HasModule("Label")) { actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel"); }
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }

        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                // Keys that are not listed here are ignored. Any exception, including one caused
                // by a null _address, is shown as an error message.
                switch (properyName)
                {
                    case "PrintLabel":
                        await PrintEntityLabel("Addresses", _address.AddressID, _address.AddressNumber);
                        break;
                    case "NewTask":
                        // Nothing is opened when TaskCreate returns null.
                        Services.VO.Tools.TaskVO oTask = await _TaskFunctions.TaskCreate(string.Empty, "Addresses", _address.AddressID);
                        if (oTask != null) { await _TaskFunctions.OpenTask(oTask); }
                        break;
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // loadOnce is set at the end of LoadData even after an error or without a connection,
            // so a failed first load is not repeated when the page appears again.
            if (!loadOnce)
            {
                await LoadData();
            }
        }

        public async Task LoadData()
        {
            // The progress flag keeps a second load from starting while one is still running.
            if (IsProgressActive) { return; }
            IsProgressActive = true;
            try
            {
                // Without a connection the contacts stay as they were, but the buttons are still
                // refreshed from the current selection.
                if (CommonFunctions.IsInternetConnected())
                {
                    ServiceResult<AddressContactsList> oResult = await WebServiceClient.ExecuteRequestForResult<AddressContactsList>(
                        WebServiceRequest.GetAddressContacts(_addressID));
                    if (oResult.ResultCode != 0) { throw new Exception(oResult.ErrorMessage); }
                    // A fresh list is created on every load, so earlier results are replaced and
                    // no contact stays chosen.
                    Contacts = new AddressContactsList() { RecordCount = oResult.RecordCount };
                    _currContact = null;
                    // Entries are added one by one to the list that was just assigned to Contacts,
                    // so the bound property already holds the new list.
                    foreach (AddressContactVO oEntry in oResult.ServiceMessage)
                    {
                        Contacts.Add(oEntry);
                    }
                }
                RefreshButtonState();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.DevicesErrorLoadingData + ": " + ex.Message);
            }
            loadOnce = true;
            IsProgressActive = false;
        }

        async Task TakePhoto()
        {
            // With no address ID no photo is taken. The photo is stored under the reference entity
            // and ID set in the constructor, not necessarily under the address itself.
            if (_addressID == 0) { return; }
            IsProgressActive = true;

            MediaFunctions oMF = new MediaFunctions();
            await oMF.TakePhoto(_referenceEntity, _referenceEntityID.ToString());

            IsProgressActive = false;
        }

        private async Task EditMemoText()
        {
            CommonFunctions.Vibrate();
            string sText = _address.MemoText;
            string sRefEntity = "Addresses";
            int iRefID = _address.AddressID;
            // The memo belongs to the chosen contact when one is set and to the address otherwise.
            // The same target is used to save the text and to update it locally.
            if (_currContact != null)
            {
                sText = _currContact.MemoText;
                sRefEntity = "Contacts";
                iRefID = _currContact.ContactID;
            }
            MemoTextPage oEditMemoText = new MemoTextPage(sText, "Memotext");
            await Context.Navigation.PushModalAsync(oEditMemoText, false);
            // WaitForResult returning false means the editor was left without confirming, and
            // nothing is saved.
            if (await oEditMemoText.WaitForResult())
            {
                WebServiceRequest sStmt = WebServiceRequest.SetEntityMemo(sRefEntity, iRefID, oEditMemoText.Text);
                ServiceResult<Services.Results.StringResult> oResult = 
                    await WebServiceClient.ExecuteRequestForResult<Services.Results.StringResult>(sStmt);
                if (oResult.ResultCode != 0) { await _CommonFunctions.ShowErrorMessage(oResult.ErrorMessage); }
                // The local memo is set from the editor whatever the result code, and
                // RefreshButtonState then redraws the memo button from that value.
                if (_currContact != null) { _currContact.MemoText = oEditMemoText.Text; }
                else { _address.MemoText = oEditMemoText.Text; }
                RefreshButtonState();
            }
        }

        /// <summary>
        /// Being async void, this method catches every exception itself and shows it, because the
        /// caller cannot observe failures.
        /// </summary>
        async void ExternalNavigateToHandler()
        {
            try
            {
                CommonFunctions.Vibrate();
                // The method stops with an error only when both coordinates are IsNoE. If at least
                // one coordinate is filled, both values are converted with CDec.
                if (_address.MapLat.IsNoE() && _address.MapLng.IsNoE()) { throw new Exception(jalmerexRES.DevicesNoAddressCoordinates); }
                var location = new Location((double)DataTypeFunctions.CDec(_address.MapLat), (double)DataTypeFunctions.CDec(_address.MapLng));
                // The map label joins number and matchcode. For example, AddressNumber "1001" and
                // Matchcode "NORTH" give "1001 - NORTH".
                var options = new MapLaunchOptions { Name = _address.AddressNumber + " - " + _address.Matchcode };
                await Map.OpenAsync(location, options);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.DevicesErrorLoadingData + ": " + ex.Message);
            }
        }

        async Task OpenDocuments()
        {
            string sRefEntity = "Addresses";
            int iRefID = _address.AddressID;
            if (_currContact != null)
            {
                sRefEntity = "Contacts";
                iRefID = _currContact.ContactID;
            }
            // The documents page is opened for "Contacts" with the contact ID when a contact is
            // chosen, and for "Addresses" with the address ID otherwise.
            await Context.Navigation.PushAsync(new EntityDocuments(sRefEntity, iRefID));
        }

        async Task DailNumber()
        {
            try
            {
                // The numbers are keyed by themselves, and the ContainsKey checks drop duplicates.
                // If PhoneNr and MobilePhone are both "0123", only one entry is offered.
                Dictionary<string, string> lstNumbers = new Dictionary<string, string>();
                string sMessage = jalmerexRES.Address + ": " + _address.Matchcode;
                if (_currContact != null)
                {
                    sMessage = jalmerexRES.AddressContact + ": " + _currContact.Matchcode;
                    if (_currContact.PhoneNr.IsNNoE() && !lstNumbers.ContainsKey(_currContact.PhoneNr)) { lstNumbers.Add(_currContact.PhoneNr, _currContact.PhoneNr); }
                    if (_currContact.MobilePhone.IsNNoE() && !lstNumbers.ContainsKey(_currContact.MobilePhone)) { lstNumbers.Add(_currContact.MobilePhone, _currContact.MobilePhone); }
                }
                else
                {
                    if (_address.PhoneNr.IsNNoE() && !lstNumbers.ContainsKey(_address.PhoneNr)) { lstNumbers.Add(_address.PhoneNr, _address.PhoneNr); }
                    if (_address.MobilePhone.IsNNoE() && !lstNumbers.ContainsKey(_address.MobilePhone)) { lstNumbers.Add(_address.MobilePhone, _address.MobilePhone); }
                }
                // When there is no number, no list is shown and no message appears. Otherwise
                // ShowListMessage is given DoDailNumber as the command to run for the chosen
                // entry.
                if (lstNumbers.Count > 0)
                    await _CommonFunctions.ShowListMessage(sMessage, string.Empty, lstNumbers, new AsyncCommand(DoDailNumber));
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ErrorDailingNumber + ": " + ex.Message);
            }
        }

        public async Task DoDailNumber(object sender)
        {
            try
            {
                // The argument received from the list command is converted with CStr and placed
                // after "tel:" to build the dial URI.
                string sNumber = DataTypeFunctions.CStr(sender);
                if (sNumber.IsNoE()) { throw new Exception(jalmerexRES.NoNumberStored); }
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri("tel:" + sNumber));
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ErrorDailingNumber + ": " + ex.Message);
            }
        }

        async Task SendMail()
        {
            try
            {
                string sMail = _address.EMail;
                string sSubj = _address.AddressNumber + ": " + _address.Matchcode;
                if (_currContact != null)
                {
                    sMail = _currContact.EMail;
                    sSubj = _currContact.ContactNumber + ": " + _currContact.Matchcode;
                }
                // The mail address comes from the chosen contact or from the address. The subject
                // joins number and matchcode with ": " and is appended to the mailto URI as is.
                if (sMail.IsNoE()) { throw new Exception(jalmerexRES.NoEmailStored); }
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri("mailto:" + sMail + "?subject=" + sSubj));
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ErrorSendingMail + ": " + ex.Message);
            }
        }

        public void RefreshButtonState()
        {
            // With a contact chosen, the map button is hidden because the contact has no
            // coordinates here. The phone, mail and memo buttons then follow the contact's own
            // fields.
            if (_currContact != null)
            {
                ((Button)Context.CurrentPage.FindByName("cmdAddressLocation")).IsVisible = false;
                ((Button)Context.CurrentPage.FindByName("cmdPhoneCall")).IsEnabled = _currContact.PhoneNr.IsNNoE() || _currContact.MobilePhone.IsNNoE();
                ((Button)Context.CurrentPage.FindByName("cmdMail")).IsEnabled = _currContact.EMail.IsNNoE();
                FrontendFunctions.SetMemoButton((Button)Context.CurrentPage.FindByName("cmdMemo"), _currContact.MemoText);
            }
            else
            {
                ((Button)Context.CurrentPage.FindByName("cmdAddressLocation")).IsVisible = true;
                ((Button)Context.CurrentPage.FindByName("cmdAddressLocation")).IsEnabled = !_address.MapLat.IsNoE() || !_address.MapLng.IsNoE();
                ((Button)Context.CurrentPage.FindByName("cmdPhoneCall")).IsEnabled = _address.PhoneNr.IsNNoE() || _address.MobilePhone.IsNNoE();
                ((Button)Context.CurrentPage.FindByName("cmdMail")).IsEnabled = _address.EMail.IsNNoE();
                FrontendFunctions.SetMemoButton((Button)Context.CurrentPage.FindByName("cmdMemo"), _address.MemoText);
            }
        }

    }
}
