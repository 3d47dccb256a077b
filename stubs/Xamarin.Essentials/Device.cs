// Stands in for Xamarin.Essentials' Vibration and Connectivity: this machine does not vibrate,
// and it counts as online (the ERP server is reached through its own address).
namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate(double duration)
        {
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
