/*
 * Shows a selectable list of warehouses that loads more items as it scrolls and hands the chosen
 * one back through page navigation. Every constructor funnels into Init, which records the origin
 * and destination pages, builds the view model and copies the origin page's search state into it.
 * Picking an item stores it as the page result. When both navigation pages are known, it also
 * passes the item to the destination page and removes this page from the stack.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;
using elleDor.Views.Tools.Warehouses;
using elleDor.Resources;
using elleDor.Interfaces;
using Infrastructure;

namespace elleDor.UX.Tools.Warehouses
{
    public partial class WarehousesPage : BaseContentPage
    {
        private WarehousesViewModel vm;

        public WarehousesPage() { Init(); }
        public WarehousesPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null) { Init(PageNavigateTo, PageNavigateFrom); }
        public WarehousesPage(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = true, int productID = 0) { Init(PageNavigateTo, PageNavigateFrom, search, addClause, autoClose, productID); }

        private void Init(BaseContentPage PageNavigateTo = null, BaseContentPage PageNavigateFrom = null, string search = "", string addClause = "", bool autoClose = true, int productID = 0)
        {
            Title = "Lagerorte";
            IconImageSource = ImageSource.FromFile("stock.png");
            _PageNavigateFrom = PageNavigateFrom;
            _PageNavigateTo = PageNavigateTo;
            InitializeComponent();
            // The view model must exist before the toolbar item below is built, because that
            // item's command reads vm.ScanBarCode.
            BindingContext = vm = new WarehousesViewModel(this.Get<IApp>(), this.Get<IPageInteractionContext>(), search, addClause, autoClose, productID);
            // Without an origin page, the view model's parameter and search-context fields keep
            // whatever its constructor set.
            if (_PageNavigateFrom != null)
            {
                vm.pageParamsXML = _PageNavigateFrom.PageParamsXML;
                vm.searchContext = _PageNavigateFrom.SearchContext;
                vm.currentSearchContextElement = _PageNavigateFrom.CurrentSearchContextElement;
            }

            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows()) ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }, ToolbarItemOrder.Default) { Command = vm.ScanBarCode });
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                PageResult = (WarehouseVO)lstWarehouses.SelectedItem;
                if (_PageNavigateTo != null && _PageNavigateFrom != null)
                {
                    // The stack is copied with ToList so that RemovePage inside the loop does not
                    // change the sequence being walked. Every stacked page of this same type is
                    // removed, not only this instance.
                    foreach (Page p in Navigation.NavigationStack.ToList())
                        if (p.GetType() == this.GetType())
                        {
                            BaseContentPage mp = (_PageNavigateTo);
                            mp.PageVO = (WarehouseVO)lstWarehouses.SelectedItem;
                            // The push is skipped when destination and origin are the same page or
                            // the destination is already stacked, but the page is still removed.
                            if (_PageNavigateTo != _PageNavigateFrom && !Navigation.NavigationStack.Contains(mp))
                                await Navigation.PushAsync(mp);
                            Navigation.RemovePage(p);
                        }
                }
            }
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async System.Threading.Tasks.Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.Warehouses == null) return false;
            // For example, with 20 items loaded and index 19 holding the final item, LoadMoreData
            // runs and true is returned; any earlier index returns false.
            if (vm.Warehouses.ItemIsLast(vm.Warehouses[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            else return false;
        }
    }
}
