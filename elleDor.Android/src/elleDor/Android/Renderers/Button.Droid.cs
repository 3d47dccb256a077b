/*
 * Replaces the Forms button renderer so Buttons show their text in the case given, because Android
 * buttons otherwise draw their text in capitals.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using elleDor.Android.Renderers;
using elleDor.Android.Dependencies.Environment;


[assembly: ExportRenderer(typeof(Button), typeof(BITButtonRenderer))]
namespace elleDor.Android.Renderers
{
    class BITButtonRenderer : ButtonRenderer
    {
        public BITButtonRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            this.Control.SetAllCaps(false);
           
        }
    }
}
