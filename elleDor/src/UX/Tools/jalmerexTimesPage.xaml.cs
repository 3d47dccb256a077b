/*
 * Shows a list of employee times for a named entity and record ID, optionally read-only. Both
 * constructors run Init, which sets the title and icon, builds the XAML controls and binds a new
 * view model. A selected item is handed to the view model, which then refreshes its button state.
 * Scroll events go through the base page back to OnCurrentScroll, which loads more data when the
 * last item becomes visible.
 */
using elleDor.Classes.Tools;
using elleDor.Services.VO.Tools;
using elleDor.Views.Tools.EmployeeTimes;
using Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeTimesPage : BaseContentPage
    {
        private EmployeeTimesViewModel vm;

        public EmployeeTimesPage() : base()
        {
            this.Init("", 0);
        }

        public EmployeeTimesPage(string entityname, int entitydataid, bool readOnly = false) : base()
        {
            this.Init(entityname, entitydataid, readOnly);
        }

        private void Init(string entityname, int entitydataid, bool readOnly = false)
        {
            // The title is set only on Windows or when no entity name is given; otherwise it is
            // left unchanged here.
            if (CommonFunctions.IsWindows() || string.IsNullOrEmpty(entityname))
            {
                this.Title = "Zeiten";
            }
            IconImageSource = "time.png";

            InitializeComponent();
            BindingContext = vm = new EmployeeTimesViewModel(Get<elleDor.Interfaces.IApp>(), Get<IPageInteractionContext>(), entityname, entitydataid, readOnly);
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (
                (sender is CollectionView) &&
                (vm != null)
            )
            {
                // An empty selection, or an item that is not an EmployeeTimeVO, returns early and
                // keeps the previously stored item in vm._emp.
                if (e.CurrentSelection.FirstOrDefault() as EmployeeTimeVO == null)
                {
                    return;
                }

                vm._emp = (EmployeeTimeVO)this.lstEmployeeTimes.SelectedItem;
                vm.RefreshButtonState();
            }
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            this.OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // The method returns true only after LoadMoreData has finished for the last item, and
            // false when the list is still null.
            if (vm.EmployeeTimes == null) { return false; }

            if (vm.EmployeeTimes.ItemIsLast(vm.EmployeeTimes[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            else { return false; }
        }
    }
}
