/*
 * Loads the planning entries of one product variant, for the planning type the view model was
 * built with, from the web service, and opens the order behind a tapped entry. The page's
 * appearing event and the search command both run LoadData. IsProgressActive guards LoadData so
 * only one load runs at a time. A successful load replaces ProductPlannings with a new list
 * carrying the server's record count. Errors from loading or opening an order are shown as
 * messages and not rethrown.
 */
using System;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using static elleDor.Enums.ProductPlanning;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using Infrastructure;

namespace elleDor.Views.Tools.Products
{
    /// <summary>
    /// View model listing the planned sales, purchases or production orders of one product variant.
    /// </summary>
    public class ProductPlanningDetailsViewModel : BaseViewModel
    {
        private ProductPlanningList _Planning;

        public ProductPlanningList ProductPlannings
        {
            get { return _Planning; }
            set
            {
                SetValue(ref _Planning, value);
            }
        }
        public int ProductID { get; set; }
        public int VariantID { get; set; }
        public PlanningTypes PlanningType { get; set; }

        /// <summary>
        /// Only stores the filter values; nothing is loaded here, and the first load happens when
        /// the page appears.
        /// </summary>
        public ProductPlanningDetailsViewModel(IApp app, IPageInteractionContext context, int productID, int variantID, PlanningTypes planningTypes) : base(app, context)
        {
            ProductID = productID;
            VariantID = variantID;
            PlanningType = planningTypes;

            // The request takes no search text, so the search command acts as a plain refresh of
            // the same query.
            SearchCommand = new AsyncCommand(LoadData);

            Initialize(context.CurrentPage);

        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadData();
        }

        public async Task LoadData()
        {
            // A call made while a load is running returns at once and is not queued, so a refresh
            // tapped during loading has no effect.
            if (IsProgressActive) return;

            IsProgressActive = true;

            try
            {
                // Without a connection the current list stays as shown and no message appears.
                if (CommonFunctions.IsInternetConnected())
                {

                    var results = await WebServiceClient.ExecuteRequestForResult<ProductPlanningList>(WebServiceRequest.GetProductPlanning(ProductID, VariantID, PlanningType, true));
                    // The check comes before the list is replaced, so a failed request leaves the
                    // earlier results in place while the catch block shows the server's message.
                    if (results.ResultCode != 0)
                        throw new Exception(results.ErrorMessage);

                    // Each load builds a new list, so searching again replaces the results instead
                    // of adding to them.
                    ProductPlannings = new ProductPlanningList { RecordCount = results.RecordCount };

                    foreach (var vo in results.ServiceMessage)
                    {
                        ProductPlannings.Add(vo);
                    }
                }
            }
            catch (Exception exception)
            {
                await _CommonFunctions.ShowErrorMessage(exception.Message);
            }

            // Also reached after an error, because the catch block above does not rethrow.
            IsProgressActive = false;
        }
        
        public override async Task OnOpenDetailPage(object o)
        {
            try
            {
                // Only planning entries open a detail page; any other object is ignored.
                if (o.GetType() == typeof(ProductPlanningVO))
                {
                    var planning = (ProductPlanningVO)o;
                    // The matching order opens only when its module is licensed; otherwise the tap
                    // does nothing.
                    switch ((PlanningTypes)planning.PlanningType)
                    {
                        // None and any unlisted value do nothing.
                        case PlanningTypes.None:
                            break;
                        case PlanningTypes.Sales:
                            if (HasModule("FastSale"))
                            {
                                var sf = new SalesFunctions(WebServiceClient, Context);
                                await sf.OpenSalesOrder(planning.OrderID);
                            }
                            break;
                        case PlanningTypes.Purchase:
                            if (HasModule("FastPurch"))
                            {
                                var pf = new PurchaseFunctions(WebServiceClient, Context);
                                await pf.OpenPurchaseOrder(planning.OrderID);
                            }
                            break;
                        case PlanningTypes.Production:
                            if (HasModule("AddPPS"))
                            {
                                var ppsf = new PPSFunctions(WebServiceClient, Context);
                                await ppsf.OpenPPSOrder(planning.OrderID);
                            }

                            break;
                        default:
                            break;
                    }
                }

                return;

            }
            catch (Exception exception)
            {
                // Failures while opening an order end here and show their message, so the list
                // page stays open.
                await _CommonFunctions.ShowErrorMessage(exception.Message);
            }
        }

    }
}
