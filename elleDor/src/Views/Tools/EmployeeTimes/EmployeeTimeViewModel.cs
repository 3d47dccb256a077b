/*
 * Edits a single employee time booking. It fills the activity and wage type pickers from the
 * service, preselects the booking's current values, lets the memo be edited on a modal page, and
 * saves the booking back. On the first appearance LoadData runs while the buttons are disabled,
 * and RefreshButtonState then re-enables them unless the screen is read-only. SaveEmployeeTime
 * reads quantity, break time and both picker choices from named controls on the current page into
 * the booking, sends it, and on success leaves the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.UX.Tools;
using elleDor.Classes.Tools;
using elleDor.Resources;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results;
using elleDor.Interfaces;

namespace elleDor.Views.Tools.EmployeeTimes
{
    public class EmployeeTimeViewModel : BaseViewModel
    {
        /// <summary>
        /// Picker sources are created on the first load and appended to afterwards, so a second
        /// LoadData call would add the items again; the loadOnce check in CurrentPageOnAppearing
        /// prevents that call.
        /// </summary>
        public ActivitiesList _empact;
        public WageTypesList _empwage;

        public EmployeeTimeVO _emp { get; set; }

        /// <summary>
        /// True when the caller asked for read-only or when the booking itself is read-only; it
        /// keeps Save and Memo disabled.
        /// </summary>
        readonly bool _readOnly;

        #region Commands

        public ICommand SaveCommand { get; }
        public ICommand SaveWithSupportCommand { get; }
        public ICommand OpenSupportCaseCommand { get; }

        #endregion

        #region Constructor

        public EmployeeTimeViewModel(IApp app, IPageInteractionContext context, EmployeeTimeVO emp, bool readOnly = false) : base(app, context)
        {
            _readOnly = readOnly;
            // emp must not be null, because its IsReadOnly is read here and its Memo is read
            // later.
            if (!_readOnly) _readOnly = emp.IsReadOnly;

            _emp = emp;

            this.SaveCommand = new AsyncCommand(SaveEmployeeTime);
            this.EditMemoTextCommand = new AsyncCommand(EditMemoText);

            this.Initialize(context.CurrentPage);
        }

        #endregion

        #region Methods

        public async Task<bool> SaveEmployeeTime()
        {
            IsProgressActive = true;
            try
            {
                // A booking without a date, meaning DateTime.MinValue, is rejected before any
                // control is read.
                if (_emp.Date == DateTime.MinValue) throw new Exception(jalmerexRES.EmployeeTimesEnterDate);

                // Entry texts are parsed with the resource culture, so the decimal separator
                // follows that culture.
                _emp.Quantity = DataTypeFunctions.CDec(Context.CurrentPage.FindByName<Entry>("txtQuantity").Text, jalmerexRES.Culture);
                _emp.BreakTime = DataTypeFunctions.CDec(Context.CurrentPage.FindByName<Entry>("txtBreakTime").Text, jalmerexRES.Culture);

                var cbo = Context.CurrentPage.FindByName<Picker>("cboActivity");
                // A missing activity or wage type throws a localized message, which the catch
                // shows under the saving title.
                if (cbo.SelectedItem == null) throw new Exception(jalmerexRES.EmployeeTimesEnterActivity);
                _emp.ActivityID = ((ActivityVO)cbo.SelectedItem).ActivityID;

                cbo = Context.CurrentPage.FindByName<Picker>("cboWageType");
                if (cbo.SelectedItem == null) throw new Exception(jalmerexRES.EmployeeTimesEnterWage);
                _emp.WageTypeID = ((WageTypeVO)cbo.SelectedItem).WageTypeID;

                // The booking is sent as the string from _emp.ToString(true) together with its
                // EmployeeTimeID. Failure is detected from a non-empty ErrorMessage, not from
                // ResultCode.
                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(elleDor.Services.WebServiceRequest.SetEmployeeTime(_emp.EmployeeTimeID, _emp.ToString(true)));
                if (!string.IsNullOrEmpty(result.ErrorMessage)) throw new Exception(result.ErrorMessage);

                // Cleared before PopAsync so the busy state ends before the page is left.
                IsProgressActive = false;
                await Context.CurrentPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message, jalmerexRES.EmployeeTimesSavingEmployeeTime, 2000);
            }
            IsProgressActive = false;
            // Returns true on every path, including after a shown error, so the result does not
            // distinguish success from failure.
            return true;
        }

        async Task EditMemoText()
        {
            CommonFunctions.Vibrate();
            // The memo page starts with the current memo. A false result means the page was
            // dismissed without accepting, and the memo stays unchanged.
            var page = new MemoTextPage(_emp.Memo, "Memotext");
            await Context.Navigation.PushModalAsync(page, false);
            if (await page.WaitForResult() == false) return;

            _emp.Memo = page.Text;
            // Refreshes with the current busy state so the memo button reflects the new text.
            this.RefreshButtonState(this.IsProgressActive);
        }

        public async Task LoadData(bool forceReload = false)
        {
            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected() == true)
                {
                    var cboActivity = Context.CurrentPage.FindByName<Picker>("cboActivity");
                    var cboWageType = Context.CurrentPage.FindByName<Picker>("cboWageType");

                    var oActResult = await WebServiceClient.ExecuteRequestForResult<ActivitiesList>(elleDor.Services.WebServiceRequest.GetEmployeeTimeActivities());
                    if (oActResult.ResultCode != 0) throw new Exception(oActResult.ErrorMessage);

                    if (_empact == null) _empact = new ActivitiesList { RecordCount = oActResult.RecordCount };
                    foreach (var item in oActResult.ServiceMessage)
                    {
                        _empact.Add(item);
                    }

                    cboActivity.ItemsSource = _empact;

                    var oWageResult = await WebServiceClient.ExecuteRequestForResult<WageTypesList>(elleDor.Services.WebServiceRequest.GetEmployeeTimeWageTypes());
                    if (oWageResult.ResultCode != 0) throw new Exception(oWageResult.ErrorMessage);

                    if (_empwage == null) _empwage = new WageTypesList { RecordCount = oWageResult.RecordCount };
                    foreach (var item in oWageResult.ServiceMessage)
                    {
                        _empwage.Add(item);
                    }
                
                    cboWageType.ItemsSource = _empwage;

                    // Preselection compares the booking's ActivityID and WageTypeID with the items
                    // just received. A value missing from a list leaves that picker empty, and
                    // SaveEmployeeTime then rejects the booking.
                    if (_emp != null)
                    {
                        foreach (var item in oActResult.ServiceMessage)
                        {
                            if (item.ActivityID == _emp.ActivityID)
                            {
                                cboActivity.SelectedItem = item;
                                break;
                            }
                        }

                        foreach (var item in oWageResult.ServiceMessage)
                        {
                            if (item.WageTypeID == _emp.WageTypeID)
                            {
                                cboWageType.SelectedItem = item;
                                break;
                            }
                        }
                    }
                    // init is set only after a successful online load, unlike loadOnce below,
                    // which is set in every case.
                    init = true;
                }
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
            // The buttons stay disabled while the first load runs; RefreshButtonState(false) then
            // enables them unless _readOnly is set.
            RefreshButtonState(true);

            if (loadOnce == false)
                await this.LoadData(false);

            RefreshButtonState(false);
        }

        void RefreshButtonState(bool disable)
        {
            var page = Context.CurrentPage;

            var cmdSave = page.FindByName<Button>("cmdSave");
            var cmdMemo = page.FindByName<Button>("cmdMemo");

            // Save and Memo follow the same rule: they are enabled only when the screen is not
            // busy and not read-only.
            cmdSave.IsEnabled = (!disable && !_readOnly);
            cmdMemo.IsEnabled = (!disable && !_readOnly);

            // The current memo goes to SetMemoButton on every refresh, so the memo button is
            // updated even while it is disabled.
            FrontendFunctions.SetMemoButton(cmdMemo, _emp.Memo);
        }

        #endregion
    }
}
