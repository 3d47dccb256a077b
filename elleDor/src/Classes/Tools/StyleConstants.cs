/*
 * Builds shared Xamarin.Forms Button styles once, in the static constructor, from ColorConstants
 * colours and two application resources. The green, red, yellow and blue styles set a background,
 * a text colour, a border width of 1 and a BlackGray border. The list style takes its colours from
 * the application's resource dictionary, has no border, and requests a 300 by 38 size.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using static elleDor.Classes.Tools.ColorConstants;

namespace elleDor.Classes.Tools
{
    [ExcludeFromCodeCoverage]
    public static class StyleConstants
    {
        public static Style GreenButtonStyle;
        public static Style RedButtonStyle;
        public static Style YellowButtonStyle;
        public static Style BlueButtonStyle;
        public static Style ListButtonStyle;

        /// <summary>
        /// Runs before the first access to any of these fields. Color is a struct, so each setter
        /// keeps the colour value as it was at that moment; reassigning a ColorConstants field
        /// later does not change these styles.
        /// </summary>
        static StyleConstants()
        {
            // Each style targets Button, so it applies only to Button elements.
            var greenStyle = new Style(typeof(Xamarin.Forms.Button));

            greenStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = Green });
            greenStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.TextColorProperty, Value = BlackGray });
            greenStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderWidthProperty, Value = 1 });
            greenStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderColorProperty, Value = BlackGray });

            GreenButtonStyle = greenStyle;

            var redStyle = new Style(typeof(Xamarin.Forms.Button));
            redStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = Red });
            // Red and blue buttons use white text; green and yellow use BlackGray.
            redStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.TextColorProperty, Value = White });
            redStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderWidthProperty, Value = 1 });
            redStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderColorProperty, Value = BlackGray });

            RedButtonStyle = redStyle;

            var yellowStyle = new Style(typeof(Xamarin.Forms.Button));

            yellowStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = Yellow });
            yellowStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.TextColorProperty, Value = BlackGray });
            yellowStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderWidthProperty, Value = 1 });
            yellowStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderColorProperty, Value = BlackGray });

            YellowButtonStyle = yellowStyle;

            var blueStyle = new Style(typeof(Xamarin.Forms.Button));
            blueStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = Blue });
            blueStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.TextColorProperty, Value = White });
            blueStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderWidthProperty, Value = 1 });
            blueStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderColorProperty, Value = BlackGray });

            BlueButtonStyle = blueStyle;

            var listStyle = new Style(typeof(Xamarin.Forms.Button));
            
            // Reads SecondaryBackgroundColor and PrimaryTextColor from
            // Application.Current.Resources, so the first use of StyleConstants must come after
            // the application and these resources exist. A missing key or a non-Color value throws
            // inside the static constructor, and the runtime reports that as a
            // TypeInitializationException.
            listStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = (Color)Application.Current.Resources["SecondaryBackgroundColor"] });
            listStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.TextColorProperty, Value = (Color)Application.Current.Resources["PrimaryTextColor"] });
            // No border here, unlike the colour styles.
            listStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.Button.BorderWidthProperty, Value = 0 });
            listStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.WidthRequestProperty, Value = 300 });
            listStyle.Setters.Add(new Setter() { Property = Xamarin.Forms.VisualElement.HeightRequestProperty, Value = 38 });

            ListButtonStyle = listStyle;
        }
    }
}
