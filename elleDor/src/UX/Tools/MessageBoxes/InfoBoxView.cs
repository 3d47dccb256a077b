/*
 * Shows a message box over a green tint that can also hold an entry and a picker. Their values are
 * copied into application properties, so the values stay readable after the overlay is hidden.
 * Both buttons only hide the overlay. The two buttons differ only in the flag passed to
 * ResultButton.
 */
using System;
using Xamarin.Forms;
using elleDor.Classes.Tools;
namespace elleDor.UX.Tools.MessageBoxes
{
    public class InfoBoxView : OverlayContentView
    {
        /// <summary>
        /// The entry and the picker are optional; their values are stored as application
        /// properties from the start, so the OK command reads them even when left unchanged.
        /// Without a cancel text only OK is offered.
        /// </summary>
        public InfoBoxView(string message, string title, string okText, string cancelText = null, Entry entry = null, Picker picker = null)
            : base(false, ColorConstants.GreenOpa(0.25))
        {
            if (entry != null)
            {
                entry.TextChanged += OnEntryTextChanged;
                // The handler is called once directly with null args, which it never reads, so the
                // entry's starting text is stored before any edit.
                OnEntryTextChanged(entry, null);
            }
            if (picker != null)
            {
                picker.SelectedIndexChanged += OnComboBoxIndexChanged;
                // Like the entry call above, this stores the picker's starting selection right
                // away; with nothing selected, the item is null and the index is -1.
                OnComboBoxIndexChanged(picker, null);
            }
            BuildContent(title, message, picker, entry, ButtonRow(
                cancelText == null ? null : ResultButton(cancelText, false, OnCancelButtonClicked),
                ResultButton(okText, true, OnOKButtonClicked)));
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry _Entry= sender as Entry;
            if(_Entry!= null)
            {
                // Every InfoBoxView writes the same fixed key, so the stored text always comes
                // from the entry changed most recently.
                CommonFunctions.SetApplicationCurrentProperty("InfoViewEntry",_Entry.Text);
            }
        }
        void OnComboBoxIndexChanged(object sender, EventArgs args)
        {
            Picker _Picker= sender as Picker;
            if(_Picker!= null)
            {
                // Keys come from the picker's AutomationId: with AutomationId "Lang", the item
                // goes under "Lang" and its index under "LangIndex".
                CommonFunctions.SetApplicationCurrentProperty(_Picker.AutomationId,_Picker.SelectedItem);
                CommonFunctions.SetApplicationCurrentProperty(_Picker.AutomationId+"Index",_Picker.SelectedIndex);
            }
        }
        void OnOKButtonClicked(object sender, EventArgs args)
        {
            HideView();
        }
        void OnCancelButtonClicked(object sender,EventArgs args)
        {
            HideView();
        }
    }
}
