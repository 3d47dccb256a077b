/*
 * Edits a task's base data and saves it through the web service. When no task is given, a new one
 * is created with today's date as both start and due date. LoadData fills the creator, assignee,
 * status, priority and reminder pickers and the two date pickers from the task. SaveTask reads the
 * pickers and the private checkbox back into the task, sends it, and pops the page. The page can
 * also take a photo under the task's ID and open the entity named by TaskCommand. The open button
 * is shown only when TaskCommand passes IsNNoE.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using Xamarin.Forms;
using Infrastructure;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;
using elleDor.Resources;
using elleDor.Interfaces;

namespace elleDor.Views.Tools.Products
{
    public class TaskBaseDataViewModel : BaseViewModel
    {
        public TaskVO _task
        {
            get;
        }

        public ICommand SaveCommand { get; }
        public ICommand OpenEntityCommand { get; }

        // Die Indizes müssen den i18n Begrifflichkeiten entsprechen!
        private List<string> remindID = new List<string>()
        {
            "0","1","5","10","15","30","60","120","180","240","300","360","420","480","540","600","660","720", "1440","2880","4320","5760","10080",
            "20160"
        };

        /// <summary>
        /// Display texts for the reminder picker, matched by position to remindID; both lists have
        /// 24 entries. For example, index 6 shows TaskRemind60 and saves the value "60".
        /// </summary>
        private List<string> remind = new List<string>()
        {
            jalmerexRES.TaskRemind0, jalmerexRES.TaskRemind1, jalmerexRES.TaskRemind5, jalmerexRES.TaskRemind10, jalmerexRES.TaskRemind15,
            jalmerexRES.TaskRemind30, jalmerexRES.TaskRemind60, jalmerexRES.TaskRemind120, jalmerexRES.TaskRemind180, jalmerexRES.TaskRemind240,
            jalmerexRES.TaskRemind300, jalmerexRES.TaskRemind360, jalmerexRES.TaskRemind420, jalmerexRES.TaskRemind480, jalmerexRES.TaskRemind540,
            jalmerexRES.TaskRemind600, jalmerexRES.TaskRemind660, jalmerexRES.TaskRemind720, jalmerexRES.TaskRemind1440, jalmerexRES.TaskRemind2880,
            jalmerexRES.TaskRemind4320, jalmerexRES.TaskRemind5760, jalmerexRES.TaskRemind10080, jalmerexRES.TaskRemind20160
        };

        public TaskBaseDataViewModel(IApp app, IPageInteractionContext context, TaskVO task)
           : base(app, context)
        {
            _task = task;

            // A null task becomes a new TaskVO. This makes _task non-null for the rest of the view
            // model.
            if (task == null)
            {
                _task = new TaskVO();
                _task.TaskDate = DataTypeFunctions.CDate(DateTime.Now.ToShortDateString());
                _task.TaskDueDate = DataTypeFunctions.CDate(DateTime.Now.ToShortDateString());
            }



            SaveCommand = new AsyncCommand(SaveTask);
            TakePhotoCommand = new AsyncCommand(TakePhoto);
            OpenEntityCommand = new AsyncCommand(OpenTaskCommand);

            Initialize(context.CurrentPage);
        }
        /// <summary>
        /// Stores the photo under the "Tasks" folder name with the task's ID as the key.
        /// </summary>
        private async Task TakePhoto()
        {
            if (_task == null)
                return;
            IsProgressActive = true;

            MediaFunctions _media = new MediaFunctions();

            await _media.TakePhoto("Tasks", _task.TaskID.ToString(), "", "");

            IsProgressActive = false;
        }

        /// <summary>
        /// Opens the entity page if one is given. 
        /// </summary>
        /// <returns></returns>
        private async Task OpenTaskCommand()
        {
            // Nothing happens when IsNoE holds for TaskCommand.
            if (_task.TaskCommand.IsNoE())
                return;

            ProgressNotificationText = jalmerexRES.PleaseWait;
            IsProgressActive = true;

            await _TaskFunctions.OpenTaskCommand(_task.TaskCommand);

            IsProgressActive = false;
        }


        /// <summary>
        /// Validates both dates and the description in that order; the first failure is shown in
        /// the error dialog. Both date checks reuse the same resource message. Errors, including a
        /// non-empty ErrorMessage from the service, are shown, and the page stays open. The method
        /// returns true on both paths.
        /// </summary>
        public async Task<Boolean> SaveTask()
        {
            IsProgressActive = true;

            try
            {
                if (_task.TaskDate == DateTime.MinValue)
                    throw new Exception(jalmerexRES.EmployeeTimesEnterDate);

                if (_task.TaskDueDate == DateTime.MinValue)
                    throw new Exception(jalmerexRES.EmployeeTimesEnterDate);

                if (String.IsNullOrEmpty(_task.TaskDesc))
                    throw new Exception("Bitte geben Sie eine Bezeichnung an!");

                // The creator and assignee pickers are not null-checked, so the page must contain
                // them. An empty selection keeps the task's existing initials.
                var picker = (Picker)Context.CurrentPage.FindByName("cboTaskCreator");
                if (picker.SelectedItem != null)
                    _task.CreatorName = ((DatabaseUserVO)picker.SelectedItem).UserInitials;

                picker = (Picker)Context.CurrentPage.FindByName("cboTaskAssignedTo");
                if (picker.SelectedItem != null)
                    _task.UserName = ((DatabaseUserVO)picker.SelectedItem).UserInitials;

                picker = (Picker)Context.CurrentPage.FindByName("cboTaskStatus");
                // Status and priority are stored as picker positions, so the list order in
                // LoadData defines the numbers. For example, TaskStateInProgress saves as 1, and
                // PriorityHigh saves as 2.
                if (picker != null)
                    _task.TaskState = picker.SelectedIndex;

                picker = (Picker)Context.CurrentPage.FindByName("cboTaskPriority");
                if (picker != null)
                    _task.Importance = picker.SelectedIndex;

                picker = (Picker)Context.CurrentPage.FindByName("cboTaskRemind");
                // Translates the picker position back through remindID. Position 6 gives "60", and
                // CInt turns it into 60. With no selection, SelectedIndex is -1, so the indexer
                // throws and the error dialog shows instead of saving.
                if (picker != null)
                    _task.Remind = DataTypeFunctions.CInt(remindID[picker.SelectedIndex]);

                // The page must define chkTaskPrivate, since the cast result is used without a
                // check.
                var chkBox = (CheckBox)Context.CurrentPage.FindByName("chkTaskPrivate");
                _task.IsPrivate = chkBox.IsChecked;

                var service = await WebServiceClient
                  .ExecuteRequestForResult<StringResult>(WebServiceRequest.SetTask(
                       _task.TaskID, _task.ToString(true)));

                if (!String.IsNullOrEmpty(service.ErrorMessage))
                    throw new Exception(service.ErrorMessage);

                IsProgressActive = false;

                // Leaves the page only after a successful save.
                await Context.CurrentPage.Navigation.PopAsync();

            }
            catch (Exception lException)
            {
                await _CommonFunctions.ShowErrorMessage(lException.Message,
                    jalmerexRES.EmployeeTimesSavingEmployeeTime,
                     2000, null);
            }

            IsProgressActive = false;

            return true;
        }


        /// <summary>
        /// Loads the task data.
        /// </summary>
        /// <returns></returns>
        public async Task LoadData()
        {
            if (IsProgressActive)
                return;

            IsProgressActive = true;

            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    await GetDatabaseUserPicker("cboTaskCreator", _task.CreatorName, true);
                    await GetDatabaseUserPicker("cboTaskAssignedTo", _task.UserName, true);

                    SetPickerData("cboTaskStatus", new List<string>()
                    {
                        jalmerexRES.TaskStateOpen, jalmerexRES.TaskStateInProgress, jalmerexRES.TaskStateDone
                    }, _task.TaskState);

                    SetPickerData("cboTaskPriority", new List<string>()
                    {
                        jalmerexRES.PriorityNormal, jalmerexRES.PriorityLow, jalmerexRES.PriorityHigh
                    }, _task.Importance);

                    // Maps the stored Remind value to a picker index. For example, Remind 60
                    // becomes "60", which is at position 6 in remindID and selects remind[6]. A
                    // value missing from remindID gives IndexOf -1, so remind[-1] throws and the
                    // load error dialog is shown.
                    SetPickerData("cboTaskRemind", remind, remind.IndexOf(remind[remindID.
                        IndexOf(DataTypeFunctions.CStr(_task.Remind))]));


                    var taskDate = (elleDorDatePicker)Context.CurrentPage.FindByName("txtTaskDate");
                    taskDate.Date = _task.TaskDate;

                    var taskDueDate = (elleDorDatePicker)Context.CurrentPage.FindByName("txtTaskDueDate");
                    taskDueDate.Date = _task.TaskDueDate;
                }

                


                RefreshButtonState();
            }
            catch (Exception lException)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.TasksErrorLoadingData + ": " + lException.Message);
            }


            IsProgressActive = false;
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadData();
        }

        /// <summary>
        /// Refreshes the button state
        /// </summary>
        private void RefreshButtonState()
        {
            if (_task == null)
                return;

            // The open button is hidden unless IsNNoE holds for TaskCommand. This pairs with the
            // early return in OpenTaskCommand.
            var btnOpen = (Button)Context.CurrentPage.FindByName("cmdOpenEntity");
            btnOpen.IsVisible = _task.TaskCommand.IsNNoE();

        }
    }
}
