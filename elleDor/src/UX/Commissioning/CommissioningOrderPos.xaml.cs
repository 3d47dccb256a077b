/*
 * Shows and edits one commissioning order position. The constructor sets the title, numeric
 * quantity input, optional product picture and toolbar, and binds a CommissioningOrderPosViewModel
 * that is given this page itself. Warehouse selection is handed to the view model. The quantity
 * buttons and stock selection write the new quantity both to the view model's position and to the
 * entry field through UpdateOpenQuantity. SelectedStock is assigned from outside, by the details
 * page, and copies the chosen warehouse into the source or destination side of the position.
 */
using elleDor.Resources;
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using elleDor.Views.Commissioning;
using Infrastructure;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

using elleDor.Classes.Tools;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningOrderPosPage : BaseContentPage
    {
        #region ==================================== Properties ====================================

        /// <summary>
        /// Created in the constructor, which must finish before SelectedStock or the quantity
        /// handlers run, since both dereference it.
        /// </summary>
        CommissioningOrderPosViewModel vm;

        public ProductSerialNumbersList CurrSelectedSerialNumbers { get; set; }

        public object ListSource { get; private set; }

        #region Members
        private ProductStockVO _ps;
        #endregion

        public ProductStockVO SelectedStock
        {
            get => _ps;
            set
            {
                _ps = value;
                vm._CurrPS = _ps;
                // A stock removal takes the chosen warehouse as its source; every other position
                // takes it as its destination.
                if (vm._commpos.IsStockRemoval)
                { vm._commpos.SourceWarehouseID = _ps.WarehouseID; vm._commpos.SourceWarehouseDesc = _ps.WarehouseDesc; }
                else 
                { vm._commpos.DestinationWarehouseID = _ps.WarehouseID; vm._commpos.DestinationWarehouseDesc = _ps.WarehouseDesc; }
                
                // A removal cannot take more than the chosen stock holds: with Stock 3 and
                // Quantity 5 the quantity drops to 3, while non-removals keep their quantity.
                if (_ps.Stock < vm._commpos.Quantity && vm._commpos.IsStockRemoval == true)
                {
                    UpdateOpenQuantity(_ps.Stock);
                }
            }
        }

        #endregion

        #region ====================================== Contructor ======================================

        public CommissioningOrderPosPage(CommissionOrderPosVO cp, CommissionOrderVO c)
        {
            // For order number K1 and type description Transfer the title reads K1 - Transfer.
            Title = c.CommissioningOrderNumber + " - " + c.CommissioningTypeDesc;
            InitializeComponent();

            //--- Input of orderd quantity should always be numeric
            txtQuantity.Keyboard = Keyboard.Numeric;

            #region - set image
            if (!String.IsNullOrEmpty(cp.MainPictureBase64))
            {
                // The stream factory decodes the Base64 picture each time the image asks for a
                // stream.
                imgMainPicture.Source = ImageSource.FromStream(() =>
                {
                    return new System.IO.MemoryStream(Convert.FromBase64String(cp.MainPictureBase64));
                });
                imgMainPicture.Aspect = Aspect.AspectFit;
            }
            #endregion

            // The toolbar items below bind to this view model's commands, so it has to exist
            // first.
            BindingContext = vm = new CommissioningOrderPosViewModel(this.Get<elleDor.Interfaces.IApp>(), this.Get<Infrastructure.IPageInteractionContext>(), cp, c, this);

            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Photo, "camera.png", () => { }, ToolbarItemOrder.Default) { Command = vm.TakePhotoCommand });
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Options, "options.png", () => { }, ToolbarItemOrder.Default) { Command = vm.ActionMenuCommand });
        }

        #endregion

        void ItemSelectedHandler(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops rows from staying highlighted and lets the same row
            // raise the event again.
            var listView = sender as ListView;
            if (listView != null)
                listView.SelectedItem = null;
        }

        void ItemTappedHandler(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item;
        }

        async void SelectSourceWarehouse(object sender, EventArgs e)
        {
            await vm.SelectSourceWarehouse();
        }

        async void SelectTransferWarehouse(object sender, EventArgs e)
        {
            await vm.SelectTransferWarehouse();
        }

        async void SelectTargetWarehouseDevice(object sender, EventArgs e)
        {
            await vm.SelectTargetWarehouseDevice();
        }

        async void SelectTargetWarehouse(object sender, EventArgs e)
        {
            await vm.SelectTargetWarehouse();
        }

        private void UpdateOpenQuantity(decimal NewQuantity)
        {
            // Keeps the position's quantity and the entry text in step; the quantity buttons and
            // the stock limit both come through here.
            vm._commpos.Quantity = NewQuantity;
            txtQuantity.Text = NewQuantity.CStr();
        }


        private void DecQuantity(object sender, EventArgs e)
        {
            if (e == null) return;
            // Starts from vm.CQuantity with vm.PosDecimals; this handler and IncQuantity differ
            // only in the true or false passed last.
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CQuantity, vm.PosDecimals, true));
            (0).Vibrate();
        }
        private void IncQuantity(object sender, EventArgs e)
        {
            if (e == null) return;
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CQuantity, vm.PosDecimals, false));
            (0).Vibrate();
        }

    }
}
