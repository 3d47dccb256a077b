/*
 * A tabbed detail page for an inventory position that adds a documents tab for the position's
 * product. When the page disappears, it looks for an InventoryPosPage in the navigation stack. It
 * then passes back any serial number or stock result held by its child pages through that page's
 * setters.
 */
using System.Linq;
using elleDor.UX.Tools.Products;
using elleDor.Services.VO.Inventory;
using elleDor.Services.VO.Tools;
using elleDor.Services.VO.Tools.Products;
using elleDor.UX.Tools.Documents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPosDetailsPage : TabbedPage
    {
        private ProductSerialNumbersPage pgSN;
        private ProductStock pgPS;

        public InventoryPosDetailsPage(InventoryPosVO pos, InventoryPosPage pageParent)
        {
            InitializeComponent();
            // Colours come from application resources, so a missing key or a non-Color value makes
            // these lines throw.
            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            Children.Add(new EntityDocuments("Products", pos.ProductID));
        }

        protected override void OnDisappearing()
        {
            // Iterates over a ToList copy of the navigation stack instead of the live stack.
            foreach (Page navigationPage in Navigation.NavigationStack.ToList())
            {
                if (navigationPage.GetType() == typeof(InventoryPosPage))
                {
                    if (navigationPage.GetType() == typeof(InventoryPosPage))
                    {
                        var pgIP = (InventoryPosPage)navigationPage;
                        // Copies a result only when the child page exists and has a non-null
                        // PageResult. Assigning it resets the quantity on the parent page to 1.
                        if (pgSN != null && pgSN.PageResult != null)
                        {
                            pgIP.SelectedSerialNumbers = (ProductSerialNumberVO)pgSN.PageResult;
                        }

                        if (pgPS != null && pgPS.PageResult != null)
                        {
                            pgIP.SelectedStock = (ProductStockVO)pgPS.PageResult;
                        }
                    }
                }
                base.OnDisappearing();
            }
        }
    }
}
