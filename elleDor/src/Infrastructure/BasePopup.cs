using System.Threading.Tasks;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// Base of the popups: a vertical layout whose Content sits below what subclasses add, shown
    /// over a page inside a PopupContainer.
    /// </summary>
    public class BasePopup : StackLayout
    {
        private readonly ContentView _content = new ContentView();
        private PopupContainer _container;

        public View Content
        {
            get { return _content.Content; }
            set { _content.Content = value; }
        }

        public bool IsShown { get; private set; }

        public BasePopup()
        {
            Children.Add(_content);
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        public void Show(BaseContentPage page)
        {
            _container = new PopupContainer(true) { Content = this };
            page.AddView(_container);
            IsShown = true;
            _ = _container.Show();
        }

        public async Task Close()
        {
            IsShown = false;
            if (_container != null)
                await _container.Close();
        }
    }
}
