/*
 * Content container that carries a bindable shadow offset and colour; this class only stores the
 * values and draws no shadow itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infrastructure
{
    public class ShadowView : ContentView
    {
        /// <summary>
        /// The offset defaults to width 0 and height 3.
        /// </summary>
        public static readonly BindableProperty ShadowOffsetProperty =
        BindableProperty.Create
        (
            "ShadowOffsetProperty",
            typeof(Size),
            typeof(ShadowView),
            defaultValue: new Size(0, 3)
        );

        public Size ShadowOffset
        {
            get { return (Size)GetValue(ShadowOffsetProperty); }
            set { SetValue(ShadowOffsetProperty, value); }
        }

        /// <summary>
        /// The default colour is the light grey #EBEBEB.
        /// </summary>
        public static readonly BindableProperty ShadowColorProperty =
        BindableProperty.Create
        (
            "ShadowColorProperty",
            typeof(Color),
            typeof(ShadowView),
            defaultValue: Color.FromHex("#EBEBEB")
        );

        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }
    }
}
