/*
 * Shows a short bold, centred message over a green tint at 0.25 opacity; the content is visible
 * only when toastMessage.IsNoE() returns false.
 */
using elleDor.Classes.Tools;
using Xamarin.Forms;

namespace elleDor.UX.Tools.MessageBoxes
{
    public class InfoToastView : OverlayContentView
    {

        public InfoToastView(string toastMessage = "")
                : base(true, ColorConstants.GreenOpa(0.25))
        {
            StackLayout overlayStack = new StackLayout();
            overlayStack.Children.Add(new Label { FontAttributes = FontAttributes.Bold, Text = toastMessage, HorizontalTextAlignment = TextAlignment.Center});
            OverlayContent = overlayStack;
            OverlayContentVisible =!toastMessage.IsNoE();
        }
    }
}
