/*
 * Base for value objects that turn their public properties into text and back by reflection.
 * ToString walks each readable property and asks propertyString for a "Name: value" fragment or an
 * XML element. ToPropertyNames lists the writable properties, and setPropValue fills one property
 * from the same-named child of an XElement.
 */
using elleDor.Classes.Tools;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;

namespace elleDor.Services.VO
{
    public class BaseVO : INotifyPropertyChanged
    {
        /// <summary>
        /// Readable, so ToString includes it, but ToPropertyNames skips it by a case-insensitive
        /// name match.
        /// </summary>
        public int CurrentScanRecordID { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument from a property setter, the compiler passes that property's name.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Null values become empty text. In XML mode the value is recast by type, strings are
        /// wrapped in CDATA, and the result is enclosed in an element named after the property,
        /// e.g. &lt;Name&gt;&lt;![CDATA[Bob]]&gt;&lt;/Name&gt;.
        /// </summary>
        public string propertyString(PropertyInfo prop, bool xml)
        {
            string l_value = string.Empty;
            if (prop.GetValue(this) != null)
            {
                l_value = prop.GetValue(this).ToString();
            }
            if (xml)
            {
                // Matches on the lower-cased CLR type name, so nullable types (named Nullable`1)
                // and unlisted types keep their plain ToString text.
                switch (prop.PropertyType.Name.ToLower())
                {
                    case "integer":
                    case "int32":
                        l_value = DataTypeFunctions.CStr(DataTypeFunctions.CInt(prop.GetValue(this)));
                        break;
                    case "string":
                        l_value = "<![CDATA[" + l_value + "]]>";
                        break;
                    case "boolean":
                        l_value = DataTypeFunctions.CStr(DataTypeFunctions.CInt(prop.GetValue(this)));
                        break;
                    case "decimal":
                        l_value = DataTypeFunctions.CStr(DataTypeFunctions.CDec(prop.GetValue(this)));
                        break;
                    case "datetime":
                        l_value = DataTypeFunctions.CStr(DataTypeFunctions.CDate(prop.GetValue(this)));
                        break; 
                }
                l_value = "<" + prop.Name + ">" + l_value + "</" + prop.Name + ">";
            }
            else
            {
                l_value = prop.Name + ": " + l_value;
            }
            return l_value;
        }
        /// <summary>
        /// Fragments are joined with no separator, e.g. "Name: BobAge: 3". A call to ToString()
        /// with no argument still resolves to object.ToString().
        /// </summary>
        public string ToString(bool xml = false)
        {
            string l_result = string.Empty;
            foreach (var prop in Type.GetType(this.GetType().ToString()).GetProperties())
            {
                if (prop.CanRead)
                {
                    l_result += propertyString(prop, xml);
                }
            }
            return l_result;
        }
        /// <summary>
        /// Example: writable Name and Age plus CurrentScanRecordID give "Name,Age".
        /// </summary>
        public string ToPropertyNames()
        {
            string l_result = string.Empty;
            foreach (var prop in Type.GetType(this.GetType().ToString()).GetProperties())
            {
                if (prop.CanWrite && prop.Name.ToLower() != "currentscanrecordid")
                {
                    if (!string.IsNullOrEmpty(l_result))
                    {
                        l_result += ",";
                    }
                    l_result += prop.Name;
                }
            }
            return l_result;
        }
        /// <summary>
        /// A TimeSpan takes the time of day of a parsed DateTime. Types not listed leave the
        /// property unchanged.
        /// </summary>
        public void setPropValue(PropertyInfo prop, XElement element)
        {
            if (prop.CanWrite)
            {
                string l_type = prop.PropertyType.Name.ToLower();
                switch (l_type)
                {
                    case "string":
                        prop.SetValue(this, element.GetElementValueString(prop.Name));
                        break;
                    case "integer":
                    case "int32":
                        prop.SetValue(this, element.GetElementValueInt(prop.Name));
                        break;
                    case "decimal":
                        prop.SetValue(this, element.GetElementValueDecimal(prop.Name));
                        break;
                    case "boolean":
                        prop.SetValue(this, element.GetElementValueBoolean(prop.Name, false));
                        break;
                    case "timespan":
                        prop.SetValue(this, element.GetElementValueDateTime(prop.Name, false).TimeOfDay);
                        break;
                    case "datetime":
                        prop.SetValue(this, element.GetElementValueDateTime(prop.Name, false));
                        break;
                }
                // Runs after the switch, so a Memo or MemoText value just read is replaced by its
                // gsConvertHTML2Plain result.
                l_type = prop.Name;
                if (l_type == "Memo"  || l_type == "MemoText")
                {
                    prop.SetValue(this, StringFunctions.gsConvertHTML2Plain((string)prop.GetValue(this)));
                }
            }
        }
        /// <summary>
        /// No CanWrite check or conversion: the property must accept a string, or reflection
        /// throws.
        /// </summary>
        public void setPropValue(PropertyInfo prop, string text)
        {
            prop.SetValue(this, text);
        }
    }
}
