using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// Colours code sets on buttons; primary and warn are those of the ColorPalette.* keys in
    /// App.xaml (ButtonPrimary, IconWarn), disabled is its grey.
    /// </summary>
    public static class ColorPalette
    {
        public static readonly Color ButtonPrimary = Color.FromHex("#009EE0");
        public static readonly Color ButtonDisabled = Color.FromHex("#B5B5B5");
        public static readonly Color ButtonWarn = Color.FromHex("#FF6666");
        public static readonly Color TextLight = Color.FromHex("#FFFFFF");
        public static readonly Color TextDark = Color.FromHex("#000000");
    }
}
