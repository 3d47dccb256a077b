/*
 * Backs the stock-session list page. It pages stock sessions from the web service into
 * StockSessions, offers sort, filter and action menus, and creates new sessions. LoadSearchData
 * resets to page 1 with an empty list and LoadMoreData advances the page; both feed LoadData,
 * which appends the results. Choosing an action in OnViewModelActionChanged stores its key in
 * sessionOption and opens an entry dialog whose command later calls StockSessionCreate, which
 * reads that key back. IsProgressActive is the busy flag shared by loading and creation.
 */
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.VO.Stock;
using elleDor.Services.VO.Tools;
using elleDor.Services.Results.Stock;
using elleDor.UX.Stock;
using Infrastructure;
using elleDor.Resources;
using elleDor.Classes.Tools;

using Xamarin.Forms;
using System.Collections.Generic;

namespace elleDor.Views.Stock
{
    public class StockSessionsViewModel : BaseViewModel
    {
        private StockSessionList _stockSessions;
        /// <summary>
        /// Key of the last chosen action, set in OnViewModelActionChanged and passed on by
        /// StockSessionCreate; null until an action is chosen.
        /// </summary>
        public string sessionOption = null;

        public StockSessionList StockSessions
        {
            get { return _stockSessions; }

            set
                { SetValue(ref _stockSessions, value); }
        }

        public StockSessionsViewModel(IApp app, IPageInteractionContext context) : base(app, context)
        {
            this.SearchCommand = new AsyncCommand(this.LoadSearchData);
            this.ScanBarCode = new AsyncCommand(this.ScanBarCodeTask);

            Initialize(context.CurrentPage);

			this.WebServiceClient = App.Services.GetService<IWebServiceClient>();

		    this.actionTitle = jalmerexRES.StockSessionsActionTitle;
            this.actionTitleMessage = jalmerexRES.ContextChooseOption;
            this.actionTarget = "StockSessionActions";
            // Each menu entry maps the localized text shown to the key that
            // OnViewModelActionChanged receives; the target-stocks action is added only when
            // HasEdition("WWS8") is true.
            this.actionTypes = new Dictionary<string, string>() { { jalmerexRES.StockSessionActionStockSessionNew, "StockSessionNew" } };
			if (this.HasEdition("WWS8")) { this.actionTypes.Add(jalmerexRES.StockSessionActionStockTargetStocks, "StockTargetStocks"); }

			this.sortTarget = "StockSessions";
			this.sortTypes = new Dictionary<string, string>() { { jalmerexRES.StockSessionSortSessionDesc, "SessionDesc" }, { jalmerexRES.StockSessionSortEditDate, "EditDate" }, { jalmerexRES.StockSessionMovementDate, "MovementDate" } };

			this.filterTarget = "StockSessions";
			this.filterTypes = new Dictionary<string, string>() { { jalmerexRES.StockSessionFilterMyStockSessions, "MyStockSessions" }, { jalmerexRES.StockSessionFilterAllStockSessions, "AllStockSessions" } };
		}

		protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
			// Once init is set, appearing again does not fetch, so the loaded list and its page
			// are kept.
			if (init)
            {
                return;
            }
			await this.LoadSearchData();
        }

