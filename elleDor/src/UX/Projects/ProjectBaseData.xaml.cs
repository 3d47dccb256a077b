/*
 * Shows the base data of one project: it builds a view model from the project and two resolved
 * services, makes it the binding context, and adds camera and options toolbar items that run the
 * view model's commands.
 */
using Infrastructure;

using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Projects;
using elleDor.Views.Projects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Projects
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectBaseData
    {
        private ProjectBaseDataViewModel vm;

        public ProjectBaseData(ProjectVO project)
        {
            // The title is set only on Windows.
            if (CommonFunctions.IsWindows())
                Title = elleDor.Resources.jalmerexRES.Project;

            IconImageSource = "project.png";

            BindingContext = vm = new ProjectBaseDataViewModel(Get<IApp>(), Get<IPageInteractionContext>(), project);

            // Assigning Command on the next line replaces the command made from the constructor's
            // empty action.
            var item = new ToolbarItem(elleDor.Resources.jalmerexRES.Photo, "camera.png", () => { }, ToolbarItemOrder.Default);
            item.Command = vm.TakePhotoCommand;
            ToolbarItems.Add(item);

            item = new ToolbarItem(elleDor.Resources.jalmerexRES.Options, "options.png", () => { }, ToolbarItemOrder.Default);
            item.Command = vm.ActionMenuCommand;
            ToolbarItems.Add(item);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
