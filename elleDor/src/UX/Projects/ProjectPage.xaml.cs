/*
 * Builds a tabbed detail page for one project. The bar colors come from the application's shared
 * resources, and the title joins the project number and match code. A base-data tab is always
 * added first. Further tabs follow in a fixed order, each only when the current settings grant its
 * permission.
 */
using elleDor.Services.VO.Projects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Projects
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectPage : TabbedPage
    {
        /// <summary>
        /// The project must be non-null because its fields are read directly; support affects only
        /// the support-cases tab.
        /// </summary>
        public ProjectPage(ProjectVO project, bool support)
        {
            InitializeComponent();
            // Indexing the resource dictionary throws if a key is absent, and the cast throws if
            // the stored value is not a Color.
            SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
            // For example, number 100 and match code ABC give the title "100 - ABC".
            Title = project.ProjectNumber + " - " + project.ProjectMatchCode;
            Children.Add(new ProjectBaseData(project));
            if (App.Current.Settings.HasPermission("esbPrjAcc_AppTabActivities"))
            {
                Children.Add(new ProjectActivitiesPage(project));
            }
            if (App.Current.Settings.HasPermission("esbPrjAcc_AppTabCheckLists"))
            {
                // The tool pages receive the same "Projects" context string, the project's ID and
                // false.
                Children.Add(new Tools.CheckListPage("Projects", project.ProjectID, false));
            }
            if (App.Current.Settings.HasPermission("esbPrjAcc_AppTabEmployeeTimes"))
            {
                Children.Add(new Tools.EmployeeTimesPage("Projects", project.ProjectID, false));
            }
            if (App.Current.Settings.HasPermission("esbPrjAcc_AppTabMaterialBookings"))
            {
                Children.Add(new Tools.MaterialBookingsPage("Projects", project.ProjectID, false));
            }
            if (App.Current.Settings.HasPermission("esbPrjAcc_AppTabSupportCases"))
            {
                // This tab needs both the permission and a true support argument from the caller.
                if (support)
                {
                    Children.Add(new Support.SupportCasesPage("Projects", project.ProjectID));
                }
            }
        }
    }
}