		public override async System.Threading.Tasks.Task OnViewModelActionChanged(string properyName = null)
        {
			sessionOption = properyName;

			// Both creation keys open the same description dialog, and only target stocks adds a
			// warehouse picker whose choice is stored under the TargetWarehouse key; any other key
			// does nothing.
			switch (sessionOption)
            {
                case "StockSessionNew":
				case "StockTargetStocks":

                    Picker targetPicker = null;
                    if (sessionOption == "StockTargetStocks") { targetPicker = await GetWarehousePicker("TargetWarehouse", esbPicker: "esbTargetStockWarehouses"); }

					await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.StockSessionSetSessionDesc, jalmerexRES.StockSession, 0, new AsyncCommand(this.StockSessionCreate), null, jalmerexRES.SetDescription, "", targetPicker);

					break;
				default:
					break;
			}

		}

		public override async System.Threading.Tasks.Task OnOpenDetailPage(object o)
        {
			try
            {
                // The type check is exact, so objects of any other type, subclasses of
                // StockSessionVO included, open nothing.
                if (o.GetType() == typeof(StockSessionVO)) { await this.Context.Navigation.PushAsync(new StockSessionPage((StockSessionVO)o), true); }
			}
			catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

		}

		public async System.Threading.Tasks.Task StockSessionCreate()
        {
			// Inputs come from application properties: the entered text under InfoViewEntry and
			// the warehouse under TargetWarehouse, the key given to GetWarehousePicker.
			string sessionDesc = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");

			WarehouseVO iTargetWarehouse = (WarehouseVO)CommonFunctions.GetApplicationCurrentProperty("TargetWarehouse");

			ProgressNotificationText = jalmerexRES.StockSessionBeingProcessing.gsReplace("$1", sessionDesc) + " " + jalmerexRES.PleaseWait;
            IsProgressActive = true;

			try
            {
                // Without an internet connection nothing is created, and the progress flag is
                // cleared on that path.
                if (CommonFunctions.IsInternetConnected())
                {
					StockFunctions stockFunctions = new StockFunctions(this.WebServiceClient, this.Context);

                    // The chosen action key travels with the creation request, and the new session
                    // is opened right after it is created.
                    StockSessionVO stockSession = await stockFunctions.StockSessionCreate(sessionDesc, iTargetWarehouse, sessionOption);
                    await stockFunctions.OpenStockSession(stockSession, null, 3);

					IsProgressActive = false;
				}
				else { IsProgressActive = false; }
			}
			catch (System.Exception ex)
            {
                IsProgressActive = false;
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
		}

		public override async System.Threading.Tasks.Task OnViewModelSortedChanged(string propertyName = null)
        {
			await this.LoadSearchData();
		}

		public async System.Threading.Tasks.Task LoadData(bool forceReload = false)
        {
            // The busy flag keeps loads from overlapping; a call made while one runs returns
            // without fetching.
            if (IsProgressActive) { return; }
            IsProgressActive = true;

			try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    ServiceResult<StockSessionList> result = await this.WebServiceClient.ExecuteRequestForResult<StockSessionList>(WebServiceRequest.GetStockSessions(SearchText, this.currentPage));

                    if (result.ResultCode != 0) { throw new System.Exception(result.ErrorMessage); }
                    // An empty list is replaced by one carrying the server's total count, so the
                    // first page sets RecordCount and later pages only append.
                    if (StockSessions.RecordCount == 0) { StockSessions = new StockSessionList() { RecordCount = result.RecordCount }; }

                    foreach (StockSessionVO t in result.ServiceMessage) { this.StockSessions.Add(t); }
					this.SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
				}
				// The search text is cleared after a load, even without a connection, but an
				// exception skips this line and leaves the text in place.
				SearchText = string.Empty;
			}
			catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
			// These run after success, after no connection and after a handled error alike, so the
			// page does not stay busy.
			loadOnce = true;
            IsProgressActive = false;
		}

		public async System.Threading.Tasks.Task LoadMoreData()
        {
			if (IsProgressActive) { return; }
			// Example: with 20 sessions shown, page 2 is requested, and if the count is still 20
			// afterward, currentPage drops back to 1.
			int loaded = StockSessions.Count;
			currentPage = currentPage + 1;
			await LoadData();
			// Nothing added means the load failed or had no connection; that page is asked for again.
			if (StockSessions.Count == loaded) currentPage--;
		}

		public async System.Threading.Tasks.Task LoadSearchData()
        {
			// The guard comes before the reset, so the shown list is not cleared while a load is
			// running.
			if (IsProgressActive) { return; }
			currentPage = 1;
			StockSessions = new StockSessionList();
			await LoadData();
		}
	}
}
