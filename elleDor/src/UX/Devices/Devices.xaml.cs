/*
 * Devices list page that titles itself, builds a DevicesViewModel for an optional reference entity
 * and ID, and binds it. Its toolbar buttons carry view model commands: sync is always added,
 * barcode only when settings allow and not on Windows. Selection and scroll events from the
 * collection view go to base page helpers, which call back into OnCurrentScroll to page in more
 * devices.
 */
#nullable disable

using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using elleDor.Resources;
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Views.Devices;
using elleDor.Services.VO.Devices;

namespace elleDor.UX.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesPage : BaseContentPage
    {
        private DevicesViewModel vm;

        public DevicesPage() : base()
        {
            Init("", 0);
        }

        public DevicesPage(string refEntity, int refEntityID)
        {
            Init(refEntity, refEntityID);
        }

        private void Init(string refEntity, int refEntityID)
        {
            this.Title = jalmerexRES.Devices;
            this.IconImageSource = "device.png";

            // Runs before the view model is created and bound, so the XAML-defined controls exist
            // when BindingContext is set.
            InitializeComponent();

            vm = new DevicesViewModel(this.Get<IApp>(),
                                           this.Get<IPageInteractionContext>(),
                                           refEntity,
                                           refEntityID);
            BindingContext = vm;

            //Synchronize
            this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () =>
            {

            })
            { Command = vm.SendPicturesCommand });


            //Barcode
            if (!App.Current.Settings.HideBarcode && !Classes.Tools.CommonFunctions.IsWindows())
            {
                this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () =>
                {

                })
                { Command = vm.ScanBarCode });
            }
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // Tells the base helper that selected items are DeviceVO.
            await OnCollectionViewSelected(sender, e, typeof(DeviceVO));
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public async override Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // No list yet means nothing to page, so scrolling reports no load.
            if (vm.Devices == null)
                return false;

            // When the last visible item is the last one loaded, the next batch is fetched and
            // true reports that a load happened.
            if (vm.Devices.ItemIsLast(vm.Devices[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();

                return true;
            }

            return false;
        }
    }
}
