/*
 * A Xamarin.Forms page for one PPS order that wires toolbar items to view-model commands, tracks
 * the selected order position and a selected stock entry, and keeps the quantity entry text within
 * the selected stock. Selecting a list item makes it the view model's current position and resets
 * the quantity to its default rest quantity. The stepper handlers change the view model's open
 * quantity through UpdateOpenQuantity, and scrolling to the last loaded item loads more data. The
 * view model must exist before SelectedStock is assigned, because the setter reads its current
 * position.
 */
namespace elleDor.UX.PPS
{
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using elleDor.Classes.Tools;
    using elleDor.Interfaces;
    using elleDor.Resources;
    using elleDor.Services;
    using elleDor.Services.VO.PPS;
    using elleDor.Views;
    using elleDor.Views.PPS;
    using Infrastructure;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPSOrderPage : BaseContentPage
    {
        public PPSOrderViewModel vm;
        private Services.VO.Tools.ProductStockVO _ps;

        public Services.VO.Tools.ProductStockVO SelectedStock
        {
            get { return _ps; }
            set
            {
                _ps = value;
                // The entry is rewritten only when the new stock is below the position's open
                // quantity; for example, stock 3 against an open quantity of 5 sets the entry to
                // 3.
                if (_ps != null && _ps.Stock < vm._PPSOrderPos.QuantityOpen)
                {
                    UpdateOpenQuantity(_ps.Stock);
                }
            }
        }

        public bool Selected { get; set; }

        public PPSOrderPage(PPSOrderVO pps)
        {
            InitializeComponent();

            txtQuantity.Keyboard = Xamarin.Forms.Keyboard.Numeric;

            // The view model is both the binding context and the vm field that the event handlers
            // and the SelectedStock setter read.
            this.BindingContext = this.vm = new PPSOrderViewModel(this.Get<IApp>(), this.Get<IPageInteractionContext>(), pps);

            // only show if barcode is not hidden and not win (desktop)
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () =>
                {
                }) { Command = vm.ScanBarCode });
            }

            // Extra commission button
            if (App.Current.Settings.HasModule("Dispo"))
            {
                var sCom = jalmerexRES.PPSCommission;
                if (pps.RequestInsteadCommission)
                {
                    var sRequest = jalmerexRES.PPSRequest;
                }

                this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.PPSRequest, "request.png", () =>
                {
                }) { Command = new AsyncCommand(vm.CreatePPSOrderCommission) });
            }

            this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.PPSSetState5, "check.png", () =>
            {
            }) { Command = new AsyncCommand(vm.ConfirmPPSOrder) });

            // Info
            this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Details, "info.png", () =>
            {
            }) { Command = new AsyncCommand(vm.OpenPPSOrderDetails) });

            this.ToolbarItems.Add(new ToolbarItem(jalmerexRES.Options, "options.png", () =>
            {
            }) { Command = this.vm.ActionMenuCommand });
        }

        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                var posVO = (PPSOrderPosVO)e.CurrentSelection.FirstOrDefault();
                if (posVO == null) return;

                // Moving to a different position clears the stock selection, so the previous
                // position's stock limit does not cap the new one. Reselecting the same position
                // keeps the stock.
                if (vm.CurrPPSOrderPosID != posVO.PPSOrderPosID)
                {
                    this.SelectedStock = null;
                }

                vm.CurrPPSOrderPosID = posVO.PPSOrderPosID;
                vm._PPSOrderPos = posVO;
                // This runs after the new position is assigned, so the button-state refresh sees
                // the new position.
                this.UpdateOpenQuantity(posVO.DefaultRestQuantity);
            }
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            this.OnCollectionViewScrolled(sender, e);
        }

        public override async System.Threading.Tasks.Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.PPSOrderPos == null) return false;

            // More data is loaded only when the item at the last visible index is the last item of
            // the list. The method returns true after loading and false otherwise.
            if (vm.PPSOrderPos.ItemIsLast(vm.PPSOrderPos[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();

                return true;
            }

            return false;
        }

        async void SelectSourceWarehouse(object sender, EventArgs e)
        {
            await vm.SelectSourceWarehouse();
        }

        /// <summary>
        /// If the requested quantity exceeds the selected stock, the stock is used instead; for
        /// example, a request of 8 against a stock of 5 writes "5". The text is formatted with the
        /// resource culture, and the view model then refreshes its button state.
        /// </summary>
        public void UpdateOpenQuantity(decimal NewQuantity)
        {
            if (this.SelectedStock != null && this.SelectedStock.Stock < NewQuantity)
            {
                NewQuantity = this.SelectedStock.Stock;
            }

            txtQuantity.Text = NewQuantity.ToString(jalmerexRES.Culture);
            vm.RefreshButtonState();
        }

        void DecQuantity(object sender, EventArgs e)
        {
            // Both stepper handlers do nothing when the event args are null.
            if (e == null) return;

            // The step starts from the view model's open quantity and uses the position's decimal
            // places. The flag is true here and false in IncQuantity, and the result still passes
            // through the stock cap.
            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CQuantityOpen, vm._PPSOrderPos.PosDecimals, true));
            CommonFunctions.Vibrate(0);
        }

        void IncQuantity(object sender, EventArgs e)
        {
            if (e == null) return;

            UpdateOpenQuantity(DataTypeFunctions.IncrementNumber(vm.CQuantityOpen, vm._PPSOrderPos.PosDecimals, false));
            CommonFunctions.Vibrate(0);
        }
    }
}
