using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace elleDor.UX.Tools.MessageBoxes
{
    /// <summary>
    /// A box laid over a page's content grid: a card with a title, a message, optional input
    /// views and buttons. Result tells which kind of button closed it.
    /// </summary>
    public class OverlayContentView : ContentView
    {
        private readonly Frame _card = new Frame { Padding = 12, HasShadow = true, VerticalOptions = LayoutOptions.Center, Margin = 20 };
        private readonly TaskCompletionSource<bool> _closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public bool Result { get; private set; }

        public Task<bool> Closed => _closed.Task;

        public View OverlayContent
        {
            get { return _card.Content; }
            set { _card.Content = value; }
        }

        public bool OverlayContentVisible
        {
            get { return _card.IsVisible; }
            set { _card.IsVisible = value; }
        }

        public OverlayContentView() : this(false, Color.FromRgba(0, 0, 0, 0.4))
        {
        }

        /// <summary>
        /// A transparent overlay lets touches through to the page below, as a toast does.
        /// </summary>
        public OverlayContentView(bool transparent, Color backgroundColor)
        {
            InputTransparent = transparent;
            BackgroundColor = backgroundColor;
            _card.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
            Content = _card;
        }

        public async Task ShowView(Color backgroundColor)
        {
            BackgroundColor = backgroundColor;
            IsVisible = true;
            await this.FadeTo(1, 150);
        }

        public void HideView()
        {
            IsVisible = false;
            _closed.TrySetResult(Result);
        }

        /// <summary>
        /// Builds the card: title, message, the given views and a row of buttons.
        /// </summary>
        protected StackLayout BuildContent(string title, string message, params View[] views)
        {
            var stack = new StackLayout();
            if (!string.IsNullOrEmpty(title))
                stack.Children.Add(new Label { Text = title, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["PrimaryTextColor"] });
            if (!string.IsNullOrEmpty(message))
                stack.Children.Add(new Label { Text = message, TextColor = (Color)Application.Current.Resources["PrimaryTextColor"] });
            foreach (var view in views)
                if (view != null)
                    stack.Children.Add(view);
            OverlayContent = stack;
            return stack;
        }

        /// <summary>
        /// A button that records its result before its own handler runs. A colour marker after the
        /// text ("Ja;red") is not shown.
        /// </summary>
        protected Button ResultButton(string text, bool result, EventHandler clicked)
        {
            var button = new Button { Text = text?.Split(';')[0] };
            button.Clicked += (s, e) => Result = result;
            button.Clicked += clicked;
            return button;
        }

        protected static StackLayout ButtonRow(params View[] buttons)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            foreach (var button in buttons)
                if (button != null)
                    row.Children.Add(button);
            return row;
        }
    }
}
