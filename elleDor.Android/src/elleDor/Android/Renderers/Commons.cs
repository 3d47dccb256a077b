/*
 * Shared background for the custom renderers: a rectangle filled with the app's secondary
 * background colour and outlined in its accent colour.
 */
using Android.Content;
using Android.Graphics.Drawables;
using elleDor.Android.Dependencies.Environment;
using Xamarin.Forms.Platform.Android;

namespace elleDor.Android.Renderers
{
    public class Commons
    {
        /// <summary>
        /// strokeWidth is used as raw pixels, while cornerRadius passes through DpToPixels; both
        /// colour keys must exist in the app resources, or the lookup throws.
        /// </summary>
        public static GradientDrawable GetControlBackground(Context context, int strokeWidth, int cornerRadius)
        {
            var material = new GradientDrawable();
            material.SetShape(ShapeType.Rectangle);
            material.SetColor(((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["SecondaryBackgroundColor"]).ToAndroid());
            material.SetStroke(strokeWidth, ((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["AccentBackgroundColor"]).ToAndroid());
            material.SetCornerRadius(Environment_Android.DpToPixels(context, cornerRadius));
            return material;

          
        }
    }
}
