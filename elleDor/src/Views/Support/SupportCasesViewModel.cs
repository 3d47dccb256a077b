/*
 * Lists support cases, optionally limited to a referencing entity given to the constructor, and
 * creates new ones. LoadSearchData starts again at page 1 with an empty list, LoadMoreData
 * advances currentPage, and both go through LoadData, which appends results. All three return at
 * once while IsProgressActive is set, so loads do not overlap. NewSupportCase creates a case on
 * the server for an address or a device and opens its detail page. Without an address it calls
 * GetEntityValue, and a later appearance that carries an AddressVO creates the case for that
 * address.
 */
using elleDor.Services.VO.Support;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Support;
using elleDor.Services.VO.Tools.Addresses;
using elleDor.UX.Support;
using Infrastructure;
using System.Threading.Tasks;
using elleDor.Interfaces;
using elleDor.Resources;
using Xamarin.Forms;

namespace elleDor.Views.Support
{
    public class SupportCasesViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Not readonly: CurrentPageOnAppearing sets it to the selected address ID for one creation
        /// and then back to 0.
        /// </summary>
        private int _refEntityID;
        /// <summary>
        /// NewSupportCase handles "Addresses", "esbDevices" and the empty string; any other value
        /// creates nothing.
        /// </summary>
        private readonly string _refEntity = string.Empty;
        private readonly bool _devManag;
        private SupportCaseList _cases;

        #endregion

        #region Properties

        public SupportCaseList SupportCases
        {
            get { return _cases; }
            set { SetValue(ref _cases, value); }
        }

        public ICommand NewSupportCaseCommand { get; }

        #endregion

