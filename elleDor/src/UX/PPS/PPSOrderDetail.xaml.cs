/*
 * Builds a details page for one PPS order, binding it to a view model created from the app, the
 * page-interaction context and that order.
 */
using Infrastructure;
using elleDor.Services.VO.PPS;
using elleDor.Views.PPS;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.PPS
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class PPSOrderDetails : BaseContentPage
    {
        private PPSOrderDetailsViewModel _viewModel;

        public PPSOrderDetails(PPSOrderVO pps)
        {
            // Only Windows gets a title here.
            if (elleDor.Classes.Tools.CommonFunctions.IsWindows()) Title = elleDor.Resources.jalmerexRES.Details;
            IconImageSource = "info.png";

            // The binding context is set before InitializeComponent, so XAML bindings resolve
            // against this view model when created.
            BindingContext = _viewModel = new PPSOrderDetailsViewModel(Get<elleDor.Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), pps);

            this.InitializeComponent();
        }
    }
}
