/*
 * Turns a DeviceServiceIntervalDays XML response into an observable collection of
 * DeviceServiceIntervalDayVO items, filling every public property by reflection from each record
 * element with no further derived values. Parse appends to the current contents. ToString lists
 * the items, and ItemIsLast uses RecordCount to report the last loaded item while more remain.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Devices;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Devices
{
    public class DeviceServiceIntervalDaysList : ObservableCollection<DeviceServiceIntervalDayVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oDeviceServiceIntervalDays = root.Element("DeviceServiceIntervalDays");
            // Without the recordset element nothing is added.
            if (oDeviceServiceIntervalDays == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iDeviceServiceIntervalDay in oDeviceServiceIntervalDays.Elements("DeviceServiceIntervalDay"))
            {
                // An element with no content returns from Parse, so any following records are
                // skipped.
                if (iDeviceServiceIntervalDay.ToString() == "<DeviceServiceIntervalDay></DeviceServiceIntervalDay>")
                {
                    return;
                }

                DeviceServiceIntervalDayVO iDeviceServiceIntervalDayVO = new DeviceServiceIntervalDayVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(DeviceServiceIntervalDayVO).GetProperties())
                {
                    // setPropValue receives each property together with the whole record element.
                    iDeviceServiceIntervalDayVO.setPropValue(iPropInfo, iDeviceServiceIntervalDay);
                }

                Add(iDeviceServiceIntervalDayVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (DeviceServiceIntervalDayVO item in this)
            {
                sb.bAppend(item.ToString(false));
                // Each item is followed by "----", the last one included.
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(DeviceServiceIntervalDayVO o)
        {
            // Gives false for every item once Count reaches RecordCount.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
