using System;
using System.Linq;
using System.Threading.Tasks;
using elleDor.Interfaces;
using elleDor.Views;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// Base of every page: it is its own page context for the view models, hands them the running
    /// App, carries the values pages pass to each other and routes list selection and paging to
    /// the view model.
    /// </summary>
    public class BaseContentPage : ContentPage, IPageInteractionContext
    {
        /// <summary>
        /// The page that opened this one as a picker, and the page the picked value goes to.
        /// </summary>
        public BaseContentPage _PageNavigateFrom;
        public BaseContentPage _PageNavigateTo;

        public object PageVO { get; set; }
        public object PageResult { get; set; }
        public int PageIntParameter { get; set; }
        public string InternalTitle { get; set; }
        public string PageParamsXML { get; set; }
        public string SearchContext { get; set; }
        public string CurrentSearchContextElement { get; set; }

        public BaseContentPage CurrentPage => this;

        public BaseContentPage()
        {
        }

        public T Get<T>()
        {
            if (typeof(T) == typeof(IPageInteractionContext))
                return (T)(object)this;
            if (typeof(T) == typeof(IApp))
                return (T)(object)Application.Current;
            return ((IApp)Application.Current).Services.GetService<T>();
        }

        public void SearchTextCompletedHandler(object sender, EventArgs e)
        {
            if (BindingContext is BaseViewModel vm)
            {
                vm.SearchText = ((Entry)sender).Text;
                vm.SearchCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Pulling a list down runs the view model's search again; the spinner stops at once.
        /// </summary>
        public void RefreshViewRefreshing(object sender, EventArgs e)
        {
            ((RefreshView)sender).IsRefreshing = false;
            (BindingContext as BaseViewModel)?.SearchCommand?.Execute(null);
        }

        /// <summary>
        /// Opens the detail page of the selected item through the view model and clears the
        /// selection, so the same row can be chosen again.
        /// </summary>
        public async Task OnCollectionViewSelected(object sender, SelectionChangedEventArgs e, Type itemType)
        {
            var item = e.CurrentSelection.FirstOrDefault();
            if (item == null || item.GetType() != itemType)
                return;
            if (sender is CollectionView list)
                list.SelectedItem = null;
            if (BindingContext is BaseViewModel vm)
                await vm.OnOpenDetailPage(item);
        }

        public void OnCollectionViewScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (e.LastVisibleItemIndex >= 0)
                _ = OnCurrentScroll(e.LastVisibleItemIndex);
        }

        /// <summary>
        /// Called with the last visible row; a list page loads its next page here and returns
        /// true when it did.
        /// </summary>
        public virtual Task<bool> OnCurrentScroll(int lastVisibleItemIndex)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Lays a view over the whole content, e.g. a message box or a toast; content that is not
        /// a grid is first put into one.
        /// </summary>
        public void AddView(View view)
        {
            if (!(Content is Grid grid))
            {
                grid = new Grid();
                if (Content != null)
                    grid.Children.Add(Content);
                Content = grid;
            }
            Grid.SetRowSpan(view, Math.Max(1, grid.RowDefinitions.Count));
            Grid.SetColumnSpan(view, Math.Max(1, grid.ColumnDefinitions.Count));
            grid.Children.Add(view);
        }

        public Task DisplayAlert(string message)
        {
            return DisplayAlert(string.Empty, message, elleDor.Resources.jalmerexRES.OK);
        }

        public Task DisplayAlert(string title, string message)
        {
            return DisplayAlert(title, message, elleDor.Resources.jalmerexRES.OK);
        }

        public Task<bool> DisplayConfirmationAlert(string message)
        {
            return DisplayAlert(string.Empty, message, elleDor.Resources.jalmerexRES.Yes, elleDor.Resources.jalmerexRES.No);
        }

        public async void DisplayActionSheetItems(string title, CancelActionSheetItem cancel, DestructionActionSheetItem destuction, params ActionSheetItem[] buttons)
        {
            await ShowActionSheet(title, cancel, destuction, buttons);
        }

        public async void DisplayActionSheetCommands(string title, string cancel, string destruction, params ActionSheetItem[] buttons)
        {
            await ShowActionSheet(title, cancel == null ? null : new CancelActionSheetItem(cancel),
                destruction == null ? null : new DestructionActionSheetItem(destruction, null), buttons);
        }

        async Task ShowActionSheet(string title, ActionSheetItem cancel, ActionSheetItem destruction, ActionSheetItem[] buttons)
        {
            var chosen = await DisplayActionSheet(title, cancel?.Text, destruction?.Text, buttons.Select(x => x.Text).ToArray());
            var item = buttons.Concat(new[] { cancel, destruction }).FirstOrDefault(x => x != null && x.Text == chosen);
            item?.Action?.Invoke();
        }
    }

    /// <summary>
    /// A button of an action sheet with what it does.
    /// </summary>
    public class ActionSheetItem
    {
        public string Text { get; }
        public Action Action { get; }

        public ActionSheetItem(string text, Action action)
        {
            Text = text;
            Action = action;
        }
    }

    public class CancelActionSheetItem : ActionSheetItem
    {
        public CancelActionSheetItem(string text, Action action = null) : base(text, action) { }
    }

    public class DestructionActionSheetItem : ActionSheetItem
    {
        public DestructionActionSheetItem(string text, Action action) : base(text, action) { }
    }
}
