/*
 * Backs the base-data page of one project: taking a photo, the documents page, map navigation to
 * the project address, memo editing and an action menu. The menu offers TakeOnMe and NewTask, plus
 * PrintLabel when the Label module is present. The chosen key arrives in OnViewModelActionChanged
 * and is dispatched by its string. Nothing is loaded here; the page works on the ProjectVO passed
 * in, and RefreshButtonState sets the location and memo buttons from it on every appearance and
 * after memo edits.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using elleDor.Services.VO.Projects;
using elleDor.Interfaces;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;
using elleDor.Classes.Tools;
using Infrastructure;
using elleDor.Resources;
using elleDor.UX.Projects;
using elleDor.Services;
using elleDor.Services.VO.Tools;
using Map = Xamarin.Essentials.Map;
using Command = Xamarin.Forms.Command;
using AsyncCommand = Infrastructure.AsyncCommand;
using elleDor.UX.Tools.Documents;

namespace elleDor.Views.Projects
{
    public class ProjectBaseDataViewModel : BaseViewModel
    {
        public ProjectVO _project { get; }

        public ICommand ProjectLocationCommand { get; }

        public ICommand OpenDocumentsCommand { get; }

        public ProjectBaseDataViewModel(Interfaces.IApp app, Infrastructure.IPageInteractionContext context,
            ProjectVO project) : base(app, context)
        {
            _project = project;
            // The web service client is taken from the app's service container in the constructor,
            // before any command can use it.
            WebServiceClient = this.App.Services.GetService<IWebServiceClient>();
            TakePhotoCommand = new AsyncCommand(TakePhoto);
            OpenDocumentsCommand = new AsyncCommand(OpenDocuments);
            ProjectLocationCommand = new Command(ExternalNavigateToHandler);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);
            Initialize(context.CurrentPage);
            actionTitle = jalmerexRES.ProjectsActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "ProjectOptions";
            // Keys map localized labels to the action strings handled by OnViewModelActionChanged.
            // They are added in this order: TakeOnMe, then PrintLabel only with the Label module,
            // then NewTask.
            actionTypes = new Dictionary<string, string>();
            actionTypes.Add(jalmerexRES.ProjectsActionTakeOnMe, "TakeOnMe");
            if (HasModule("Label"))
            {
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            }
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
            
        }

        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                // Unknown keys fall to default and do nothing. Any exception from an action is
                // caught below and shown as an error message.
                switch (properyName)
                {
                    case "TakeOnMe":
                        await TakeOnMe();
                        break;
                    case "PrintLabel":
                        await PrintEntityLabel("Projects", _project.ProjectID, _project.ProjectNumber);
                        break;
                    case "NewTask":
                        {
                            // Creates a task linked to this project. A null result means nothing
                            // was created, and then no task is opened.
                            var task = await _TaskFunctions.TaskCreate("","Projects",_project.ProjectID);
                            if (task != null)
                            {
                                await _TaskFunctions.OpenTask(task);
                            }
                            
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }
        }

        private async Task TakePhoto()
        {
            // A project with ID 0 is skipped, because the photo is tied to the project ID.
            if (_project.ProjectID == 0)
            {
                return;
            }
            IsProgressActive = true;
            var mediaFunctions = new MediaFunctions();
            await mediaFunctions.TakePhoto("Projects", _project.ProjectID.ToString());
            IsProgressActive = false;
        }
        
        private async Task EditMemoText()
        {
            var project = _project;
            // The edited text is written back to the project, and the memo button is refreshed
            // from it.
            var val = await EditMemoText("Projects", _project.ProjectID, _project.MemoText);
            project.MemoText = val;
            RefreshButtonState();
        }

        private async Task TakeOnMe()
        {
            if (_project.ProjectID == 0)
            {
                return;
            }

            // The request is sent only through DoTakeOnMe, which is passed to the confirmation
            // dialog as its command.
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.ProjectsTakeOnMe, jalmerexRES.ProjectsTakeOnMeTitle, 0,
                new AsyncCommand(DoTakeOnMe));
        }

        private async Task DoTakeOnMe()
        {
            try
            {
                if (_project.ProjectID == 0)
                {
                    return;
                }
                IsProgressActive = true;
                var result = await WebServiceClient.ExecuteRequestForResult<elleDor.Services.Results.StringResult>(
                    WebServiceRequest.SetProjectToMe(_project.ProjectID));

                // Any nonzero ResultCode becomes an error shown with the save-error prefix.
                // Success shows nothing and reloads nothing.
                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ErrorWhileSavingData + ": " + ex.Message);
                IsProgressActive = false;
            }
        }

        /// <summary>
        /// Declared async void because Command takes a synchronous action. Since nothing awaits it,
        /// all errors are caught inside.
        /// </summary>
        private async void ExternalNavigateToHandler()
        {
            try
            {
                CommonFunctions.Vibrate();
                // A latitude plus longitude of 0, as when both are 0, counts as no coordinates and
                // shows an error instead of opening the map.
                if (_project.ProjectAddressMapLat + _project.ProjectAddressMapLng == 0)
                {
                    throw new Exception(jalmerexRES.ProjectsNoAddressCoordinates);
                }

                // The map place is labelled "number - match code" of the project.
                var options = new MapLaunchOptions
                {
                    Name = _project.ProjectNumber + " - " + _project.ProjectMatchCode
                };

                // The coordinates are cast to double, the type Map.OpenAsync takes.
                await Map.OpenAsync((double)_project.ProjectAddressMapLat, (double)_project.ProjectAddressMapLng,
                    options);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }
        
        private async Task OpenDocuments()
        {
            await Context.Navigation.PushAsync(new EntityDocuments("Projects",_project.ProjectID));
        }

        protected override void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Nothing is loaded on appearance; only the button states are refreshed.
            RefreshButtonState();
        }

        private void RefreshButtonState()
        {
            ((Button)Context.CurrentPage.FindByName("cmdProjectLocation")).IsEnabled = _project.ProjectAddressMapLat + _project.ProjectAddressMapLng != 0;
            FrontendFunctions.SetMemoButton(((Button)Context.CurrentPage.FindByName("cmdMemo")),_project.MemoText);
        }
    }
}
