/*
 * Shows one checklist step position as a checkbox with a note and passes each user change of the
 * box to the shared view model. The init flag stays set through the constructor so that loading
 * the stored state sends nothing back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Tools;

namespace elleDor.UX.Tools.CheckLists
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListStepPosPageCheck : ContentView
    {
        private CheckListViewModel _viewmodel;
        private Boolean init;

        public CheckListStepPosPageCheck(CheckListStepPosVO checkListStepPos, CheckListViewModel vm, Boolean readOnly = false)
        {
            init = true;
            _viewmodel = vm;
            InitializeComponent();
            txtStepPosNote.Text = checkListStepPos.StepPosNote;
            chkStepPosValue.IsChecked = checkListStepPos.StepPosChecked;
            // Both conditions are read, and either one disables the whole view, checkbox included.
            if (checkListStepPos.CheckListIsCompleted | readOnly) IsEnabled = false;
            init = false;
        }

        private async void SetStepPosChecked(Object sender, EventArgs e)
        {
            if (init) return;
            try
            {
                if (sender is Xamarin.Forms.CheckBox)
                {
                    await _viewmodel.SetStepPosData(sender, e, false);
                }
            }
            catch (Exception) { }
        }

    }

}
