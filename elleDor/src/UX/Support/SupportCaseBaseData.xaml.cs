/*
 * Edits one support case. The constructor builds the view model, makes it the binding context and
 * adds two toolbar items that run its photo and action-menu commands. Each kind of control has a
 * pair of handlers: the dirty handler sets a flag, and the change handler acts only when that flag
 * is set. It then copies the control's value into the view model's case and saves. Picking a
 * different contact also reloads the case and replaces the view model.
 */
using elleDor.Services.VO.Support;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Support
{
    ///============================================================================
    /// <summary>
    /// UX for supporting cases.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportCaseBaseData : Infrastructure.BaseContentPage
    {
        #region private vars
        /// <summary>
        /// Replaced with a new instance after a contact change, so code must read it again after
        /// that point rather than keep an older reference.
        /// </summary>
        private elleDor.Views.Support.SupportCaseBaseDataViewModel vm;

        /// <summary>
        /// Starts as the case passed to the constructor and is replaced by the case reloaded by its
        /// ID after a contact change.
        /// </summary>
        SupportCaseVO _scase;
        /// <summary>
        /// Set by the Entry dirty handler and cleared by the Entry change handler before it saves.
        /// </summary>
        bool entrydirty;
        bool editordirty;
        bool pickerdirty;
        /// <summary>
        /// Set to true only when a different contact is picked, and reset at the start of each
        /// picker change.
        /// </summary>
        bool reloadCase;
        #endregion

        #region constructor / destructor

        ///----------------------------------------------------------------------------'
        /// <summary>
        /// Constructor
        /// </summary>
        ///----------------------------------------------------------------------------'
        public SupportCaseBaseData(SupportCaseVO scase)
        {
            // On Windows the title comes from the resource string; elsewhere it stays unset.
            if (Classes.Tools.CommonFunctions.IsWindows())
            {
                //build for windows
                Title = elleDor.Resources.jalmerexRES.SupportCase;

            }
            IconImageSource = "support.png";

            _scase = scase;

            //Init DataContext
            BindingContext = vm = new Views.Support.SupportCaseBaseDataViewModel(Get<Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), scase);

            //Add Toolbar
            var _toolbarphotoitem = new ToolbarItem(elleDor.Resources.jalmerexRES.Photo, "camera.png", () => { }, ToolbarItemOrder.Primary, 0);
            // The constructor was given an empty action, so tapping the item runs only this
            // command.
            _toolbarphotoitem.Command = vm.TakePhotoCommand;
            ToolbarItems.Add(_toolbarphotoitem);

            //Add Toolbar
            var _toolbaritem = new ToolbarItem(elleDor.Resources.jalmerexRES.Options, "options.png", () => { }, ToolbarItemOrder.Primary, 0);
            _toolbaritem.Command = vm.ActionMenuCommand;
            ToolbarItems.Add(_toolbaritem);

            //init components
            InitializeComponent();
        }

        /// <summary>
        /// Adds nothing beyond the base page behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #endregion

        #region control events

        /// <summary>
        /// entry changed
        /// </summary>
        async void OnEntryTextChanged(object sender, EventArgs e)
        {
            var txt = sender as Entry;

            // A non-Entry sender, or an Entry with no pending edit, leaves the case untouched and
            // nothing is saved.
            if (txt != null)
            if (entrydirty)
            {
                vm._case.CaseDesc = txt.Text;

                // The flag is cleared before awaiting Save, so an edit made while saving marks the
                // field dirty again.
                entrydirty = false;
                await vm.Save();

            }

        }

        /// <summary>
        /// text dirty
        /// </summary>
        void OnEntryDirty(object sender, TextChangedEventArgs e)
        {
            // Only Entry senders set the flag; the Editor and Picker have their own flags.
            if (sender is Entry)
            {
                entrydirty = true;
            }
        }

        /// <summary>
        /// editor changed
        /// </summary>
        async void OnEditorTextChanged(object sender, EventArgs e)
        {
            var txt = sender as Editor;

            // Same rule as the Entry handler, but the text goes to SupportQuestion.
            if (txt != null)
            if (editordirty)
            {
                vm._case.SupportQuestion = txt.Text;

                editordirty = false;
                await vm.Save();

            }

        }

        /// <summary>
        /// text dirty
        /// </summary>
        void OnEditorDirty(object sender, TextChangedEventArgs e)
        {
            if (sender is Editor)
            {
                editordirty = true;
            }
        }

        /// <summary>
        /// picker changed
        /// </summary>
        async void OnPickerChanged(object sender, EventArgs e)
        {
            var cbo = sender as Picker;

            if (cbo != null)
            if (pickerdirty)
            {
                // Both flags are reset here; the matching branch below sets them again from
                // whether the value really differs.
                reloadCase = false;
                pickerdirty = false;

                SupportCaseStateVO cstate;
                elleDor.Services.VO.Tools.Addresses.AddressContactVO contact;
                SupportDepartmentVO department;
                SupportDepartmentUserVO departmentuser;

                // Each branch overwrites pickerdirty with a real comparison. For example, if the
                // case state is 2 and state 2 is picked again, the flag becomes false and nothing
                // is saved.
                if (cbo.SelectedItem is SupportCaseStateVO)
                {
                    cstate = (SupportCaseStateVO)cbo.SelectedItem;
                    pickerdirty = (vm._case.CaseState != cstate.CaseStateID);
                    vm._case.CaseState = cstate.CaseStateID;
                }
                if (cbo.SelectedItem is Services.VO.Tools.Addresses.AddressContactVO)
                {
                    contact = (Services.VO.Tools.Addresses.AddressContactVO)cbo.SelectedItem;
                    pickerdirty = (vm._case.ContactID != contact.ContactID);
                    // Only a contact change sets up a reload of the case.
                    reloadCase = pickerdirty;
                    vm._case.ContactID = contact.ContactID;
                }
                if (cbo.SelectedItem is SupportDepartmentVO)
                {
                    department = (SupportDepartmentVO)cbo.SelectedItem;
                    pickerdirty = (vm._case.DepartmentID != department.DepartmentID);
                    vm._case.DepartmentID = department.DepartmentID;

                    //load department user pickerlist
                    if (pickerdirty)
                    {
                        // After a department change, the department user picker is filled again
                        // for the new department.
                        await vm.GetSupportDepartmentUserPicker("cboDepartmentUsers", department.DepartmentID, string.Empty, "", "", true);
                    }
                }

                if (cbo.SelectedItem is SupportDepartmentUserVO)
                {
                    departmentuser = (SupportDepartmentUserVO)cbo.SelectedItem;
                    pickerdirty = vm._case.HandlingUser != departmentuser.UserInitials;
                    vm._case.HandlingUser = departmentuser.UserInitials;
                }

                // Save runs only when the picked value differs from the value the case already
                // held.
                if (pickerdirty)
                {
                    pickerdirty = false;
                    await vm.Save();

                    //reload case
                    if (reloadCase)
                    {
                        // The case is fetched again by its ID through the view model's web service
                        // client. A new view model is then built around it and bound, so the page
                        // shows the reloaded data.
                        _scase = await _scase.Load(vm.WebServiceClient, _scase.CaseID);
                        BindingContext = vm = new Views.Support.SupportCaseBaseDataViewModel(Get<Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), _scase);

                    }
                }

            }


        }

        /// <summary>
        /// picker dirty.
        /// </summary>
        void OnPickerDirty(object sender, EventArgs e)
        {
            // Only Picker senders mark a selection as pending.
            if (sender is Picker)
            {
                pickerdirty = true;
            }

        }

        #endregion

    }
}
