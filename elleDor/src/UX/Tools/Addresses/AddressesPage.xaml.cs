/*
 * Shows a list of addresses bound to an AddressesViewModel and handles choosing one. Init sets the
 * title and icon, stores the target and source pages, builds the view model from the search text,
 * extra clause and auto-close flag, and adds toolbar commands for sync and, where allowed, barcode
 * scanning. Picking an item either hands it to the target page or goes to the base selection
 * handler. Scrolling to the last loaded item asks the view model for more data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infrastructure;
using elleDor.Views.Tools.Addresses;
using elleDor.Interfaces;
using elleDor.Services.VO.Tools.Addresses;
using elleDor.Classes.Tools;
using elleDor.Resources;

namespace elleDor.UX.Tools.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressesPage : BaseContentPage
    {
        /// <summary>
        /// Set only in Init; the selection handler still checks it for null.
        /// </summary>
        private AddressesViewModel vm;

        public AddressesPage()
        {
            Init();
        }

        public AddressesPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null)
        {
            Init(PageNavigateTo, PageNavigateFrom );
        }

        public AddressesPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "")
        {
            Init(PageNavigateTo, PageNavigateFrom, search);
        }
        public AddressesPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "")
        {
            Init(PageNavigateTo, PageNavigateFrom, search, addClause);
        }

        public AddressesPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = true)
        {
            Init(PageNavigateTo, PageNavigateFrom, search, addClause, autoClose);
        }


        /// <summary>
        /// Every constructor ends here, and the defaults match theirs, so a page built with no
        /// arguments gets an empty search and clause and autoClose true.
        /// </summary>
        void Init(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = true)
        {
            Title = jalmerexRES.Addresses;
            IconImageSource = "overview.png";


            // The selection handler reads these later to decide where the chosen address goes.
            this._PageNavigateFrom = PageNavigateFrom;
            this._PageNavigateTo = PageNavigateTo;

            InitializeComponent();
            var Application = this.Get<IApp>();
            var pageInteractionContext = this.Get<IPageInteractionContext>();
            BindingContext = vm = new AddressesViewModel(Application, pageInteractionContext, search, addClause, autoClose);




            // The constructor's action is empty; the Command does the work.
            ToolbarItems.Add(
                new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { })
                {
                    Command = vm.SendPicturesCommand
                });
            // The barcode button is added only when settings don't hide it and the platform isn't
            // Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
                ToolbarItems.Add(
                    new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { })
                    {
                        Command = vm.ScanBarCode
                    });

        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                PageResult = (AddressVO)lstAddresses.SelectedItem;
                if (this._PageNavigateTo != null && this._PageNavigateFrom != null)
                {
                    // The stack is copied to a list because RemovePage changes NavigationStack
                    // during the loop.
                    var pages = Navigation.NavigationStack.ToList();
                    foreach (var page in pages)
                    {
                        if (page == this)
                        { 
                            var pageTo = _PageNavigateTo;
                            pageTo.PageVO = (AddressVO)lstAddresses.SelectedItem;
                            // If target and source are the same page, nothing is pushed; removing
                            // this page returns to that page, which now holds the chosen address
                            // in PageVO.
                            if (this._PageNavigateTo != this._PageNavigateFrom)
                                await Navigation.PushAsync(pageTo);
                            Navigation.RemovePage(page);
                        }
                    }                    
                }
                else
                    await OnCollectionViewSelected(sender, e, typeof(AddressVO));
            }
        }
        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }


        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.Addresses == null)
                return false;

            // With 20 loaded items, index 19 is the last item, so more data loads and true is
            // returned; index 10 returns false.
            if (vm.Addresses.ItemIsLast(vm.Addresses[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }
    }
}
