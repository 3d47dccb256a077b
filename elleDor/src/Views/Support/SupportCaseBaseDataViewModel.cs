/*
 * View model for one support case's base-data tab. It works on the case object passed in and
 * offers commands for photos, map navigation, documents, phone calls, mail and memo editing, plus
 * an action menu that OnViewModelActionChanged dispatches. On the first appearance LoadData fills
 * four pickers from the web service. RefreshButtonState then enables controls by permission and by
 * which case fields hold values. CaseClosedOrEmpty guards photo, save, take-over and editing, and
 * shows a warning when the case is completed.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Support;
using elleDor.Services.VO.Support;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools.Documents;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace elleDor.Views.Support
{
    public class SupportCaseBaseDataViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Get-only reference to the caller's case: the commands read and write its fields
        /// directly, and Save sends the whole object serialized with ToString(true), so whatever
        /// the bound controls changed is what reaches the server.
        /// </summary>
        public SupportCaseVO _case { get; }
        public SupportCaseStateList _casestates { get; set; }
        public ICommand DeviceLocationCommand { get; }
        public ICommand OpenDocumentsCommand { get; }
        public ICommand StartPhoneCallCommand { get; }
        public ICommand EMailCommand { get; }
        public ICommand TakeOnMeCommand { get; }

        #endregion

        /// <summary>
        /// Commands are created before Initialize(context.CurrentPage), and the action menu is
        /// filled after it. The second strings of actionTypes must match the case labels in
        /// OnViewModelActionChanged.
        /// </summary>
        public SupportCaseBaseDataViewModel(IApp app, IPageInteractionContext context, SupportCaseVO scase) : base(app, context)
        {
            _case = scase;
            WebServiceClient = this.App.Services.GetService<IWebServiceClient>();

            TakePhotoCommand = new AsyncCommand(TakePhoto);
            DeviceLocationCommand = new Command(ExternalNavigateToHandler);
            OpenDocumentsCommand = new AsyncCommand(OpenDocuments);            
            StartPhoneCallCommand = new AsyncCommand(DailNumber);
            EMailCommand = new AsyncCommand(SendMail);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);

            Initialize(context.CurrentPage);

            actionTitle = jalmerexRES.SupportCaseOptions;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "SupportCaseOptions";
            actionTypes = new();
            actionTypes.Add(jalmerexRES.SupportCaseTakeOnMeTitle, "TakeOnMe");
            // The label entry exists only when the "Label" module is present, so "PrintLabel" can
            // reach the dispatcher only in that case.
            if (HasModule("Label")) {actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");}
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }

        #region Command-Methods

        /// <summary>
        /// Unknown or null names match no case and do nothing; any exception from an action is
        /// shown as its bare message.
        /// </summary>
        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                switch (properyName)
                {
                    case "TakeOnMe":
                        await TakeOnMe();
                        break;
                    case "PrintLabel":
                        await PrintEntityLabel("SupportCases", _case.CaseID, _case.CaseNumber);
                        break;
                    case "NewTask":
                        // The task is linked to the "SupportCases" entity and this case ID; a null
                        // result opens nothing.
                        TaskVO _task = await _TaskFunctions.TaskCreate("", "SupportCases", _case.CaseID);
                        if (_task != null)
                        {
                            await _TaskFunctions.OpenTask(_task);
                        }
                        break;
                }
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage(error.Message);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Completed cases are refused with a warning before the progress indicator starts; the
        /// photo is filed under "SupportCases" with the case ID as text.
        /// </summary>
        private async Task TakePhoto()
        {
            if (await CaseClosedOrEmpty()) { return; }
            IsProgressActive = true;

            elleDor.Classes.Tools.MediaFunctions clsFunctions = new();
            await clsFunctions.TakePhoto("SupportCases",_case.CaseID.ToString());

            IsProgressActive = false;
        }

        private async Task EditMemoText()
        {
            // The three-argument overload returns the memo text, which replaces _case.MemoText; it
            // reaches the server only on the next Save.
            _case.MemoText = await EditMemoText("SupportCases", _case.CaseID, _case.MemoText);
        }

        /// <summary>
        /// Sends the entire case under its ID. A nonzero ResultCode becomes an exception, so one
        /// catch block both resets the progress flag and shows the error with the save-error
        /// prefix.
        /// </summary>
        public async Task Save()
        {
            try
            {
                if (await CaseClosedOrEmpty()) { return; }
                IsProgressActive = true;

                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>
                    (WebServiceRequest.SetSupportCase(_case.CaseID, _case.ToString(true)));
                if (result.ResultCode != 0) { throw new System.Exception(result.ErrorMessage); }
                
                IsProgressActive = false;
            }
            catch (System.Exception error)
            {
                IsProgressActive = false;
                await _CommonFunctions.ShowErrorMessage($"{jalmerexRES.SupportCaseErrorSavingData}: {error.Message}");
            }
        }

        /// <summary>
        /// Only asks for confirmation; the server call runs later through the AsyncCommand wrapping
        /// DoTakeOnMe.
        /// </summary>
        private async Task TakeOnMe()
        {
            if (await CaseClosedOrEmpty()) { return; }
            await _CommonFunctions.ShowConfirmMessage(
                jalmerexRES.SupportCaseTakeOnMe,
                jalmerexRES.SupportCaseTakeOnMeTitle,
                0, new AsyncCommand(DoTakeOnMe));
        }

        /// <summary>
        /// Sends the take-over request for the case ID only; _case itself is not changed here, and
        /// the progress flag is reset on both paths.
        /// </summary>
        private async Task DoTakeOnMe()
        {
            try
            {
                IsProgressActive = true;
                ServiceResult<StringResult> result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetSupportCaseToMe(_case.CaseID));
                if (result.ResultCode != 0) { throw new System.Exception(result.ErrorMessage);}
                IsProgressActive = false;                
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage($"{jalmerexRES.ErrorWhileSavingData}: {error.Message}");
                IsProgressActive = false;
            }
        }

        /// <summary>
        /// async void because it backs a plain Command; every failure is caught here so nothing
        /// escapes the handler.
        /// </summary>
        private async void ExternalNavigateToHandler()
        {
            try
            {
                // A latitude and longitude that add up to zero count as "no coordinates stored",
                // e.g. 0 and 0, and lead to the error message instead of the map.
                if (_case.AddressMapLat + _case.AddressMapLng == decimal.Zero)
                {
                    throw new System.Exception(jalmerexRES.SupportCaseNoAddressCoordinatesStored);
                }
                // The decimals are cast to double for Map.OpenAsync; the pin label reads "case
                // number - description".
                await Map.OpenAsync((double)_case.AddressMapLat, (double)_case.AddressMapLng,
                    new MapLaunchOptions { Name = _case.CaseNumber + " - " + _case.CaseDesc });                
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage($"{jalmerexRES.SupportCaseErrorLoadingData}: {error.Message}");
            }
        }

        /// <summary>
        /// Collects the address, contact, reference and mobile numbers in that order. Key and
        /// display value are the same number, and ContainsKey keeps two fields with the same number
        /// from throwing on a duplicate key, so the list shows it once.
        /// </summary>
        private async System.Threading.Tasks.Task DailNumber()
        {
            try
            {
                System.Collections.Generic.Dictionary<string, string> dialList = new();
                if (_case.AddressPhoneNr.IsNNoE() && !dialList.ContainsKey(_case.AddressPhoneNr))
                {
                    dialList.Add(_case.AddressPhoneNr, _case.AddressPhoneNr);
                }
                if (_case.ContactPhoneNr.IsNNoE() && !dialList.ContainsKey(_case.ContactPhoneNr))
                {
                    dialList.Add(_case.ContactPhoneNr, _case.ContactPhoneNr);
                }
                if (_case.ReferencePhoneNr.IsNNoE() && !dialList.ContainsKey(_case.ReferencePhoneNr))
                {
                    dialList.Add(_case.ReferencePhoneNr, _case.ReferencePhoneNr);
                }
                if (_case.ContactMobilePhoneNr.IsNNoE() && !dialList.ContainsKey(_case.ContactMobilePhoneNr))
                {
                    dialList.Add(_case.ContactMobilePhoneNr, _case.ContactMobilePhoneNr);
                }

                // With no number collected, no dialog and no message appear.
                if (dialList.Count > 0)
                {
                    await _CommonFunctions.ShowListMessage(string.Empty, string.Empty, dialList
                        , new AsyncCommand(DoDailNumber), true);
                }
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage($"{jalmerexRES.ErrorDailingNumber}: {error.Message}");
            }
        }

        /// <summary>
        /// Receives the chosen list entry as sender, converts it to text and dials it through a
        /// tel: URI; an empty value is reported as "no number stored".
        /// </summary>
        public async System.Threading.Tasks.Task DoDailNumber(object sender)
        {
            try
            {
                string number = DataTypeFunctions.CStr(sender);
                if (number.IsNoE()) { throw new System.Exception(jalmerexRES.NoNumberStored); }

                await Launcher.OpenAsync(new System.Uri($"tel:{number}"));
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage($"{jalmerexRES.ErrorDailingNumber}: {error.Message}");
            }
        }

        private async System.Threading.Tasks.Task SendMail()
        {
            try
            {
                string email = _case.ContactEMail;
                if (email.IsNoE()) { throw new System.Exception(jalmerexRES.NoEmailStored); }
                
                // Only the subject is escaped: case "C-12" with description "Pump down" gives
                // subject=C-12%3A%20Pump%20down; the address is inserted as stored.
                await Launcher.OpenAsync(new System.Uri($"mailto:{email}" + 
                    $"?subject={System.Uri.EscapeDataString(_case.CaseNumber + ": " + _case.CaseDesc)}"));
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage($"{jalmerexRES.ErrorSendingMail}: {error.Message}");
            }
        }

        private async Task OpenDocuments()
        {
            // Opens the document list for entity "SupportCases" and this case ID on the navigation
            // stack.
            await Context.Navigation.PushAsync(new EntityDocuments("SupportCases", _case.CaseID));
        }

        /// <summary>
        /// Returns true only for a completed case with a nonzero ID, after showing the closed-case
        /// warning. ID 0 returns false without any message, so an unsaved case is never blocked.
        /// </summary>
        private async Task<bool> CaseClosedOrEmpty()
        {
            if (_case.CaseID == 0) { return false; }
            if (_case.IsCompleted)
            {
                await _CommonFunctions.ShowWarnMessage(jalmerexRES.SupportCaseClosedText);
                return true;
            }
            return false;            
        }

        #endregion

        #region Initial-Methods

        /// <summary>
        /// Loads only while loadOnce is false; because LoadData sets it even after a failure or
        /// without a connection, later appearances do not retry.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            if (!loadOnce)
            {
                await LoadData();
            }            
        }

        public async Task LoadData(bool forceReload = false)
        {
            IsProgressActive = true;

            try
            {
                if (elleDor.Classes.Tools.CommonFunctions.IsInternetConnected())
                {
                    // Contacts may come from either the case address or the reference address,
                    // e.g. IDs 5 and 7 give the filter "AddressID=5 OR AddressID=7".
                    await GetAddressContactsPicker("cboContacts", _case.AddressID, _case.ContactID, $"AddressID={_case.AddressID} OR AddressID={_case.ReferenceAddressID}");
                    await GetSupportCaseStatePicker("cboCaseStates", _case.CaseStateID);
                    await GetSupportDepartmentPicker("cboDepartments", _case.DepartmentID);
                    await GetSupportDepartmentUserPicker("cboDepartmentUsers", _case.DepartmentID, _case.UserName);

                    // Button states and init are set only when all four picker loads finished
                    // without an exception and a connection was present.
                    RefreshButtonState();
                    init = true;
                }                
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage(error.Message);
            }

            loadOnce = true;
            IsProgressActive = false;
        }

        /// <summary>
        /// Every named control must exist on the current page with the cast type, or the lookup or
        /// cast throws. LoadData calls this without awaiting, so the closed-case lockout at the end
        /// can run after LoadData has continued.
        /// </summary>
        private async void RefreshButtonState()
        {
            // Each permission controls one group: responsibilities for the department pickers,
            // contacts, status, and descriptions for the text fields.
            bool state = HasPermission("esbSupport_AppEditResponsibilities");
            ((Picker)Context.CurrentPage.FindByName("cboDepartments")).IsEnabled =state;
            ((Picker)Context.CurrentPage.FindByName("cboDepartmentUsers")).IsEnabled = state;
            state = HasPermission("esbSupport_AppEditContacts");
            ((Picker)Context.CurrentPage.FindByName("cboContacts")).IsEnabled = state;
            state = HasPermission("esbSupport_AppEditStatus");
            ((Picker)Context.CurrentPage.FindByName("cboCaseStates")).IsEnabled = state;
            state = HasPermission("esbSupport_AppEditDescriptions");
            ((Entry)Context.CurrentPage.FindByName("txtCaseDesc")).IsEnabled = state;
            ((Editor)Context.CurrentPage.FindByName("txtMemoEditor")).IsEnabled = state;

            ((Button)Context.CurrentPage.FindByName("cmdDeviceLocation")).IsEnabled = _case.AddressMapLat + _case.AddressMapLng != decimal.Zero;
            ((Button)Context.CurrentPage.FindByName("cmdPhoneCall")).IsEnabled = !string.IsNullOrEmpty(_case.PhoneNr) ||!string.IsNullOrEmpty(_case.ContactPhoneNr)
                || !string.IsNullOrEmpty(_case.AddressPhoneNr) || !string.IsNullOrEmpty(_case.ReferencePhoneNr) || !string.IsNullOrEmpty(_case.ContactMobilePhoneNr);
            ((Button)Context.CurrentPage.FindByName("cmdMail")).IsEnabled = !string.IsNullOrEmpty(_case.ContactEMail);

            elleDor.Classes.Tools.FrontendFunctions.SetMemoButton((Button)Context.CurrentPage.FindByName("cmdMemo"), _case.MemoText);

            // For a completed case this overrides the permission results and disables all six edit
            // controls; the action buttons keep the states set above.
            if (await CaseClosedOrEmpty())
            {
                ((Entry)Context.CurrentPage.FindByName("txtCaseDesc")).IsEnabled = false;
                ((Editor)Context.CurrentPage.FindByName("txtMemoEditor")).IsEnabled = false;
                ((Picker)Context.CurrentPage.FindByName("cboContacts")).IsEnabled = false;
                ((Picker)Context.CurrentPage.FindByName("cboDepartments")).IsEnabled = false;
                ((Picker)Context.CurrentPage.FindByName("cboDepartmentUsers")).IsEnabled = false;
                ((Picker)Context.CurrentPage.FindByName("cboCaseStates")).IsEnabled = false;
            }
        }
        #endregion
    }
}
