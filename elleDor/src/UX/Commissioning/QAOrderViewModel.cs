/*
 * Shows a QA order's checklist and loads the positions of one checklist step at a time from the
 * web service. Choosing a step through SelectedCheckListStep starts LoadData, which replaces
 * CheckListStepPos with the server's list. The photo, timer, memo and info commands all act on
 * CurrentSelectedStepPos, which the view sets. Each of them returns without doing anything while
 * that property is null.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Sales;
using elleDor.Services.VO.Sales;
using elleDor.Views;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Windows.Input;
using elleDor.UX.Sales;

namespace elleDor.UX.Commissioning
{
    public class QAOrderViewModel : BaseViewModel
    {
        public IWebServiceClient _webServiceClient;
        
        /// <summary>
        /// The order passed to the constructor. LoadData sends its CheckListID, and its
        /// CheckListSteps feed the step picker.
        /// </summary>
        public QAOrderVO _qaorder { get; }

        private List<QAOrderVO> _items;
        private List<CheckListStepPosVO> _checkStepPos;
        private int _selectedCheckListStep;

        public List<QAOrderVO> Items
        {
            get => _items;
            set => SetValue(ref _items, value);
        }

        public List<CheckListStepPosVO> CheckListStepPos
        {
            get => _checkStepPos;
            set => SetValue(ref _checkStepPos, value);
        }

        public IList<string> CheckListSteps
        {
            get
            {
                return _qaorder.CheckListSteps;
            }
        }

        public int SelectedCheckListStep
        {
            get => _selectedCheckListStep;
            // A load starts only when the value changes, and it is not awaited, so errors appear
            // through LoadData's own message. Starting from 0, setting 3 loads step 3; setting 3
            // again does nothing; setting 0 afterwards loads with ID 0.
            set
            {
                if (_selectedCheckListStep != value)
                {
                    SetValue(ref _selectedCheckListStep, value);
                    _ = LoadData(value);
                }
            }
        }

        private Infrastructure.IPageInteractionContext _context;

        public CheckListStepPosVO CurrentSelectedStepPos { get; set; }
        
        public System.Windows.Input.ICommand EditMemoTextCommand { get; }
        
        public System.Windows.Input.ICommand InfoCommand { get; }

        public System.Windows.Input.ICommand StartEmployeeTimeCommand { get; }

        public System.Windows.Input.ICommand StopEmployeeTimeCommand { get; }

        public QAOrderViewModel(IApp app, Infrastructure.IPageInteractionContext context, QAOrderVO qaorder) : base(app, context)
        {
            _qaorder = qaorder;
            _context = context;

            _webServiceClient = App.Services.GetService<IWebServiceClient>();

            TakePhotoCommand = new AsyncCommand(TakePhoto);
            StartEmployeeTimeCommand = new AsyncCommand(StartEmployeeTime);
            StopEmployeeTimeCommand = new AsyncCommand(StopEmployeeTime);
            EditMemoTextCommand = new AsyncCommand(EditQAMemoText);
            InfoCommand = new AsyncCommand(ShowInfoText);

        }

        /// <summary>
        /// There is no busy check here, so every call sends a request, and whichever answer arrives
        /// last sets CheckListStepPos.
        /// </summary>
        public async System.Threading.Tasks.Task LoadData(int SelectedCheckStepID = 0)
        {

            this.IsProgressActive = true;

            try
            {
                var serviceResult =
                    await _webServiceClient.ExecuteRequestForResult<CheckListStepPosList>(
                        WebServiceRequest.GetCheckListStepPos(this._qaorder.CheckListID, SelectedCheckStepID));

                if (serviceResult.ResultCode != 0)
                    throw new System.Exception(serviceResult.ErrorMessage);

                // The whole list is replaced rather than merged, so the view rebinds to the new
                // step's positions through SetValue.
                this.CheckListStepPos = serviceResult.ServiceMessage;

                SearchText = string.Empty;
            }
            catch (System.Exception ex)
            {
                // The error text is prefixed with the QA loading message, and the progress flag is
                // still cleared afterwards.
                await this._CommonFunctions.ShowErrorMessage(jalmerexRES.QAErrorLoadingData + ": " + ex.Message);
            }

            this.IsProgressActive = false;
        }

        private async System.Threading.Tasks.Task TakePhoto()
        {
            if (this.CurrentSelectedStepPos is null) return;
            MediaFunctions mediaFunctions = new MediaFunctions();
            // The photo is filed under the esbCheckListStepPos target, with the position ID as its
            // key.
            await mediaFunctions.TakePhoto("esbCheckListStepPos", this.CurrentSelectedStepPos.CheckListStepPosID.ToString(), "");
        }

        public async System.Threading.Tasks.Task StartEmployeeTime()
        {
            if (this.CurrentSelectedStepPos is null) return;
            // Start and stop pass identical arguments: the esbCheckListStepPos target, the
            // position ID, 0 and an empty string.
            await this.EmployeeTimeStopWatch("esbCheckListStepPos", this.CurrentSelectedStepPos.CheckListStepPosID, 0, "");
        }

        private async System.Threading.Tasks.Task StopEmployeeTime()
        {
            if (this.CurrentSelectedStepPos is null) return;
            await this.EmployeeTimeStopWatch("esbCheckListStepPos", this.CurrentSelectedStepPos.CheckListStepPosID, 0, "");
        }

        private async System.Threading.Tasks.Task EditQAMemoText()
        {
            if (this.CurrentSelectedStepPos is null) return;
            await this.EditMemoText("esbCheckListStepPos", this.CurrentSelectedStepPos.CheckListStepPosID, this.CurrentSelectedStepPos.StepPosValueMemo);
            // The memo button is refreshed from StepPosValueMemo as it reads after the edit call
            // returns.
            FrontendFunctions.SetMemoButton(this.Context.CurrentPage.FindByName<Button>("cmdMemo"), this.CurrentSelectedStepPos.StepPosValueMemo);
        }

        private async System.Threading.Tasks.Task ShowInfoText()
        {
            if (this.CurrentSelectedStepPos is null) return;

            // A local CommonFunctions built from the stored context is used here in place of the
            // inherited one.
            CommonFunctions _CommonFunctions = new CommonFunctions(this._context);
            // The message has six labelled lines: default, minimum, maximum, both tolerances and
            // the memo text. It is shown under the check-position title.
            await _CommonFunctions.ShowInfoMessage(jalmerexRES.CheckListValueStandard + ": " + this.CurrentSelectedStepPos.StepPosValueDefault + "\n" +
                    jalmerexRES.CheckListValueMin + ": " + this.CurrentSelectedStepPos.StepPosValueMin + "\n" +
                    jalmerexRES.CheckListValueMax + ": " + this.CurrentSelectedStepPos.StepPosValueMax + "\n" +
                    jalmerexRES.CheckListToleranceMin + ": " + this.CurrentSelectedStepPos.ToleranceMin + "\n" +
                    jalmerexRES.CheckListToleranceMax + ": " + this.CurrentSelectedStepPos.ToleranceMax + "\n" +
                    jalmerexRES.CheckListMessage + ": " + this.CurrentSelectedStepPos.MemoText, jalmerexRES.CheckPosInformation);
        }

    }

}
