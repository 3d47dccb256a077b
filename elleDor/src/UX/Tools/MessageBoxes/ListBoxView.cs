/*
 * Builds a pick list as an overlay. Each dictionary entry becomes a button showing its key.
 * Clicking a button stores the text of its value before the first ';' in SelectedListItem and
 * hides the overlay. Values that are exactly "Empty" become 5-high spacers, so "Empty;x" still
 * becomes a button. A Cancel button hides the overlay without touching the choice, and the list
 * can sit inside a ScrollView 300 high.
 */
using System;
using System.Collections.Generic;
using elleDor.Resources;
using Xamarin.Forms;
using elleDor.Classes.Tools;
namespace elleDor.UX.Tools.MessageBoxes
{
    public class ListBoxView : OverlayContentView
    {
        /// <summary>
        /// One button per entry, showing the key; the chosen entry's value becomes
        /// SelectedListItem. A long list can be scrolled.
        /// </summary>
        public ListBoxView(string title, string message, Dictionary<string, string> items, bool scrollList = false)
        {
            textAndButtonStack = new StackLayout();
            foreach (var item in items)
            {
                // "Empty" is a separator; in "Action;green" the colour after ";" is no part of the choice.
                if (item.Value == "Empty")
                {
                    textAndButtonStack.Children.Add(GetSpacer());
                    continue;
                }
                // Split always returns at least one element, so a value without ';', such as
                // "Save", is taken whole.
                var value = item.Value.Split(';')[0];
                // value is declared inside the loop, so each lambda captures its own entry's
                // value, not the last one.
                var button = ResultButton(item.Key, true, (s, e) => SelectedListItem = value);
                button.Clicked += OnOKButtonClicked;
                textAndButtonStack.Children.Add(button);
            }
            View list = textAndButtonStack;
            if (scrollList)
                list = new ScrollView { Content = textAndButtonStack, HeightRequest = 300 };
            // The extra spacer separates the message from the list.
            BuildContent(title, message, GetSpacer(), list, ButtonRow(ResultButton(jalmerexRES.Cancel, false, OnCancelButtonClicked)));
        }

        /// <summary>
        /// Stays null when the user cancels or when no list button was clicked.
        /// </summary>
        public string SelectedListItem;

        public StackLayout textAndButtonStack;

        public double totalHeight;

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

        void RecalculateOverlaySize()
        {
            // Adds the current Height of each child, spacers included, to totalHeight.
            foreach (View v in textAndButtonStack.Children)
            {
                totalHeight += v.Height;
            }


        }
    }
}
