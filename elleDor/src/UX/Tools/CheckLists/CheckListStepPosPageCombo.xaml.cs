/*
 * Shows one checklist step position as a picker with a note and passes each user selection to the
 * shared view model. The init flag stays set through the constructor so that the initial selection
 * sends nothing back. The view is disabled once the checklist is completed or when readOnly is
 * passed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Classes.Tools;
using elleDor.Services.VO.Tools;

namespace elleDor.UX.Tools.CheckLists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListStepPosPageCombo : ContentView
    {
        private CheckListViewModel _viewmodel;
        private Boolean init;

        public CheckListStepPosPageCombo(CheckListStepPosVO checkListStepPos, CheckListViewModel vm, Boolean readOnly = false)
        {
            init = true;
            _viewmodel = vm;
            InitializeComponent();
            txtStepPosNote.Text = checkListStepPos.StepPosNote;

            // The choices are built from the step's default value, split on ";" and given a prompt
            // entry. The stored value is selected only after the new list is in place, so it can
            // match one of its items.
            cboStepPosValue.ItemsSource = FrontendFunctions.GetPickerItems(checkListStepPos.StepPosValueDefault, ";", true, " - auswählen - ");
            cboStepPosValue.SelectedItem = checkListStepPos.StepPosValue;

            if (checkListStepPos.CheckListIsCompleted || readOnly) IsEnabled = false;
            init = false;
        }

        private async void SetStepPosValue(Object sender, EventArgs e)
        {
            if (init) return;
            try
            {
                if (sender is Xamarin.Forms.Picker)
                {
                    await _viewmodel.SetStepPosData(sender, e, false);
                }
            }
            catch (Exception) { } 
        }

    }
}
