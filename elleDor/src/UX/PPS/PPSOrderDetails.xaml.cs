/*
 * Builds a tabbed detail view for one production order. Colors come from application resources,
 * the title joins the order number and description, and six child tabs are added in a fixed order,
 * each keyed by an ID taken from the order.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.PPS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPSOrderDetailsPage : TabbedPage
    {
        public PPSOrderDetailsPage(Services.VO.PPS.PPSOrderVO pps)
        {
            InitializeComponent();

            // Each cast needs its key present and holding a Color; a missing key or another value
            // type throws during construction.
            this.SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            this.BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            this.Title = pps.PPSOrderNumber + " - " + pps.DescriptionText;

            this.Children.Add(new PPSOrderDetails(pps));
            // Only the stock session ID comes from the order; the other three arguments are 0 or
            // empty.
            this.Children.Add(new Tools.Products.ProductStockSessionPositionsPage(0, pps.StockSessionID, string.Empty, 0));
            this.Children.Add(new Tools.Products.ProductPlanning(pps.ProductID, pps.VariantID));
            // Documents are listed twice, once for the order's product and once for the order
            // itself.
            this.Children.Add(new Tools.Documents.EntityDocuments("Products", pps.ProductID));
            this.Children.Add(new Tools.Documents.EntityDocuments("PPSOrders", pps.PPSOrderID));
            this.Children.Add(new Tools.EmployeeTimesPage("PPSOrders", pps.PPSOrderID, false));
        }
    }
}
