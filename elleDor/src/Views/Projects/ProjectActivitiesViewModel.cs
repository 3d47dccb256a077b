/*
 * Drives the activity list of one project. It fetches the project's activities from the web
 * service, keeps one activity selected, and enables, disables or restyles the page's buttons based
 * on that selection. Every load goes through LoadData, which copies the selected ID to
 * LastActivityID before the request and looks for the same ID in the new list afterwards, so a
 * selection survives any reload that still returns it. Starting or stopping employee time,
 * confirming an activity and creating a support case each call the service and then reload, so the
 * list and the buttons show the server's new state. IsProgressActive is the shared busy flag that
 * stops loads from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Projects;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Projects;
using elleDor.UX.Support;
using Xamarin.Essentials;
using Xamarin.Forms;
using AsyncCommand = Infrastructure.AsyncCommand;
using elleDor.Services.VO.Support;
using DataTypeExtensions = elleDor.Classes.Tools.DataTypeExtensions;
using elleDor.UX.Tools.Documents;

namespace elleDor.Views.Projects
{
    public class ProjectActivitiesViewModel : BaseViewModel
    {
        private ProjectActivitiesList _proact;

        public ProjectVO _project { get; }

        /// <summary>
        /// ID of the selected activity, where 0 means none. Apart from its public setter, only
        /// LoadData assigns it, and it resets it to 0 when the previous selection is not in the new
        /// result.
        /// </summary>
        public int CurrActivityID { get; set; }

        /// <summary>
        /// Copy of CurrActivityID taken at the start of LoadData, so that after the request the
        /// same activity can be found in the new list.
        /// </summary>
        public int LastActivityID { get; set; }

        /// <summary>
        /// The selected activity object, null when nothing is selected. After a reload it points to
        /// the matching instance in the new list, not to the object held before.
        /// </summary>
        public ProjectActivityVO _act { get; set; }

        private IPageInteractionContext _context;

        public Dictionary<string, string> bdeUsers;

        public ProjectActivitiesList ProjectActivities
        {
            get { return _proact; }
            set { SetValue<ProjectActivitiesList>(ref _proact, value); }
        }
        public ICommand RefreshPPSOrderPosCommand { get; }

        public ICommand StartEmployeeTimeCommand { get; }

        public ICommand ConfirmActivityCommand { get; }

        public ICommand SupportCommand { get; }


        public bool multiUser = true;

        public ProjectActivitiesViewModel(Interfaces.IApp app, Infrastructure.IPageInteractionContext context, ProjectVO project) : base(app, context)
        {
            _project = project;
            _context = context;
            // Refresh and Search both restart from page 1 through LoadSearchData.
            RefreshPPSOrderPosCommand = new AsyncCommand(LoadSearchData);
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            StartEmployeeTimeCommand = new AsyncCommand(StartEmployeeTime);
            ConfirmActivityCommand = new AsyncCommand(ConfirmActivity);
            SupportCommand = new AsyncCommand(OpenOrCreateSupportCase);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);

            Initialize(context.CurrentPage);
            sortTarget = "ProjectActivities";
            // Each entry maps a localized label from the resources to the key string used for
            // sorting.
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProjectActivitiesSortPosIndex, "PosIndex"},
                {jalmerexRES.ProjectActivitiesSortDescription, "Description"}
            };
            // The filter reuses the sort target, so both share the "ProjectActivities" target.
            filterTarget = sortTarget;
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProjectActivitiesFilterMyActivities, "MyActivities"},
                {jalmerexRES.ProjectActivitiesFilterMyOpenActivities, "MyOpenActivities"},
                {jalmerexRES.ProjectActivitiesFilterAllActivities, "AllActivities"},
                {jalmerexRES.ProjectActivitiesFilterOpenActivities, "OpenActivities"},
                {jalmerexRES.ProjectActivitiesFilterClosedActivities, "ClosedActivities"}
            };
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Loads only until the first LoadData has finished. loadOnce is set after the
            // try/catch, so it is set even when that first load failed, and later appearances do
            // not load again.
            if (!loadOnce)
            {
                await LoadSearchData();
            }
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            // Any sort or filter change restarts from page 1 with an empty list.
            await LoadSearchData();
        }

        public void RefreshButtonState()
        {
            ((Button)Context.CurrentPage.FindByName("cmdSupport")).IsVisible = this.App.Settings.HasModule("Support");
            // Start, support and memo share one rule. With no activity object, they are allowed
            // when an ID is selected; with one, they are allowed only while it is not completed.
            // Example: CurrActivityID 7 with _act.Completed true gives false.
            bool allowStart = CurrActivityID > 0;
            if (_act != null)
            {
                allowStart = !_act.Completed;
            }
            ((Button)Context.CurrentPage.FindByName("cmdConfirm")).IsEnabled = _act != null;
            ((Button)Context.CurrentPage.FindByName("cmdStart")).IsEnabled = allowStart;
            ((Button)Context.CurrentPage.FindByName("cmdSupport")).IsEnabled = allowStart;
            ((Button)Context.CurrentPage.FindByName("cmdMemo")).IsEnabled = allowStart;

            ((Button)Context.CurrentPage.FindByName("cmdStart")).Style = (Style)Application.Current.Resources["StartButton"];
            // The start button is reset to StartButton above on every call, so it shows StopButton
            // only while the selected activity's employee time is running.
            if (_act != null)

            {
                FrontendFunctions.SetMemoButton(((Button)Context.CurrentPage.FindByName("cmdMemo")), _act.MemoText);

                if (_act.EmployeeTimeActive)
                {
                    ((Button)Context.CurrentPage.FindByName("cmdStart")).Style = (Style)Application.Current.Resources["StopButton"];
                }
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            // forceReload lets a caller that has already set IsProgressActive itself, such as
            // ConfirmActivity, still run the load.
            if (IsProgressActive && !forceReload)
            {
                return;
            }

            IsProgressActive = true;

            try
            {
                var lst = (CollectionView)Context.CurrentPage.FindByName("lstProjectActivities");

                // Saves the selection before the request, because CurrActivityID is cleared below.
                LastActivityID = CurrActivityID;

                var result =
                    await WebServiceClient.ExecuteRequestForResult<ProjectActivitiesList>(
                        WebServiceRequest.GetProjectActivities(SearchText, _project.ProjectID));

                // Any nonzero ResultCode becomes an exception, which the catch block shows with
                // the load-error prefix.
                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }

                ProjectActivities = result.ServiceMessage;
                SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);

                // If the previous activity is no longer in the result, CurrActivityID stays 0 and
                // _act is cleared.
                CurrActivityID = 0;
                _act = null;
                // The loop does not stop at the first match, so with duplicate IDs the last
                // matching item becomes the selection.
                foreach (var act in ProjectActivities)
                {
                    if (act.ProjectActivityID == LastActivityID)
                    {
                        CurrActivityID = act.ProjectActivityID;
                        _act = act;
                        // Setting SelectedItem on the CollectionView keeps the visible selection
                        // in step with _act.
                        lst.SelectedItem = act;
                    }
                }

                RefreshButtonState();
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ProjectactivitiesErrorWhileLoadingData + ": " + ex.Message);
            }

            loadOnce = true;
            // The busy flag is cleared after both success and error.
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive)
            {
                return;
            }

            // Advances the page counter before loading. LoadData itself requests the activities by
            // SearchText and project ID only.
            currentPage++;
            await LoadData();
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive)
            {
                return;
            }

            currentPage = 1;
            // Clears the list first, so the page shows empty while the request runs.
            ProjectActivities = new ProjectActivitiesList();
            await LoadData();
        }

        private async Task EditMemoText()
        {
            // Keeps the activity the editor was opened for, so the returned text is written to
            // that object even if the selection changes while the editor is open.
            var pact = _act;
            var val = await EditMemoText("esbProjectActivities", _act.ProjectActivityID, _act.MemoText);
            pact.MemoText = val;
            RefreshButtonState();
        }
        public async Task StartEmployeeTime()
        {
            if (_act == null)
            {
                return;
            }

            await DoStartEmployeeTime(null);
        }

        public async Task DoStartEmployeeTime(object sender)
        {
            if (_act == null)
            {
                return;
            }

            var timefunctions = new TimeFunctions(WebServiceClient);
            // Passes the negation of EmployeeTimeActive, so the same call starts time when none is
            // running and stops it when it is. The reload brings back the new state, and
            // RefreshButtonState then switches between StartButton and StopButton.
            await timefunctions.SetEmployeeTime("Projects", _act.ProjectID.ToString(), !_act.EmployeeTimeActive, "", "esbProjectActivities", _act.ProjectActivityID);
            await LoadData();
        }
        private async Task ConfirmActivity(object sender)
        {
            try
            {
                if (_act == null)
                {
                    return;
                }

                IsProgressActive = true;

                // Sends the negation of Completed, so confirming a completed activity reopens it.
                // This matches RefreshButtonState enabling confirm for any selected activity.
                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetProjectActivityCompleted(_act.ProjectActivityID,!_act.Completed));

                // Failure here is detected by a non-empty WarnMessage.
                if (!string.IsNullOrEmpty(result.WarnMessage))
                {
                    throw new Exception(result.WarnMessage);
                }

                // forceReload is needed because IsProgressActive is already true. LoadData then
                // clears the flag.
                await LoadData(true);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                // No reload runs on failure, so the flag is cleared here instead.
                IsProgressActive = false;
            }
        }

        public async Task OpenOrCreateSupportCase()
        {
            // Replaces "$1" in the resource text with the case number. When CaseID is 0, the
            // new-case text is used instead.
            string prompt = DataTypeExtensions.gsReplace(jalmerexRES.ProjectActivitiesOpenSupportCase, "$1", _act.CaseNumber);
            if (_act.CaseID == 0) {prompt = jalmerexRES.ProjectActivitiesNewSupportCase;}
            // DoOpenOrCreateSupportCase is handed to the confirmation dialog as its command.
            await _CommonFunctions.ShowConfirmMessage(prompt, jalmerexRES.SupportCase,0,new AsyncCommand(DoOpenOrCreateSupportCase));
                
        }

        public async Task DoOpenOrCreateSupportCase()
        {
            if (_act.CaseID == 0)
            {
                // If creation fails, CreateSupportCase has already shown the error and no case
                // page is opened.
                if (!await CreateSupportCase(_act.ActivityID))
                {
                    return;
                }
                // The reload brings the activity back with the CaseID of the new case.
                await LoadData();
            }

            var page = new SupportCaseVO();
            // Loads the case with the CaseID held in _act.
            page = await page.Load(WebServiceClient, _act.CaseID);
            await Context.Navigation.PushAsync(new SupportCasePage(page,false));
        }

        public async Task<bool> CreateSupportCase(int activityID)
        {
            try
            {
                IsProgressActive = true;
                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetCreateProjectActivitySupportCase(_act.ProjectActivityID, _act.ToString(true)));

                // Failure here is judged by a non-empty ErrorMessage.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    throw new Exception(result.ErrorMessage);
                }

                IsProgressActive = false;
                return true;
            }
            catch (Exception ex)
            {
                // The busy flag is cleared on both the success and the failure path.
                IsProgressActive = false;
                await _CommonFunctions.ShowErrorMessage(ex.Message, jalmerexRES.ProjectActivitiesSaveSupportCase, 3000);
                return false;
            }
        }
    }
}
