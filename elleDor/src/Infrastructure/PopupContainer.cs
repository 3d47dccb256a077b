/*
 * Presents a popup by layering a tinted background and a centered shadowed frame inside a Grid.
 * Show sizes the frame's side margins from the current width, then runs its fade and scale
 * animations one after another, then calls OnAppearing on BasePopup content. Close runs shorter
 * fades and a downward slide, calls OnDisappearing, and removes the container from a Grid parent.
 * Unless built as modal content, tapping the background closes the popup.
 */
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Infrastructure
{
    public class PopupContainer : Grid
    {
        private const int MaxWidth = 350;
        private const int MinMargin = 20;

        private BoxView _background;
        private ShadowView _frame;
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(PopupContainer), Color.FromHex("#A0FFFFFF"), BindingMode.OneWay, propertyChanged: OnColorChanged);

        private static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = bindable as PopupContainer;
            popup.UpdateBackgroundColor();
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public View Content
        {
            get { return _frame.Content; }
            set { _frame.Content = value; }
        }

        public PopupContainer(bool isModalContent = false)
        {
            // Starts invisible so that Show can fade it in.
            _background = new BoxView { Opacity = 0 };
            Children.Add(_background);

            // Starts transparent and scaled to 0.85; Show brings both opacity and scale up to 1.
            _frame = new ShadowView()
            {
                Margin = new Thickness(MinMargin, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0,
                Scale = 0.85
            };
            Children.Add(_frame);

            if (!isModalContent)
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (s, e) =>
                {
                    Close();
                };
                _background.GestureRecognizers.Add(tapGesture);
            }

            // Applies the initial Color, since the property-changed callback does not run for the
            // default value.
            UpdateBackgroundColor();
        }

        private void UpdateBackgroundColor()
        {
            if (_background != null)
                _background.Color = Color;
        }

        public async Task Show()
        {
            SetContentMargin();
            await _background.FadeTo(0.75, 300, Easing.CubicOut);
            await _frame.FadeTo(1, 300, Easing.CubicOut);
            await _frame.ScaleTo(1, 300, Easing.CubicOut);
            if (_frame.Content is BasePopup popup)
                popup.OnAppearing();
        }

        public async Task Close()
        {
            await _background.FadeTo(0, 150, Easing.CubicOut);
            await _frame.FadeTo(0, 150, Easing.CubicOut);
            await _frame.TranslateTo(0, 20, 150, Easing.CubicOut);
            if (_frame.Content is BasePopup popup)
                popup.OnDisappearing();
            // The container removes itself only when its parent is a Grid.
            if (Parent is Grid parentGrid)
            {
                parentGrid.Children.Remove(this);
            }
        }

        private void SetContentMargin()
        {
            // The frame is at most MaxWidth wide and centered. For example, Width 300 gives
            // min(260, 350) = 260 and margins of 20 per side, while Width 800 gives 350 and
            // margins of 225.
            double horizontalMargin = Math.Min(Width - 40, MaxWidth);
            var margin = new Thickness((Width - horizontalMargin) / 2, 0);
            _frame.Margin = margin;
        }
    }
}
