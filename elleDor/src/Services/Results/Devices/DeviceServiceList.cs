/*
 * Turns a DeviceServices XML response into an observable collection of DeviceServiceVO items, each
 * filled property by property through reflection from its record element. Parse appends to the
 * current contents. ToString prints the loaded items, and ItemIsLast reports the last one while
 * RecordCount shows that more exist.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Devices;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Devices
{
    public class DeviceServiceList : ObservableCollection<DeviceServiceVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oDeviceServices = root.Element("DeviceServices");
            // A missing DeviceServices element leaves the list as it was.
            if (oDeviceServices == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iDeviceService in oDeviceServices.Elements("DeviceService"))
            {
                // An empty DeviceService element returns immediately, so later records are not
                // read.
                if (iDeviceService.ToString() == "<DeviceService></DeviceService>")
                {
                    return;
                }

                DeviceServiceVO iDeviceServiceVO = new DeviceServiceVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(DeviceServiceVO).GetProperties())
                {
                    // The VO is filled only from XML here; no values are derived afterwards.
                    iDeviceServiceVO.setPropValue(iPropInfo, iDeviceService);
                }

                Add(iDeviceServiceVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (DeviceServiceVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(DeviceServiceVO o)
        {
            // With 10 items loaded and RecordCount 25, only the item at index 9 gives true.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
