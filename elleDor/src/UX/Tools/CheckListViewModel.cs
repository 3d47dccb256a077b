/*
 * Drives a checklist page for one entity record. It fetches checklists, their steps and step
 * positions from the web service and puts them into the page's controls named cboCheckLists,
 * cboCheckListSteps and lstCheckListStepPos. The selected checklist is never stored; it is read
 * from the picker on each access, so the page must contain controls with those names.
 * SetStepPosData writes one position's value to the service, copies the returned value back and
 * reloads positions when needed. The options menu built in OnViewModelActionBefore is routed
 * through DoOptionCheckList to close, reopen, delete, header/footer text and new-task actions, and
 * RefreshButtonState keeps the position buttons in line with selection, completion and read-only
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO;
using elleDor.Services.VO.Tools;
using elleDor.Views;
using Xamarin.Forms;
using elleDor.Resources;

namespace elleDor.UX.Tools;

public class CheckListViewModel : BaseViewModel
{
    private readonly string _entityName;
    /// <summary>
    /// Set only by the entity-name switch in the constructor; a name the switch does not list
    /// leaves it at 0, and that 0 is sent to GetCheckLists.
    /// </summary>
    private readonly int _entityID;
    private readonly int _entityDataID;
    /// <summary>
    /// When true, the options menu offers only NewTask and the position buttons stay disabled while
    /// a checklist is selected.
    /// </summary>
    private readonly bool _readOnly;

    /// <summary>
    /// Holds the last loaded list, which is also used directly as the picker's ItemsSource.
    /// </summary>
    public CheckListList CheckLists;
    public CheckListStepList CheckListSteps;

    /// <summary>
    /// Backing field raised through SetValue; LoadData fills the list view by assigning its
    /// ItemsSource, not through this property.
    /// </summary>
    private List<CheckListStepPosVO> _checkStepPos;
    public List<CheckListStepPosVO> CheckListStepPos
    {
        get => _checkStepPos;
        set => SetValue(ref _checkStepPos, value, nameof(CheckListStepPos));
    }

    /// <summary>
    /// Reentrancy flag for SetStepPosData: a call that arrives while one is running returns true
    /// without saving. Both the success and the catch path reset it.
    /// </summary>
    private bool currentAction;

    public IWebServiceClient _webServiceClient;
    /// <summary>
    /// Returns 0 when no checklist is selected, and that 0 is what the close, reopen and delete
    /// requests then receive.
    /// </summary>
    private int CurrentCheckListID
    {
        get {
            if (CurrentCheckList == null)
                return 0;

            return CurrentCheckList.CheckListID;
        }
    }

    /// <summary>
    /// Looks up the picker by name on every access, so each read reflects the user's current
    /// selection, and two reads separated by an await can return different checklists.
    /// </summary>
    private CheckListVO CurrentCheckList
    {
        get
        {
            CheckListVO checkList = (CheckListVO)((Picker)Context.CurrentPage.FindByName<Picker>("cboCheckLists")).SelectedItem;

            if (checkList == null) 
                return null;

            return checkList;
        }
    }
    /// <summary>
    /// Public setter is the only way this is filled here; every command handler returns early while
    /// it is null.
    /// </summary>
    public CheckListStepPosVO CurrentSelectedStepPos { get; set; }


    public ICommand InfoCommand { get; }
    public ICommand StartEmployeeTimeCommand { get; }
    public ICommand StopEmployeeTimeCommand { get; }
    public ICommand AddNewChecklistCommand { get; }
    public ICommand OptionChecklistCommand { get; }

    /// <summary>
    /// entityName defaults to an empty string, which matches no case in the switch below, so
    /// _entityID stays 0.
    /// </summary>
    public CheckListViewModel(IApp app, IPageInteractionContext context, string entityName = "", int entityDataID = 0, bool readOnly = false)
        : base(app, context)
    {
        _entityName = entityName;
        _entityDataID = entityDataID;
        _readOnly = readOnly;

        // Matching ignores case, for example "Projects" becomes "projects" and sets 6100; any
        // unlisted name leaves the field unset.
        switch (_entityName.ToLower())
        {
            case "supportcases":
                _entityID = 7600;
                break;
            case "projects":
                _entityID = 6100;
                break;
            case "ppsorders":
                _entityID = 11000;
                break;
            case "esbqaorders":
                _entityID = 70800;
                break;

        }

        TakePhotoCommand = new AsyncCommand(TakePhoto);
        StartEmployeeTimeCommand = new AsyncCommand(StartEmployeeTime);
        StopEmployeeTimeCommand = new AsyncCommand(StopEmployeeTime);
        EditMemoTextCommand = new AsyncCommand(EditCheckListStepPosMemoText);
        AddNewChecklistCommand = new AsyncCommand(AddNewCheckList);
        InfoCommand = new AsyncCommand(ShowInfoText);
        Initialize(context.CurrentPage);
    }

    /// <summary>
    /// Only the first appearance loads checklists; later appearances just refresh the buttons. init
    /// is set after the load has finished, so an appearance that fires during that first load loads
    /// again.
    /// </summary>
    protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
    {
        if (init)
        {
            RefreshButtonState();
            return;
        }

        await LoadData(0, true);
        init = true;
    }

    /// <summary>
    /// Builds the menu as display text mapped to an action code, some codes carrying a suffix after
    /// a semicolon. With no checklist selected the dictionary stays empty; Dictionary.Add throws if
    /// two labels, such as header and footer descriptions, are equal.
    /// </summary>
    public override void OnViewModelActionBefore()
    {
        actionTitle = jalmerexRES.CheckList;
        actionTitleMessage = jalmerexRES.ContextChooseOption;
        actionTarget = "CheckListOptions";

        actionTypes = new Dictionary<string, string>();

        var currentCheckList = CurrentCheckList;

        if (currentCheckList != null)
        {
            string closeCheckList = jalmerexRES.CheckListClose;

            if (!_readOnly)
            {
                // A completed checklist keeps the same CloseCheckList code with a reopen label,
                // because CloseCheckList itself checks IsCompleted.
                if (currentCheckList.IsCompleted) 
                    closeCheckList = jalmerexRES.CheckListReOpen;

                if (currentCheckList.UseHeaderText)
                    actionTypes.Add(currentCheckList.HeaderTextDesc, "HeaderText");

                if (currentCheckList.UseFooterText)
                    actionTypes.Add(currentCheckList.FooterTextDesc, "FooterText");

                actionTypes.Add(closeCheckList, "CloseCheckList;blue");

                actionTypes.Add(jalmerexRES.Delete, "DeleteCheckList;red");
            }
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }
    }

    /// <summary>
    /// The property name carries the chosen action code; any exception from the action is shown as
    /// a plain error message instead of escaping.
    /// </summary>
    public override async Task OnViewModelActionChanged(string properyName = null)
    {
        try
        {
            await DoOptionCheckList(properyName);
        }
        catch (Exception ex)
        {
            await _CommonFunctions.ShowErrorMessage(ex.Message);
        }

    }

    /// <summary>
    /// Each flag enables one load stage, run in order: checklists, then steps of the selected
    /// checklist, then positions for the step ID passed in selectedItem. For example LoadData(0,
    /// true, true) after a close reloads checklists and steps and clears the position list. A
    /// non-zero ResultCode throws and is shown with a loading-error prefix; when offline nothing is
    /// fetched but the buttons are still refreshed.
    /// </summary>
    public async Task LoadData(int selectedItem = 0, bool getCheckLists = true, bool getCheckListSteps = false, bool getCheckListStepPos = false)
    {
        IsProgressActive = true;

        try
        {
            if (CommonFunctions.IsInternetConnected())
            {
                // FindByName returns null when the page has no control of that name.
                var cboCheckLists = (Picker)Context.CurrentPage.FindByName<Picker>("cboCheckLists");
                var cboCheckListSteps = (Picker)Context.CurrentPage.FindByName<Picker>("cboCheckListSteps");
                var lstCheckListStepPos = (CollectionView)Context.CurrentPage.FindByName<CollectionView>("lstCheckListStepPos");

                if (getCheckLists)
                {
                    var result = await WebServiceClient.ExecuteRequestForResult<CheckListList>(WebServiceRequest.GetCheckLists(_entityID, _entityDataID));

                    if (result.ResultCode != 0)
                        throw new Exception(result.ErrorMessage);

                    CheckLists = result.ServiceMessage;

                    cboCheckLists.ItemsSource = CheckLists;

                    // The first checklist is selected only when nothing is selected yet, so a
                    // reload keeps the user's selection.
                    if (cboCheckLists.ItemsSource.Count > 0 && cboCheckLists.SelectedItem == null)
                    {
                        cboCheckLists.SelectedItem = cboCheckLists.ItemsSource[0];
                    }

                    // Clears positions so those of a previously shown checklist do not remain
                    // after the checklists change.
                    lstCheckListStepPos.ItemsSource = new CheckListStepPosList();

                }

                if (getCheckListSteps)
                {
                    var checkList = (CheckListVO)cboCheckLists.SelectedItem;

                    if (checkList == null)
                        cboCheckListSteps.ItemsSource = null;
                    else
                    {
                        var result = await WebServiceClient.ExecuteRequestForResult<CheckListStepList>(WebServiceRequest.GetCheckListSteps(checkList.CheckListID));

                        if (result.ResultCode != 0)
                            throw new Exception(result.ErrorMessage);

                        CheckListSteps = result.ServiceMessage;

                        cboCheckListSteps.ItemsSource = CheckListSteps;

                        if (cboCheckListSteps.ItemsSource.Count > 0 && cboCheckListSteps.SelectedItem == null)
                        {
                            cboCheckListSteps.SelectedItem = cboCheckListSteps.ItemsSource[0];
                        }
                    }

                    // Positions are cleared here too, whether or not a checklist was selected.
                    lstCheckListStepPos.ItemsSource = new CheckListStepPosList();
                }

                if (getCheckListStepPos)
                {
                    var checkList = (CheckListVO)cboCheckLists.SelectedItem;

                    // The checklist is taken from the picker and its ID is paired with the step ID
                    // from selectedItem; the step-position load itself sets no selection.
                    var result = await WebServiceClient.ExecuteRequestForResult<CheckListStepPosList>(WebServiceRequest.GetCheckListStepPos(checkList.CheckListID, selectedItem));

                    if (result.ResultCode != 0)
                        throw new Exception(result.ErrorMessage);

                    lstCheckListStepPos.ItemsSource = result.ServiceMessage;
                }
            }
            RefreshButtonState();
        }
        catch (Exception ex)
        {
            await _CommonFunctions.ShowErrorMessage(jalmerexRES.CheckListErrorLoadingData + ": " + ex.Message);
        }

        IsProgressActive = false;
    }

    /// <summary>
    /// Saves the value of CurrentSelectedStepPos from the control in sender and returns true on
    /// success or when skipped by the reentrancy flag, false after an error was shown. isValue2
    /// selects which of the two position values is written and updated.
    /// </summary>
    public async Task<bool> SetStepPosData(object sender, EventArgs e, bool isValue2 = false)
    {
        try
        {
            if (currentAction) 
                return true;
            currentAction = true;

            bool doLoadDataAfterwards = false;
            string newValue = string.Empty;
            ServiceResult<StringResult> result = null;

            switch (CurrentSelectedStepPos.StepPosType)
            {
                // Types 0 and 1 read text from an Entry. Type 1 reloads only when both the new
                // text and the existing StepPosValue pass IsNNoE, for example a first entry of "5"
                // on an empty value saves without reloading.
                case 0 or 1:
                {
                    if (sender is Entry entry)
                    {
                        newValue = entry.Text;
                    }

                    doLoadDataAfterwards = newValue.IsNNoE();
                    if (CurrentSelectedStepPos.StepPosType == 1)
                        doLoadDataAfterwards = newValue.IsNNoE() && CurrentSelectedStepPos.StepPosValue.IsNNoE();

                    result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetCheckListStepPosValue(CurrentSelectedStepPos.CheckListStepPosID, newValue, isValue2));
                    break;
                }
                // Type 2 sends the checkbox state, stores it on the position, then always reloads,
                // whether the box was checked or cleared.
                case 2:
                {
                    if (sender is CheckBox checkBox)
                    {
                        doLoadDataAfterwards = checkBox.IsChecked;
                    }
                    result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetCheckListStepPosValue(CurrentSelectedStepPos.CheckListStepPosID, doLoadDataAfterwards));

                    CurrentSelectedStepPos.StepPosChecked = doLoadDataAfterwards;
                    doLoadDataAfterwards = true;
                    break;
                }
                // Type 3 sends the picker's selected item as text and always writes the primary
                // value, ignoring isValue2.
                case 3:
                {
                    if (sender is Picker picker)
                    {
                        newValue = picker.SelectedItem.ToString();
                    }

                    doLoadDataAfterwards = newValue.IsNNoE();
                    result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                        WebServiceRequest.SetCheckListStepPosValue(CurrentSelectedStepPos.CheckListStepPosID, newValue, false));
                    break;
                }
            }

            if (result.ResultCode != 0)
                throw new Exception(result.ErrorMessage);

            // The value returned by the service, not the typed one, is stored, and the Entry or
            // Picker below is set to it so the control shows what the server kept.
            if (isValue2)
                CurrentSelectedStepPos.StepPosValue2 = result.ServiceMessage.Value;
            else
                CurrentSelectedStepPos.StepPosValue = result.ServiceMessage.Value;

            if (sender is Entry entryField)
            {
                entryField.Text = result.ServiceMessage.Value;
            }

            if (sender is Picker field2)
            {
                field2.SelectedItem = result.ServiceMessage.Value;
            }

            if (doLoadDataAfterwards)
            {
                // Reloads only the positions of the edited position's step, then marks the edited
                // position as selected again in the list.
                await LoadData(CurrentSelectedStepPos.CheckListStepID, false, false, true);

                var itemList = (CollectionView)Context.CurrentPage.FindByName<CollectionView>("lstCheckListStepPos");
                itemList.UpdateSelectedItems(new List<object>() { CurrentSelectedStepPos });
            }

            currentAction = false;
            return true;
        }
        catch (Exception ex)
        {
            currentAction = false;
            await _CommonFunctions.ShowErrorMessage(ex.Message, jalmerexRES.CheckListsSavingValue, 3000);
        }

        return false;
    }

    /// <summary>
    /// Parses the template string as entries separated by ";", each split on "#-#" into display
    /// text and value, for example "A#-#1;B#-#2" gives {A: 1, B: 2}. A repeated display text makes
    /// Dictionary.Add throw.
    /// </summary>
    private async Task AddNewCheckList1()
    {
        IsProgressActive = true;

        var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
            WebServiceRequest.GetCheckListTemplates(_entityName));

        if (result.ResultCode != 0)
            await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);

        var value = result.ServiceMessage.Value;
        if (!value.IsNoE())
        {
            var checkLists = new Dictionary<string, string>();

            var values = StringFunctions.Split(value, ";");
            if (values.Length > 0)
            {
                foreach (var check in values)
                {
                    var checkInfo = StringFunctions.Split(check, "#-#");
                    checkLists.Add(checkInfo[0], checkInfo[1]);
                }

                await _CommonFunctions.ShowListMessage(jalmerexRES.CheckListTemplates, "", checkLists, new AsyncCommand(DoAddNewCheckList), true);

            }
        }

        IsProgressActive = false;
    }

    /// <summary>
    /// Fetches the template options through GetCheckListPicker and shows them in a picker dialog
    /// whose command is DoAddNewCheckList.
    /// </summary>
    public async Task AddNewCheckList()
    {
        IsProgressActive = true;

        var checkListTemplates = await GetCheckListPicker("CheckListTemplates", 0, _entityName, 0, false, true);

        await _CommonFunctions.ShowInfoWithPicker(jalmerexRES.CheckListTemplates, jalmerexRES.CheckList, 0, new AsyncCommand(DoAddNewCheckList), null, checkListTemplates);

        IsProgressActive = false;
    }

    /// <summary>
    /// A completed checklist is reopened at once without confirmation; an open one is closed only
    /// after the user confirms.
    /// </summary>
    public async Task CloseCheckList()
    {
        if (CurrentCheckList.IsCompleted)
        {
            await DoOpenCheckList();
        }
        else
        {
            await _CommonFunctions.ShowConfirmMessage(jalmerexRES.CheckListDoYouWantToClose,
                jalmerexRES.CheckListCloseTitle, command: new AsyncCommand(DoCloseCheckList));
        }

    }

    /// <summary>
    /// Deletion runs only through the confirmation's command, with the yes button labelled Delete.
    /// </summary>
    public async Task DeleteCheckList()
    {
        await _CommonFunctions.ShowConfirmMessage(jalmerexRES.CheckListDoYouWantToDelete,
            jalmerexRES.CheckListDeleteTitle, command: new AsyncCommand(DoDeleteCheckList), confirmYesMessage: jalmerexRES.Delete);
    }

    /// <summary>
    /// Codes not listed, including "AddNew", do nothing.
    /// </summary>
    private async Task DoOptionCheckList(string selectedOption)
    {
        switch (selectedOption)
        {
            case "CloseCheckList":
                await CloseCheckList();
                break;
            case "DeleteCheckList":
                await DeleteCheckList();
                break;
            case "HeaderText":
                // The checklist object is captured before the await, so the edited text is written
                // to the checklist that was selected when editing began, even if the picker
                // changes meanwhile.
                var checkList = CurrentCheckList;
                selectedOption = await EditMemoText("esbCheckLists", CurrentCheckListID, CurrentCheckList.HeaderText, "HeaderText", CurrentCheckList.HeaderTextDesc);
                checkList.HeaderText = selectedOption;

                break;
            case "FooterText":
                 checkList = CurrentCheckList;
                selectedOption = await EditMemoText("esbCheckLists", CurrentCheckListID, CurrentCheckList.FooterText, "FooterText", CurrentCheckList.FooterTextDesc);
                checkList.FooterText = selectedOption;

                break;
            case "PrintLabel":
                await PrintEntityLabel("esbCheckLists", CurrentCheckList.CheckListID, CurrentCheckList.CheckListNumber, 0);

                break;
            case "NewTask":
                // A null result from TaskCreate means no task was created, so nothing is opened.
                var newTask = await _TaskFunctions.TaskCreate("", "esbCheckLists", CurrentCheckList.CheckListID);

                if (newTask != null)
                    await _TaskFunctions.OpenTask(newTask);

                break;
            case "AddNew":
                break;
        }

    }

    /// <summary>
    /// The chosen template is read from the application property "CheckListTemplates"; if it is
    /// null nothing is sent. Success is judged by an empty ErrorMessage rather than by ResultCode,
    /// and LoadData() then reloads only the checklist stage.
    /// </summary>
    public async Task DoAddNewCheckList(object sender)
    {
        IsProgressActive = true;
        try
        {
            var checkList = (CheckListVO)CommonFunctions.GetApplicationCurrentProperty("CheckListTemplates");

            if (checkList != null)
            {
                DataTypeFunctions.CStr(sender);

                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
                    WebServiceRequest.SetCheckListTemplate(checkList.CheckListID, _entityName, _entityDataID));

                if (!string.IsNullOrEmpty(result.ErrorMessage))
                    throw new Exception(result.ErrorMessage);

                await LoadData();
            }

        }
        catch (Exception ex)
        {
            await _CommonFunctions.ShowErrorMessage(jalmerexRES.CheckListErrorCreatingCheckList + ": " + ex.Message);
        }

        IsProgressActive = false;
    }

    /// <summary>
    /// Sends close=false to reopen the current checklist; on success the reload of checklists and
    /// steps also clears the progress indicator at its end.
    /// </summary>
    public async Task DoOpenCheckList()
    {
        IsProgressActive = true;
        var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
            WebServiceRequest.SetCheckListClose(CurrentCheckListID, false));
        if (result.ResultCode != 0)
            await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
        else
            await LoadData(0, true, true);
    }

    /// <summary>
    /// Same request as reopening with close=true, followed by the same reload on success.
    /// </summary>
    public async Task DoCloseCheckList()
    {
        IsProgressActive = true;
        var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
            WebServiceRequest.SetCheckListClose(CurrentCheckListID, true));
        if (result.ResultCode != 0)
            await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
        else
            await LoadData(0, true, true);
    }

    /// <summary>
    /// Deletes by CurrentCheckListID; on success checklists and steps are reloaded, and the picker
    /// keeps its current selected item, since LoadData only picks the first item when nothing is
    /// selected.
    /// </summary>
    public async Task DoDeleteCheckList()
    {
        IsProgressActive = true;
        var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(
            WebServiceRequest.SetCheckListDelete(CurrentCheckListID));
        if (result.ResultCode != 0)
            await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
        else
            await LoadData(0, true, true);
    }

    /// <summary>
    /// The photo is attached to the selected position, with the parent entity name and record ID
    /// passed as a reference.
    /// </summary>
    private async Task TakePhoto()
    {
        if (CurrentSelectedStepPos == null)
            return;

        var mediaFunctions = new MediaFunctions();
        await mediaFunctions.TakePhoto("esbCheckListStepPos",
            CurrentSelectedStepPos.CheckListStepPosID.ToString(), _entityName, _entityDataID.ToString());
    }

    public async Task StartEmployeeTime()
    {
        if (CurrentSelectedStepPos==null)
            return;

        IsProgressActive = true;

        var timeFunctions = new TimeFunctions(WebServiceClient);

        // The flag is flipped before the request so the service receives the new state;
        // RefreshButtonState then gives cmdStart the StopButton style while it is active.
        CurrentSelectedStepPos.StopWatchActive = !CurrentSelectedStepPos.StopWatchActive;
        await timeFunctions.SetEmployeeTime("esbCheckListStepPos",
            DataTypeFunctions.CStr(CurrentSelectedStepPos.CheckListStepPosID),
            CurrentSelectedStepPos.StopWatchActive, referenceEntityName: _entityName, referenceEntityDataID: _entityDataID);

        RefreshButtonState();

        IsProgressActive = false;
    }

    private async Task StopEmployeeTime()
    {
        if (CurrentSelectedStepPos == null)
            return;

        // Stops timing for the selected position through the base stopwatch helper, with the
        // parent entity as a reference.
        await EmployeeTimeStopWatch("esbCheckListStepPos",  CurrentSelectedStepPos.CheckListStepPosID, 0, _entityName, _entityDataID);
    }

    private async Task EditCheckListStepPosMemoText()
    {
        if (CurrentSelectedStepPos == null)
            return;

        // Captured before the await so the returned memo lands on the position that was selected
        // when editing started.
        var checkListStepPos = CurrentSelectedStepPos;
        var returnMessage = await EditMemoText("esbCheckListStepPos", CurrentSelectedStepPos.CheckListStepPosID, CurrentSelectedStepPos.StepPosValueMemo);
        checkListStepPos.StepPosValueMemo = returnMessage;

        // Refreshing updates the memo button through SetMemoButton to match the new memo text.
        RefreshButtonState();
    }

    private async Task ShowInfoText()
    {
        if (CurrentSelectedStepPos == null)
            return;

        var commonFunctions = new CommonFunctions(Context);

        // One "label: value" line per field; a null value concatenates as an empty string, so its
        // line just ends after the colon.
        await commonFunctions.ShowInfoMessage(jalmerexRES.CheckListValueStandard + ": " + CurrentSelectedStepPos.StepPosValueDefault + "\n" + 
                                              jalmerexRES.CheckListValueMin + ": " + CurrentSelectedStepPos.StepPosValueMin + "\n" + 
                                              jalmerexRES.CheckListValueMax + ": " + CurrentSelectedStepPos.StepPosValueMax + "\n" + 
                                              jalmerexRES.CheckListToleranceMin + ": " + CurrentSelectedStepPos.ToleranceMin + "\n" + 
                                              jalmerexRES.CheckListToleranceMax + ": " + CurrentSelectedStepPos.ToleranceMax + "\n" + 
                                              jalmerexRES.CheckListMessage + ": " + CurrentSelectedStepPos.MemoText,
                                              jalmerexRES.CheckPosInformation);
    }

    /// <summary>
    /// Enables the position buttons only when a position is selected and, when a checklist is
    /// selected, that checklist is neither completed nor read-only. With a position selected but no
    /// checklist, for example, state stays true even when read-only.
    /// </summary>
    public void RefreshButtonState()
    {
        // Buttons State

        var state = CurrentSelectedStepPos != null;
        if (state && CurrentCheckList != null) 
            state = !CurrentCheckList.IsCompleted && !_readOnly;

        ((Button)Context.CurrentPage.FindByName<Button>("cmdStart")).Style = (Style)Application.Current.Resources["StartButton"];

        // The memo button's appearance is updated only for a selected position; with none it keeps
        // its previous look but is still disabled below.
        if (CurrentSelectedStepPos != null)
        {
            FrontendFunctions.SetMemoButton((Button)Context.CurrentPage.FindByName<Button>("cmdMemo"), CurrentSelectedStepPos.StepPosValueMemo);
        }

        ((Button)Context.CurrentPage.FindByName<Button>("cmdStart")).IsEnabled = state;
        ((Button)Context.CurrentPage.FindByName<Button>("cmdPhoto")).IsEnabled = state;
        ((Button)Context.CurrentPage.FindByName<Button>("cmdInfo")).IsEnabled = state;
        ((Button)Context.CurrentPage.FindByName<Button>("cmdMemo")).IsEnabled = state;

        if (CurrentSelectedStepPos == null)
            return;

        if (CurrentSelectedStepPos.StopWatchActive)
        {
            ((Button)Context.CurrentPage.FindByName<Button>("cmdStart")).Style = (Style)Application.Current.Resources["StopButton"];
        }

    }

}
