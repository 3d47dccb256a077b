/*
 * Turns a Devices XML response into an observable collection of DeviceVO items. Writable
 * properties are filled by reflection from each record element, except two display lines.
 * AddressLine and AddressAddLine are composed from address properties of the same DeviceVO that
 * were already set in that loop. Parse appends to the current contents. ToString lists the items,
 * and ItemIsLast compares the loaded count with RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Devices;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Devices
{
    public class DeviceList : ObservableCollection<DeviceVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oDevices = root.Element("Devices");
            if (oDevices == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iDevice in oDevices.Elements("Device"))
            {
                // An empty Device element ends Parse, so devices after it are not added.
                if (iDevice.ToString() == "<Device></Device>")
                {
                    return;
                }

                DeviceVO iDeviceVO = new DeviceVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(DeviceVO).GetProperties())
                {
                    // Read-only properties are skipped here, so setPropValue only ever receives
                    // properties it can assign.
                    if (iPropInfo.CanWrite)
                    {
                        // Two property names are computed instead of read from XML; every other
                        // writable property takes its value from the record element.
                        switch (iPropInfo.Name)
                        {
                            // Built from properties on iDeviceVO, not from XML, so the line
                            // includes only address values assigned before AddressLine in the
                            // order GetProperties returns. With Name1 "N1", Name2 "N2", Street1
                            // "S1", Street2 empty, PostalCode "PC" and City "C", the result is "N1
                            // N2, S1, PC C".
                            case "AddressLine":
                                //AddressName
                                string paddressName = iDeviceVO.AddressName1;
                                // AddressName1 is taken as the start without a check; only the
                                // later parts are skipped when null or empty.
                                if (!string.IsNullOrEmpty(iDeviceVO.AddressName2))
                                {
                                    paddressName += " " + iDeviceVO.AddressName2;
                                }

                                //AddressStreet
                                if (!string.IsNullOrEmpty(iDeviceVO.AddressStreet1))
                                {
                                    paddressName += ", " + iDeviceVO.AddressStreet1;
                                }

                                if (!string.IsNullOrEmpty(iDeviceVO.AddressStreet2))
                                {
                                    paddressName += " " + iDeviceVO.AddressStreet2;
                                }

                                //AddressPostalCode
                                if (!string.IsNullOrEmpty(iDeviceVO.AddressPostalCode))
                                {
                                    paddressName += ", " + iDeviceVO.AddressPostalCode;
                                }

                                //AddressCity
                                if (!string.IsNullOrEmpty(iDeviceVO.AddressCity))
                                {
                                    paddressName += " " + iDeviceVO.AddressCity;
                                }

                                // The composed string is passed instead of the record element.
                                iDeviceVO.setPropValue(iPropInfo, paddressName);
                                break;
                                
                            // Joins AddressAdd1 to AddressAdd3 with ", ", skipping empty second
                            // and third parts. For example, "A1" and "A3" with an empty
                            // AddressAdd2 give "A1, A3".
                            case "AddressAddLine":
                                //AddressName
                                string paddressName2 = iDeviceVO.AddressAdd1;
                                if (!string.IsNullOrEmpty(iDeviceVO.AddressAdd2))
                                {
                                    paddressName2 += ", " + iDeviceVO.AddressAdd2;
                                }

                                if (!string.IsNullOrEmpty(iDeviceVO.AddressAdd3))
                                {
                                    paddressName2 += ", " + iDeviceVO.AddressAdd3;
                                }

                                iDeviceVO.setPropValue(iPropInfo, paddressName2);
                                break;

                            default:
                                // Every other writable property is read from the Device record
                                // element.
                                iDeviceVO.setPropValue(iPropInfo, iDevice);
                                break;
                        }
                    }
                }

                Add(iDeviceVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (DeviceVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(DeviceVO o)
        {
            // True only for the item at the last index while fewer than RecordCount devices are
            // loaded. RecordCount is not assigned in this class.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
