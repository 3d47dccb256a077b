using System;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// A page whose content is one TableView.
    /// </summary>
    public class BaseTablePage : BaseContentPage
    {
        public TableView Table { get; }

        public BaseTablePage()
        {
            Content = Table = new TableView { Intent = TableIntent.Menu };
        }
    }

    /// <summary>
    /// A table row that runs its action when tapped.
    /// </summary>
    public class ActionCell : TextCell
    {
        public ActionCell(string text, Action action)
        {
            Text = text;
            Tapped += (s, e) => action();
        }
    }
}
