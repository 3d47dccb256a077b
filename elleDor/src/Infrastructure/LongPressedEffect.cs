using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// Runs Command when the view is pressed for Duration ms. Setting a command adds the effect to
    /// the view; the platform effect exported as "Infrastructure.LongPressedEffect" detects the
    /// long press and runs GetCommand(view).
    /// </summary>
    public class LongPressedEffect : RoutingEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null, propertyChanged: OnCommandChanged);

        public static readonly BindableProperty DurationProperty =
            BindableProperty.CreateAttached("Duration", typeof(int), typeof(LongPressedEffect), 500);

        public LongPressedEffect() : base("Infrastructure.LongPressedEffect")
        {
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static int GetDuration(BindableObject view)
        {
            return (int)view.GetValue(DurationProperty);
        }

        public static void SetDuration(BindableObject view, int value)
        {
            view.SetValue(DurationProperty, value);
        }

        static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null && bindable is Element element && !element.Effects.OfType<LongPressedEffect>().Any())
                element.Effects.Add(new LongPressedEffect());
        }
    }
}
