using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// The swipe item of a SwipeViewEx, written as its direct child. Its IsEnabled can be bound
    /// (MenuItem's own is read-only for bindings); the value is passed on to MenuItem.IsEnabled.
    /// </summary>
    public class SwipeItem2 : SwipeItem
    {
        public static new readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(SwipeItem2), true,
                propertyChanged: (bindable, oldValue, newValue) => ((MenuItem)bindable).IsEnabled = (bool)newValue);

        public new bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
    }
}
