/*
 * A product list page that either acts as a picker inside a navigation chain or passes a tapped
 * product to the shared base-page selection handling. Every constructor funnels into Init, which
 * stores the navigation targets, builds the view model from the search text, clause and auto-close
 * flag, and adds toolbar buttons bound to its commands. Scrolling near the end of the list loads
 * further products through the view model.
 */
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Views.Tools.Products;
using elleDor.Resources;
using System.Linq;
using System.Threading.Tasks;
using elleDor.Services.VO.Tools;

namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPage : BaseContentPage
    {
        /// <summary>
        /// Created in Init and also used as the BindingContext. The selection handler does nothing
        /// while it is null.
        /// </summary>
        private ProductsViewModel vm;

        public ProductsPage() : base()
        {
            Init();
        }

        public ProductsPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null) : base()
        {
            Init(PageNavigateTo, PageNavigateFrom);
        }

        public ProductsPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "") : base()
        {
            Init(PageNavigateTo, PageNavigateFrom, search);
        }

        public ProductsPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "") : base()
        {
            Init(PageNavigateTo, PageNavigateFrom, search, addClause);
        }

        public ProductsPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = true) : base()
        {
            Init(PageNavigateTo, PageNavigateFrom, search, addClause, autoClose);
        }

        private void Init(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = true)
        {
            Title = jalmerexRES.Products;
            IconImageSource = "overview.png";

            // When no navigation target and no clause are given, the view model receives the
            // #NoVariants# clause instead of an empty one. Passing either target keeps an empty
            // clause.
            if (PageNavigateFrom == null && PageNavigateTo == null && addClause == "")
            {
                addClause = "#NoVariants#";
            }

            _PageNavigateFrom = PageNavigateFrom;
            _PageNavigateTo = PageNavigateTo;

            InitializeComponent();
            BindingContext = vm = new ProductsViewModel(

                                        this.Get<Interfaces.IApp>(),
                                        this.Get<IPageInteractionContext>(),
                                        search,
                                        addClause,
                                        autoClose);

            // The toolbar action is an empty lambda, so the bound view-model command does the
            // actual work.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { }, 0, 0) { Command = vm.SendPicturesCommand });

            // The barcode button is added only when the setting does not hide it and the platform
            // is not Windows.
            if (!App.Current.Settings.HideBarcode && !Classes.Tools.CommonFunctions.IsWindows())
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }, 0, 0) { Command = vm.ScanBarCode });
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                // The selected product is stored as the page result before either branch runs.
                PageResult = (ProductVO)lstProducts.SelectedItem;

                if (_PageNavigateTo != null && _PageNavigateFrom != null)
                {
                    // The stack is copied with ToList so that RemovePage inside the loop does not
                    // change the collection being enumerated.
                    foreach (var page in Navigation.NavigationStack.ToList())
                    {
                        if (page == this)
                        {
                            var pageToGo = _PageNavigateTo;
                            // The target page receives the chosen product through PageVO.
                            pageToGo.PageVO = (ProductVO)lstProducts.SelectedItem;

                            // Erst auf die Page navigieren dann löschen die letzte Page im Stack und ist dann die neue "PageNavigateTo"

                            if (_PageNavigateTo != _PageNavigateFrom)
                                await Navigation.PushAsync(pageToGo);

                            // Removing this page after the push leaves the target page on top.
                            // When target and source are the same page, nothing is pushed, so
                            // removal returns to whatever page lies below.
                            Navigation.RemovePage(page);
                        }
                    }
                }
                else
                    await OnCollectionViewSelected(sender, e, typeof(ProductVO));
            }
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Returns false when no product list exists yet.
            if (vm.Products == null) return false;

            // More data loads only when the last visible item is the list's final item. True
            // reports that a load ran.
            if (vm.Products.ItemIsLast(vm.Products[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
    }
}
