/*
 * Gives each Forms TimePicker the shared outlined background and its own padding.
 */
using Android.Content;
using elleDor.Android.Dependencies.Environment;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using elleDor.Android.Renderers;

[assembly: ExportRenderer(typeof(TimePicker), typeof(BITTimePickerRenderer))]
namespace elleDor.Android.Renderers
{
    class BITTimePickerRenderer : TimePickerRenderer
    {
        public BITTimePickerRenderer(Context context) : base(context)
        {
           
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

       

            // When Control is null, no styling is applied.
            if (Control != null)
            {
                Control.SetBackground(Commons.GetControlBackground(Context, 3, 1));

                // The sides get 8 dp converted to pixels, while top and bottom get 4 raw pixels.
                Control.SetPadding((int)Environment_Android.DpToPixels(Context, 8), 4, (int)Environment_Android.DpToPixels(Context, 8), 4);
            }
        }
    }
}
