/*
 * Turns a DeviceServiceProducts XML response into an observable collection of
 * DeviceServiceProductVO items, setting each public property through setPropValue from the record
 * element. Parse appends to the current contents. ToString joins the item texts with separators,
 * and ItemIsLast marks the final loaded item while Count is below RecordCount.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Devices;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.Results.Devices
{
    public class DeviceServiceProductList : ObservableCollection<DeviceServiceProductVO>, IResult
    {
        public int RecordCount;

        /// <summary>
        /// Parsed XML-Element.
        /// </summary>
        /// <param name="root"></param>
        public void Parse(XElement root)
        {
            //RECORDSET
            XElement oDeviceServiceProducts = root.Element("DeviceServiceProducts");
            // No DeviceServiceProducts element means nothing is added.
            if (oDeviceServiceProducts == null)
            {
                return;
            }

            //RECORD
            foreach (XElement iDeviceServiceProduct in oDeviceServiceProducts.Elements("DeviceServiceProduct"))
            {
                // A content-less record ends the whole parse rather than being skipped.
                if (iDeviceServiceProduct.ToString() == "<DeviceServiceProduct></DeviceServiceProduct>")
                {
                    return;
                }

                DeviceServiceProductVO iDeviceServiceProductVO = new DeviceServiceProductVO();

                //Set all properties
                foreach (PropertyInfo iPropInfo in typeof(DeviceServiceProductVO).GetProperties())
                {
                    // Each property is handed to setPropValue along with the record element.
                    iDeviceServiceProductVO.setPropValue(iPropInfo, iDeviceServiceProduct);
                }

                Add(iDeviceServiceProductVO);
            }
        }

        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (DeviceServiceProductVO item in this)
            {
                sb.bAppend(item.ToString(false));
                sb.bAppend("----");
            }

            return sb.sString;
        }

        public bool ItemIsLast(DeviceServiceProductVO o)
        {
            // An item outside the list gives IndexOf -1, which matches Count - 1 only when the
            // list is empty.
            return IndexOf(o) == Count - 1 && Count < RecordCount;
        }
    }
}
