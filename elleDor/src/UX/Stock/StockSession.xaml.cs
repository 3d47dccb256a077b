/*
 * Drives a stock-session page by wiring its toolbar, quantity stepper, warehouse entries and
 * position list to a StockSessionViewModel built from the session. Selecting a list item makes it
 * the view model's current position, refreshes button state and shows that position's quantity.
 * The stepper handlers pass CQuantity to IncrementNumber, with true from DecQuantity and false
 * from IncQuantity, and write the result only into txtQuantity's text. Scrolling so the last
 * loaded item is visible asks the view model for more data.
 */
using System;
using System.Threading.Tasks;
using elleDor.Services.Results.Tools.Products;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Views.Stock;
using elleDor.Services.VO.Stock;
using System.Linq;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;

namespace elleDor.UX.Stock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockSessionPage : BaseContentPage
    {
        StockSessionViewModel vm;
        public ProductChargesList CurrSelectedCharges { get; set; }

        public ProductSerialNumbersList CurrSelectedSerialNumbers { get; set; }

        public StockSessionPage(StockSessionVO stock)
        {
            Title = stock.SessionDesc;
            InitializeComponent();
            //Add Session Toolbar Items
            BindingContext = vm = new StockSessionViewModel(Get<IApp>(), Get<IPageInteractionContext>(), stock);            
            // Read-only sessions get no new-product item, while the options item is added in every
            // case.
            if (!stock.ReadOnly)
            {
                ToolbarItem tbi = new(jalmerexRES.NewProduct, "newitem.png", () => { })
                {
                    Command = vm.AddProductCommand,
                };
                ToolbarItems.Add(tbi);
            }

            ToolbarItem actionItem = new(jalmerexRES.Options, "options.png", () => { })
            {
                Command = vm.ActionMenuCommand,
            };
            ToolbarItems.Add(actionItem);
        }

        private void DecQuantity(object sender, EventArgs e)
        {           
            // Null event args leave the quantity unchanged and skip the vibration.
            if(e == null) return;
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CQuantity, vm._stockpos.BaseDecimals, true));
            CommonFunctions.Vibrate();
        }

        private void IncQuantity(object sender, EventArgs e)
        {
            if (e == null) return;
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CQuantity, vm._stockpos.BaseDecimals, false));
            CommonFunctions.Vibrate();
        }

        private void UpdateOpenQuantity(decimal NewQuantity)
        {
            // Formats with the current position's BaseDecimals, so the text uses that position's
            // precision.
            txtQuantity.Text = DataTypeFunctions.gsFormatNumber(NewQuantity, vm._stockpos.BaseDecimals);
        }

        private async Task UpdatePosData()
        {
            UpdateOpenQuantity(vm._stockpos.Quantity);
        }

        /// <summary>
        /// The warehouse entries show the position's warehouses; only a text the user changed
        /// from them needs a lookup.
        /// </summary>
        private bool isDirtyEntry(string text)
        {
            // Returns true only when the text matches neither description, so an entry showing the
            // other warehouse's description also counts as unchanged.
            return text != vm._stockpos.SourceWarehouseDesc && text != vm._stockpos.TargetWarehouseDesc;
        }

        private async void SelectSourceWarehouse(object sender, EventArgs e)
        {
            // Casts the sender to Entry, so these handlers must only be attached to Entry
            // controls.
            if (!isDirtyEntry(((Entry)sender).Text))
                return;//prevent async lock when nothing to do               
            await vm.SelectSourceWarehouse();
        }

        private async void SelectTargetWarehouse(object sender, EventArgs e)
        {
            if (!isDirtyEntry(((Entry)sender).Text))
                return;//prevent async lock when nothing to do               
            await vm.SelectTargetWarehouse();
        }

        private async void CollectionView_ItemSelected(object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            if (sender is not Xamarin.Forms.CollectionView || vm == null)
                return;
            // Only the first selected item is used, and it is cast to StockSessionPosVO.
            var _itm = (StockSessionPosVO)(e.CurrentSelection.FirstOrDefault());
            if (_itm == null)
                return;

            // Both the ID and the position are set before RefreshButtonState so the buttons
            // reflect the new selection.
            vm.CurrPosID = _itm.PosID;
            vm._stockpos = _itm;
            vm.RefreshButtonState();
            await UpdatePosData();
        }

        private void CollectionView_Scrolled(object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public async override Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.StockSessionPositions == null)
                return false;

            // Returns true after loading more only when the last visible item is the last loaded
            // position.
            if (vm.StockSessionPositions.ItemIsLast(vm.StockSessionPositions[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            else
                return false;
        }
    }
}
