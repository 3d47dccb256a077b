using System;
using Xamarin.Forms;
using elleDor.Classes.Tools;
namespace elleDor.UX.Tools.MessageBoxes
{
    public class ListBoxView : OverlayContentView
    {
        public string SelectedListItem;

        public StackLayout textAndButtonStack;

        public double totalHeight;

        /// <summary>
        /// Blank 5-unit label used as vertical padding.
        /// </summary>
        Label GetSpacer()
        {
            Label label = new Label();
            label.HeightRequest = 5;
            return label;
        }
        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
        void OnCancelButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }

        /// <summary>
        /// Height is -1 before layout, and totalHeight is not reset here, so each call adds onto
        /// the earlier sum.
        /// </summary>
        void RecalculateOverlaySize()
        {
            foreach (View v in textAndButtonStack.Children)
            {
                totalHeight += v.Height;
            }


        }
    }
}
