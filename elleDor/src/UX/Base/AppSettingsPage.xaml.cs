/*
 * Builds the settings page: it creates a view model from services fetched with Get, makes it the
 * binding context, and wires two toolbar buttons to its demo-data and save commands.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using elleDor.Resources;

using elleDor.Interfaces;
using elleDor.Views.Tools;

namespace elleDor.UX.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingsPage : Infrastructure.BaseContentPage
    {
        AppSettingsViewModel vm;

        public AppSettingsPage ()
        {
            Title = jalmerexRES.MainMenuSettings;

            InitializeComponent ();

            // The view model is assigned here because the toolbar items below read their commands
            // from it.
            BindingContext = vm = new AppSettingsViewModel(Get<IApp>(), Get<Infrastructure.IPageInteractionContext>());

            // The inline callback does nothing, so pressing the item only runs the command
            // assigned on the next line.
            var demodata = new ToolbarItem("Demo", "demo.png", () => { }, ToolbarItemOrder.Default, 0);
            demodata.Command = vm.SetDemoDataCommand;
            ToolbarItems.Add(demodata);

            var saveItem = new ToolbarItem(jalmerexRES.Save, "check.png", () => { }, ToolbarItemOrder.Default, 0);
            saveItem.Command = vm.SaveSettingsCommand;
            ToolbarItems.Add(saveItem);
        }
    }
}
