/*
 * Shows the bookings of one support case and writes the user's edits back through a view model.
 * The constructor builds that view model from the page's service lookup and the given case, and
 * fills the invoice-type picker with three localized labels. The checkbox handlers act only while
 * the view model's init flag is true. Each handler changes a field on the case or its bookings and
 * then calls Save. Scrolling to the last loaded item asks the view model for the next batch.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Views.Support;
using elleDor.Services.VO.Support;

namespace elleDor.UX.Support
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportCaseBookings : Infrastructure.BaseContentPage
    {
        public bool Selected { get; set; }
        private SupportCaseBookingsViewModel vm;

        public SupportCaseBookings(SupportCaseVO scase)
        {
            if(elleDor.Classes.Tools.CommonFunctions.IsWindows())
                Title = elleDor.Resources.jalmerexRES.Report;

            IconImageSource = "stocksale.png";
            InitializeComponent ();

            // The field vm is also the binding context, so the XAML bindings and the handlers
            // below share one instance.
            BindingContext = vm = new SupportCaseBookingsViewModel(Get<elleDor.Interfaces.IApp>(),Get<Infrastructure.IPageInteractionContext>(), scase);

            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            lst.Add(elleDor.Resources.jalmerexRES.Service);
            lst.Add(elleDor.Resources.jalmerexRES.CustomerService);
            lst.Add(elleDor.Resources.jalmerexRES.CustomerServiceNoInvoice);
            // The order of the labels matters, because OnPickerChanged maps picker positions 0, 1
            // and 2 to codes by position.
            cboInvoiceType.ItemsSource = lst;

        }

        async void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox senderSwitch = sender as CheckBox;
            if (senderSwitch != null)
            {
                // A change made while init is false is not written to the case and is not saved.
                if (vm.init)
                {
                    vm.SCase.IsObligingness = senderSwitch.IsChecked;
                    await vm.Save(false, false, true);
                }
            }
        }
        async void OnSupportCaseSelectAllBookings(object sender, CheckedChangedEventArgs e)
        {
            CheckBox senderSwitch = sender as CheckBox;
            if (senderSwitch != null)
            {
                if (vm.init)
                {
                    // Every loaded booking takes the header checkbox's state, then the changes are
                    // saved and the data is reloaded.
                    foreach (SupportCaseBookingsVO b in vm.SupportCaseBookings)
                    {
                        b.Selected = senderSwitch.IsChecked;
                    }
                    await vm.Save(false, false, true);
                    await vm.LoadData(true);
                }
            }
        }


        async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            await OnCollectionViewSelected(sender, e, typeof(SupportCaseBookingsVO));
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public async override Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            int i = LastVisibleItemIndex;
            if(vm.SupportCaseBookings == null)
                return false;
            // The index is used without a range check. The next page loads, and true is returned,
            // only when that item is the collection's last.
            if (vm.SupportCaseBookings.ItemIsLast(vm.SupportCaseBookings[i]))
            {
                await vm.LoadMoreData();
                return true;
            }
            return false;
        }

        private async void OnPickerChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            if (picker != null && picker.SelectedItem is string )
            {
                int invoicetype = 0;
                // Selecting the second label (index 1) stores 3. Any other index, such as -1,
                // keeps 0.
                switch(picker.SelectedIndex)
                {
                    case 0:invoicetype = 11;break;
                    case 1:invoicetype = 3;break;
                    case 2:invoicetype = 8;break;
                }
                vm.SCase.InvoiceType = invoicetype;
                await vm.Save(false, false, true);
            }            
        }


    }

}