        public SupportCasesViewModel(IApp app, IPageInteractionContext context, string refEntity, int refEntityID) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);
            NewSupportCaseCommand = new AsyncCommand(NewSupportCase);

            _devManag = this.App.Settings.HasModule("DevManag");
            _refEntity = refEntity;
            _refEntityID = refEntityID;

            Initialize(context.CurrentPage);

            sortTarget = "SupportCases";
            // The last-but-one entry combines two keys: priority descending, then due date.
            sortTypes = new()
            {
                { jalmerexRES.SupportCasesSortCreationDate, "CreationDate" },
                { jalmerexRES.SupportCasesSortChangeDate, "ChangeDate" },
                { jalmerexRES.SupportCasesSortDueDate, "DueDate" },
                { jalmerexRES.SupportCasesSortPrioDue, "CasePriority DESC, DueDate" },
                { jalmerexRES.SupportCasesSortAddressMatchCode, "AddressMatchCode" }
            };
            filterTarget = "SupportCases";
            filterTypes = new()
            {
                { jalmerexRES.SupportCasesFilterMyCases, "MyCases" },
                { jalmerexRES.SupportCasesFilterMyOpenCases, "MyOpenCases" },
                { jalmerexRES.SupportCasesFilterAllCases, "AllCases" },
                { jalmerexRES.SupportCasesFilterOpenCases, "OpenCases" },
                { jalmerexRES.SupportCasesFilterClosedCases, "ClosedCases" },
                { jalmerexRES.SupportCasesFilterRadius10, "Radius10" },
                { jalmerexRES.SupportCasesFilterRadius30, "Radius30" },
                { jalmerexRES.SupportCasesFilterRadius50, "Radius50" },
            };           
        }

        /// <summary>
        /// An AddressVO in PageVO is cleared before the case is created, so returning from the
        /// detail page does not create a second case; loadOnce is reset after the ID returns to 0.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
            if (Context.CurrentPage.PageVO is AddressVO)
            {
                _refEntityID = ((AddressVO)Context.CurrentPage.PageVO).AddressID;
                Context.CurrentPage.PageVO = null;
                await NewSupportCase();
                _refEntityID = 0;
                loadOnce = false;
            }
            else
            {
                // Once init is set, appearing again keeps the loaded list instead of searching
                // again.
                if (init) { return; }
                await LoadSearchData();
            }
        }

        #region Command-Methods

        /// <summary>
        /// Any sort change restarts the search from page 1 with an empty list.
        /// </summary>
        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            await LoadSearchData();
        }

        private async Task SendPictures()
        {
            IsProgressActive = true;

            elleDor.Classes.Tools.MediaFunctions clsFunctions = new();
            await clsFunctions.SendPictures(WebServiceClient, Context.CurrentPage, "SupportCases", 0);

            IsProgressActive = false;
        }

        /// <summary>
        /// Compares the exact type, so a subclass of SupportCaseVO opens nothing; a null argument
        /// throws and ends in the error message.
        /// </summary>
        public override async Task OnOpenDetailPage(object scase)
        {
            try
            {
                if (scase.GetType() == typeof(SupportCaseVO))
                {
                    await Context.Navigation.PushAsync(new SupportCasePage((SupportCaseVO)scase, App.Settings.HasModule("DevManag")));
                }
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage(error.Message);
            }
        }

        public async Task NewSupportCase()
        {
            try
            {
                switch (_refEntity)
                {
                    case "Addresses":
                    case "esbDevices":
                    case "":
                        SupportCaseVO vo = new();
                        switch (_refEntity)
                        {
                            case "Addresses":     
                                vo.AddressID = _refEntityID;
                                break;
                            case "esbDevices":
                                vo.DeviceID = _refEntityID;
                                break;
                            // With no reference entity and no address yet, the address lookup runs
                            // and the method returns without creating a case.
                            case "":
                                vo.AddressID = _refEntityID;
                                if (vo.AddressID == 0)
                                {
                                    AddressVO _address = new AddressVO();
                                    await GetEntityValue("Addresses", "txtAddresses", _address);
                                    return;
                                }
                                break;
                        }
                        // ID 0 in SetSupportCase makes this a creation; the returned value is read
                        // as the new case ID.
                        ServiceResult<IntegerResult> result = await WebServiceClient.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetSupportCase(0, vo.ToString(true)));
                        
                        int caseid = DataTypeFunctions.CInt(result.ReturnValue);
                        // An error is thrown only when there is a nonzero code and no ID:
                        // ResultCode 1 with ReturnValue 42 still loads and opens case 42.
                        if (result.ResultCode != 0 && caseid == 0) { throw new System.Exception(result.ErrorMessage); }
                        if (caseid > 0)
                        {
                            ServiceResult<SupportCaseList> cases = await WebServiceClient.ExecuteRequestForResult<SupportCaseList>(WebServiceRequest.GetSupportCase(caseid));
                            if (cases.ResultCode != 0) { throw new System.Exception(cases.ErrorMessage); }

                            // One detail page is pushed for each case the lookup returns.
                            foreach (SupportCaseVO tmpvo in cases.ServiceMessage)
                            {
                                await OnOpenDetailPage(tmpvo);
                            }
                        }
                        break;
                    default:
                        await _CommonFunctions.ShowInfoMessage("noch nicht implementiert!");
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
        /// Appends one page of results; SupportCases must already be non-null, which LoadSearchData
        /// ensures before the first call.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            if (IsProgressActive) { return; }            
            IsProgressActive = true;

            try
            {
                if (elleDor.Classes.Tools.CommonFunctions.IsInternetConnected())
                {
                    ServiceResult<SupportCaseList> result = 
                        await WebServiceClient.ExecuteRequestForResult<SupportCaseList>(WebServiceRequest.GetSupportCases(SearchText, _refEntity, _refEntityID, currentPage));                    
                    if (result.ResultCode != 0) { throw new System.Exception(result.ErrorMessage); }

                    // When the list still has a RecordCount of 0 it is replaced by a new list that
                    // carries the server's total; later pages are appended to it.
                    if (SupportCases.RecordCount == 0)
                    {
                        SupportCases = new SupportCaseList() {RecordCount = result.RecordCount};
                    }
                    foreach (SupportCaseVO vo in result.ServiceMessage)
                    {
                        SupportCases.Add(vo);
                    }
                    // Marks the filter and sort the server reports as currently active.
                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
                }
            }
            catch (System.Exception error)
            {
                await _CommonFunctions.ShowErrorMessage(error.Message);
            }

            // Set even after an error or without a connection, and the progress flag is always
            // cleared.
            loadOnce = true;
            IsProgressActive = false;
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) { return; }

            // The count before loading shows whether anything was appended: 20 cases on page 2
            // that stay 20 after the load send currentPage back to 1.
            int loaded = SupportCases.Count;
            currentPage += 1;
            await LoadData();
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (SupportCases.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) { return; }

            // Resets paging and the list before loading, so LoadData takes the first-page path and
            // replaces the list.
            currentPage = 1;
            SupportCases = new SupportCaseList();
            await LoadData();
        }

        #endregion
    }
}
