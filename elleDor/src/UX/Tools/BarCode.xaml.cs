/*
 * Builds the barcode page: sets its title, loads the XAML, binds a view model made from app and
 * page-interaction services, then fills the dynamic view with a scanner.
 */
using elleDor.Interfaces;
using elleDor.Views.Tools;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarCode : BaseContentPage
    {
        private readonly BarCodeViewModel _viewModel;

        public BarCode()
        {
            Title = "Barcode";
            InitializeComponent();
            BindingContext = _viewModel = new BarCodeViewModel(Get<IApp>(), Get<IPageInteractionContext>());

            // Clearing first leaves the new scanner as the only child.
            DynamicPageView.Children.Clear();
            DynamicPageView.Children.Add(new BarCodeScanner());
        }
    }
}
