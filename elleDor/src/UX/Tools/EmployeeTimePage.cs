/*
 * Builds the page for one employee time entry: the title reads "Zeiterfassung - Neu" unless the
 * entry has a nonzero ID, then it shows the employee name, and a view model wraps the entry and
 * read-only flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

using elleDor.Resources;
using Infrastructure;

using elleDor.Interfaces;
using elleDor.Views.Tools.EmployeeTimes;
using elleDor.Services.VO.Tools;

namespace elleDor.UX.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeTimePage : BaseContentPage
    {
        public EmployeeTimePage(EmployeeTimeVO emp, bool readOnly = false)
        {
            Title = "Zeiterfassung - Neu";
            if (emp.EmployeeTimeID != 0)
            {

                 Title = emp.EmployeeName;




            }

            // The context is set before InitializeComponent, so the XAML bindings find it when
            // they are created.
            BindingContext = new EmployeeTimeViewModel(Get<IApp>(), Get<IPageInteractionContext>(), emp, readOnly);
            InitializeComponent();


        }
    }
}
