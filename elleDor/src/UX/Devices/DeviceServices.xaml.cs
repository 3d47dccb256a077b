/*
 * Lists a device's service records in a collection view backed by a DeviceServicesViewModel built
 * for the given device. Selection and scroll events are passed to base-page helpers. When the last
 * visible item is the last loaded one, the view model loads more data, giving paged loading.
 */
using elleDor.Views.Devices;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Classes;
using Infrastructure;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Devices;

namespace elleDor.UX.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceServicesPage : BaseContentPage
    {
        private DeviceServicesViewModel vm;
        public DeviceServicesPage(DeviceVO dev)
        {
            if (CommonFunctions.IsWindows()) Title = elleDor.Resources.jalmerexRES.Maintenance;
            IconImageSource = "service.png";

            InitializeComponent();
            BindingContext = vm = new DeviceServicesViewModel(Get<IApp>(), Get<IPageInteractionContext>(), dev);
            // The empty action is a placeholder: assigning Command next makes a tap run the view
            // model's new-service command.
            var toolbarItem = new ToolbarItem(elleDor.Resources.jalmerexRES.New, "newitem.png", () => { }, ToolbarItemOrder.Default, 0);
            toolbarItem.Command = vm.NewDeviceServiceCommand;
            ToolbarItems.Add(toolbarItem);
        }

        private async void CollectionView_ItemSelected(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            await OnCollectionViewSelected(sender, e, typeof(DeviceServiceVO));
        }

        private void CollectionView_Scrolled(System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Until the view model's list exists, no loading happens and false is returned.
            if (vm.DeviceService == null) return false;
            // For example, with 20 items loaded and index 19 visible, if ItemIsLast reports it as
            // last, more data loads and true is returned.
            if (vm.DeviceService.ItemIsLast(vm.DeviceService[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }
    }
}
