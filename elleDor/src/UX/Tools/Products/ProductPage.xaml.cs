/*
 * Builds a tabbed detail view for one product, with its title and colors taken from the product
 * and the application resources. Four child pages are added in a fixed order: base data, stock,
 * planning and documents, each given the product object or its IDs.
 */
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools.Documents;
using Xamarin.Forms;

namespace elleDor.UX.Tools.Products
{
    public partial class ProductPage : TabbedPage
    {
        public ProductPage(ProductVO prod)
        {
            InitializeComponent();
            // string.Concat treats a null part as empty, so number 1001 and matchcode ABC give
            // "1001 - ABC", and a null matchcode gives "1001 - ".
            Title = string.Concat(prod.ProductNumber, " - ", prod.Matchcode);

            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            Children.Add(new ProductBaseData(prod));
            Children.Add(new ProductStock(prod.ProductID, prod.VariantID, 0, 0, null, null));
            Children.Add(new ProductPlanning(prod.ProductID, prod.VariantID));
            Children.Add(new EntityDocuments("Products", prod.ProductID));
        }
    }
}
