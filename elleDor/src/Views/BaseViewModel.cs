/*
 * Gives every page's view model the parts it shares, and talks to the server through the
 * WebServiceClient taken from the app's services. Most server calls follow one pattern: run a
 * request, then, when ResultCode is not 0, either show ErrorMessage and stop or throw it as an
 * exception. Sort, filter and action choices are offered through ShowListMessage and come back
 * through virtual hooks that derived view models override. A lookup spans two pages:
 * GetEntityValue stores the element, entity and target and pushes a list page,
 * EntitySearchInteraction later reads the picked record from the page's PageVO, and
 * EntitySearchResetInteraction clears that state. Pickers are either built new for a message box
 * or filled on the current page by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Support;
using elleDor.Services.Results.Tools;
using elleDor.Services.Results.Tools.Addresses;
using elleDor.Services.Results.Purchase;
using elleDor.Services.Results.Sales;
using elleDor.Services.VO.Tools;
using elleDor.UX.Tools;
using Infrastructure;
using Xamarin.Forms;

namespace elleDor.Views
{
    /// <summary>
    /// Base of every view model: the running App and the page context, change notification, and
    /// what all list and detail pages share: search, paging, sort and filter, the action menu,
    /// barcode scan, photos, memos, printing, lookups and pickers.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IApp App { get; }
        public IPageInteractionContext Context { get; }
        public IWebServiceClient WebServiceClient { get; set; }
        /// <summary>
        /// Read through Context on every access, so it follows whichever page the context reports
        /// at that moment.
        /// </summary>
        public BaseContentPage CurrentPage => Context.CurrentPage;

        /// <summary>
        /// Both helpers are built in the constructor from the same context; TaskFunctions also gets
        /// the web service client.
        /// </summary>
        public CommonFunctions _CommonFunctions;
        public TaskFunctions _TaskFunctions;

        /// <summary>
        /// The page of a paged list (1-based); a view model may use init to skip a load.
        /// </summary>
        public int currentPage = 1;
        public bool init;
        public bool loadOnce;

        // Sort and filter: the view name on the server and the choices (shown text, value).
        public string sortTarget;
        public Dictionary<string, string> sortTypes;
        public string filterTarget;
        public Dictionary<string, string> filterTypes;

        // Action menu: its texts and choices (shown text, value); the last choice is kept until
        // ActionMenuResetInteraction.
        public string actionTitle;
        public string actionTitleMessage;
        public string actionTarget;
        public Dictionary<string, string> actionTypes;
        public string actionLastSelected;
        public bool returnFromAction;

        // Lookup (GetEntityValue): the element asked for, and the ID and text picked for it.
        public string returnFromSearchElementName;
        public object searchLastFound;
        public object searchLastFoundExt;
        /// <summary>
        /// Decides which ID and text property names EntitySearchInteraction reads from the picked
        /// record.
        /// </summary>
        private string _searchEntity;
        /// <summary>
        /// Either an Entry, which gets the picked text, or any object whose property named after
        /// the element gets the picked ID.
        /// </summary>
        private object _searchTarget;

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            // SetValue raises PropertyChanged even when the same text is assigned again.
            set => SetValue(ref _searchText, value);
        }

        private bool _isProgressActive;
        /// <summary>
        /// Shows the page's progress bar (with ProgressNotificationText as toast) while true.
        /// </summary>
        public bool IsProgressActive
        {
            get => _isProgressActive;
            set
            {
                // Repeating the current value returns here, so a second true does not start
                // another bar and a second false does not stop one twice.
                if (_isProgressActive == value)
                    return;
                // The field is stored and PropertyChanged raised before the bar is started or
                // stopped.
                SetValue(ref _isProgressActive, value);
                if (value)
                    _ = FrontendFunctions.StartDynamicProgressBar(Context.CurrentPage, this, "esbAsyncLoadingBar", ProgressNotificationText);
                else
                    _ = FrontendFunctions.StopDynamicProgressBar(Context.CurrentPage, this);
            }
        }

        private string _progressNotificationText = string.Empty;
        public string ProgressNotificationText
        {
            get => _progressNotificationText;
            set => SetValue(ref _progressNotificationText, value);
        }

        /// <summary>
        /// These commands have setters and are assigned by derived view models; a null command
        /// leaves its toolbar button without an action.
        /// </summary>
        public ICommand SearchCommand { get; set; }
        public ICommand ScanBarCode { get; set; }
        public ICommand SendPicturesCommand { get; set; }
        public ICommand TakePhotoCommand { get; set; }
        public ICommand EditMemoTextCommand { get; set; }
        /// <summary>
        /// Get-only: the constructor wraps the private Sort, Filter and ActionMenu tasks in these
        /// commands.
        /// </summary>
        public ICommand SortCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand ActionMenuCommand { get; }

        public BaseViewModel(IApp app, IPageInteractionContext context)
        {
            App = app;
            Context = context;
            // The client has to be assigned before TaskFunctions is created below, since it is
            // passed to it.
            WebServiceClient = app.Services.GetService<IWebServiceClient>();
            _CommonFunctions = new CommonFunctions(context);
            _TaskFunctions = new TaskFunctions(WebServiceClient, context);
            SortCommand = new AsyncCommand(Sort);
            FilterCommand = new AsyncCommand(Filter);
            ActionMenuCommand = new AsyncCommand(ActionMenu);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscriber nothing happens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// There is no equality check: every call assigns the field and raises PropertyChanged,
        /// with the caller's member name as the property name.
        /// </summary>
        protected void SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Ties the view model to its page: appearing and disappearing reach the two hooks below.
        /// </summary>
        public void Initialize(BaseContentPage page)
        {
            // Each call adds both handlers, and this class never removes them.
            page.Appearing += CurrentPageOnAppearing;
            page.Disappearing += CurrentPageOnDisappearing;
        }

        /// <summary>
        /// Empty by default; derived view models override these to load or save data as the page
        /// shows or hides.
        /// </summary>
        protected virtual void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
        }

        protected virtual void CurrentPageOnDisappearing(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Does nothing by default; a derived list view model opens the detail of the record passed
        /// in.
        /// </summary>
        public virtual Task OnOpenDetailPage(object o)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called with the chosen value after a sort or filter choice, whether or not the server
        /// stored it.
        /// </summary>
        public virtual Task OnViewModelSortedChanged(string propertyName = null)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called with the chosen action after the action menu closes on a choice.
        /// </summary>
        public virtual Task OnViewModelActionChanged(string propertyName = null)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs before the action menu opens, so a view model can fill actionTypes for the state
        /// it is in.
        /// </summary>
        public virtual void OnViewModelActionBefore()
        {
        }

        public bool HasModule(string module) => App.Settings.HasModule(module);

        public bool HasPermission(string permission) => App.Settings.HasPermission(permission);

        /// <summary>
        /// Without an editions table every edition counts as missing.
        /// </summary>
        public bool HasEdition(string edition) => App.Settings.Editions != null && App.Settings.Editions.ContainsKey(edition);

        #region Sort, filter and action menu
        /// <summary>
        /// The chosen sort or filter is stored on the server for the view; the list then reloads.
        /// </summary>
        private Task Sort() => ChooseViewSetting(jalmerexRES.ListViewSort, sortTypes, sort => WebServiceRequest.SetViewSortString(sortTarget, sort));

        /// <summary>
        /// Same path as Sort, with the filter choices and the filter request for filterTarget.
        /// </summary>
        private Task Filter() => ChooseViewSetting(jalmerexRES.ListViewFilter, filterTypes, filter => WebServiceRequest.SetViewFilterString(filterTarget, filter));

        /// <summary>
        /// The request factory gets the chosen value and builds the call that stores it on the
        /// server.
        /// </summary>
        private async Task ChooseViewSetting(string title, Dictionary<string, string> choices, Func<string, WebServiceRequest> request)
        {
            // With no choices nothing is shown and no hook runs.
            if (choices == null || choices.Count == 0)
                return;
            // ShowListMessage receives the command that runs with the value of the entry the user
            // taps.
            await _CommonFunctions.ShowListMessage(title, string.Empty, choices, new AsyncCommand(async choice =>
            {
                var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(request((string)choice));
                // An error is shown, but the hook below still runs, so the list reloads even when
                // the server did not store the choice.
                if (result.ResultCode != 0)
                    await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
                await OnViewModelSortedChanged((string)choice);
            }));
        }

        /// <summary>
        /// Marks the sort and filter buttons of a list when the server reports a stored sort or
        /// filter for the view.
        /// </summary>
        public void SetFilterSortColor(string currentFilter, string currentOrderBy)
        {
            // The pattern match skips a page that has no such button; a button is highlighted when
            // IsNoE does not hold for the reported string.
            if (Context.CurrentPage.FindByName("cmdListViewFilter") is Button filterButton)
                FrontendFunctions.SetButtonHightlighted(filterButton, !currentFilter.IsNoE());
            if (Context.CurrentPage.FindByName("cmdListViewSort") is Button sortButton)
                FrontendFunctions.SetButtonHightlighted(sortButton, !currentOrderBy.IsNoE());
        }

        private async Task ActionMenu()
        {
            // The hook runs before the check below, so a derived view model can fill actionTypes
            // just in time; if they are still empty, no menu opens.
            OnViewModelActionBefore();
            if (actionTypes == null || actionTypes.Count == 0)
                return;
            await _CommonFunctions.ShowListMessage(actionTitle, actionTitleMessage, actionTypes, new AsyncCommand(async action =>
            {
                // The choice is kept, and returnFromAction set, before the hook runs, so the hook
                // and later code can read both.
                actionLastSelected = (string)action;
                returnFromAction = true;
                await OnViewModelActionChanged(actionLastSelected);
            }));
        }

        public void ActionMenuResetInteraction()
        {
            actionLastSelected = null;
            returnFromAction = false;
        }
        #endregion

        #region Barcode, photos, memo, printing
        /// <summary>
        /// Puts the scanned code into the search and searches.
        /// </summary>
        public async Task ScanBarCodeTask()
        {
            // A scan that yields a value for which IsNoE holds leaves the search text unchanged
            // and runs no search.
            var code = await _CommonFunctions.ScanBarcode();
            if (code.IsNoE())
                return;
            SearchText = code;
            // An AsyncCommand is awaited so the search has finished when this task completes; any
            // other command is started without waiting, and a null SearchCommand does nothing.
            if (SearchCommand is AsyncCommand search)
                await search.ExecuteAsync();
            else
                SearchCommand?.Execute(null);
        }

        /// <summary>
        /// Edits a memo in the memo page and stores it on the server; returns the new text, or the
        /// old one when the page was cancelled.
        /// </summary>
        public async Task<string> EditMemoText(string entityName, int entityDataID, string memoText, string textType = "MemoText", string title = "Memotext")
        {
            CommonFunctions.Vibrate();
            var page = new MemoTextPage(memoText, title);
            // The memo page is pushed modally without animation, and its result is awaited.
            await Context.Navigation.PushModalAsync(page, false);
            // When WaitForResult is false, nothing is sent to the server and the old text comes
            // back.
            if (!await page.WaitForResult())
                return memoText;
            // The new text is stored under textType, which is "MemoText" unless the caller names
            // another.
            var result = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetEntityMemo(entityName, entityDataID, page.Text, textType));
            if (result.ResultCode != 0)
            {
                // On a server error the old text is returned, so the caller keeps what is stored.
                await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
                return memoText;
            }
            return page.Text;
        }

        /// <summary>
        /// Prints (or downloads) the record with the given form, or lets the user choose the form
        /// and the number of copies first.
        /// </summary>
        public async Task PrintEntity(string entityName, int entityDataID, string title, int formID = 0, bool download = false)
        {
            var media = new MediaFunctions();
            // A known form (formID above 0) prints one copy at once, with no dialog.
            if (formID > 0)
            {
                await media.Print(WebServiceClient, entityName, entityDataID, formID, 1, download);
                return;
            }
            // Otherwise the record's print forms are fetched to offer a choice.
            var result = await WebServiceClient.ExecuteRequestForResult<PrintFormsList>(WebServiceRequest.GetEntityPrintForms(entityName, entityDataID));
            if (result.ResultCode != 0)
            {
                await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
                return;
            }
            // The form marked as default is preselected; when there is none, FirstOrDefault gives
            // null, IndexOf returns -1 and no form is selected.
            var picker = NewPicker(entityName + "PrintForms", result.ServiceMessage.ToList(), nameof(PrintFormVO.FormDesc),
                result.ServiceMessage.FirstOrDefault(x => x.DefaultFormID));
            // The dialog shows a quantity entry starting at "1" and the form picker; the print
            // command itself passes no form ID or copy count.
            await _CommonFunctions.ShowInfoWithEntry(title, jalmerexRES.MediaFunctionsPrint, 0,
                new AsyncCommand(() => media.Print(WebServiceClient, entityName, entityDataID, download)), null, jalmerexRES.Quantity, "1", picker, true);
        }

        /// <summary>
        /// Prints labels of the record with the given form, or lets the user choose the label and
        /// the number of copies first.
        /// </summary>
        public async Task PrintEntityLabel(string entityName, int entityDataID, string title, int formID = 0, string referenceEntityName = "", int referenceEntityDataID = 0, int printCount = 1)
        {
            var media = new MediaFunctions();
            if (formID > 0)
            {
                // A known label form prints printCount copies at once, with no dialog.
                await media.PrintLabel(WebServiceClient, entityName, entityDataID, formID, referenceEntityName, referenceEntityDataID, printCount);
                return;
            }
            // Labels are fetched by entity name and reference entity name, not by the record ID.
            var result = await WebServiceClient.ExecuteRequestForResult<EntityLabelsList>(WebServiceRequest.GetEntityLabels(entityName, referenceEntityName));
            if (result.ResultCode != 0)
            {
                await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
                return;
            }
            // The first label is preselected, and the quantity entry starts at printCount.
            var picker = NewPicker(entityName + "LabelForms", result.ServiceMessage.ToList(), nameof(EntityLabelVO.LabelDesc), result.ServiceMessage.FirstOrDefault());
            await _CommonFunctions.ShowInfoWithEntry(title, jalmerexRES.PrintLabel, 0,
                new AsyncCommand(() => media.PrintLabel(WebServiceClient, entityName, entityDataID, referenceEntityName, referenceEntityDataID)),
                null, jalmerexRES.Quantity, printCount.ToString(), picker, true);
        }

        /// <summary>
        /// Each call creates its own TimeFunctions on the shared client; this overload passes the
        /// record and its reference.
        /// </summary>
        public async Task EmployeeTimeStopWatch(string entityName, int entityDataID, int employeeTimeID, string referenceEntityName, int referenceEntityDataID = 0)
        {
            await new TimeFunctions(WebServiceClient).SetEmployeeTimeStopWatch(employeeTimeID, entityName, entityDataID, referenceEntityName, referenceEntityDataID);
        }

        public async Task EmployeeTimeStopWatch(int employeeTimeID)
        {
            await new TimeFunctions(WebServiceClient).SetEmployeeTimeStopWatch(employeeTimeID);
        }

        public async Task EmployeeTimeDelete(int employeeTimeID)
        {
            await new TimeFunctions(WebServiceClient).EmployeeTimeDelete(employeeTimeID);
        }

        public async Task CloseCurrentPage()
        {
            // Pops the page on top of the navigation stack, which may be a different page than the
            // one this view model belongs to.
            await Context.Navigation.PopAsync();
        }
        #endregion

        #region Lookups
        /// <summary>
        /// Opens the list of warehouses, products or addresses to pick one record. Back on this
        /// page, EntitySearchInteraction hands over the pick: its ID and text, written into the
        /// target entry or into the target object's property named elementName.
        /// </summary>
        public async Task GetEntityValue(string entity, string elementName, object target, string search = "", string addClause = "", bool quickselect = false, int productID = 0)
        {
            var page = Context.CurrentPage;
            // PageVO is cleared first, so a record picked by an earlier lookup is not taken for
            // this one; EntitySearchInteraction returns false while it is null.
            page.PageVO = null;
            // The element, entity and target are stored before the list page opens, because the
            // pick is only read after returning to this page.
            returnFromSearchElementName = elementName;
            _searchEntity = entity;
            _searchTarget = target;
            // Only these three entity names open a page; for any other name the state is stored
            // but no list is shown.
            switch (entity)
            {
                case "Warehouses":
                    // Only the warehouse list gets productID.
                    await Context.Navigation.PushAsync(new UX.Tools.Warehouses.WarehousesPage(page, page, search, addClause, quickselect, productID));
                    break;
                case "Products":
                    await Context.Navigation.PushAsync(new UX.Tools.Products.ProductsPage(page, page, search, addClause, quickselect));
                    break;
                case "Addresses":
                    await Context.Navigation.PushAsync(new UX.Tools.Addresses.AddressesPage(page, page, search, addClause, quickselect));
                    break;
            }
        }

        /// <summary>
        /// True while a record picked by GetEntityValue waits to be used; it stays so until
        /// EntitySearchResetInteraction.
        /// </summary>
        public bool EntitySearchInteraction()
        {
            var picked = Context.CurrentPage.PageVO;
            // Nothing happens until a lookup has stored an element name and the list page has put
            // a record into PageVO.
            if (returnFromSearchElementName.IsNoE() || picked == null)
                return false;
            // Warehouse names are the default, so any entity other than Products or Addresses is
            // read with the warehouse property names.
            string idName = "WarehouseID", textName = "WarehouseDesc";
            if (_searchEntity == "Products") { idName = "ProductID"; textName = "ProductNumber"; }
            if (_searchEntity == "Addresses") { idName = "AddressID"; textName = "Matchcode"; }
            // The properties are read by reflection; a record without such a property gives null.
            searchLastFound = picked.GetType().GetProperty(idName)?.GetValue(picked);
            searchLastFoundExt = picked.GetType().GetProperty(textName)?.GetValue(picked);
            // Example: a product pick with ProductID 42 and ProductNumber "A-1" puts "A-1" into an
            // Entry target, or 42 (through CInt) into the property named elementName of any other
            // target.
            if (_searchTarget is Entry entry)
                entry.Text = DataTypeFunctions.CStr(searchLastFoundExt);
            else
                _searchTarget?.GetType().GetProperty(returnFromSearchElementName)?.SetValue(_searchTarget, DataTypeFunctions.CInt(searchLastFound));
            // The pick is applied again on each call until EntitySearchResetInteraction clears the
            // element name and PageVO.
            return true;
        }

        /// <summary>
        /// Clears everything GetEntityValue stored except the entity name, which the next lookup
        /// overwrites.
        /// </summary>
        public void EntitySearchResetInteraction()
        {
            returnFromSearchElementName = null;
            searchLastFound = null;
            searchLastFoundExt = null;
            _searchTarget = null;
            Context.CurrentPage.PageVO = null;
        }
        #endregion

        #region Pickers
        /// <summary>
        /// A picker for a message box; its choice is kept under automationId (see InfoBoxView).
        /// </summary>
        private static Picker NewPicker<T>(string automationId, IList<T> items, string displayMember, T selected)
        {
            // AutomationId and StyleId carry the same key, under which the message box keeps the
            // choice.
            var picker = new Picker { AutomationId = automationId, StyleId = automationId, ItemDisplayBinding = new Binding(displayMember) };
            // ItemsSource needs a non-generic IList; the callers here pass a List<T>, which is
            // one.
            picker.ItemsSource = (System.Collections.IList)items;
            // A null or missing selection gives -1, which leaves the picker without a selection.
            picker.SelectedIndex = items.IndexOf(selected);
            return picker;
        }

        /// <summary>
        /// Fills a picker of the page and selects the first item that matches.
        /// </summary>
        private void FillPagePicker<T>(string pickerName, IList<T> items, string displayMember, Func<T, bool> isSelected)
        {
            // The picker is looked up by its x:Name on the current page.
            var picker = (Picker)Context.CurrentPage.FindByName(pickerName);
            // A null display member keeps the picker's existing display binding, as SetPickerData
            // does for plain strings.
            if (displayMember != null)
                picker.ItemDisplayBinding = new Binding(displayMember);
            picker.ItemsSource = (System.Collections.IList)items;
            // When no item matches, FirstOrDefault gives the default value, IndexOf returns -1 and
            // nothing is selected.
            picker.SelectedIndex = items.IndexOf(items.FirstOrDefault(isSelected));
        }

        private async Task<List<T>> GetList<T, TList>(WebServiceRequest request) where TList : IEnumerable<T>, IResult, new()
        {
            var result = await WebServiceClient.ExecuteRequestForResult<TList>(request);
            // Unlike most calls here, an error is thrown rather than shown, so the picker helpers
            // below pass it on to their callers.
            if (result.ResultCode != 0)
                throw new Exception(result.ErrorMessage);
            return result.ServiceMessage.ToList();
        }

        public void SetPickerData(string pickerName, List<string> items, int selectedIndex)
        {
            // The predicate never matches, so the picker is filled with nothing selected before
            // the given index is set.
            FillPagePicker(pickerName, items, null, x => false);
            ((Picker)Context.CurrentPage.FindByName(pickerName)).SelectedIndex = selectedIndex;
        }

        public async Task<Picker> GetProductUnitPicker(string automationId, string selectedUnit, int productID)
        {
            var units = await GetList<ProductUnitVO, ProductUnitList>(WebServiceRequest.GetProductUnits(productID));
            // The unit is matched by its name; an unknown name leaves the picker without a
            // selection.
            return NewPicker(automationId, units, nameof(ProductUnitVO.UnitName), units.FirstOrDefault(x => x.UnitName == selectedUnit));
        }

        /// <summary>
        /// Warehouses of a picker list (esbPicker names the list on the server).
        /// </summary>
        public async Task<Picker> GetWarehousePicker(string automationId, int selectedWarehouseID = 0, string esbPicker = "")
        {
            var warehouses = await GetList<WarehouseVO, WarehousesList>(WebServiceRequest.GetWarehouses("", 0, "*", esbPicker));
            return NewPicker(automationId, warehouses, nameof(WarehouseVO.WarehouseDesc), warehouses.FirstOrDefault(x => x.WarehouseID == selectedWarehouseID));
        }

        public async Task<Picker> GetSalesOrderTypesPicker(string automationId, int orderType, bool getEmptyRow)
        {
            // No type is preselected.
            var types = await GetList<Services.VO.Sales.SalesOrderTypeVO, SalesOrderTypesList>(WebServiceRequest.GetSalesOrderTypes(orderType));
            return NewPicker(automationId, types, nameof(Services.VO.Sales.SalesOrderTypeVO.TypeDesc), null);
        }

        public async Task<Picker> GetPurchaseOrderTypesPicker(string automationId, int orderType, bool getEmptyRow)
        {
            var types = await GetList<Services.VO.Purchase.PurchaseOrderTypeVO, PurchaseOrderTypesList>(WebServiceRequest.GetPurchaseOrderTypes(orderType));
            return NewPicker(automationId, types, nameof(Services.VO.Purchase.PurchaseOrderTypeVO.TypeDesc), null);
        }

        /// <summary>
        /// The checklists of a record, or the templates for its entity ("name#-#ID;…").
        /// </summary>
        public async Task<Picker> GetCheckListPicker(string automationId, int selectedCheckListID, string entityName, int entityDataID, bool getEmptyRow, bool templates)
        {
            var checkLists = new List<CheckListVO>();
            if (templates)
            {
                var result = await WebServiceClient.ExecuteRequestForResult<DictonaryStringListResult>(WebServiceRequest.GetCheckListTemplates(entityName));
                // A null dictionary is read as empty, which gives an empty picker.
                foreach (var template in result.ServiceMessage.Value ?? new Dictionary<string, string>())
                    checkLists.Add(new CheckListVO { CheckListID = DataTypeFunctions.CInt(template.Value), CheckListName = template.Key });
            }
            else
                checkLists = await GetList<CheckListVO, CheckListList>(WebServiceRequest.GetCheckLists(entityName, entityDataID));
            return NewPicker(automationId, checkLists, nameof(CheckListVO.CheckListName), checkLists.FirstOrDefault(x => x.CheckListID == selectedCheckListID));
        }

        public async Task GetDatabaseUserPicker(string pickerName, string selectedUser, bool getEmptyRow)
        {
            // getEmptyRow goes to the server with the request.
            var users = await GetList<DatabaseUserVO, DatabaseUsersList>(WebServiceRequest.GetDatabaseUsers(getEmptyRow));
            // The selected user may be given by initials or by name; the first match wins.
            FillPagePicker(pickerName, users, nameof(DatabaseUserVO.UserName), x => x.UserInitials == selectedUser || x.UserName == selectedUser);
        }

        public async Task GetAddressContactsPicker(string pickerName, int addressID, int selectedContactID, string addClause)
        {
            var contacts = await GetList<Services.VO.Tools.Addresses.AddressContactVO, AddressContactsList>(WebServiceRequest.GetAddressContacts(addressID, addClause, true));
            FillPagePicker(pickerName, contacts, nameof(Services.VO.Tools.Addresses.AddressContactVO.Matchcode), x => x.ContactID == selectedContactID);
        }

        public async Task GetSupportCaseStatePicker(string pickerName, int selectedStateID)
        {
            var states = await GetList<Services.VO.Support.SupportCaseStateVO, SupportCaseStateList>(WebServiceRequest.GetSupportCaseStates());
            FillPagePicker(pickerName, states, nameof(Services.VO.Support.SupportCaseStateVO.CaseStateDesc), x => x.CaseStateID == selectedStateID);
        }

        public async Task GetSupportDepartmentPicker(string pickerName, int selectedDepartmentID)
        {
            var departments = await GetList<Services.VO.Support.SupportDepartmentVO, SupportDepartmentsList>(WebServiceRequest.GetSupportDepartments());
            FillPagePicker(pickerName, departments, nameof(Services.VO.Support.SupportDepartmentVO.DepartmentDesc), x => x.DepartmentID == selectedDepartmentID);
        }

        /// <summary>
        /// The users of a department; the user is matched by initials or name.
        /// </summary>
        public async Task GetSupportDepartmentUserPicker(string pickerName, int departmentID, string selectedUser, string title = "", string emptyText = "", bool addEmptyRow = false)
        {
            var users = await GetList<Services.VO.Support.SupportDepartmentUserVO, SupportDepartmentUsersList>(WebServiceRequest.GetSupportDepartmentUsers(departmentID));
            // The optional empty row goes first, so it wins the match below: with emptyText "" and
            // selectedUser "", its UserName equals the selection and it is selected.
            if (addEmptyRow)
                users.Insert(0, new Services.VO.Support.SupportDepartmentUserVO { UserName = emptyText, DepartmentID = departmentID });
            ((Picker)Context.CurrentPage.FindByName(pickerName)).Title = title;
            FillPagePicker(pickerName, users, nameof(Services.VO.Support.SupportDepartmentUserVO.UserName), x => x.UserInitials == selectedUser || x.UserName == selectedUser);
        }

        /// <summary>
        /// A list the server keeps for pickers ("text#-#value;…"), the way ShowListMessage offers
        /// it; null after an error.
        /// </summary>
        public async Task<Dictionary<string, string>> GetDataComboDictionary(string dataCombo, string dataComboParams, bool getEmptyRow)
        {
            var result = await WebServiceClient.ExecuteRequestForResult<DictonaryStringListResult>(WebServiceRequest.GetDataComboStringList(dataCombo, dataComboParams, getEmptyRow));
            // On an error the message is shown and null is returned, so callers have to handle
            // null.
            if (result.ResultCode != 0)
            {
                await _CommonFunctions.ShowErrorMessage(result.ErrorMessage);
                return null;
            }
            return result.ServiceMessage.Value;
        }
        #endregion
    }
}
