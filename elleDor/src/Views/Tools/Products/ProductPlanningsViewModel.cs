/*
 * Fetches the planning entries of one product variant and holds them in ProductPlannings for the
 * page to bind to. Appearing and SearchCommand both call LoadData, which requests the plannings
 * for ProductID and VariantID from the web service and builds a new list from the response. There
 * is no paging or search text, so each load brings back the full result. IsProgressActive, shared
 * with the base view model, makes a call that arrives during a running load return without doing
 * anything. Offline, no request is made and whatever list was shown remains.
 */
using System;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Enums;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools.Products;
using Infrastructure;
using Xamarin.Forms;

#pragma warning disable 1998

namespace elleDor.Views.Tools.Products
{
    public class ProductPlanningsViewModel : BaseViewModel
    {
        private ProductPlanningList _Planning;
        /// <summary>
        /// Each successful LoadData assigns a new list here instead of adding to the old one.
        /// </summary>
        public ProductPlanningList ProductPlannings
        {
            get => _Planning;
            set => SetValue(ref _Planning, value);
        }

        public int ProductID { get; set; }
        public int VariantID { get; set; }

        public ProductPlanningsViewModel(IApp app, IPageInteractionContext context, int productid, int variantid) : base (app, context)
        {
            ProductID = productid;
            VariantID = variantid;
            SearchCommand = new AsyncCommand(LoadData);
            Initialize(context.CurrentPage);
        }

        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadData();
        }

        public async Task LoadData()
        {
            // The busy check comes first, so a second trigger during a load is dropped rather than
            // queued.
            if (IsProgressActive) return;

            IsProgressActive = true;
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // The overview shows all planning types per date, so no type and no detail rows.
                    var runResult = await WebServiceClient.ExecuteRequestForResult<ProductPlanningList>(WebServiceRequest.GetProductPlanning(ProductID, VariantID, Enums.ProductPlanning.PlanningTypes.None, false));

                    // A failure code is turned into an exception so that the catch block below
                    // shows the service's ErrorMessage and the old list stays.
                    if (runResult.ResultCode != 0)
                        throw new Exception(runResult.ErrorMessage);

                    ProductPlannings = new ProductPlanningList {RecordCount = runResult.RecordCount};
                    foreach (ProductPlanningVO proj in runResult.ServiceMessage)
                    {
                        ProductPlannings.Add(proj);
                    }
                }
            }
            catch (Exception e)
            {
                await _CommonFunctions.ShowErrorMessage(e.Message);
            }

            // Runs after success, offline and a shown error alike, so the next load is not
            // blocked.
            IsProgressActive = false;
        }
}
}
