/*
 * Lists projects page by page, optionally limited by a reference entity and ID passed to the
 * constructor. A new search, a sort or filter change and an appearance all go through
 * LoadSearchData, which sets page 1 and an empty list before calling LoadData. LoadMoreData
 * advances the page, and LoadData appends that page to the same list. Requests are made only while
 * an internet connection is reported, and IsProgressActive stops loads from overlapping. Choosing
 * a project opens its ProjectPage, which is told whether the Support module is present.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using Infrastructure;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Projects;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Projects;
using elleDor.Services.VO.Support;
using elleDor.Services.VO.Tools;
using elleDor.UX.Projects;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CommonFunctions = elleDor.Classes.Tools.CommonFunctions;

namespace elleDor.Views.Projects
{
    public class ProjectsViewModel : BaseViewModel
    {
        /// <summary>
        /// The reference ID and entity are sent with every GetProjects request to limit the list.
        /// </summary>
        private readonly int _refEntityID;
        private ProjectList _projects;

        private readonly string _refEntity = string.Empty;

        public ProjectsViewModel(Interfaces.IApp app, Infrastructure.IPageInteractionContext context, string refEntity, int refEntityID) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            _refEntity = refEntity;
            _refEntityID = refEntityID;
            Initialize(context.CurrentPage);
            sortTarget = "Projects";
            sortTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProjectsSortCreationDate, "CreationDate"},
                {jalmerexRES.ProjectsSortChangeDate, "ChangeDate"},
                {jalmerexRES.ProjectsSortStartDate, "StartDate"},
                {jalmerexRES.ProjectsSortAddress, "AddressMatchCode"}
            };
            filterTarget = "Projects";
            // Keys map localized labels to filter key strings. SetFilterSortColor later receives
            // the filter and order that the result reports as currently set.
            filterTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProjectsFilterMyProjects, "MyProjects"},
                {jalmerexRES.ProjectsFilterMyOpenProjects, "MyOpenProjects"},
                {jalmerexRES.ProjectsFilterAllProjects, "AllProjects"},
                {jalmerexRES.ProjectsFilterOpenProjects, "OpenProjects"},
                {jalmerexRES.ProjectsFilterClosedProjects, "ClosedProjects"},
                {jalmerexRES.ProjectsFilterRadius10, "Radius10"},
                {jalmerexRES.ProjectsFilterRadius30, "Radius30"},
                {jalmerexRES.ProjectsFilterRadius50, "Radius50"}
            };
        }

        public ProjectList Projects
        {
            get => _projects;
            set => SetValue(ref _projects, value);
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // No load happens while the base class's init flag is set; otherwise every appearance
            // reloads from page 1.
            if (init)
            {
                return;
            }

            await LoadSearchData();
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        private async Task SendPictures()
        {
            // While pictures are sent, the busy flag also blocks list loads, since LoadData checks
            // it.
            IsProgressActive = true;
            var mediaFunctions = new MediaFunctions();
            await mediaFunctions.SendPictures(WebServiceClient, Context.CurrentPage, "Projects");
            IsProgressActive = false;
        }

        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // Exact type check: only ProjectVO items open a page, and any other type,
                // including a subclass, is ignored. A null item throws, and the error is shown.
                if (o.GetType() == typeof(ProjectVO))
                {
                    await Context.Navigation.PushAsync(new ProjectPage((ProjectVO)o, this.App.Settings.HasModule("Support")), true);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive)
            {
                return;
            }

            IsProgressActive = true;

            try
            {
                // With no connection nothing is requested and no message is shown, so the list
                // stays as it was.
                if (CommonFunctions.IsInternetConnected())
                {
                    var result = await WebServiceClient.ExecuteRequestForResult<ProjectList>(
                        WebServiceRequest.GetProjects(SearchText, _refEntity, _refEntityID,
                            currentPage));

                    if (result.ResultCode != 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }
                    // A list with RecordCount 0, as LoadSearchData leaves it, is replaced by one
                    // carrying the server's RecordCount; otherwise the page is appended. Example:
                    // page 1 with RecordCount 120 creates the list, and page 2 then adds to it.
                    if (Projects.RecordCount==0 ) Projects = new ProjectList() {RecordCount=result.RecordCount};
                    foreach (var model in result.ServiceMessage)
                    {
                        Projects.Add(model);
                    }
                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive)
            {
                return;
            }

            // Example: with 20 items on page 1, page 2 is requested; if the count stays at 20, the
            // counter goes back to 1.
            int loaded = Projects.Count;
            currentPage++;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (Projects.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive)
            {
                return;
            }

            currentPage = 1;
            // The new empty list drops items from earlier pages before the first page arrives.
            Projects = new ProjectList();
            await LoadData();
        }
    }
}
