using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

// The shared RoutingEffects resolve "Infrastructure.Effects.Entry.FocusEffect" and
// "Infrastructure.Effects.Entry.SearchEffect": group name plus export name.
[assembly: ResolutionGroupName("Infrastructure")]
[assembly: ExportEffect(typeof(Infrastructure.Droid.Effects.Entry.FocusEffect), "Effects.Entry.FocusEffect")]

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
