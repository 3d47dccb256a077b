/*
 * Shows an error message and its title over a red tint at 0.25 opacity, with one OK button,
 * labelled from jalmerexRES.OK, that hides the overlay.
 */
using System;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Resources;

namespace elleDor.UX.Tools.MessageBoxes
{
    public class ErrorBoxView : OverlayContentView
    {
        public ErrorBoxView(string message, string title) : base(false, ColorConstants.RedOpa(0.25))
        {
            BuildContent(title, message, ButtonRow(ResultButton(jalmerexRES.OK, true, OnOKButtonClicked)));
        }

        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
    }
}
