/*
 * Backs the product base-data page by showing the product's main picture and memo state, and by
 * turning the entries of the action menu into stock bookings, a quick inventory, label printing, a
 * production order or a new task. The constructor builds the action list and adds label printing
 * and production only when the matching module is present; production also needs a resource-list
 * product. Stock actions and production orders open an entry dialog whose typed value
 * StockSessionOpen or CreatePPSOrder later read back from the application property
 * "InfoViewEntry". _currentSession carries the session found in OnViewModelActionChanged over to
 * StockSessionOpen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results.Stock;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Inventory;
using elleDor.Services.VO.PPS;
using elleDor.Services.VO.Stock;
using elleDor.Services.VO.Tools;
using System.Threading.Tasks;
using elleDor.Resources;
using Infrastructure;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace elleDor.Views.Tools.Products
{
    public class ProductBaseDataViewModel : BaseViewModel
    {
        /// <summary>
        /// The product shown on the page; EditMemoText writes the edited memo text into this same
        /// object.
        /// </summary>
        public ProductVO _product { get; }

        /// <summary>
        /// The current user's stock session for today; a stock action looks it up, and
        /// StockSessionOpen creates it when the lookup finds none.
        /// </summary>
        public StockSessionVO _currentSession { get; set; }

        public ProductBaseDataViewModel(IApp app, IPageInteractionContext context, ProductVO product) : base(app, context)
        {
            _product = product;
            TakePhotoCommand = new AsyncCommand(TakePhoto);
            EditMemoTextCommand = new AsyncCommand(EditMemoText);

            Initialize(context.CurrentPage);

            actionTitle = jalmerexRES.ProductsActionTitle;
            actionTitleMessage = jalmerexRES.ProductsActionChoose;
            actionTarget = "ProductOptions";
            // Values are the action names that OnViewModelActionChanged switches on; "Empty" has
            // no case there, so choosing it does nothing in this class.
            actionTypes = new Dictionary<string, string>
            {
                {jalmerexRES.ProductsActionStockAdd, "StockAdd"},
                {jalmerexRES.ProductsActionStockRemove, "StockRemove"},
                {jalmerexRES.ProductsActionStockChange, "StockChange"},
                {"Empty1", "Empty"},
                {jalmerexRES.ProductsActionFastInventory, "FastInventory"},
            };
            if (HasModule("Label"))
                actionTypes.Add(jalmerexRES.PrintLabel, "PrintLabel");

            if (HasModule("AddPPS") && _product.IsResourceList)
                actionTypes.Add(jalmerexRES.ProductsActionProduction, "CreatePPSOrder");

            actionTypes.Add(jalmerexRES.TasksNewTask, "NewTask");
        }

        public override async Task OnViewModelActionChanged(string properyName = null)
        {
            switch (properyName)
            {
                case "StockAdd":
                case "StockRemove":
                case "StockChange":

                    // Reset first so that a session from an earlier action is not reused when the
                    // user has none today.
                    _currentSession = null;
                    var sessionDesc = string.Empty;

                    var results = await WebServiceClient.ExecuteRequestForResult<StockSessionList>(
                        WebServiceRequest.GetUserDailyStockSession());
                    // Any nonzero ResultCode aborts the action with the server message, and
                    // nothing catches it in this method.
                    if (results.ResultCode != 0)
                        throw new Exception(results.ErrorMessage);

                    // If the list holds several sessions, the last one wins; with an empty list
                    // _currentSession stays null and the description empty, so StockSessionOpen
                    // will create a session.
                    foreach (var stockSessionLocalVO in results.ServiceMessage)
                    {
                        _currentSession = stockSessionLocalVO;
                        sessionDesc = stockSessionLocalVO.SessionDesc;
                    }

                    // The dialog gets the found session's description, empty if none, and
                    // StockSessionOpen as its command.
                    await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.ProductsSetStockSessionDesc, 
                        jalmerexRES.StockSession, 0, new AsyncCommand(StockSessionOpen), null, sessionDesc);

                    break;

                case "FastInventory":

                    // The product's matchcode takes the place of "$1" in the localized progress
                    // text.
                    ProgressNotificationText = jalmerexRES.ProductsCreateInventory.gsReplace("$1", _product.Matchcode) + " " + jalmerexRES.PleaseWait;
                    IsProgressActive = true;

                    // An inventory is created for this product ID and then opened;
                    // IsProgressActive is reset only after both awaits complete.
                    var inventoryFunctions = new InventoryFunctions(WebServiceClient, Context);
                    var newInventory = await inventoryFunctions.CreateInventory(_product.ProductID, InventoryFunctions.inventoryOpenType.ProductInventory);
                    await inventoryFunctions.OpenInventory(newInventory);

                    IsProgressActive = false;

                    break;

                case "PrintLabel":
                    await PrintEntityLabel("Products", _product.ProductID, _product.ProductNumber, 0, "ProductVariants", _product.VariantID);
                    break;

                case "CreatePPSOrder":
                    // The production unit takes the place of "$1" in the dialog text, and
                    // CreatePPSOrder is passed as the dialog's command.
                    await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.ProductsCreateProductionOrder.gsReplace("$1", _product.ProductionUnit), jalmerexRES.ProductsCreateProductionOrderTitle, 0, new AsyncCommand( CreatePPSOrder), null, jalmerexRES.ProductsCreateProductionOrderQuantity, "1", null, true);
                    break;

                case "NewTask":
                    // TaskCreate gets an empty first argument with the product as the linked
                    // entity; a null result opens nothing.
                    var newTask = await _TaskFunctions.TaskCreate("","Products", _product.ProductID);
                    if (newTask != null)
                        await _TaskFunctions.OpenTask(newTask);
                    break;
            }
        }

        private async Task CreatePPSOrder()
        {
            ProgressNotificationText = jalmerexRES.ProductsProductionBeingCreated.gsReplace("$1", _product.Matchcode) + " " + jalmerexRES.PleaseWait;
            IsProgressActive = true;

            var pf = new PPSFunctions(WebServiceClient, Context);
            // The quantity typed into the entry dialog is read from "InfoViewEntry" and converted
            // to decimal by CDec using jalmerexRES.Culture.
            var ppsOrder = await pf.PPSOrderCreate(_product.ProductID, 0, DataTypeFunctions.CDec(CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"), jalmerexRES.Culture));
            // A null order means none was created, and nothing is opened.
            if (ppsOrder != null)
                await pf.OpenPPSOrder(ppsOrder);

            IsProgressActive = false;
        }

        private async Task StockSessionOpen()
        {
            var stockFunctions = new StockFunctions(WebServiceClient, Context);
            // With no session for today, one is created from the description typed into the entry
            // dialog.
            if (_currentSession == null)
            {
                var sessionDesc = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");
                ProgressNotificationText = jalmerexRES.ProductCreatingStockSession.gsReplace("$1", sessionDesc) + " " + jalmerexRES.PleaseWait;
                IsProgressActive = true;

                _currentSession = await stockFunctions.StockSessionCreate(sessionDesc, null, "StockSessionNew");

                IsProgressActive = false;
            }
            
            // Checked again because creation can leave the session null, and in that case nothing
            // is opened.
            if (_currentSession != null)
            {
                // The order type follows the last chosen action: StockRemove gives 1, StockChange
                // gives 4, and StockAdd or any other action keeps 3.
                var stockOrderType = 3;

                switch (actionLastSelected)
                {
                    case "StockRemove":
                        stockOrderType = 1;
                        break;
                    case "StockChange":
                        stockOrderType = 4;
                        break;
                }

                await stockFunctions.OpenStockSession(_currentSession, _product, stockOrderType);
            }
        }

        private async Task TakePhoto()
        {
            // Without a product no photo is taken; otherwise the photo is stored under the entity
            // "Products" with the product ID as text.
            if (_product == null) return;
            IsProgressActive = true;

            var mediaFunctions = new MediaFunctions();
            await mediaFunctions.TakePhoto("Products", _product.ProductID.ToString());

            IsProgressActive = false;
        }

        public async Task LoadData()
        {
            // Guards against overlapping loads, for example when the page appears again while a
            // load is still running.
            if (IsProgressActive) return;

            IsProgressActive = true;

            try
            {
                // Offline, the picture is left as it is and only the memo button is refreshed.
                if (CommonFunctions.IsInternetConnected())
                {
                    var results = await WebServiceClient.ExecuteRequestForResult<DocumentsList>(
                        WebServiceRequest.GetEntityDocument(_product.MainDocumentID));
                    if (results.ResultCode != 0)
                        throw new Exception(results.ErrorMessage);
                    // Each document with non-empty base64 content replaces the picture, so the
                    // last one wins; the stream factory decodes the string again each time the
                    // image source asks for a stream.
                    foreach (var doc in results.ServiceMessage)
                    {
                        if (!doc.DocumentBase64.IsNoE())
                        {
                            Context.CurrentPage.FindByName<Image>("imgMainPicture").Source = ImageSource.FromStream(
                                () => new MemoryStream(System.Convert.FromBase64String(doc.DocumentBase64)));
                            Context.CurrentPage.FindByName<Image>("imgMainPicture").Aspect = Aspect.AspectFit;
                        }
                    }
                }

                RefreshButtonState();
            }

            catch (Exception exception)
            {
                // Any failure, including a nonzero ResultCode, ends in an error message, and
                // loadOnce and the progress flag are still set below.
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.ProductsErrorLoadingData + ": " + exception.Message);
            }

            loadOnce = true;
            IsProgressActive = false;
        }

        private async Task EditMemoText()
        {
            var product = _product;
            // The base overload gets the entity name, the ID and the current text, and its result
            // is assigned to the product's memo without any check.
            var newMemo = await EditMemoText("Products", _product.ProductID, _product.MemoText);

            product.MemoText = newMemo;
            RefreshButtonState();
            
        }

        /// <summary>
        /// LoadData runs on every appearance, not only the first.
        /// </summary>
        protected override async void CurrentPageOnAppearing(object sender, EventArgs eventArgs)
        {
            await LoadData();
        }

        private void RefreshButtonState()
        {
            if (_product == null) return;

            // The memo button's look is derived from the product's memo text.
            FrontendFunctions.SetMemoButton(Context.CurrentPage.FindByName<Button>("cmdMemo"), _product.MemoText);
        }
    }
}
