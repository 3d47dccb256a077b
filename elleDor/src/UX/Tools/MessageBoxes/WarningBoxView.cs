/*
 * Shows a warning message and its title over a yellow tint at 0.25 opacity, with one OK button,
 * labelled from jalmerexRES.OK, that hides the overlay.
 */
using System;
using Xamarin.Forms;
using elleDor.Classes.Tools;
using elleDor.Resources;

namespace elleDor.UX.Tools.MessageBoxes
{
    public class WarningBoxView : OverlayContentView
    {
        public WarningBoxView(string message, string title) : base(false, ColorConstants.YellowOpa(0.25))
        {
            BuildContent(title, message, ButtonRow(ResultButton(jalmerexRES.OK, true, OnOKButtonClicked)));
        }

        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
    }
}
