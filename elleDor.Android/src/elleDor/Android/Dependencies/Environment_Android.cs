using Android.Content;
using Android.Util;

namespace elleDor.Android.Dependencies.Environment
{
    /// <summary>
    /// Screen measures of the device for the renderers.
    /// </summary>
    public static class Environment_Android
    {
        /// <summary>
        /// Density-independent pixels to pixels, by the display's density.
        /// </summary>
        public static float DpToPixels(Context context, float dp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, context.Resources.DisplayMetrics);
        }
    }
}
