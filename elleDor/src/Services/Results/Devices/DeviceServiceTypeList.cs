/*
 * Turns a DeviceServiceTypes XML response into an observable collection of DeviceServiceTypeVO
 * items by passing every public property and the record element to setPropValue. Parse appends to
 * the current contents. ToString lists the items, and ItemIsLast reports the last loaded item
 * while fewer than RecordCount are present.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Devices;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Devices
{
    public class DeviceServiceTypeList : ObservableCollection<DeviceServiceTypeVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oDeviceServiceTypes = root.Element("DeviceServiceTypes");
            // A response without DeviceServiceTypes adds nothing.
            if (oDeviceServiceTypes == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iDeviceServiceType in oDeviceServiceTypes.Elements("DeviceServiceType"))
            {
                // Parsing stops at the first empty record, and any records after it are lost.
                if (iDeviceServiceType.ToString() == "<DeviceServiceType></DeviceServiceType>")
                {
                    return;
                }

                DeviceServiceTypeVO iDeviceServiceTypeVO = new DeviceServiceTypeVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(DeviceServiceTypeVO).GetProperties())
                {
                    // There is no post-processing, so each value comes straight from setPropValue.
                    iDeviceServiceTypeVO.setPropValue(iPropInfo, iDeviceServiceType);
                }

                Add(iDeviceServiceTypeVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (DeviceServiceTypeVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(DeviceServiceTypeVO o)
        {
            // RecordCount is not set by Parse; while it is 0, this always returns false.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
