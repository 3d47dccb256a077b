/*
 * Shows the checklists attached to one entity and lets the user fill in their positions through a
 * cascade of selections. Choosing a checklist in a picker loads its steps, choosing a step loads
 * its positions, and selecting a position builds an editor for it inside DynamicPageView. Each of
 * these handlers first calls ResetView, so a stale editor and the old position selection are
 * dropped before new data arrives. All state lives in the shared CheckListViewModel, which also
 * backs the toolbar commands.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools.CheckLists;
using Infrastructure;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListPage : BaseContentPage
	{

        /// <summary>
        /// Single view model used as BindingContext and by every handler; it is assigned in the
        /// constructor, so the handlers can rely on it being set.
        /// </summary>
        private CheckListViewModel vm;

        /// <summary>
        /// Passed on to each position editor so that it follows the page's read-only mode.
        /// </summary>
        private readonly bool _readOnly = false;

        public CheckListPage(string entityName, int entityID, bool readOnly = false)
        {

            if (CommonFunctions.IsWindows()) Title = "Checkliste";
            _readOnly = readOnly;
            IconImageSource = "checklist.png";

            // Assigned before InitializeComponent so the controls built from XAML inherit this
            // BindingContext.
            BindingContext = vm = new CheckListViewModel(Get<IApp>(), Get<IPageInteractionContext>(), entityName, entityID, readOnly);

            InitializeComponent();

            // The empty callback is superseded by the Command set below; only this add button is
            // disabled in read-only mode, while the options button stays enabled.
            ToolbarItem menuItem = new ToolbarItem(jalmerexRES.Action, "newitem.png", () => { }, ToolbarItemOrder.Default);
            menuItem.Command = vm.AddNewChecklistCommand;
            menuItem.IsEnabled = !readOnly;
            ToolbarItems.Add(menuItem);

            menuItem = new ToolbarItem("Optionen", "options.png", () => { }, ToolbarItemOrder.Default);
            menuItem.Command = vm.ActionMenuCommand;
            ToolbarItems.Add(menuItem);

        }

        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {

            if (sender is CollectionView && vm != null)
            {

                // Clears the previous editor first so at most one editor is shown.
                ResetView();

                // Taken from the list rather than the event args; a non-CheckListStepPosVO item
                // would make this cast throw.
                CheckListStepPosVO item = (CheckListStepPosVO)lstCheckListStepPos.SelectedItem;
                vm.CurrentSelectedStepPos = item;

                if (item == null)
                    return;

                // Type codes 0 to 4 choose the editor, and only code 4's editor gets no view
                // model; any other code leaves the area empty but still refreshes buttons.
                switch (item.StepPosType)
                {

                    case 0:
                        DynamicPageView.Children.Add(new CheckListStepPosPageEntry(item, vm, _readOnly));
                        break;

                    case 1:
                        DynamicPageView.Children.Add(new CheckListStepPosPageEntryFromTo(item, vm, _readOnly));
                        break;

                    case 2:

                        DynamicPageView.Children.Add(new CheckListStepPosPageCheck(item, vm, _readOnly));
                        break;

                    case 3:
                        DynamicPageView.Children.Add(new CheckListStepPosPageCombo(item, vm, _readOnly));
                        break;

                    case 4:
                        DynamicPageView.Children.Add(new CheckListStepPosPageList(item, _readOnly));
                        break;

                }

                vm.RefreshButtonState();

            }

        }

        private void RefreshCheckListSteps(object sender, EventArgs e)
        {

            Picker box = sender as Picker;
            if (box != null)
            {

                ResetView();

                if (box.SelectedItem == null)
                    return;
                else
                {
                    CheckListVO item = (CheckListVO)box.SelectedItem;
                    // The flag pattern differs from the step picker's call (false, false, true),
                    // selecting which level the view model reloads.
                    vm.LoadData(item.CheckListID, false, true, false);
                }

            }

        }

        private void RefreshCheckListStepPos(object sender, EventArgs e)
        {

            Picker box = sender as Picker;
            if (box != null)
            {

                ResetView();

                if (box.SelectedItem == null)
                    return;
                else
                {
                    CheckListStepVO item = (CheckListStepVO)box.SelectedItem;
                    vm.LoadData(item.CheckListStepID, false, false, true);
                }

            }

        }

        private void ResetView()
        {

            DynamicPageView.Children.Clear();
            vm.CurrentSelectedStepPos = null;
            // Re-evaluated after the selection is cleared, so buttons reflect the no-position
            // state.
            vm.RefreshButtonState();

        }

    }

}
