/*
 * Renders each Forms Editor with the shared outlined background and inner padding, and with a
 * plain keyboard unless numeric input was asked for.
 */
using Android.Content;
using Android.Graphics.Drawables;
using elleDor.Android.Dependencies.Environment;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(elleDor.Android.Renderers.BITEditorRenderer))]
namespace elleDor.Android.Renderers
{
    class BITEditorRenderer : EditorRenderer
    {
        public BITEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Element.Keyboard != Keyboard.Numeric)
            {
                // KeyboardFlags.None turns off auto-capitalisation, spell checking and suggestions
                // for any keyboard other than numeric.
                Element.Keyboard = Keyboard.Create(KeyboardFlags.None);
            }

            if (Control != null)
            {
                Control.SetBackground(Commons.GetControlBackground(Context, 3, 1));

                // Horizontal padding is 8 dp converted to pixels, while the vertical 8 is passed
                // as raw pixels.
                Control.SetPadding((int)Environment_Android.DpToPixels(Context, 8), 8, (int)Environment_Android.DpToPixels(Context, 8), 8);
            }
        }
    }
}
