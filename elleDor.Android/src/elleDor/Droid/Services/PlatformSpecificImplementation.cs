/*
 * Switches the current Android activity's window in and out of fullscreen for shared Xamarin.Forms
 * code, which resolves it through the assembly-level Dependency registration as IPlatformSpecific.
 */
using Infrastructure;

[assembly: Xamarin.Forms.Dependency(typeof(elleDor.Droid.Services.PlatformSpecificImplementation))]

namespace elleDor.Droid.Services
{
    public class PlatformSpecificImplementation : IPlatformSpecific
    {
        #region IPlatformSpecific implementation

        public void SetFullScreenMode(bool enabled)
        {
            var activity = Xamarin.Essentials.Platform.CurrentActivity;

            if (enabled)
            {
                activity.Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen);
                activity.Window.ClearFlags(global::Android.Views.WindowManagerFlags.ForceNotFullscreen);
                // Also hides the navigation bar; the cast is needed because this property is typed
                // as StatusBarVisibility.
                activity.Window.DecorView.SystemUiVisibility =
                    (global::Android.Views.StatusBarVisibility) (global::Android.Views.SystemUiFlags.HideNavigation | global::Android.Views.SystemUiFlags.Fullscreen);
            }
            else
            {
                activity.Window.ClearFlags(global::Android.Views.WindowManagerFlags.Fullscreen);
                activity.Window.AddFlags(global::Android.Views.WindowManagerFlags.ForceNotFullscreen);
                // Zero clears HideNavigation and Fullscreen, restoring both system bars.
                activity.Window.DecorView.SystemUiVisibility = 0;
            }
        }

        #endregion
    }
}
