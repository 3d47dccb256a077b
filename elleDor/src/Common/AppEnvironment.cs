/*
 * Collects device and platform details for the app. These are identifiers and OS data from the
 * platform's IDeviceIdentifier service, a geolocation, shared color constants, platform-scaled
 * label font sizes, platform font file names and a small string lookup. The constructor fills the
 * device data and sets placeholder coordinates. Refresh re-reads the device data and then tries to
 * replace the coordinates with a real position from LocationManager. The static font members
 * compute their values on each access from the running platform.
 */
using System.Globalization;
using System.Threading.Tasks;
using elleDor.Interfaces;
using elleDor.Resources;
using Xamarin.Forms;
using Infrastructure;

namespace elleDor.Common
{
    public class AppEnvironment : IAppEnvironment
    {
        /// <summary>
        /// Colors are hex RGB strings in #RRGGBB form, shared across pages by name.
        /// </summary>
        public const string sColorGreen = "#94E0B3";
        public const string sColorGreenGray = "#4B7059";
        public const string sColorLimeGreen = "#32CD32";
        public const string sColorYellow = "#FFE8AA";
        public const string sColorOrange = "#FF9900";
        public const string sColorRed = "#FF6666";
        public const string sColorBlue = "#009EE0";
        public const string sColorBlueGray = "#EDF2F5";
        public const string sColorBlack = "#000000";
        public const string sColorBlackGray = "#555555";
        public const string sColorWhite = "#FFFFFF";
        public const string sColorGray = "#B5B5B5";
        public const string sColorLightGray = "#E8E8E8";
        public const string sColorLighterGray = "#F2F2F2";
        public const string sColorPurple = "#6666FF";
        public const string sColorLightPurple = "#C7C7FF";


        public string DeviceSerial { get; private set; }

        public string DeviceModel { get; private set; }

        public string OsVersion { get; private set; }

        public string OsBuild { get; private set; }

        /// <summary>
        /// Latitude and Longitude are strings, held at "0.0" until Refresh obtains a position.
        /// </summary>
        public string Latitude { get; private set; }

        public string Longitude { get; private set; }

        /// <summary>
        /// Each size is read from Xamarin.Forms for a Label at the named size, scaled per platform,
        /// and recomputed on every access.
        /// </summary>
        public static double LabelFontSizeMicro => FontSizePlatformScale(Device.GetNamedSize(NamedSize.Micro, typeof(Label)));

        public static double LabelFontSizeSmall => FontSizePlatformScale(Device.GetNamedSize(NamedSize.Small, typeof(Label)));

        public static double LabelFontSizeDefault => FontSizePlatformScale(Device.GetNamedSize(NamedSize.Default, typeof(Label)));

        public static double LabelFontSizeMedium => FontSizePlatformScale(Device.GetNamedSize(NamedSize.Medium, typeof(Label)));

        public static double LabelFontSizeLarge => FontSizePlatformScale(Device.GetNamedSize(NamedSize.Large, typeof(Label)));

        public static string FontNormal => FontPlatform("normal");

        public static string FontBold => FontPlatform("bold");

        public static string FontItalic => FontPlatform("italic");

        /// <summary>
        /// Scales a font size to 80% on UWP and 90% on iOS, leaving Android and any other platform
        /// unchanged. A size of 20 becomes 16 on UWP and 18 on iOS.
        /// </summary>
        private static double FontSizePlatformScale(double size)
        {

            switch (Device.RuntimePlatform)
            {
                case Device.UWP:
                    size = size * 0.8;
                    break;
                case Device.iOS:
                    size = size * 0.9;
                    break;
                case Device.Android:
                    break;
            }

            return size;

        }

