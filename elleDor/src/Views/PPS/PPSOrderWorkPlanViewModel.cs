/*
 * Loads the work plan rows of one production order from the web service, one page at a time, into
 * a bindable list. LoadSearchData restarts at page one with an empty list, and LoadMoreData moves
 * to the next page. Both then call LoadData, which adds the returned rows to the list.
 * IsProgressActive is shared state: each of these methods returns at once while a load is running,
 * so loads never overlap. The page appearing and a change of sort order both start a fresh search.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.Results.PPS;
using elleDor.Services.VO.PPS;
using System;
using System.Collections.Generic;
using Infrastructure;
using System.Threading.Tasks;
using Xamarin.Forms;
using static elleDor.Services.WebServiceRequest;

namespace elleDor.Views.PPS
{
	public class PPSOrderWorkPlanViewModel : BaseViewModel
	{
		private PPSOrderVO _pps;
		private PPSOrderWorkPlanList _ppsorderworkplan;
		public PPSOrderWorkPlanList PPSOrderWorkPlan
		{
			get => _ppsorderworkplan;
			set => SetValue(ref _ppsorderworkplan, value);
		}

		public PPSOrderWorkPlanViewModel(IApp app, IPageInteractionContext context, PPSOrderVO pps) : base(app, context)
		{
			_pps = pps;

			SearchCommand = new AsyncCommand(LoadSearchData);

			ScanBarCode = new AsyncCommand(ScanBarCodeTask);

			Initialize(context.CurrentPage);

			// sortTarget names the list being sorted, and each localized caption below maps to the
			// PPSOrderWorkPlanVO property it sorts by.
			sortTarget = "PPSOrderWorkPlans";

			sortTypes = new Dictionary<string, string>
			{
				{ jalmerexRES.PPSWorkPlanSortStartDate, nameof(PPSOrderWorkPlanVO.StartDate) },
				{ jalmerexRES.PPSWorkPlanSortEndDate, nameof(PPSOrderWorkPlanVO.EndDate) },
				{ jalmerexRES.PPSWorkPlanSortResource, nameof(PPSOrderWorkPlanVO.ResourceDesc) }
			};
		}
		protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
		{
			if (init) return;

			await LoadSearchData();
		}
		public override async Task OnViewModelSortedChanged(string propertyName = null)
		{
			await LoadSearchData();
		}
		public async Task LoadData(bool forceReload = false)
		{
			if (IsProgressActive) return;

			IsProgressActive = true;

			var cview = Context.CurrentPage.FindByName<CollectionView>("lstPPSOrderWorkPlan");

			try
			{
				// Proceed with our own webservice
				if (CommonFunctions.IsInternetConnected())
				{
					// The request sends the order ID, search text and currentPage, so
					// LoadMoreData asks for the next rows.
					var result = await WebServiceClient.ExecuteRequestForResult<PPSOrderWorkPlanList>(GetPPSOrderWorkPlans(_pps.PPSOrderID, SearchText, currentPage));

					if (result.ResultCode != 0)
						throw new Exception(result.ErrorMessage);

					// A list whose RecordCount is still zero, such as the fresh one from
					// LoadSearchData, is replaced by one that carries the server's total. Later
					// pages keep the same list and only add rows to it.
					if (PPSOrderWorkPlan.RecordCount == 0)
						PPSOrderWorkPlan = new PPSOrderWorkPlanList() { RecordCount = result.RecordCount };

					foreach (PPSOrderWorkPlanVO ppspos in result.ServiceMessage)
					{
						PPSOrderWorkPlan.Add(ppspos);
					}

					SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);
				}
			}
			catch (Exception ex)
			{
				// The error is shown and not rethrown, so execution still reaches the flag reset
				// below.
				await _CommonFunctions.ShowErrorMessage(ex.Message);
			}

			// The flag is cleared after both success and a caught error; otherwise every later
			// LoadData, LoadMoreData and LoadSearchData call would return early.
			IsProgressActive = false;
		}
		public async Task LoadMoreData()
		{
			if (IsProgressActive) return;

			// The page number goes up before the load, for example from 1 to 2, so the request
			// asks for the next batch of rows.
			currentPage++;
			await LoadData();
		}
		public async Task LoadSearchData()
		{
			if (IsProgressActive) return;

			currentPage = 1;
			// Replacing the list before LoadData lets the RecordCount check there start page one
			// on a new list instead of adding to old rows.
			PPSOrderWorkPlan = new PPSOrderWorkPlanList();

			await LoadData();
		}
	}
}
