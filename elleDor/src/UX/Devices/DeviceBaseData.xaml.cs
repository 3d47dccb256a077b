/*
 * Shows a device's base data, with the logic in a DeviceBaseDataViewModel built from app and
 * page-interaction services, the device and an optional id and reference entity. Toolbar buttons
 * forward taps to view-model commands, and list selections are copied into the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Resources;
using Infrastructure;
using elleDor.Views.Devices;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Devices;

namespace elleDor.UX.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeviceBaseData : BaseContentPage
	{
        DeviceBaseDataViewModel vm;
        DeviceVO _dev;

        public DeviceBaseData(DeviceVO dev, int devID = 0, string referenceEntity = "", int referenceEntityID = 0)
        {
            _dev = dev;

            if (CommonFunctions.IsWindows())
            {
                Title = jalmerexRES.Device;
            }

            IconImageSource = "device.png";

            // The view model is kept in a field so the toolbar commands and the selection handler
            // can reach it.
            BindingContext = vm = new DeviceBaseDataViewModel(this.Get<IApp>(), this.Get<IPageInteractionContext>(), dev, null, null, devID, referenceEntity, referenceEntityID);

            ToolbarItem _tbi = new ToolbarItem(jalmerexRES.Photo, "camera.png", () =>
            {
            })
            {
                Command = vm.TakePhotoCommand
            };

            ToolbarItems.Add( _tbi );

            _tbi = new ToolbarItem(jalmerexRES.Options, "options.png", () =>
            {
            })
            {
                Command = vm.ActionMenuCommand
            };

            ToolbarItems.Add(_tbi);

            InitializeComponent ();
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)    
        {  
            if( sender is CollectionView && vm != null )
            {
                // A null selection is stored as null; an item of another type would make the cast
                // throw.
                vm._currDeviceServiceProduct = (DeviceServiceProductVO)lstDeviceServiceProducts.SelectedItem;
            }
        }  
    }
}
