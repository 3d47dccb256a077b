/*
 * Code-behind for a sales order page. It builds a SalesOrderViewModel from the given order and
 * binds the page to it. On each appearing it hooks command and order events that restyle the
 * confirm, photo, info and delete buttons and the priority label, and it adds long-press actions.
 * Selecting a line makes that position active in the view model, and scrolling to the last loaded
 * line fetches more. With the parameterless constructor ViewModel stays null, so the appearing,
 * disappearing and selection handlers do nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Resources;
using elleDor.Services.VO.Sales;
using elleDor.Views.Sales;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Sales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesOrderPage : BaseContentPage
    {
        /// <summary>
        /// Set only by the order constructor, which also makes it the BindingContext, so bindings
        /// and code-behind share one instance.
        /// </summary>
        public SalesOrderViewModel ViewModel { get; }

        #region Constructor
        public SalesOrderPage()
        {
            InitializeComponent();

        }

        public SalesOrderPage(SalesOrderVO order) : this()
        {
            Title = order.OrderNumber;

            BindingContext = ViewModel = new SalesOrderViewModel(Get<Interfaces.IApp>(), Get<IPageInteractionContext>(), order);

            // only show if barcode is not hidden and not win (desktop)
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = ViewModel.ScanBarCode });

            // The activated delegate is empty, so tapping the item only runs the assigned Command.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Options, "options.png", () => { }) { Command = ViewModel.ActionMenuCommand });
        }

        protected async override void OnAppearing()
        {
            // Because the method is async void, the caller resumes at this await, and the wiring
            // below and base.OnAppearing run about 50 ms later.
            await System.Threading.Tasks.Task.Delay(50);

            if (ViewModel != null)
            {
                ViewModel.AppearingCommand.Execute(null);

                // Confirm looks disabled when there is no active position or it is already
                // processed. Its text comes from the position, or is "..." when none is active.
                ViewModel.ConfirmPositionCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdConfirm.BackgroundColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.ButtonDisabled : ColorPalette.ButtonPrimary;
                    cmdConfirm.TextColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.TextLight : ColorPalette.TextDark;

                    if (ViewModel.ActivePos != null )
                        cmdConfirm.Text = ViewModel.ActivePos.ConfirmPositionText;
                    else
                        cmdConfirm.Text = "...";
                };
                // Photo and info buttons depend only on whether a position is active, not on its
                // processed flag.
                ViewModel.TakePhotoCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdPhoto.BackgroundColor = ViewModel.ActivePos == null ? ColorPalette.ButtonDisabled : ColorPalette.ButtonPrimary;
                    cmdPhoto.TextColor = ViewModel.ActivePos == null ? ColorPalette.TextLight : ColorPalette.TextDark;
                    cmdPhoto.Text = jalmerexRES.Photo;
                };
                ViewModel.PosDetailsCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdInfo.BackgroundColor = ViewModel.ActivePos == null ? ColorPalette.ButtonDisabled : ColorPalette.ButtonPrimary;
                    cmdInfo.TextColor = ViewModel.ActivePos == null ? ColorPalette.TextLight : ColorPalette.TextDark;
                };
                // Delete follows the same rule as confirm but uses the warning color when enabled.
                ViewModel.DeletePositionCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdDelete.BackgroundColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.ButtonDisabled : ColorPalette.ButtonWarn;
                    cmdDelete.TextColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.TextLight : ColorPalette.TextDark;
                };
                // The priority label color is parsed from the order's hex OrderStateColor, and
                // only when OrderState or Completed changes.
                ViewModel.SalesOrder.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    if(e.PropertyName ==nameof(ViewModel.SalesOrder.OrderState) ||
                           e.PropertyName ==nameof(ViewModel.SalesOrder.Completed))
                        lblPriority.BackgroundColor = Color.FromHex(ViewModel.SalesOrder.OrderStateColor);
                };        

            }


            if (ViewModel != null)
            {
                var CustomerNumberLongPressedEffect = LongPressedEffect.GetCommand(lblPriority);
                // The long-press command is set only if none is attached yet, so appearing again
                // does not replace it.
                if (CustomerNumberLongPressedEffect == null)
                {
                    // 600 ms means the label must be held for 0.6 seconds before the order details
                    // open.
                    LongPressedEffect.SetDuration(lblPriority, 600); // Longpress in ms = 0.6 sec
                    LongPressedEffect.SetCommand(lblPriority, new Command(() =>
                    {
                        ViewModel.OpenSalesOrderDetailsCommand.Execute(null); 
                    }));
                }

                var CustomerNumberLongSearchEffect = LongPressedEffect.GetCommand(cmdListViewSearch);
                if (CustomerNumberLongSearchEffect == null)
                {
                    LongPressedEffect.SetDuration(cmdListViewSearch, 600); // Longpress in ms = 0.6 sec
                    // Long-pressing the search button sorts the list instead of searching.
                    LongPressedEffect.SetCommand(cmdListViewSearch, new Command(() =>
                    {
                        ViewModel.SortCommand.Execute(null); 
                    }));
                }
            }       
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (ViewModel != null)
                ViewModel.DisappearingCommand.Execute(null);     
            base.OnDisappearing();
        }
        #endregion

        #region CollectionView Methods

        /// <summary>
        /// The selected line becomes the active one: it is marked in the list and its quantity and
        /// the button states are shown.
        /// </summary>
        void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // Clears the mark on earlier items so that only the new selection shows as selected.
            foreach (SalesOrderPosVO pos in e.PreviousSelection)
                pos.IsSelected = false;

            var posVO = (SalesOrderPosVO)e.CurrentSelection.FirstOrDefault();
            // When the selection is cleared, the method returns here and the active position in
            // the view model stays unchanged.
            if (posVO == null)
                return;

            posVO.IsSelected = true;
            // The ID and the position object are both stored before RefreshButtonState runs.
            ViewModel.CurrSalesOrderPosID = posVO.OrderPosID;
            ViewModel._SalesOrderPos = posVO;
            ViewModel.RefreshButtonState();
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        /// <summary>
        /// Swipe delete: deletes the selected line, as the delete button does.
        /// </summary>
        void ClickDelete(object sender, EventArgs e)
        {
            // The swipe item's CommandParameter identifies the line to delete.
            ViewModel.DeletePositionCommand.Execute(((SwipeItem)sender).CommandParameter);
        }

        /// <summary>
        /// Returns true only after more data has loaded. For example, with 20 lines loaded and
        /// LastVisibleItemIndex 19, the last item is visible, so the next page is fetched.
        /// </summary>
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Before any lines are loaded, no paging takes place.
            if (ViewModel.SalesOrderPos == null)
                return false;

            if (ViewModel.SalesOrderPos.ItemIsLast(ViewModel.SalesOrderPos[LastVisibleItemIndex]))
            {
                await ViewModel.LoadMoreData();
                return true;
            }

            return false;
        }

        #endregion
    }
}
