using System;
using Xamarin.Forms;

namespace elleDor.UX.Tools.MessageBoxes
{
    public class WarningBoxView : OverlayContentView
    {
        /// <summary>
        /// OK only hides the overlay; nothing is recorded for callers.
        /// </summary>
        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
    }
}
