/*
 * Shows one checklist step position as a text entry with a note, picking the keyboard and
 * placeholder from the step's data type, and passes each entered value to the shared view model.
 * The init flag, set for the whole constructor, keeps the initial text from being sent back as an
 * edit. The view is disabled once the checklist is completed or when readOnly is passed.
 */
using System;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using elleDor.Services.VO.Tools;
using elleDor.Classes;

namespace elleDor.UX.Tools.CheckLists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListStepPosPageEntry : ContentView
    {
        private CheckListViewModel _viewmodel;

        // Init-Variable for no event-raising in ctor
        private Boolean init;

        public CheckListStepPosPageEntry(CheckListStepPosVO checkListStepPos, CheckListViewModel vm, Boolean readOnly = false)
        {
            init = true;
            _viewmodel = vm;
            InitializeComponent();

            txtStepPosNote.Text = checkListStepPos.StepPosNote;
            // Every entry starts with a plain keyboard. Only Int and Decimal switch to the numeric
            // one. The date and time types keep the plain keyboard and get only a placeholder, and
            // any type not listed gets neither.
            txtStepPosValue.Keyboard = Keyboard.Create(KeyboardFlags.None);

            // set keyboard and placeholders
            switch (checkListStepPos.StepPosValueDataType)
            {
                case DataTypes.Int:
                case DataTypes.Decimal: 
                    txtStepPosValue.Keyboard = Keyboard.Numeric;
                    txtStepPosValue.Placeholder = "Bitte numerischen Wert eingeben";
                    break;
                case DataTypes.Date:
                    txtStepPosValue.Placeholder = "Bitte ein Datum eingeben";
                break;
                case DataTypes.DateTime: 
                    txtStepPosValue.Placeholder = "Bitte Datum / Zeit eingeben";
                    break;
                case DataTypes.Time:
                    txtStepPosValue.Placeholder = "Bitte eine Zeit eingeben";
                    break;
            }

            txtStepPosValue.Text = checkListStepPos.StepPosValue;

            if (checkListStepPos.CheckListIsCompleted || readOnly) IsEnabled = false;
            init = false;
        }

        private async void StepPosValueEntered(Object sender, EventArgs e)
        {
            if (init) return;
            try
            {
                // Only an Entry sender is passed on to the view model, and any exception from the
                // save is caught here, so the typed text stays as it is.
                if (sender is Entry)
                {
                    await _viewmodel.SetStepPosData(sender, e, false);
                }
            }
            catch (Exception) { } 
        }
    }
}
