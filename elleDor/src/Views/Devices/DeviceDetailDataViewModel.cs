/*
 * Holds a device for the device detail-data page. The constructor takes an optional device, an ID
 * and an optional reference entity, derives the missing ID and reference from them, and builds an
 * action menu that prints a label or creates a task. It defines no commands and loads no data of
 * its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Devices;
using elleDor.Services.VO.Devices;
using elleDor.Services.VO.Tools;
using elleDor.UX.Devices;

namespace elleDor.Views.Devices
{
    public class DeviceDetailDataViewModel : BaseViewModel
    {

        private List<DeviceVO> _devs; 
        public DeviceVO _dev { get; set; }

        public int _devid { get; set; } = 0;

        public string _referenceEntity { get; set; } = string.Empty;

        public int _referenceEntityID { get; set; } = 0;

        public DeviceDetailDataViewModel(IApp app, Infrastructure.IPageInteractionContext context, DeviceVO dev, int devid = 0, string referenceEntity = "", int referenceEntityID = 0) : base(app, context)
        {

            _dev = dev;
            init = _dev != null;

            // A zero ID is taken from the supplied device, for example device 42 gives _devid 42.
            // A non-zero devid is kept as given.
            if (devid == 0 && init) devid = dev.DeviceID;

            _devid = devid;
            _referenceEntity = referenceEntity;
            _referenceEntityID = referenceEntityID;

            // An empty reference, as IsNoE judges it, becomes "esbDevices" with the device ID, and
            // TakePhoto uses that pair.
            if (_referenceEntity.IsNoE())
            {
                _referenceEntity = "esbDevices";
                _referenceEntityID = _devid;
            }

            Initialize(context.CurrentPage);

            actionTitle = jalmerexRES.DevicesActionTitle;
            actionTitleMessage = jalmerexRES.ContextChooseOption;
            actionTarget = "DeviceOptions";
            actionTypes = new Dictionary<string, string>();
            // The menu values "PrintLabel" and "NewTask" must match the case labels in
            // OnViewModelActionChanged, and label printing appears only when the "Label" module
            // exists.
            if (HasModule("Label")) actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");
            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");

        }

        /// <summary>
        /// Acts on the identifier chosen in the menu, ignores unknown identifiers and shows any
        /// exception as an error message.
        /// </summary>
        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            try
            {
                switch (properyName)
                {
                    case "PrintLabel":
                        await PrintEntityLabel("esbDevices", _dev.DeviceID, _dev.DeviceNumber);
                        break;
                    case "NewTask":
                        TaskVO task = await _TaskFunctions.TaskCreate("", "esbDevices", _dev.DeviceID);
                        if (task != null) await _TaskFunctions.OpenTask(task);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(ex.Message);
            }
        }

        private async Task TakePhoto()
        {
            // With no device ID the method returns before the progress indicator is switched on.
            if (_devid == 0)
                return;

            IsProgressActive = true;

            MediaFunctions mediaFunctions = new MediaFunctions();

            await mediaFunctions.TakePhoto(_referenceEntity, _referenceEntityID.ToString(), "", "");
            IsProgressActive = false;
        }

        private void RefreshButtonState()
        {
        }
    }
}
