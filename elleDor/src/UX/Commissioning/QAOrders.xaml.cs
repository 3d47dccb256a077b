/*
 * Shows quality-assurance orders in a collection view bound to a QAOrdersViewModel, and adds sync
 * and optional barcode toolbar buttons wired to that view model's commands. Selection and scroll
 * events go to the base page's helpers. OnCurrentScroll asks the view model for more data when the
 * last visible item is the collection's last.
 */
using System;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Views.Commissioning;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QAOrdersPage : Infrastructure.BaseContentPage
    {
        QAOrdersViewModel vm;

        public QAOrdersPage()
        {
            InternalTitle = jalmerexRES.QualityAssurance;
            // InternalTitle is always set, but the visible Title is set only on Windows.
            if (CommonFunctions.IsWindows())
                Title = InternalTitle;
            IconImageSource = "stockcheck.png";
            
            InitializeComponent();

            // The view model must exist before the toolbar items below read its commands.
            BindingContext = vm = new QAOrdersViewModel(Get<IApp>(), Get<Infrastructure.IPageInteractionContext>());

            // The empty action does nothing; tapping runs the bound Command.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () =>
            {

            }) { Command = vm.SendPicturesCommand });

            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () =>
                {
                }) { Command = vm.ScanBarCode });
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
            => await OnCollectionViewSelected(sender, e, typeof(Services.VO.Commissioning.QAOrderVO));

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
            => OnCollectionViewScrolled(sender, e);

        public async override System.Threading.Tasks.Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Without a loaded collection, no paging is attempted.
            if (vm.QAOrders == null) return false;

            // True is returned only when a further page was requested.
            if (vm.QAOrders.ItemIsLast(vm.QAOrders[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
    }
}
