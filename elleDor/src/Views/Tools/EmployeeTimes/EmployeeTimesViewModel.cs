/*
 * Lists employee time bookings with paging, sorting, filtering and stopwatch start and stop,
 * either for one entity or with no entity when EntityName is empty or EntityDataID is not
 * positive. LoadSearchData resets to page one and LoadMoreData asks for the next page. Both go
 * through LoadData, which appends the page, keeps the selected booking by its ID and recomputes
 * the buttons. Start, stop and delete each reload from page one afterwards, while add and open
 * push the single-booking editor. IsProgressActive is the busy flag that drops overlapping loads.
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
using System.Collections.Generic;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Tools;
using elleDor.Interfaces;

namespace elleDor.Views.Tools.EmployeeTimes
{
    public class EmployeeTimesViewModel : BaseViewModel
    {
        #region Properties

        private EmployeeTimesList _emptimes;

        public EmployeeTimesList EmployeeTimes
        {
            get => _emptimes;
            set => SetValue(ref _emptimes, value);
        }

        /// <summary>
        /// The selected booking. LoadData replaces it with the matching instance from the newest
        /// page, so values such as StopWatchActive come from the latest load.
        /// </summary>
        public EmployeeTimeVO _emp { get; set; }
        /// <summary>
        /// Screen-wide read-only flag, passed on to the editor when a booking is opened.
        /// </summary>
        readonly bool _readOnly;

        public string EntityName { get; set; }
        public int EntityDataID { get; set; }

        bool hasentity = false;

        #endregion

        #region Commands

        public ICommand StartEmployeeTimeCommand { get; }
        public ICommand StopEmployeeTimeCommand { get; }
        public ICommand DeleteEmployeeTimeCommand { get; }
        public ICommand AddEmployeeTimeCommand { get; }
        public ICommand OpenEmployeeTimeCommand { get; }

        #endregion

        #region Constructor

        public EmployeeTimesViewModel(IApp app, IPageInteractionContext context, string entityname, int entitydataid, bool readOnly = false) : base(app,context)
        {
            _readOnly = readOnly;
            this.SearchCommand = new AsyncCommand(LoadSearchData);
            this.StartEmployeeTimeCommand = new AsyncCommand(StartEmployeeTime);
            this.StopEmployeeTimeCommand = new AsyncCommand(StopEmployeeTime);
            this.DeleteEmployeeTimeCommand = new AsyncCommand(DeleteEmployeeTime);
            this.AddEmployeeTimeCommand = new AsyncCommand(AddEmployeeTime);
            this.OpenEmployeeTimeCommand = new AsyncCommand(OpenEmployeeTime);

            EntityName = entityname;
            EntityDataID = entitydataid;
            // An entity counts only when it has a non-empty name and an ID above zero. Without
            // one, Start and Stop work only on the selected booking and Add stays hidden.
            hasentity = !string.IsNullOrEmpty(EntityName) && EntityDataID > 0;

            this.Initialize(context.CurrentPage);

            sortTarget = "EmployeeTimes";

            sortTypes = new Dictionary<string, string>
            {
                { jalmerexRES.EmployeeTimesSortDate, "Date" },
                { jalmerexRES.EmployeeTimesSortEmployee, "EmployeeName" }
            };

            filterTarget = "EmployeeTimes";

            // Each localized label maps to the period key used to filter the bookings.
            filterTypes = new Dictionary<string, string>
            {
                { jalmerexRES.EmployeeTimesFilterAllBookings, "AllBookings" },
                { jalmerexRES.EmployeeTimesFilterThisWeek, "ThisWeek" },
                { jalmerexRES.EmployeeTimesFilterLastWeek, "LastWeek" },
                { jalmerexRES.EmployeeTimesFilterLast2Weeks, "Last2Weeks" },
                { jalmerexRES.EmployeeTimesFilterLast3Weeks, "Last3Weeks" },
                { jalmerexRES.EmployeeTimesFilterLast4Weeks, "Last4Weeks" },
                { jalmerexRES.EmployeeTimesFilterThisMonth, "ThisMonth" },
                { jalmerexRES.EmployeeTimesFilterLastMonth, "LastMonth" }
            };
        }

        #endregion

        #region Methods

        public async Task LoadData(bool forceReload = false)
        {
            // forceReload is not consulted here, so every call made while busy returns at once.
            if (IsProgressActive) return;
            IsProgressActive = true;

            var lst = Context.CurrentPage.FindByName<CollectionView>("lstEmployeeTimes");

            try
            {
                if (CommonFunctions.IsInternetConnected() == true)
                {
                    var result = await WebServiceClient.ExecuteRequestForResult<EmployeeTimesList>(elleDor.Services.WebServiceRequest.GetEntityEmployeeTimes(EntityName, EntityDataID, SearchText, currentPage));
                    if (result.ResultCode != 0) throw new Exception(result.ErrorMessage);

                    SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);

                    // A list with RecordCount 0 is replaced by one carrying the server total, and
                    // later pages are appended to it.
                    if (EmployeeTimes.RecordCount == 0)
                        this.EmployeeTimes = new EmployeeTimesList { RecordCount = result.RecordCount };

                    foreach (var item in result.ServiceMessage)
                    {
                        this.EmployeeTimes.Add(item);

                        // Matching by EmployeeTimeID keeps the selection across reloads. For
                        // example, after Start the refreshed booking with StopWatchActive true
                        // becomes _emp and is selected again in the list.
                        if (_emp != null && item.EmployeeTimeID == _emp.EmployeeTimeID)
                        {
                            _emp = item;
                            lst.SelectedItem = _emp;
                        }
                    }
                }

                // Also runs when there is no connection, so the buttons follow the current
                // selection after each load attempt that does not throw.
                RefreshButtonState();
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
            // Once init is set, appearing no longer reloads. Until then every appearance starts a
            // fresh search from page one, which picks up changes saved in the editor page.
            if (init) return;

            await this.LoadSearchData();
        }

        public async override Task OnViewModelSortedChanged(string propertyName = null)
        {
            await this.LoadSearchData();
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive) return;

            int loaded = EmployeeTimes.Count;
            currentPage += 1;
            await LoadData(false);
            // Nothing added means the load failed or had no connection; that page is asked for again.
            if (EmployeeTimes.Count == loaded) currentPage--;
        }

        public async Task LoadSearchData()
        {
            if (IsProgressActive) return;

            currentPage = 1;
            this.EmployeeTimes = new EmployeeTimesList();

            await this.LoadData(false);
        }

        /// <summary>
        /// The selected booking's IsReadOnly adds to the screen-wide read-only flag. Start and
        /// Stop are exclusive and follow StopWatchActive. Delete is enabled only with a writable
        /// selection.
        /// </summary>
        public void RefreshButtonState()
        {
            var page = Context.CurrentPage;

            // IsRBE combines the screen flag with the selected booking's own read-only flag.
            bool IsRBE = _readOnly;
            if (_emp != null) IsRBE = _readOnly || _emp.IsReadOnly;

            var CmdStart = page.FindByName<Button>("cmdStart");
            var CmdStop = page.FindByName<Button>("cmdStop");
            var CmdAdd = page.FindByName<Button>("cmdAdd");
            var CmdEdit = page.FindByName<Button>("cmdEdit");
            var CmdDelete = page.FindByName<Button>("cmdDelete");

            // These are the defaults before the branch below. With no entity and no selection
            // every button is off, and Edit needs a selection.
            CmdStart.IsEnabled = hasentity && !IsRBE;
            CmdStop.IsEnabled = hasentity && !IsRBE;
            CmdAdd.IsVisible = false;
            CmdEdit.IsEnabled = (_emp != null);
            CmdDelete.IsEnabled = false;

            // Example: with an entity, a writable screen and nothing selected, Start is on, Stop
            // is off, Add is visible, and Edit and Delete are off. Selecting a booking whose
            // stopwatch is running turns Start off and turns Stop, Edit and Delete on.
            if ((hasentity && !IsRBE) || (_emp != null && !IsRBE))
            {
                CmdStart.IsEnabled = true;
                CmdStop.IsEnabled = false;
                CmdAdd.IsVisible = hasentity;

                if (_emp != null)
                {
                    CmdStart.IsEnabled = !_emp.StopWatchActive;
                    CmdStop.IsEnabled = _emp.StopWatchActive;
                    CmdEdit.IsEnabled = true;
                    CmdDelete.IsEnabled = true;
                }
            }
            else if (_emp != null && _readOnly)
                CmdEdit.IsEnabled = true;
        }

        public async Task StartEmployeeTime()
        {
            if (hasentity)
            {
                // With an entity and no selection, 0 is sent as the booking ID.
                int mID = 0;
                if (_emp != null) mID = _emp.EmployeeTimeID;
                await EmployeeTimeStopWatch(EntityName, EntityDataID, mID, "", 0);
            }
            else
            {
                // Without an entity a selection is required; Start is enabled in that case only
                // when _emp is set.
                await EmployeeTimeStopWatch(_emp.EmployeeTimeID);
            }

            await this.LoadSearchData();
        }

        async Task StopEmployeeTime()
        {
            if (hasentity)
            {
                // Stop needs a selection in both branches; its button is enabled only when _emp is
                // set and its stopwatch is active.
                await EmployeeTimeStopWatch(EntityName, EntityDataID, _emp.EmployeeTimeID, "", 0);
            }
            else
            {
                await EmployeeTimeStopWatch(_emp.EmployeeTimeID);
            }
            await this.LoadSearchData();
        }

        async Task OpenEmployeeTime()
        {
            var page = Context.CurrentPage;
            var lst = page.FindByName<CollectionView>("lstEmployeeTimes");

            // Opens the list's own SelectedItem rather than _emp, and passes the screen's
            // read-only flag to the editor.
            if ((EmployeeTimeVO)lst.SelectedItem != null)
            {
                var p = new UX.Tools.EmployeeTimePage((EmployeeTimeVO)lst.SelectedItem, _readOnly);
                await Context.Navigation.PushAsync(p);
            }
        }

        async Task AddEmployeeTime()
        {
            var timeFunctions = new TimeFunctions(WebServiceClient, EntityName, EntityDataID);
            // TimeFunctions builds a new booking for this entity. It is opened with readOnly
            // false, and the editor still honours the booking's own IsReadOnly.
            var emp = await timeFunctions.InitEmployeeTime();
            await Context.Navigation.PushAsync(new UX.Tools.EmployeeTimePage(emp, false));
        }

        async Task DeleteEmployeeTime()
        {
                // DoDeleteEmployeeTime is handed to the confirmation dialog as the command for its
                // delete choice.
                await _CommonFunctions.ShowConfirmMessage(jalmerexRES.EmployeeTimesDeleteEmployeeTime, jalmerexRES.EmployeeTimesDeleteEmployeeTimeTitle,0,new AsyncCommand(DoDeleteEmployeeTime), null, jalmerexRES.Delete);
        }

        async Task DoDeleteEmployeeTime()
        {
            // Deletes the selected booking by its ID, then reloads the list from page one.
            await EmployeeTimeDelete(_emp.EmployeeTimeID);
            await this.LoadSearchData();
        }

        #endregion
    }
}
