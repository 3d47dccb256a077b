/*
 * Holds the app's named colours as static Color values parsed from hex strings. It also has
 * helpers that return one of those colours at a chosen alpha, and helpers that make random
 * colours. StyleConstants imports these fields to build its button styles.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace elleDor.Classes.Tools
{
    [ExcludeFromCodeCoverage]
    public static class ColorConstants
    {
        public static Color Green = Color.FromHex("#94E0B3");
        public static Color GreenGray = Color.FromHex("#4B7059");
        /// <summary>
        /// Copies the red, green and blue channels of Green and sets alpha to opa, which Color
        /// takes as 0 to 1. The default 0.25 gives a quarter-opaque tint. The Yellow, Red and Blue
        /// helpers work the same way, and each reads its colour at call time.
        /// </summary>
        public static Color GreenOpa(double opa = 0.25)
        {
            return new Color(Green.R, Green.G, Green.B, opa);
        }

        public static Color LimeGreen = Color.FromHex("#32CD32");
        public static Color Yellow = Color.FromHex("#FFE8AA");
        public static Color YellowOpa(double opa = 0.25)
        {
            return new Color(Yellow.R, Yellow.G, Yellow.B, opa);
        }

        public static Color Orange = Color.FromHex("#FF9900");
        public static Color Red = Color.FromHex("#FF6666");
        public static Color RedOpa(double opa = 0.25)
        {
            return new Color(Red.R, Red.G, Red.B, opa);
        }

        public static Color Blue = Color.FromHex("#009EE0");
        public static Color BlueGray = Color.FromHex("#EDF2F5");
        public static Color BlueOpa(double opa = 0.25)
        {
            return new Color(Blue.R, Blue.G, Blue.B, opa);
        }

        public static Color Black = Color.FromHex("#000000");
        public static Color BlackGray = Color.FromHex("#555555");
        public static Color White = Color.FromHex("#FFFFFF");
        public static Color Gray = Color.FromHex("#B5B5B5");
        public static Color LightGray = Color.FromHex("#E8E8E8");
        public static Color LighterGray = Color.FromHex("#F2F2F2");
        public static Color Purple = Color.FromHex("#6666FF");
        public static Color LightPurple = Color.FromHex("#C7C7FF");
        public static Color RandomColor()
        {
            Random rand = new Random();
            // Next has an exclusive upper bound, so each channel is 0 to 254. FromRgba takes these
            // as 0–255 integers, and the alpha of 255 makes the colour opaque.
            Color rnd = Color.FromRgba(rand.Next(0, 255), rand.Next(0, 255), rand.Next(0, 255), 255);
            return rnd;
        }
        public static Color RandomColorOpa(double opa = 0.25)
        {
            Random rand = new Random();
            Color rnd = Color.FromRgba(rand.Next(0, 255), rand.Next(0, 255), rand.Next(0, 255), 255);
            // Keeps the random channels but replaces the opaque alpha with opa.
            return new Color(rnd.R, rnd.G, rnd.B, opa);
        }

        public static Color Transparent = Color.Transparent;
    }
}
