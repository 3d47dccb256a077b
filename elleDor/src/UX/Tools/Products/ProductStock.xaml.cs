/*
 * Shows the stock entries of one product variant and lets the user pick one. The constructor
 * builds a ProductStockViewModel from the app and page-interaction services plus the ids, and
 * binds the page to it. A selection is stored as PageResult. If both a target and an origin page
 * were passed in, the navigation stack is then rearranged: a page of the target's type is moved to
 * the top, and a page of the origin's type is removed.
 */
using elleDor.Classes;
using elleDor.Services.VO.Tools;
using elleDor.Views;
using elleDor.Views.Tools.Products;
using Infrastructure;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Classes.Tools;

namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductStock : BaseContentPage
    {
        private ProductStockViewModel vm;

        public ProductStock(int productid, int variantid, int referenceentityid = 0, int referenceentitydataid = 0,
            BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null)
        {
            // The title is set only on Windows.
            if (CommonFunctions.IsWindows()) Title = elleDor.Resources.jalmerexRES.Stock;
            IconImageSource = "stock.png";
            // The same instance is stored in vm, which the selection handler checks for null.
            BindingContext = vm = new ProductStockViewModel(Get<Interfaces.IApp>(), Get<IPageInteractionContext>(),
                productid, variantid, referenceentityid, referenceentitydataid);

            // Navigation on selection happens only when both of these are non-null.
            _PageNavigateFrom = PageNavigateFrom;
            _PageNavigateTo = PageNavigateTo;

            InitializeComponent();
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Scrolling is handled by the base page.
            OnCollectionViewScrolled(sender, e);
        }

        ProductStockVO _selectedStock;
        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                _selectedStock = (ProductStockVO)lstProductStock.SelectedItem;
                // The result is recorded even when no navigation follows.
                PageResult = _selectedStock;

                if (_PageNavigateTo != null && _PageNavigateFrom != null)
                {
                    // The stack is copied with ToList because the loop body removes and pushes
                    // pages.
                    foreach (Page o in Navigation.NavigationStack.ToList())
                    {
                        // Pages are matched by type, not instance, so any page of the same class
                        // counts.
                        if (o.GetType() == _PageNavigateTo.GetType())
                        {
                            try
                            {
                                foreach (Page f in Navigation.NavigationStack.ToList())
                                {
                                    if (f.GetType() == _PageNavigateFrom.GetType())
                                    {
                                        // The matched target page is moved to the top, then the
                                        // origin page is removed unless it is the target itself.
                                        Navigation.RemovePage(o);
                                        await Navigation.PushAsync(o);
                                        if (f != o) Navigation.RemovePage(f);
                                        // Only the first origin-type page found is handled for
                                        // each target match.
                                        break;
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
        }
    }
}
