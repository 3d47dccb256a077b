/*
 * Adds a large bold title label and a 2-unit accent line to the base popup's children and exposes
 * the label text as Title. Both are then lowered in z-order, which leaves them behind any children
 * added later.
 */
using Infrastructure;
using Xamarin.Forms;

namespace Infrastructure
{
    public class TitlePopup : BasePopup
    {
        Label _title;

        BoxView _titleLine;

        public string Title
        {
            get
            {
                return _title.Text;
            }

            set
            {
                _title.Text = value;
            }
        }

        public TitlePopup()
        {
            _title = new Label
            {
                Margin = 12,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"]
            };

            Children.Add(_title);

            _titleLine = new BoxView
            {
                HeightRequest = 2,
                Color = BackgroundColor = (Color)Application.Current.Resources["AccentBackgroundColor"],
                BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"]
            };

            Children.Add(_titleLine);

            // LowerChild sends a child to the back, so lowering the line first and the title
            // second leaves the title backmost, with the line just above it.
            LowerChild(_titleLine);
            LowerChild(_title);
        }
    }
}
