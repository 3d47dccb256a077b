/*
 * Sets up the inventory list page: title, icon, a view model built from the app and
 * page-interaction services, and toolbar buttons bound to that model's commands. Selection and
 * scroll events from the collection view go to base-class handlers. OnCurrentScroll asks the view
 * model for more data when the item at the given index is the last one.
 */
using System;
using System.Threading.Tasks;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Inventory;
using elleDor.Resources;
using elleDor.Classes.Tools;

namespace elleDor.UX.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoriesPage : BaseContentPage
    {
        Views.Inventory.InventoriesViewModel vm;

        public InventoriesPage() : base()
        {
            InternalTitle = jalmerexRES.Inventory;
            // Only Windows gets the visible Title; other platforms keep just InternalTitle.
            if (CommonFunctions.IsWindows())
            {
                this.Title = InternalTitle;
            }
            this.IconImageSource = "warehouse.png";

            InitializeComponent();

            // vm must be assigned here, before the toolbar items below read its commands.
            this.BindingContext = vm = new Views.Inventory.InventoriesViewModel(Get<Interfaces.IApp>(), Get<IPageInteractionContext>());

            this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Action, "newitem.png", () => { }) { Command = vm.ActionMenuCommand });
            // The barcode button is added only when the setting does not hide it and the platform
            // is not Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
            }
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // InventoryVO is passed as the item type to the shared selection handler.
            await OnCollectionViewSelected(sender, e, typeof(InventoryVO));
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(Int32 LastVisibleItemIndex)
        {
            // Returns false with no loading while the list is still null.
            if (vm.Inventories == null) return false;
            if (vm.Inventories.ItemIsLast(vm.Inventories[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                // True tells the caller that more data was loaded.
                return true;
            }
            return false;
        }

    }

}
