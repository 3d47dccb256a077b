/*
 * Builds a tabbed detail page for one point-of-sale stock entry. It colours the tab bar from
 * application resources, titles the page with the product number and match code, and adds four
 * child pages built from the entry's identifiers.
 */
using elleDor.Services;
using elleDor.Services.VO.Stock;
using elleDor.UX.Tools.Documents;
using elleDor.UX.Tools.Products;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Stock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockSessionPosDetailsPage : TabbedPage
    {
        public StockSessionPosDetailsPage(StockSessionPosVO stock)
        {
            InitializeComponent();

            // Each key must exist in the application resources and hold a Color, or this lookup or
            // cast throws.
            this.SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            this.BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            this.Title = stock.ProductNumber + " - " + stock.ProductMatchCode;

            // Tabs appear in the order they are added, so the stock tab is shown first.
            this.Children.Add(new ProductStock(stock.ProductID, stock.VariantID));

            this.Children.Add(new ProductChargesPage(stock.ProductID, 0, stock.SourceWarehouseID, stock.Quantity, stock.Charges));

            this.Children.Add(new ProductPlanning(stock.ProductID, stock.VariantID));

            // Documents are loaded per product only, so every variant of a product shows the same
            // documents.
            this.Children.Add(new EntityDocuments("Products", stock.ProductID));
        }
    }
}
