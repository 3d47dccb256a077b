/*
 * Shows one device's detail data in a page whose binding context is a DeviceDetailDataViewModel
 * built from the device, optional ID and reference arguments, and two services fetched through
 * Get.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Devices;
using elleDor.Views.Devices;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Devices{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDetailData : BaseContentPage{

        private DeviceDetailDataViewModel vm;
        private DeviceVO _dev;

        public DeviceDetailData(DeviceVO dev, int devID = 0, string referenceEntity = "", int referenceEntityID = 0){
            _dev = dev;
            // Only on Windows is a title set; on other platforms the page keeps none.
            if(CommonFunctions.IsWindows())
                Title = jalmerexRES.Device;
            IconImageSource = "info.png";
			// The view model is assigned before InitializeComponent, so bindings declared in XAML
			// already have it as their source.
			BindingContext = vm = new DeviceDetailDataViewModel(Get<IApp>(), Get<IPageInteractionContext>(), dev, devID, referenceEntity, referenceEntityID);

            InitializeComponent();
        }

    }
}
