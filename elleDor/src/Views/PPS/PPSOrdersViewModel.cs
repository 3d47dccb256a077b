/*
 * Shows a paged list of production orders fetched from the web service, with sort, filter and
 * action menus built from localized captions. Searches restart at page one, and LoadMoreData asks
 * for the next page, stepping back if nothing was added. LoadData adds the results to the list,
 * and the IsProgressActive flag keeps loads from overlapping. The commission clean-up action opens
 * a warehouse search. When the page reappears with a warehouse found, the server creates a
 * clean-up commissioning order and each returned order is opened in its own page. The order list
 * is then reloaded from page one.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.Results;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.Results.PPS;
using elleDor.Services.VO;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.PPS;
using elleDor.UX.Commissioning;
using elleDor.UX.PPS;
using System;
using System.Collections.Generic;
using Infrastructure;
using System.Threading.Tasks;
using Xamarin.Forms;
using static elleDor.Classes.Tools.DataTypeFunctions;
using static elleDor.Services.WebServiceRequest;

namespace elleDor.Views.PPS
{
	public class PPSOrdersViewModel : BaseViewModel
	{
		private PPSOrdersList _ppsorders;
		public PPSOrdersList PPSOrders
		{
			get => _ppsorders;
			set => SetValue(ref _ppsorders, value);
		}

		public string cleanUpWarehouseID;

		public PPSOrdersViewModel(IApp app, IPageInteractionContext context) : base(app, context)
		{
			SearchCommand = new AsyncCommand(LoadSearchData);

			SendPicturesCommand = new AsyncCommand(SendPictures);

			ScanBarCode = new AsyncCommand(ScanBarCodeTask);

			Initialize(context.CurrentPage);

			sortTarget = nameof(PPSOrders);

			// Each localized caption maps to the PPSOrderVO property name it sorts by.
			sortTypes = new Dictionary<string, string>
			{
				{ jalmerexRES.PPSSortCreationDate, nameof(PPSOrderVO.CreationDate) },
				{ jalmerexRES.PPSSortDeliveryDate, nameof(PPSOrderVO.DeliveryDate) },
				{ jalmerexRES.PPSSortStartDate, nameof(PPSOrderVO.StartDate) },
				{ jalmerexRES.PPSSortEndDate, nameof(PPSOrderVO.EndDate) },
				{ jalmerexRES.PPSSortPPSOrderNumber, nameof(PPSOrderVO.PPSOrderNumber) },
				{ jalmerexRES.PPSSortProductNumber, nameof(PPSOrderVO.ComponentNumber) }
			};

			filterTarget = nameof(PPSOrders);

			// Each localized filter caption maps to a filter keyword; filterTarget names the list
			// it applies to.
			filterTypes = new Dictionary<string, string>()
			{
				{ jalmerexRES.PPSFilterAllOrders, "AllOrders" },
				{ jalmerexRES.PPSFilterAllOpenOrders, "AllOpenOrders" },
				{ jalmerexRES.PPSFilterAllClosedOrders, "AllClosedOrders" },
				{ jalmerexRES.PPSFilterMyOrders, "MyOrders" },
				{ jalmerexRES.PPSFilterPlanningHorizon, "PlanningHorizon" }
			};

			actionTitle = jalmerexRES.PPSOrdersActionTitle;
			actionTitleMessage = jalmerexRES.ContextChooseOption;

			actionTarget = "PPSOrdersOptions";

			// The action key added here is the value that OnViewModelActionChanged switches on.
			actionTypes = new Dictionary<string, string>();
			actionTypes.Add(jalmerexRES.PPSOrdersCommissionCleanUp, "PPSOrdersCommissionCleanUp");
		}
		protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
		{
			// A warehouse chosen through SelectCleanUpWarehouse returns here as searchLastFound
			// under the element name CleanUpWarehouse. It is converted to an int for the clean-up,
			// and the search interaction is reset afterwards.
			if (EntitySearchInteraction() && returnFromSearchElementName == "CleanUpWarehouse")
			{
				await GenerateProductionWarehouseCleanUp(CInt(searchLastFound));
				EntitySearchResetInteraction();
			}

			if (init) return;

			await LoadSearchData();
		}
		public override async Task OnViewModelSortedChanged(string propertyName = null)
		{
			await LoadSearchData();
		}
		public override async Task OnViewModelActionChanged(string propertyName = null)
		{ 
			try
			{
				// The only action key handled is the clean-up one; any other key does nothing.
				switch (propertyName)
				{
					case "PPSOrdersCommissionCleanUp": await SelectCleanUpWarehouse(); break;
				}
			}
			catch (Exception ex)
			{
				await _CommonFunctions.ShowErrorMessage(ex.Message);
			}
		}
		private async Task SendPictures()
		{ 
			// The flag shows progress and makes LoadData, LoadMoreData and LoadSearchData return
			// early until the pictures are sent.
			IsProgressActive = true;

			var _mediaFunctions = new MediaFunctions();
			await _mediaFunctions.SendPictures(WebServiceClient, Context.CurrentPage, nameof(PPSOrders), 0, false);

			IsProgressActive = false;
		}
		public override async Task OnOpenDetailPage(object o)
		{
			try
			{
				// Only an item whose exact type is PPSOrderVO opens an order page; other tapped
				// items are ignored.
				if (o.GetType() == typeof(PPSOrderVO))
					await Context.Navigation.PushAsync(new PPSOrderPage((PPSOrderVO)o), true);
			}
			catch (Exception ex)
			{
				await _CommonFunctions.ShowErrorMessage(ex.Message);
			}
		}
		public async Task SelectCleanUpWarehouse()
		{
			// Opens a warehouse search limited by the UsePPSCommissioning condition and tags the
			// result CleanUpWarehouse so that CurrentPageOnAppearing picks it up.
			await GetEntityValue("Warehouses", "CleanUpWarehouse", null, "", "wt.UsePPSCommissioning=-1");
		}
		public async Task GenerateProductionWarehouseCleanUp(int warehouseID)
		{
			try
			{
				ProgressNotificationText = jalmerexRES.PPSCommissionCleanUp + " " + jalmerexRES.PleaseWait;
				IsProgressActive = true;

				var sresult = await WebServiceClient.ExecuteRequestForResult<IntegerResult>(SetPPSOrderCommissionCleanUp(warehouseID));

				// Any warning from the server is turned into an error and shown by the catch
				// block.
				if (!string.IsNullOrEmpty(sresult.WarnMessage))
					throw new Exception(sresult.WarnMessage);

				int commissionOrderID = sresult.ServiceMessage.Value; 

				// A positive ID refers to the created commissioning order; its details are fetched
				// and each returned order is pushed as its own page.
				if (commissionOrderID > 0)
				{
					var result = await WebServiceClient.ExecuteRequestForResult<CommissionOrderList>(GetCommissioningOrder(commissionOrderID));

					if (result.ResultCode != 0)
						throw new Exception(result.ErrorMessage);

					foreach (var commissionOrder in result.ServiceMessage)
						await Context.Navigation.PushAsync(new CommissioningOrderPage(commissionOrder), true);
				} 
				else
				{
					await _CommonFunctions.ShowInfoMessage(sresult.WarnMessage);
				}

				// The flag must be cleared before LoadData(true), because LoadData returns
				// immediately while it is set.
				IsProgressActive = false;
				await LoadData(true);
			}
			catch (Exception ex)
			{
				await _CommonFunctions.ShowErrorMessage(ex.Message);
				// Clearing the flag here matters because the reset on the success path is skipped
				// when an exception occurs.
				IsProgressActive = false;
			}
		}
		public async Task LoadData(bool forceReload = false)
		{
			if (IsProgressActive) return;

			IsProgressActive = true;

			// forceReload restarts at page one with an empty list, as after a clean-up changes the
			// orders on the server.
			if (forceReload)
			{
				currentPage = 1;
				PPSOrders = new PPSOrdersList();
			}

			var cview = Context.CurrentPage.FindByName<CollectionView>("lstPPSOrders");

			try
			{
				// Proceed with our own webservice
				if (CommonFunctions.IsInternetConnected())
				{
					var result = await WebServiceClient.ExecuteRequestForResult<PPSOrdersList>(GetPPSOrders(SearchText, currentPage));

					if (result.ResultCode != 0)
						throw new Exception(result.ErrorMessage);

					// While RecordCount is still zero, the list is replaced by one carrying the
					// server's total; later pages only add rows to it.
					if (PPSOrders.RecordCount == 0)
						PPSOrders = new PPSOrdersList() { RecordCount = result.RecordCount };

					foreach (PPSOrderVO pps in result.ServiceMessage)
					{
						PPSOrders.Add(pps);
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
			if (IsProgressActive) return;

			// The count before loading, for example 20 rows from page 1. currentPage then becomes
			// 2, and if 20 rows remain afterwards it drops back to 1.
			int loaded = PPSOrders.Count;
			currentPage++;
			await LoadData();
			// Nothing added means the load failed or had no connection; that page is asked for again.
			if (PPSOrders.Count == loaded) currentPage--;
		}
		public async Task LoadSearchData()
		{
			if (IsProgressActive) return;

			currentPage = 1;
			// A new list before LoadData means search results replace earlier rows instead of
			// being added to them.
			PPSOrders = new PPSOrdersList();

			await LoadData();
		}
	}
}
