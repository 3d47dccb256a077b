/*
 * Serves as the planning tab inside the product view and is itself tabbed, so it uses the same
 * resource colors as its parent. It adds a ProductPlannings page and then three
 * ProductPlanningDetails pages for the sales, purchase and production planning types, all for the
 * same product and variant.
 */
using static elleDor.Enums.ProductPlanning;
using Xamarin.Forms;

namespace elleDor.UX.Tools.Products
{
    public partial class ProductPlanning : TabbedPage
    {
        public ProductPlanning(int productID, int variantID)
        {
            InitializeComponent();
            // The parent tab bar shows this icon for the tab that holds this page.
            IconImageSource = "dispo.png";
            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            Children.Add(new ProductPlannings(productID, variantID));
            // Only the PlanningTypes value differs between these three pages.
            Children.Add(new ProductPlanningDetails(productID, variantID, PlanningTypes.Sales));
            Children.Add(new ProductPlanningDetails(productID, variantID, PlanningTypes.Purchase));
            Children.Add(new ProductPlanningDetails(productID, variantID, PlanningTypes.Production));
        }
    }
}
