using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Support;
using elleDor.Views.Support;
using Infrastructure;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Support
{
    /// <summary>
    /// List of support cases: all cases (main menu) or the cases of one address, device or project
    /// (tab), given by the reference entity and its ID.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportCasesPage : BaseContentPage
    {
        private SupportCasesViewModel vm;

        public SupportCasesPage() : this("", 0)
        {
        }

        public SupportCasesPage(string refEntity, int refEntityID)
        {
            // As a tab of another record the page shows only its icon, except on Windows.
            if (CommonFunctions.IsWindows() || String.IsNullOrEmpty(refEntity))
            {
                Title = jalmerexRES.MainMenuService;
            }

            IconImageSource = "support.png";

            InitializeComponent();

            BindingContext = vm = new SupportCasesViewModel(Get<IApp>(), Get<IPageInteractionContext>(), refEntity, refEntityID);

            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { }, ToolbarItemOrder.Default, 0) { Command = vm.SendPicturesCommand });
            // Barcode scanning is never offered on Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }, ToolbarItemOrder.Default, 0) { Command = vm.ScanBarCode });
            }
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            await OnCollectionViewSelected(sender, e, typeof(SupportCaseVO));
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.SupportCases == null)
            {
                return false;
            }

            // The next page is loaded once the last loaded case is visible.
            if (vm.SupportCases.ItemIsLast(vm.SupportCases[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
    }
}
