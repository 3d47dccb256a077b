/*
 * Resource dictionary whose entries are loaded from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.Themes
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
		{
			InitializeComponent();
        }
    }
}
