/*
 * Builds the nature theme's resource dictionary from its XAML when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.Themes
{
    public partial class NatureTheme : ResourceDictionary
    {
        public NatureTheme()
        {
            InitializeComponent();
        }
    }
}