        /// <summary>
        /// Returns a font file reference for the platform and style. UWP and Android map to bundled
        /// font files with a family name after the '#'. iOS, unknown styles and unknown platforms
        /// get an empty string.
        /// </summary>
        private static string FontPlatform(string type)
        {

            switch (Device.RuntimePlatform)
            {
                case Device.UWP:
                    switch (type)
                    {
                        case "normal":
                            return "/Assets/IBMPlexMono-Regular.ttf#IBM Plex Mono";
                        case "bold":
                            return "/Assets/IBMPlexMono-SemiBold.ttf#IBM Plex Mono Bold";
                        case "italic":
                            return "/Assets/IBMPlexMono-Italic.ttf#IBM Plex Mono Italic";
                        default:
                            return "";
                    }
                case Device.iOS:
                    switch (type)
                    {
                        case "normal":
                            return "";
                        case "bold":
                            return "";
                        case "italic":
                            return "";
                        default:
                            return "";
                    }
                case Device.Android:
                    switch (type)
                    {
                        case "normal":
                            return "Roboto-Bold.ttf#Roboto";
                        case "bold":
                            return "Roboto-Bold.ttf#Roboto";
                        case "italic":
                            return "Roboto-Italic.ttf#Roboto";
                        default:
                            return "";
                    }
                default:
                    return "";
            }

        }

        /// <summary>
        /// Maps the keys "OK" and "Abort" to strings from the jalmerexRES resources. Any other key
        /// comes back unchanged, so passing "Cancel" returns "Cancel".
        /// </summary>
        public static string GetDictonaryString(string type)
        {
            switch (type) {
                case "OK":
                    return jalmerexRES.OK;
                case "Abort":
                    return jalmerexRES.Abort;
                default:
                    return type;
            }
            
        }

        /// <summary>
        /// Fills the device data once at construction from the platform service registered with
        /// DependencyService; no location is requested here.
        /// </summary>
        public AppEnvironment()
        {
            // Retrieving hardware identifier
            var deviceService = Xamarin.Forms.DependencyService.Get<IDeviceIdentifier>();
            this.DeviceSerial = deviceService.GetUniqueDeviceIdentfier();
            this.DeviceModel = deviceService.GetDeviceModel();
            this.OsVersion = deviceService.GetOsVersion();
            this.OsBuild = deviceService.GetOsBuild();

            // A model that is empty or only whitespace is replaced by a fixed placeholder name, so
            // the model is never blank.
            if (string.IsNullOrEmpty(this.DeviceModel.Trim()))
            {
                this.DeviceModel = "Unbekanntes Gerät";
            }

            // Coordinates start as the strings "0.0" so they are never null before Refresh runs.
            this.Latitude = "0.0";
            this.Longitude = "0.0";

        }

        /// <summary>
        /// Re-reads the same device data as the constructor and then looks up the location.
        /// Awaiting it can take as long as the geolocation timeout.
        /// </summary>
        public async Task Refresh()
        {

            var deviceService = Xamarin.Forms.DependencyService.Get<IDeviceIdentifier>();
            this.DeviceSerial = deviceService.GetUniqueDeviceIdentfier();
            this.DeviceModel = deviceService.GetDeviceModel();
            this.OsVersion = deviceService.GetOsVersion();
            this.OsBuild = deviceService.GetOsBuild();

            if (string.IsNullOrEmpty(this.DeviceModel.Trim()))
            {
                this.DeviceModel = "Unbekanntes Gerät";
            }

            //Get geolocation
            this.Latitude = "0.0";
            // Coordinates are reset before the lookup, so a failed or missing position leaves
            // "0.0" rather than the previous values.
            this.Longitude = "0.0";

            var position = await LocationManager.GetDeviceGeoPosition();

            if (position != null)
            {
                // InvariantCulture keeps the decimal point as '.', so 48.5 is stored as "48.5"
                // even on a device whose culture writes "48,5".
                this.Latitude = position.Latitude.ToString(CultureInfo.InvariantCulture);
                this.Longitude = position.Longitude.ToString(CultureInfo.InvariantCulture);
            }
        }

    }
}
