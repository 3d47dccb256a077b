/*
 * Page that shows planning data for one product variant: it sets its title on Windows only and its
 * tab icon, loads its XAML, and then binds to a view model built for the given ids.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Infrastructure;

using elleDor.Interfaces;
using elleDor.Views.Tools.Products;

namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductPlannings : BaseContentPage
    {
        /// <summary>
        /// Kept so the page keeps a typed reference to the view model it binds to.
        /// </summary>
        private ProductPlanningViewModel vm;
        
        public ProductPlannings(int productid, int variantid)
        {
            if (elleDor.Classes.Tools.CommonFunctions. IsWindows()) Title = "Dispostatus";
            this.IconImageSource = (ImageSource)"dispo.png";

            InitializeComponent();

            // The view model gets the IApp and IPageInteractionContext services from Get, plus
            // both ids.
            this.BindingContext = vm = new ProductPlanningViewModel(Get<IApp>(), Get<IPageInteractionContext>(), productid, variantid);
        }
    }
}
