/*
 * Backs the inventory position page, where the user sets a quantity for a stock line, and keeps
 * its text boxes and InventoryPosViewModel in step. The view model is created in the constructor
 * and receives this page, so the selection setters and quantity handlers all assume it already
 * exists. Other pages push a serial number or stock choice in through the two public properties.
 * The plus and minus handlers read the current text, step it and write the result back through
 * UpdateOpenQuantity.
 */
using elleDor.Classes.Tools;
using elleDor.Views.Inventory;
using elleDor.Services.VO.Tools;
using Infrastructure;
using elleDor.Interfaces;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Tools.Products;
using System;
using Xamarin.Essentials;
using elleDor.UX.Tools.Products;
using elleDor.Services.VO.Inventory;
using elleDor.UX.Tools.Documents;

namespace elleDor.UX.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPosPage : BaseContentPage
    {
        InventoryPosViewModel _viewModel;
        private ProductSerialNumberVO _sn;
        private ProductStockVO _ps;

        /// <summary>
        /// Setting this also hands the serial number to the view model and resets the quantity to
        /// 1.
        /// </summary>
        public ProductSerialNumberVO SelectedSerialNumbers
        {    
            get => _sn;
            set 
            {
                _sn = value;
                _viewModel._CurrSN = _sn;
                UpdateOpenQuantity(1);
            }
        }

        /// <summary>
        /// Unlike SelectedSerialNumbers, this only forwards the stock to the view model and leaves
        /// the quantity unchanged.
        /// </summary>
        public ProductStockVO SelectedStock
        {
            get => _ps;
            set
            {
                _ps = value;
                _viewModel._CurrPS = _ps;
            }
        }

        public InventoryPosPage(InventoryPosVO cp, string title)
        {
            Title = title;

            InitializeComponent();
            txtQuantity.Keyboard = Xamarin.Forms.Keyboard.Numeric;

            // The page itself is passed last, so the view model can reach back to this page.
            BindingContext = _viewModel = new InventoryPosViewModel(Get<IApp>(), Get<IPageInteractionContext>(), cp, this);
        }

        public object ListSource { get; private set; }

        /// <summary>
        /// Clears the selection right away, so no row stays highlighted and the same row can raise
        /// the event again.
        /// </summary>
        private void ItemSelectedHandler(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var listView = sender as Xamarin.Forms.ListView;

            if (listView != null)
            {
                listView.SelectedItem = null;
            }
        }

        private void ItemTappedHandler(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            _ = e.Item;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Writes the quantity to the view model first and then mirrors it and the view model's
        /// warehouse into the text boxes.
        /// </summary>
        private void UpdateOpenQuantity(decimal NewQuantity)
        {
            _viewModel.Quantity = NewQuantity;
            txtQuantity.Text = DataTypeFunctions.CStr(NewQuantity);
            txtWarehouse.Text = _viewModel.Warehouse;
        }

        private void DecQuantity(object sender, EventArgs e)
        {
            // Returns without changing anything if the event arguments are null.
            if (e == null)
            {
                return;
            }

            // The same as IncQuantity except for the trailing true argument. The view model's
            // PosDecimals is passed along with the current text.
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(txtQuantity.Text, _viewModel.PosDecimals, true));

            CommonFunctions.Vibrate();
        }

        private void IncQuantity(object sender, EventArgs e)
        {
            if (e == null)
            {
                return;
            }

            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(txtQuantity.Text, _viewModel.PosDecimals));

            CommonFunctions.Vibrate();
        }
    }
}
