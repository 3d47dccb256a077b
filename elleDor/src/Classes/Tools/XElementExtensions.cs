/*
 * Reads typed values from named child elements of an XElement, turning a missing child into an
 * empty string before conversion. Each typed reader goes through GetElementValueString. Integers
 * are parsed with int.TryParse and fall back to 0; decimal, bool and DateTime values use the
 * DataTypeFunctions conversions.
 */
using System.Xml.Linq;

namespace elleDor.Classes.Tools
{
    public static class XElementExtensions
    {
        public static string GetElementValueString(this XElement parentElement, string elementName)
        {
            var element = parentElement.Element(elementName);
            if(element == null) return string.Empty;

            return element.Value;
        }
        public static int GetElementValueInt(this XElement parentElement, string elementName)
        {
            // A missing element and text such as "12a" both give 0; "42" gives 42.
            int.TryParse(parentElement.GetElementValueString(elementName), out var retval);
            return retval;
        }

        public static decimal GetElementValueDecimal(this XElement parentElement, string elementName) 
        {
            return DataTypeFunctions.CDec((object)parentElement.GetElementValueString(elementName));
        }
        public static bool GetElementValueBoolean(this XElement parentElement, string elementName, bool val = false)
        {
            return DataTypeFunctions.CBool(parentElement.GetElementValueString(elementName));
        }
        public static System.DateTime GetElementValueDateTime(this XElement parentElement, string elementName, bool val = false)
        {
            return DataTypeFunctions.CDate(parentElement.GetElementValueString(elementName));
        }

    }
}
