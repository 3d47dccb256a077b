/*
 * Shows one task as a tabbed page titled by its description and colored from app resources, with a
 * base-data tab then a documents tab.
 */
using elleDor.Services.VO.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskPage : TabbedPage
    {
        public TaskPage(TaskVO task)
        {
            InitializeComponent();

            Title = task.TaskDesc;

            // Each key must exist and hold a Color, or the lookup or cast throws.
            SelectedTabColor = (Color)Application.Current.Resources["ColorLightBlue"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];

            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];


            Children.Add(new TaskBaseData(task));

            Children.Add(new Documents.EntityDocuments("Task", task.TaskID));
        }
    }
}
