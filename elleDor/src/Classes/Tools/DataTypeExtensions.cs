/*
 * Extension methods that let strings, dates, decimals, colors, buttons and ints call shared
 * helpers in fluent style. Most members only forward to DataTypeFunctions, StringFunctions,
 * FrontendFunctions or CommonFunctions; the others contain small pieces of logic of their own. The
 * date formatters treat DateTime.MinValue as "no date" and return an empty string for it. The
 * string builders gsAdd, gsAddXMLNode and gsClauseAnd return new strings for chaining, so callers
 * must use the return value. Compress and Decompress are a pair: Deflate then Base64 going out,
 * and Base64 then Inflate coming back, both over UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace elleDor.Classes.Tools
{
    public static class DataTypeExtensions
    {
        /// <summary>
        /// IsNoE treats null and "" alike, and IsNNoE is its negation.
        /// </summary>
        public static bool IsNoE(this string sString) => string.IsNullOrEmpty(sString);
        public static bool IsNNoE(this string sString) => !string.IsNullOrEmpty(sString);

        public static string gstest(this string sString) => sString + " - - -";
        public static string gsReplace(this string sString, string find, string replace) => StringFunctions.Replace(sString, find, replace);

        /// <summary>
        /// Adds the separator only when the string already has content, so the first item gets no
        /// leading separator. For example, null.gsAdd("a", ",") gives "a", and then "a".gsAdd("b",
        /// ",") gives "a,b". The += changes only the local parameter.
        /// </summary>
        public static string gsAdd(this string sString, string add, string separator)
        {
            if (sString.IsNoE()) return add;
            return sString += separator + add;
        }

        /// <summary>
        /// Appends &lt;nodeName&gt;value&lt;/nodeName&gt; with value inserted as given. With cData
        /// the value is wrapped in a CDATA section, so markup characters inside it are read as text
        /// by an XML parser.
        /// </summary>
        public static string gsAddXMLNode(this string sString, string nodeName, string value, bool cData = false)
        {
            if (cData) value = "<![CDATA[" + value + "]]>";
            return sString + "<" + nodeName + ">" + value + "</" + nodeName + ">";
        }

        /// <summary>
        /// Joins two filter clauses with " AND " only when both are non-empty. Otherwise it returns
        /// whichever one is non-empty, or subclause when the first is empty. For example,
        /// "a=1".gsClauseAnd("b=2") gives "a=1 AND b=2", and "".gsClauseAnd("b=2") gives "b=2".
        /// </summary>
        public static string gsClauseAnd(this string sString, string subclause)
        {
            if (sString.IsNNoE() & subclause.IsNNoE()) return sString = sString + " AND " + subclause;
            else return sString = sString.IsNNoE() ? sString : subclause;
        }
        public static string gs2FullDateString(this DateTime dt)
        {
            // The custom patterns are applied with the current culture, so day and month names in
            // the full form follow CurrentCulture.
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToString("dddd, dd.MMMM yyyy");
        }
        public static string gs2DateString(this DateTime dt)
        {
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToString("dd.MM.yyyy");
        }
        public static string gs2DateTimeString(this DateTime dt, bool showSeconds = false)
        {
            if (dt == DateTime.MinValue) return string.Empty;
            if (showSeconds) return dt.ToString("dd.MM.yyyy HH:mm:ss");
            return dt.ToString("dd.MM.yyyy HH:mm");
        }
        public static string ToString(this DateTime dt)
        {
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToString();
        }

        /// <summary>
        /// The one-line members from here on only forward to the static helper classes, so their
        /// handling of null or bad input is whatever those helpers do.
        /// </summary>
        public static string gsFormatNumber(this decimal d, int decimals) => DataTypeFunctions.gsFormatNumber(d, decimals);

        public static int CInt(this object value) => DataTypeFunctions.CInt(value);
        public static string CStr(this object value) => DataTypeFunctions.CStr(value);
        public static decimal CDec(this string value, CultureInfo cultureInfo) => DataTypeFunctions.CDec(value, cultureInfo);
        public static decimal IncrementNumber(this string value, int decimals = 0, bool decrease = false) => DataTypeFunctions.IncrementNumber(value, decimals, decrease);
        public static string GetHexString(this Color color) => DataTypeFunctions.GetHexString(color);
        public static string gsConvertHTML2Plain(this string sHtml) => StringFunctions.gsConvertHTML2Plain(sHtml);
        public static void SetButtonHightlighted(this Button button, bool value, double opa = 0.5) => FrontendFunctions.SetButtonHightlighted(button, value, opa);
        public static void Vibrate(this int duration) => CommonFunctions.Vibrate(duration);

        /// <summary>
        /// Builds an #AARRGGBB string with alpha first. Each 0..1 channel is multiplied by 255 and
        /// truncated; for example, R = 0.5 gives 127, which is "7F". Opaque pure red yields
        /// #FFFF0000.
        /// </summary>
        public static string ToHexString(this Color color)
        {
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);
            var alpha = (int)(color.A * 255);
            var hex = $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";

            return hex;
        }

        /// <summary>
        /// Keeps R, G and B and replaces alpha with opa on the 0..1 scale.
        /// </summary>
        public static Color ToOpacity(this Color color, double opa = 0.25)
        {
            return new Color(color.R, color.G, color.B, opa);
        }

        /// <summary>
        /// UTF-8 bytes are turned into Base64. gsFromBase64 reverses this and throws
        /// FormatException on text that is not valid Base64.
        /// </summary>
        public static string gsBase64(this string sString)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(sString);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        public static string gsFromBase64(this string sString)
        {
            var base64EncodedBytes = Convert.FromBase64String(sString);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Deflates the UTF-8 bytes at the fastest level and returns them as Base64 so the result
        /// can be carried as text; Decompress is its inverse.
        /// </summary>
        public static string Compress(this string uncompressedString)
        {
            byte[] compressedBytes;

            using (var uncompressedStream = new MemoryStream(Encoding.UTF8.GetBytes(uncompressedString)))
            {
                using (var compressedStream = new MemoryStream())
                {
                    // setting the leaveOpen parameter to true to ensure that compressedStream will not be closed when compressorStream is disposed
                    // this allows compressorStream to close and flush its buffers to compressedStream and guarantees that compressedStream.ToArray() can be called afterward
                    using (var compressorStream = new DeflateStream(compressedStream, CompressionLevel.Fastest, true))
                    {
                        uncompressedStream.CopyTo(compressorStream);
                    }

                    // ToArray runs only after the compressor's using block has ended, because
                    // disposing the DeflateStream writes the final compressed block.
                    compressedBytes = compressedStream.ToArray();
                }

            }

            return Convert.ToBase64String(compressedBytes);
        }
        /// <summary>
        /// Reverses Compress in three steps: Base64 to bytes, inflate, then UTF-8 decode. Input
        /// that Compress did not produce fails either in FromBase64String or while reading the
        /// DeflateStream.
        /// </summary>
        public static string Decompress(this string compressedString)
        {
            byte[] decompressedBytes;

            // Not in a using block: the DeflateStream below was created without leaveOpen, so
            // disposing it also disposes this stream.
            var compressedStream = new MemoryStream(Convert.FromBase64String(compressedString));

            using (var decompressorStream = new DeflateStream(compressedStream, CompressionMode.Decompress))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    decompressorStream.CopyTo(decompressedStream);

                    decompressedBytes = decompressedStream.ToArray();
                }
            }

            return Encoding.UTF8.GetString(decompressedBytes);
        }
    }
}
