/*
 * Shows a checklist step position as a single label. The label combines a fixed prefix with the
 * step's description, index, ID and type.
 */
using elleDor.Services.VO.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.CheckLists
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 

    public partial class CheckListStepPosPageList : ContentView
    {
        public CheckListStepPosPageList(CheckListStepPosVO checkListStepPos, bool readOnly = false)
        {
            InitializeComponent();

            // Parts are joined by " - ", so index 2, ID 17 and type 3 end the text with "- 2 - 17
            // - 3".
            testLabel.Text = "Eingabe Liste >>> " + checkListStepPos.StepPosDesc + " - " + checkListStepPos.StepPosIndex.ToString() + " - " + checkListStepPos.CheckListStepPosID.ToString() + " - " + checkListStepPos.StepPosType.ToString();

        }

       
    }
}
