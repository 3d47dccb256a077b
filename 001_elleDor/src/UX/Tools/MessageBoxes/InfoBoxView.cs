using System;
using Xamarin.Forms;
using elleDor.Classes.Tools;
namespace elleDor.UX.Tools.MessageBoxes
{
    public class InfoBoxView : OverlayContentView
    {
        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry _Entry= sender as Entry;
            if(_Entry!= null)
            {
                // Stores the text under the fixed key "InfoViewEntry" on every change, so the
                // app-wide value always holds the latest typed text.
                CommonFunctions.SetApplicationCurrentProperty("InfoViewEntry",_Entry.Text);
            }
        }
        void OnComboBoxIndexChanged(object sender, EventArgs args)
        {
            Picker _Picker= sender as Picker;
            if(_Picker!= null)
            {
                // The picker's AutomationId is the key, so pickers sharing an id share one value;
                // the index goes under the id plus "Index".
                CommonFunctions.SetApplicationCurrentProperty(_Picker.AutomationId,_Picker.SelectedItem);
                CommonFunctions.SetApplicationCurrentProperty(_Picker.AutomationId+"Index",_Picker.SelectedIndex);
            }
        }
        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
        /// <summary>
        /// Cancel only hides the overlay, so values stored while typing or picking stay set.
        /// </summary>
        void OnCancelButtonClicked(object sender,EventArgs args)
        {
            HideView();
        }
    }
}
