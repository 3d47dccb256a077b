/*
 * Gets the device position through the Geolocator plugin. It prefers the last known location and
 * requests a fresh fix only when none is cached, bounded by the app's timeout setting; null stands
 * for any failure.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace elleDor.Common
{
    public static class LocationManager
    {
        public static async Task<Position> GetDeviceGeoPosition()
        {
            try
            {
                var settings = App.Current.Settings;

                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 10;

                // Unavailable or disabled geolocation yields null without asking for a position.
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    return null;
                }

                var position = await locator.GetLastKnownLocationAsync();

                if (position != null)
                {
                    return position;
                }
                else
                {
                    // settings.Timeout is taken as a number of seconds.
                    position = await locator.GetPositionAsync(TimeSpan.FromSeconds(settings.Timeout));
                    return position;
                }
            }
            catch (Exception)
            {
                // Any exception from the plugin or from reading the settings becomes null.
                return null;
            }
        }

    }
}
