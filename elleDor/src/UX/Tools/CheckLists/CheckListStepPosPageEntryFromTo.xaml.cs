/*
 * Builds a checklist step entry with a note and two value fields, the second showing the same
 * placeholder as the first. Edits in either field go to the shared view model. The constructor
 * sets the keyboard and placeholder from the step's value data type, then loads the stored values.
 * The init flag is set for the whole constructor, so change events fired while stored values load
 * are ignored.
 */
using elleDor.Services.VO.Tools;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.CheckLists
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 

    public partial class CheckListStepPosPageEntryFromTo : ContentView
    {
        private CheckListViewModel _viewmodel;
        /// <summary>
        /// Set only during construction; both handlers return early while it is set.
        /// </summary>
        private bool init;

        public CheckListStepPosPageEntryFromTo(CheckListStepPosVO checkListStepPos, CheckListViewModel vm, bool readOnly = false)
        {
            init = true;

            _viewmodel = vm;
            
            InitializeComponent();

            txtStepPosNote.Text = checkListStepPos.StepPosNote;

            // Plain is the default, and only data types 1 and 2 switch to the numeric keyboard. A
            // type outside 1 to 5 keeps the plain keyboard and gets no placeholder.
            txtStepPosValue.Keyboard = Keyboard.Plain;

            switch (checkListStepPos.StepPosValueDataType)
            {
                case 1:
                case 2:
                    txtStepPosValue.Keyboard = Keyboard.Numeric;
                    txtStepPosValue.Placeholder = "Bitte numerischen Wert eingeben";
                    break;
                case 3:
                    txtStepPosValue.Placeholder = "Bitte ein Datum eingeben";
                    break;
                case 4:
                    txtStepPosValue.Placeholder = "Bitte Datum / Zeit eingeben";
                    break;
                case 5:
                    txtStepPosValue.Placeholder = "Bitte eine Zeit eingeben";
                    break;
            }
            txtStepPosValue2.Placeholder = txtStepPosValue.Placeholder;
            txtStepPosValue.Text = checkListStepPos.StepPosValue;
            txtStepPosValue2.Text = checkListStepPos.StepPosValue2;

            // Only the first field depends on the predecessor being complete. Disabling the whole
            // view below overrides this for completed lists or read-only use.
            txtStepPosValue.IsEnabled = checkListStepPos.PredecessorComplete;

            if (checkListStepPos.CheckListIsCompleted | readOnly)
            {

                this.IsEnabled = false;

            }

            init = false;

        }

        private async void StepPosValueEntered(object sender, EventArgs e)
        {
            if (init)
            {
                return;
            }

            try
            {
                if (sender is Entry)
                {
                    await _viewmodel.SetStepPosData(sender, e);
                }

            }
            catch (Exception)
            {
            }
        }

        private async void StepPosValue2Entered(object sender, EventArgs e)
        {
            if (init)
            {
                return;
            }

            try
            {
                if (sender is Entry)
                {
                    // The true argument tells the view model the edit came from the second field.
                    await _viewmodel.SetStepPosData(sender, e, true);
                }

            }
            catch (Exception)
            {
            }
        }
    }
}
