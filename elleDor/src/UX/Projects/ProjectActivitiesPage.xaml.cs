/*
 * Lists a project's activities through a view model built in the constructor. Selecting an
 * activity stores it in that view model and refreshes its buttons. Scrolling to the last loaded
 * item asks the view model to load more.
 */
using Infrastructure;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Projects;
using elleDor.Interfaces;
using elleDor.Views.Projects;
using elleDor.Resources;

namespace elleDor.UX.Projects
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectActivitiesPage : BaseContentPage
    {
        private elleDor.Views.Projects.ProjectActivitiesViewModel vm;

        public bool Selected { get; set; } = false;

        public ProjectActivitiesPage(ProjectVO pro)
        {
            // The title is set only when running on Windows.
            if (elleDor.Classes.Tools.CommonFunctions.IsWindows())
            {
                Title = jalmerexRES.Activities;
            }
            IconImageSource = "activity.png";
            InitializeComponent();

            // One instance is both the binding context and the field the handlers use.
            this.BindingContext = this.vm = new elleDor.Views.Projects.ProjectActivitiesViewModel(this.Get<IApp>(), this.Get<IPageInteractionContext>(), pro);
        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                var al = (ProjectActivityVO)e.CurrentSelection.FirstOrDefault();
                // A cleared selection returns early and keeps the previous activity.
                if (al == null) return;
                vm.CurrActivityID = al.ProjectActivityID;
                vm._act = al;                
                vm.RefreshButtonState();                
            }
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (vm.ProjectActivities == null)
                return false;
            // More data loads only when the last visible item is the list's last. True reports
            // that a load happened.
            if (vm.ProjectActivities.ItemIsLast(vm.ProjectActivities[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();
                return true;
            }
            else
                return false;
        }

    }


}
