/*
 * Shows a list of projects, optionally tied to a referenced entity and its ID, which the page
 * passes to its ProjectsViewModel. The constructor builds that view model from app services, makes
 * it the binding context and binds the toolbar buttons to its commands. Selection and scroll
 * events go to the base page's handlers, and OnCurrentScroll loads the next batch when the last
 * visible item is the list's last.
 */
using elleDor.Classes;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Projects;
using elleDor.Views.Projects;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Projects
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProjectsPage : Infrastructure.BaseContentPage
    {
        #region Attributes
        private ProjectsViewModel vm;
        #endregion

        #region Constructors
        public ProjectsPage () : this("", 0)
        {
        }

        public ProjectsPage(String refEntity = "", int refEntityID = 0)
        {
            // The title is set only on Windows or when no reference entity is given; otherwise it
            // stays unset.
            if (CommonFunctions.IsWindows() || String.IsNullOrEmpty(refEntity))
            {
                Title = jalmerexRES.Projects;
            }
            
            IconImageSource = "project.png";

            InitializeComponent();

            // The same instance is kept in vm so OnCurrentScroll can reach its Projects list.
            BindingContext = vm = new ProjectsViewModel(Get<IApp>(), Get<Infrastructure.IPageInteractionContext>(), refEntity, refEntityID);

            // The empty action does nothing; taps run the bound Command instead.
            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Sync, "photosync.png", () => { }, ToolbarItemOrder.Default, 0) { Command = vm.SendPicturesCommand });
            // The barcode button is added only when the setting doesn't hide it and the platform
            // isn't Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }, ToolbarItemOrder.Default, 0) { Command = vm.ScanBarCode });
            }
        }
        #endregion

        #region Methods

        /// <summary>
		/// On item selected in the list view.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event Arguments</param>
		private async void CollectionView_ItemSelected (object sender, SelectionChangedEventArgs e)
		{
            await OnCollectionViewSelected(sender, e, typeof(ProjectVO));
        }

		/// <summary>
		/// When the listview is scrolled
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event Arguments.</param>
		private void CollectionView_Scrolled(Object sender, ItemsViewScrolledEventArgs e)
		{
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.Projects == null)
            {
                return false;
            }

            // For example, with 20 projects loaded and index 19 holding the last item, more data
            // is loaded and true is returned.
            if (vm.Projects.ItemIsLast(vm.Projects[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
        #endregion
    }
}
