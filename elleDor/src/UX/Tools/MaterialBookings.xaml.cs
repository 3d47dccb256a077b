/*
 * Shows a list of material bookings whose data and commands live in a view model set as the
 * binding context. Both constructors run one initializer that sets the title and icon, builds the
 * XAML controls and creates the view model for an entity name, id and read-only flag. A selected
 * item is handed to the view model, which then refreshes its button state. Scroll events go to the
 * base page, and OnCurrentScroll loads more data once the last item is visible.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using elleDor.Classes;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using elleDor.Services.VO;
using elleDor.Resources;
using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Views.Tools.MaterialBookings;

namespace elleDor.UX.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialBookingsPage : BaseContentPage
    {
        /// <summary>
        /// Stays null until Init runs, which is why the selection handler checks it.
        /// </summary>
        private MaterialBookingsViewModel vm;

        /// <summary>
        /// Instantiate an instance of this page
        /// </summary>
        public MaterialBookingsPage()
        {
            // An empty entity name always makes the title "Material".
            Init("", 0, false);
        }

        /// <summary>
        /// Instantiate an instance of this page for an entity name and entity data id
        /// </summary>
        public MaterialBookingsPage(string entityname, int entitydataid, bool readOnly = false)
        {
            Init(entityname, entitydataid, readOnly);
        }

        private void Init(string entityname, int entitydataid, bool readOnly = false)
        {
            // Otherwise the title is left unset here.
            if (CommonFunctions.IsWindows() || string.IsNullOrEmpty(entityname))
                Title = "Material";

            IconImageSource = "material.png";


            InitializeComponent();


            // Must follow InitializeComponent so the bindings resolve against built controls.
            BindingContext = vm = new MaterialBookingsViewModel(Get<IApp>(), Get<IPageInteractionContext>(), entityname, entitydataid, readOnly);
            if (!App.Current.Settings.HideBarcode)
            {
                // The toolbar item's own action does nothing, so scanning runs only through the
                // view model's command.
                if(!CommonFunctions.IsWindows())
                    ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }, 0, 0) { Command = vm.ScanBarCode});
            }
                
        }


        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView cv && vm != null)
            {
                var mat = e.CurrentSelection.FirstOrDefault() as MaterialBookingVO;
                if (mat == null)
                    return;

                vm._mat = (MaterialBookingVO)lstMaterialBookings.SelectedItem;
                vm.RefreshButtonState();
            }
        }
        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            base.OnCollectionViewScrolled(sender, e);
        }

        public async override Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.MaterialBookings == null)
                return false;
            // Loading is triggered only when the last visible item is the collection's last one.
            if (vm.MaterialBookings.ItemIsLast(vm.MaterialBookings[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }





    }
}
