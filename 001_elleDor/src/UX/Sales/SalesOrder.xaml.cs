using System;
using System.Threading.Tasks;
using Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Sales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesOrderPage : BaseContentPage
    {
        #region Constructor
        public SalesOrderPage()
        {
            InitializeComponent();

        }

        protected async override void OnAppearing()
        {
            // Waits 50 ms before touching ViewModel, so the appearing command, handlers and
            // long-press setup all run before base.OnAppearing.
            await System.Threading.Tasks.Task.Delay(50);

            if (ViewModel != null)
            {
                ViewModel.AppearingCommand.Execute(null);

                // Confirm is greyed out while no position is active or the active one is already
                // processed; the label comes from the position itself.
                ViewModel.ConfirmPositionCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdConfirm.BackgroundColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.ButtonDisabled : ColorPalette.ButtonPrimary;
                    cmdConfirm.TextColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.TextLight : ColorPalette.TextDark;

                    // With no active position the confirm button shows "..." instead of a position
                    // text.
                    if (ViewModel.ActivePos != null )
                        cmdConfirm.Text = ViewModel.ActivePos.ConfirmPositionText;
                    else
                        cmdConfirm.Text = "...";
                };
                // Photo and info only need an active position; processed positions keep them
                // enabled.
                ViewModel.TakePhotoCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdPhoto.BackgroundColor = ViewModel.ActivePos == null ? ColorPalette.ButtonDisabled : ColorPalette.ButtonPrimary;
                    cmdPhoto.TextColor = ViewModel.ActivePos == null ? ColorPalette.TextLight : ColorPalette.TextDark;
                    // The photo label is re-set from the resources on every CanExecute change.
                    cmdPhoto.Text = App.JalmerexRES.Photo;
                };
                ViewModel.PosDetailsCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdInfo.BackgroundColor = ViewModel.ActivePos == null ? ColorPalette.ButtonDisabled : ColorPalette.ButtonPrimary;
                    cmdInfo.TextColor = ViewModel.ActivePos == null ? ColorPalette.TextLight : ColorPalette.TextDark;
                };
                // Delete uses the warning colour but follows the same rule as confirm: disabled
                // without a position or once it is processed.
                ViewModel.DeletePositionCommand.CanExecuteChanged += (object sender, EventArgs e) =>
                {
                    cmdDelete.BackgroundColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.ButtonDisabled : ColorPalette.ButtonWarn;
                    cmdDelete.TextColor = ViewModel.ActivePos == null || ViewModel.ActivePos.Processed ? ColorPalette.TextLight : ColorPalette.TextDark;
                };
                // Only state or processed changes recolour the priority strip; other property
                // changes leave it as bound.
                ViewModel.SalesOrder.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    if(e.PropertyName ==nameof(ViewModel.SalesOrder.SalesOrderState) ||
                           e.PropertyName ==nameof(ViewModel.SalesOrder.Processed))
                        lblPriority.BackgroundColor = ViewModel.SalesOrder.OrderStateColor;
                };        

            }


            if (ViewModel != null)
            {
                var CustomerNumberLongPressedEffect = LongPressedEffect.GetCommand(lblPriority);
                // The long-press command is attached only if none is set yet, so repeated
                // appearances do not stack a second command.
                if (CustomerNumberLongPressedEffect == null)
                {
                    LongPressedEffect.SetDuration(lblPriority, 600); // Longpress in ms = 0.6 sec
                    LongPressedEffect.SetCommand(lblPriority, new Command(() =>
                    {
                        ViewModel.PrefezrenceButtonAsyncCommand.Execute(null); 
                    }));
                }

                // A tap on the search button searches; a long press on it runs the sort command
                // instead.
                var CustomerNumberLongSearchEffect = LongPressedEffect.GetCommand(cmdListViewSearch);
                if (CustomerNumberLongSearchEffect == null)
                {
                    LongPressedEffect.SetDuration(cmdListViewSearch, 600); // Longpress in ms = 0.6 sec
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
    }
}
