/*
 * Page showing a task's base data through a view model built from the task, with a toolbar button
 * bound to the view model's photo command.
 */
using System.Threading.Tasks;
using elleDor.Services.VO.Tools;
using elleDor.Resources;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Views.Tools.Products;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskBaseData : Infrastructure.BaseContentPage
	{
        private TaskBaseDataViewModel vm;
		public TaskBaseData (TaskVO task)
		{
            if (CommonFunctions.IsWindows())
                Title = jalmerexRES.Products;

            Title = jalmerexRES.Task;
            this.IconImageSource = "material.png";

            // The view model also receives app and page-interaction services from Get; keeping it
            // in vm lets the toolbar wire its command below.
            BindingContext = vm = new TaskBaseDataViewModel(Get<IApp>(), Get<Infrastructure.IPageInteractionContext>(), task);

            // The click action is empty; taps run the Command assigned next.
            var tb = new ToolbarItem(jalmerexRES.Photo, "camera.png", () => { }, ToolbarItemOrder.Default, 0);
            tb.Command = vm.TakePhotoCommand;

            ToolbarItems.Add(tb);

            InitializeComponent();
		}
	}
}
