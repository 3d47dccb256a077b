/*
 * A page that shows product planning details for one product and variant. The constructor sets the
 * page title and icon from the planning type, builds the XAML, then creates a view model from the
 * given IDs and services obtained through Get, storing it as both the binding context and a field.
 * The selection handler reuses that field and forwards selections to the base page's
 * OnCollectionViewSelected.
 */
using elleDor.Views.Tools.Products;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools;
using static elleDor.Enums.ProductPlanning;
using Xamarin.Forms;
using elleDor.Services.VO;
using elleDor.Classes.Tools;

namespace elleDor.UX.Tools.Products
{
    /// <summary>
    /// Planning with productplanning
    /// </summary>
    /// <seealso cref="Infrastructure.BaseContentPage" />
    public partial class ProductPlanningDetails : Infrastructure.BaseContentPage
    {

        #region Fields

        /// <summary>
        /// Same instance as BindingContext, assigned at the end of the constructor.
        /// </summary>
        private ProductPlanningDetailsViewModel vm;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductPlanningDetails"/> class.
        /// </summary>
        /// <param name="productID">The product identifier.</param>
        /// <param name="variantID">The variant identifier.</param>
        /// <param name="planningTypes">The planning type.</param>
        public ProductPlanningDetails(int productID, int variantID, PlanningTypes planningTypes)
        {
            // The title is set only on Windows and stays unset on other platforms.
            if (CommonFunctions.IsWindows())
            {
                Title = "Dispostatus";
            }
            // Planning types without a case here leave IconImageSource unset.
            switch (planningTypes)
            {
                case PlanningTypes.Sales:
                    IconImageSource = "sales.png";
                    break;
                case PlanningTypes.Purchase:
                    IconImageSource = "purchase.png";
                    break;
                case PlanningTypes.Production:
                    IconImageSource = "production.png";
                    break;
            }

            InitializeComponent();

            BindingContext = vm = new ProductPlanningDetailsViewModel(Get<Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), productID, variantID, planningTypes);
        }

        #endregion

        #region Methods

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // Selections from any sender other than a CollectionView, or before the view model
            // exists, are ignored.
            if ((sender is CollectionView) && vm != null)
            {
                // The item type passed here tells the base page that items are ProductPlanningVO.
                await OnCollectionViewSelected(sender, e, typeof(ProductPlanningVO));
            }

        }

        #endregion

    }
}
