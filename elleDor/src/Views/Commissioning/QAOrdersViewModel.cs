/*
 * Shows quality-check orders one server page at a time and opens a chosen order as a checklist
 * after fetching its steps. LoadSearchData empties QAOrders and restarts at page 1, and
 * LoadMoreData moves to the next page. Both hand off to LoadData, which appends the returned
 * orders. IsProgressActive is shared by all three as a busy guard, so a call made while a load
 * runs simply returns. A sort change, or the page reappearing when neither init nor loadOnce is
 * set, restarts the list from page 1.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Commissioning;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace elleDor.Views.Commissioning
{
    /// <summary>
    /// List of quality-check orders with search, sorting and filtering; opening an order shows it
    /// as a checklist.
    /// </summary>
    public class QAOrdersViewModel : BaseViewModel
    {
        private QAOrderList _qas;
        public QAOrderList QAOrders
        {
            get => _qas;
            set => SetValue(ref _qas, value);
        }

        public CheckListStepList CheckListSteps;
               
        public QAOrdersViewModel(IApp app, IPageInteractionContext context) : base(app, context)
        {
            SearchCommand = new AsyncCommand(LoadSearchData);
            ScanBarCode = new AsyncCommand(ScanBarCodeTask);
            SendPicturesCommand = new AsyncCommand(SendPictures);

            Initialize(context.CurrentPage);

            sortTarget = "QAOrders";
            // The dictionary values are the keys sent to the server for sorting and filtering; the
            // resource texts are only the captions shown to the user.
            sortTypes = new Dictionary<string, string>
                {
                    { jalmerexRES.QASortCreationDate, "QACreationDate" },
                    { jalmerexRES.QASortProductNumber, "ProductNumber" },
                    { jalmerexRES.QASortPriority, "Priority" }
                };

            filterTarget = "QAOrders";
            filterTypes = new Dictionary<string, string>
                {
                    { jalmerexRES.QAFilterMyQAOrders, "MyQAOrders" },
                    { jalmerexRES.QAFilterSalesQAOrders, "SalesQAOrders" },
                    { jalmerexRES.QAFilterPurchaseQAOrders, "PurchaseQAOrders" },
                    { jalmerexRES.QAFilterPPSQAOrders, "PPSQAOrders" },
                    { jalmerexRES.QAFilterStockQAOrders, "StockQAOrders" },
                    { jalmerexRES.QAFilterAllQAOrders, "AllQAOrders" },
                };

        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            if (init)
            {
                return;
            }

            // With loadOnce set, the list is loaded only the first time and not reloaded each time
            // the page reappears.
            if (!loadOnce)
            {
                await LoadSearchData();
            }
        }

        public override async Task OnViewModelSortedChanged(string propertyName = null)
        {
            // Reloading from page 1 keeps pages fetched under the old order from staying mixed
            // into the list.
            await LoadSearchData();
        }

        /// <summary>
        /// Loads the checklist steps before opening the checklist page for the chosen order.
        /// </summary>
        public override async Task OnOpenDetailPage(object qa)
        {
            try
            {
                // Only an exact type match opens anything, so a subclass of QAOrderVO does
                // nothing; a null argument throws here and ends in the error message.
                if (qa.GetType() == typeof(QAOrderVO))
                {
                    var qaorder = (QAOrderVO)qa;

                    var responseSteps = await WebServiceClient.ExecuteRequestForResult<CheckListStepList>(WebServiceRequest.GetCheckListSteps(qaorder.CheckListID));
                    // A failed request stops before navigation, so no checklist page is opened.
                    if (responseSteps.ResultCode != 0)
                    {
                        throw new Exception(responseSteps.ErrorMessage);
                    }
                    // The field holds only the steps of the order opened most recently.
                    this.CheckListSteps = responseSteps.ServiceMessage;
                    // With no steps, the order's CheckListSteps are left unchanged.
                    if (this.CheckListSteps.Count > 0)
                    {
                        // The order's step texts are replaced by a new list, in the order the
                        // server returned the steps.
                        qaorder.CheckListSteps = new List<string>();
                        foreach (CheckListStepVO step in this.CheckListSteps)
                        {
                            qaorder.CheckListSteps.Add(step.StepDesc);
                        }
                    }
                    await Context.Navigation.PushAsync(new UX.Tools.CheckListPage("esbQAOrders", qaorder.QAOrderID, false));
                }
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Appends one page of orders: the request sends the search text and the page number.
        /// </summary>
        public async Task LoadData(bool forceReload = false)
        {
            // The busy flag works as a lock: a load started while another runs returns at once,
            // and the flag is cleared at the end even when the request fails.
            if (IsProgressActive)
            {
                return;
            }

            IsProgressActive = true;

            try
            {
                // An exception from the request is caught below and shown as a message, leaving
                // the list as it was.
                var response = await WebServiceClient.ExecuteRequestForResult<QAOrderList>(
                    WebServiceRequest.GetQAOrders(SearchText, currentPage));
                if (response.ResultCode != 0)
                {
                    throw new Exception(response.ErrorMessage);
                }

                SetFilterSortColor(response.CurrentSetFilter, response.CurrentSetOrderBy);

                // QAOrders must not be null here; LoadSearchData guarantees this before the first
                // load.
                if (QAOrders.RecordCount == 0)
                {
                    // Example: the server reports 57 orders. Page 1 finds RecordCount 0 on the
                    // empty list and replaces it with one holding 57, and page 2 then appends to
                    // that list.
                    QAOrders = new QAOrderList() { RecordCount = response.RecordCount };
                }

                foreach (QAOrderVO commpos in response.ServiceMessage)
                {
                    QAOrders.Add(commpos);
                }

                SetFilterSortColor(response.CurrentSetFilter, response.CurrentSetOrderBy);
            }
            catch (Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }

            IsProgressActive = false;
        }

        private async Task SendPictures()
        {
            MediaFunctions mediaFunc = new MediaFunctions();
            // Pictures are sent to "esbCheckListStepPos" with record ID 0, not to any particular
            // order.
            await mediaFunc.SendPictures(WebServiceClient, Context.CurrentPage, "esbCheckListStepPos", 0);
        }

        public async Task LoadMoreData()
        {
            if (IsProgressActive)
            {
                return;
            }
            // The page number is raised before loading and is not lowered again when the load adds
            // nothing.
            currentPage = currentPage + 1;
            await LoadData();
        }

        /// <summary>
        /// Empties the list and starts again from the first page.
        /// </summary>
        public async Task LoadSearchData()
        {
            if (IsProgressActive)
            {
                return;
            }
            currentPage = 1;
            // The new empty list has a RecordCount of 0, which makes LoadData start a fresh list
            // carrying the server's count.
            QAOrders = new QAOrderList();
            await LoadData();
        }
    }
}
