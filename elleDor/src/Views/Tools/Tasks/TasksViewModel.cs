/*
 * Paged, searchable task list. LoadSearchData resets to page 1 with a new list, LoadMoreData moves
 * to the next page, and both go through LoadData, which asks the server for one page and appends
 * its TaskVO items to Tasks. IsProgressActive keeps all three from overlapping. Sort and filter
 * choices map localised labels to server field names, and a sort change or the page appearing
 * restarts the search. Items open in TaskBaseData, with null for a new task.
 */
using elleDor.Classes.Tools;
using elleDor.Common.Infrastructure;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.VO;
using elleDor.UX.Base;
using elleDor.UX.Tools.Tasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Tools;
using System.Diagnostics.Tracing;
using Infrastructure;

namespace elleDor.Views.Tools.Tasks
{
    public class TasksViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Extra clause passed unchanged into every GetTasks request.
        /// </summary>
        private string _addClause;
        /// <summary>
        /// When true and the server reports exactly one record, that record is selected in the list
        /// as soon as it loads.
        /// </summary>
        private bool _autoClose;
        private TasksList _tasks;
        #endregion Fields

        #region Commands
        public ICommand NewTaskCommand { get; }
        #endregion Commands

        #region Properties
        public TasksList Tasks
        {
            get { return _tasks; }
            set { SetValue(ref _tasks, value); }
        }
        #endregion Properties

        #region Lifecycle

        public TasksViewModel(IApp app, IPageInteractionContext context, string search, string addClause, bool autoClose) : base(app, context)
        {
            // SearchCommand, ScanBarCode and SendPicturesCommand come from the base class; only
            // NewTaskCommand is declared here.
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            NewTaskCommand = new AsyncCommand(NewTask);
            
            Initialize(context.CurrentPage);
            Tasks = new TasksList();
            _addClause = addClause;
            _autoClose = autoClose;
            SearchText = search;

            sortTarget = "Tasks";
            // Keys are localised labels shown to the user, values are the field names used as sort
            // order, and sortTarget names the list they apply to.
            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.TaskDueDate, "TaskDueDate" },
                { jalmerexRES.TaskDate, "TaskDate" },
                { jalmerexRES.ReferenceText, "TaskDesc" }
            };

            filterTarget = "Tasks";
            // Filter labels map to filter keys in the same way.
            filterTypes = new Dictionary<string, string> {
                { jalmerexRES.TasksFilterAllTasks, "AllTasks" },
                { jalmerexRES.TasksFilterMyTasks, "MyTasks" },
                { jalmerexRES.TasksFilterMyAssignedTasks, "MyAssignedTasks" },
                { jalmerexRES.TasksFilterOverdueTasks, "Overdue" }
            };
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadSearchData();
        }
        #endregion Lifecycle

        #region Private Methods

        private async Task SendPictures()
        {
            IsProgressActive = true;
            Classes.Tools.MediaFunctions _mediaFunctions = new Classes.Tools.MediaFunctions();
            await _mediaFunctions.SendPictures(WebServiceClient, Context.CurrentPage, "Tasks", 0, false);
            IsProgressActive = false;
        }

        public async Task NewTask()
        {
            try
            {
                await Context.Navigation.PushAsync(new TaskBaseData(null), true);
            }
            catch (Exception E)
            {
                await _CommonFunctions.ShowErrorMessage(E.Message);
            }
        }

        /// <summary>
        /// Only objects whose exact runtime type is TaskVO open a detail page, so a subclass is
        /// ignored; a null argument throws in GetType and is reported as an error.
        /// </summary>
        public override async Task OnOpenDetailPage(Object o)
        {
            try
            {
                if (o.GetType() == typeof(TaskVO))
                {
                    await Context.Navigation.PushAsync(new TaskBaseData((TaskVO)o), true);
                }
            }
            catch (Exception E)
            {
                await _CommonFunctions.ShowErrorMessage(E.Message);
            }
        }

        /// <summary>
        /// forceReload is not read. Returns at once while another load runs, so a call made during
        /// a load does nothing.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive)
                return;
            IsProgressActive = true;
            try
            {
                // Without a connection nothing is requested and no error is shown, but loadOnce is
                // still set.
                if (CommonFunctions.IsInternetConnected())
                {
                    bool autocontinue = false;
                    TaskVO _task = new TaskVO();
                    // Asks for page currentPage of tasks matching SearchText, passing TaskVO's
                    // property names as the fields to return.
                    ServiceResult<TasksList> result = await WebServiceClient.ExecuteRequestForResult<TasksList>(WebServiceRequest.GetTasks(SearchText, currentPage, _task.ToPropertyNames(), _addClause));
                    if (result.ResultCode != 0)
                        throw new Exception(result.ErrorMessage);
                    // Only an empty list, as after LoadSearchData, is replaced and takes the
                    // server's total count; later pages append to the existing list.
                    if (Tasks.RecordCount == 0)
                        Tasks = new TasksList { RecordCount = result.RecordCount };
                    // Example: RecordCount 1 with _autoClose true selects the first item in
                    // lstTasks once, then the flag is cleared.
                    autocontinue = result.RecordCount == 1 && _autoClose;
                    foreach (TaskVO t in result.ServiceMessage)
                    {
                        if (autocontinue)
                        {
                            ((CollectionView)Context.CurrentPage.FindByName("lstTasks")).SelectedItem = t;
                            autocontinue = false;
                        }
                        Tasks.Add(t);
                    }
                    // Matches the sort and filter controls to what the server reports as applied.
                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                }
                loadOnce = true;
            }
            catch (Exception E)
            {
                await _CommonFunctions.ShowErrorMessage(E.Message);
            }
            // Reset after the catch, so a failed load does not block later ones.
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive)
                return;
            // Example: with 20 tasks on page 1, currentPage becomes 2 and the count is compared
            // with 20 afterwards.
            int loaded = Tasks.Count;
            currentPage++;
            await LoadData(false);
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Tasks.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive)
                return;
            // Starts again from page 1 with an empty list; sort changes, page appearing and
            // SearchCommand all come through here.
            currentPage = 1;
            Tasks = new TasksList();
            await LoadData(false);
        }
        #endregion Private Methods
    }
}
