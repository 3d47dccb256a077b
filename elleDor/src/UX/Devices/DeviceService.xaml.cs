/*
 * Page for one device service, titled with the device number plus either the service description
 * or a resource label, and bound to a view model built from services resolved through Get together
 * with the device and service.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace elleDor.UX.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceServicePage : Infrastructure.BaseContentPage
    {
        Views.Devices.DeviceServiceViewModel _viewModel;

        Services.VO.Devices.DeviceVO _dev;
        Services.VO.Devices.DeviceServiceVO _service;

        public DeviceServicePage(Services.VO.Devices.DeviceVO dev, Services.VO.Devices.DeviceServiceVO service)
        {
            Title = dev.DeviceNumber + " - " + elleDor.Resources.jalmerexRES.New;
            // With a null service the title keeps the resource label set above.
            if(service != null)
            {
                Title = dev.DeviceNumber + " - " + service.Description;
            }
            _dev = dev;
            _service = service;
            // One instance serves as both _viewModel and BindingContext, set before the XAML
            // loads.
            BindingContext = _viewModel = new Views.Devices.DeviceServiceViewModel(Get<Interfaces.IApp>(),
                                                                            Get<Infrastructure.IPageInteractionContext>(),
                                                                            dev, service);
            InitializeComponent();
        }

    }
}
