/*
 * Shows one purchase order and writes the user's edits back to it. The view model is built from
 * the order and bound as the page's context, and text changes in two entries or a change to the
 * supplier date are copied into its order and saved through its Save method. Two flags gate the
 * saves: entrydirty makes sure an entry's text has really changed, and inload stops the initial
 * binding from saving.
 */
using System;
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Views.Purchase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static elleDor.Views.Purchase.PurchaseOrderDetailsViewModel;

namespace elleDor.UX.Purchase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderDetails : BaseContentPage
    {
        /// <summary>
        /// The handlers write into this view model's _Purchaseorder before each save.
        /// </summary>
        private PurchaseOrderDetailsViewModel vm;
        /// <summary>
        /// OnEntryDirty sets this flag and a completed save clears it.
        /// </summary>
        bool entrydirty;
        bool pickerdirty;
        /// <summary>
        /// This stays true until binding ends, so the initial date reaching the picker causes no
        /// save.
        /// </summary>
        bool inload;

        public PurchaseOrderDetails(Services.VO.Purchase.PurchaseOrderVO Purchase)
        {
            inload = true;
            Title = Purchase.OrderNumber + " - " + Purchase.Matchcode;
            IconImageSource = "info.png";
            InitializeComponent();
            BindingContext = vm = new PurchaseOrderDetailsViewModel(Get<IApp>(), Get<IPageInteractionContext>(), Purchase);
            // Binding the stored texts raised OnEntryDirty; only the user's typing should count.
            entrydirty = false;
            inload = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Copies the entry's text into the order field chosen by AutomationId, then saves. An
        /// entry with any other AutomationId still triggers a save but changes no field.
        /// </summary>
        private async void OnEntryTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            if (entry != null && entrydirty)
            {
                switch (entry.AutomationId)
                {
                    case "txtReferenceSign":
                        vm._Purchaseorder.ReferenceSign = entry.Text;
                        break;

                    case "txtReferenceOrderNumber":
                        vm._Purchaseorder.ReferenceOrderNumber = entry.Text;
                        break;
                }

                await vm.Save();
                // This is cleared only after the save finishes, so a second event raised while it
                // is running saves again.
                entrydirty = false;
            }
        }

        private void OnEntryDirty(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry) entrydirty = true;
        }

        private void OnPickerDirty(object sender, TextChangedEventArgs e)
        {
            if (sender is elleDorDatePicker) pickerdirty = true;
        }

        /// <summary>
        /// Every date change after loading saves at once, and no dirty flag is checked here.
        /// </summary>
        private async void OnPickerChanged(object sender, EventArgs e)
        {
            var picker = sender as elleDorDatePicker;
            if (picker != null && !inload)
            {
                switch (picker.AutomationId)
                {
                    case "cboSupplierDate":
                        vm._Purchaseorder.SupplierDate = picker.Date;
                        await vm.Save();
                        break;
                }
            }
        }
    }
}
