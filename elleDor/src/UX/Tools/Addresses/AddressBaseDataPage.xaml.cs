/*
 * Builds an address detail page: the view model gets the address, optional ID and reference
 * entity, two toolbar buttons are bound to its photo and options commands, and the contact list
 * gets its item template. When the contact selection changes, the selected contact is copied into
 * the view model and the button state is refreshed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using elleDor.Services.VO.Tools.Addresses;
using elleDor.Views.Tools.Addresses;
using elleDor.Classes.Tools;

namespace elleDor.UX.Tools.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddressBaseDataPage : Infrastructure.BaseContentPage
    {
        private AddressBaseDataViewModel vm;
        private AddressVO _address = null;

        public AddressBaseDataPage(AddressVO address, int addressID = 0, string referenceEntity = "", int referenceEntityID = 0)
        {
            this._address = address;

            // The title is set only on Windows; other platforms leave it unset here.
            if (CommonFunctions.IsWindows())
            {
                this.Title = elleDor.Resources.jalmerexRES.Address;
            }
            this.IconImageSource = "contact.png";

            // The view model must exist before the toolbar items, because their Command properties
            // read its commands.
            BindingContext = vm = new AddressBaseDataViewModel(Get<Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), address, addressID, referenceEntity, referenceEntityID);


            // The empty lambda is only the activation callback; the Command assigned below does
            // the work.
            ToolbarItem addToolbarItem = new ToolbarItem(elleDor.Resources.jalmerexRES.Photo, "camera.png", () =>
            {
            });
            addToolbarItem.Command = vm.TakePhotoCommand;
            ToolbarItems.Add(addToolbarItem);

            addToolbarItem = new ToolbarItem(elleDor.Resources.jalmerexRES.Options, "options.png", () =>
            {
            });
            addToolbarItem.Command = vm.ActionMenuCommand;
            ToolbarItems.Add(addToolbarItem);

            InitializeComponent();
            // lstContacts exists only after InitializeComponent, so the template is set after that
            // call.
            lstContacts.ItemTemplate = new DataTemplate(new ContactItemTemplate().LoadDataTemplate);
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            vm.RefreshButtonState();

            if (sender is CollectionView && this.vm != null)
            {
                // A cleared selection passes through the cast as null.
                vm._currContact = (AddressContactVO)lstContacts.SelectedItem;
                this.vm.RefreshButtonState();
            }
        }
    }

}
