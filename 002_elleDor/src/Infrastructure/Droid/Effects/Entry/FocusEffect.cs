using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Infrastructure.Droid.Effects.Entry
{
    /// <summary>
    /// Attaches and detaches nothing, so applying it leaves the control unchanged.
    /// </summary>
    public class FocusEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
        }

        protected override void OnDetached()
        {
        }
    }
}
