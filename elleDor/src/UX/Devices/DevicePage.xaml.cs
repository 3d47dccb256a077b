/*
 * Builds a tabbed page for one device, taking its colors from application resources and its title
 * from the device's number and name, then adding four child pages that all receive the same
 * device.
 */
using elleDor.Classes.Tools;
using elleDor.UX.Support;
using elleDor.Services.VO.Devices;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicePage : TabbedPage
    {
        public DevicePage(DeviceVO dev) {
            InitializeComponent();
            // Each cast throws if the resource key is absent or holds a non-Color value.
            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
            // For example, number "D-17" and name "Pump" give the title "D-17 - Pump".
            Title = dev.DeviceNumber + " - " + dev.DeviceName;
            // Tabs appear in the order added; DeviceDetailData gets only the device, so its other
            // constructor arguments keep their defaults.
            Children.Add(new DeviceBaseData(dev));
            Children.Add(new DeviceDetailData(dev));
            Children.Add(new DeviceServicesPage(dev));
            Children.Add(new SupportCasesPage("esbDevices", dev.DeviceID));
        }
    }
}
