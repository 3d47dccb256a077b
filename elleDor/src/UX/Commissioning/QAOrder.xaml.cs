/*
 * Shows one QA order. The constructor titles and colours the page from the order and binds a new
 * view model before the XAML loads. Each time the page appears, it asks that view model to load
 * data.
 */
using elleDor.Resources;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QAOrderPage : BaseContentPage
    {
        private QAOrderViewModel vm;
        private int qaID;
        private bool inload;

        #region construction and destruction

        public QAOrderPage(Services.VO.Commissioning.QAOrderVO qa)
        {
            Title = qa.QAOrderNumber + " - " + qa.ProductMatchCode;
            BackgroundColor = Color.FromHex(qa.CommissioningTypeEntryColor);
            qaID = qa.QAOrderID;

            // The view model is assigned before InitializeComponent, so the XAML bindings find
            // their context as soon as they are created.
            BindingContext = this.vm = new QAOrderViewModel(this.Get<elleDor.Interfaces.IApp>(), this.Get<IPageInteractionContext>(), qa);
            InitializeComponent();
        }

        public object ListSource { get; private set; }

        #endregion

        #region overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            inload = true;
            // This runs on every appearance, including a return from another page, so the data is
            // reloaded each time.
            vm.LoadData(0);
            inload = false;
        }
        #endregion
    }
}
