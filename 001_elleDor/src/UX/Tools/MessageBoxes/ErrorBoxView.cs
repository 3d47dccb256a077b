using System;
using Xamarin.Forms;

namespace elleDor.UX.Tools.MessageBoxes
{
    public class ErrorBoxView : OverlayContentView
    {
        /// <summary>
        /// OK only hides the overlay; no result is kept for the caller.
        /// </summary>
        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
    }
}
