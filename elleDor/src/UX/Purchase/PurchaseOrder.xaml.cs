/*
 * Shows one purchase order as an order header, a search, filter and sort bar, a list of order
 * positions, and a bottom bar for the selected position's quantity and actions. The constructor
 * first builds the controls in code, then registers each one by name, then creates the view model
 * and sets it as BindingContext, so bindings set during the build resolve once it arrives.
 * Selecting a list item copies that position into the view model. Scrolling onto the last loaded
 * item makes the view model load more.
 */
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using Infrastructure;

using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Purchase;
using elleDor.Views.Purchase;

namespace elleDor.UX.Purchase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderPage : BaseContentPage
    {
        /// <summary>
        /// Assigned in the constructor only after InitializeComponent has attached the list
        /// handlers, which is why the selection handler checks it for null.
        /// </summary>
        private PurchaseOrderViewModel vm;

        private Label lblPriority;
        private Entry txtSearch;
        private Button cmdListViewSearch;
        private Button cmdListViewFilter;
        private Button cmdListViewSort;
        private ProgressBar esbAsyncLoadingBar;
        private CollectionView lstPurchaseOrderPos;
        private Button cmdDecQuantity;
        private Entry txtQuantity;
        private Button cmdIncQuantity;
        private Button cmdDelete;
        private Button cmdInfo;
        private Button cmdPhoto;
        private Button cmdConfirm;

        public PurchaseOrderPage(PurchaseOrderVO purchase)
        {
            Title = purchase.OrderNumber;
            InitializeComponent();

            // The page is built in code, so the names the view models look up with FindByName
            // are registered here, and given as StyleId, as a XAML page would do.
            INameScope nameScope = new NameScope();
            // Every field is null until InitializeComponent has run, so these registrations must
            // come after it.
            NameScope.SetNameScope(this, nameScope);
            void Register(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                // Each control can then be found either through the name scope or by its StyleId.
                element.StyleId = name;
            }
            Register(nameof(lblPriority), lblPriority);
            Register(nameof(txtSearch), txtSearch);
            Register(nameof(cmdListViewSearch), cmdListViewSearch);
            Register(nameof(cmdListViewFilter), cmdListViewFilter);
            Register(nameof(cmdListViewSort), cmdListViewSort);
            Register(nameof(esbAsyncLoadingBar), esbAsyncLoadingBar);
            Register(nameof(lstPurchaseOrderPos), lstPurchaseOrderPos);
            Register(nameof(cmdDecQuantity), cmdDecQuantity);
            Register(nameof(txtQuantity), txtQuantity);
            Register(nameof(cmdIncQuantity), cmdIncQuantity);
            Register(nameof(cmdDelete), cmdDelete);
            Register(nameof(cmdInfo), cmdInfo);
            Register(nameof(cmdPhoto), cmdPhoto);
            Register(nameof(cmdConfirm), cmdConfirm);

            // The view model must exist before the toolbar items below, because they take their
            // commands from it.
            BindingContext = vm = new PurchaseOrderViewModel(Get<IApp>(), Get<IPageInteractionContext>(), purchase);

            // The barcode item is added only when the setting does not hide it and the app is not
            // running on Windows.
            if (!App.Current.Settings.HideBarcode && !CommonFunctions.IsWindows())
            {
                // The empty action does nothing; tapping the item runs the bound Command.
                ToolbarItems.Add(new ToolbarItem(jalmerexRES.Barcode, "barcode.png", () => { }) { Command = vm.ScanBarCode });
            }

            ToolbarItems.Add(new ToolbarItem(jalmerexRES.Options, "options.png", () => { }) { Command = vm.ActionMenuCommand });
        }

        void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && vm != null)
            {
                // The list uses single selection, so CurrentSelection holds at most one item.
                var posVO = (PurchaseOrderPosVO)e.CurrentSelection.FirstOrDefault();
                // A cleared selection yields null and leaves the view model's current position
                // unchanged.
                if (posVO == null) return;

                // The position is stored before RefreshButtonState, which shows its quantity and
                // enables the buttons for it.
                vm.CurrPurchaseOrderPosID = posVO.OrderPosID;
                vm._PurchaseOrderPos = posVO;
                vm.RefreshButtonState();
            }
        }

        void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Passes the scroll event on to the base page's handler.
            OnCollectionViewScrolled(sender, e);
        }

        /// <summary>
        /// Returns true only after more data was loaded. For example, with 20 positions loaded and
        /// LastVisibleItemIndex 19 naming the last one, LoadMoreData is awaited.
        /// </summary>
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // With no position list yet, there is nothing to extend.
            if (vm.PurchaseOrderPos == null) return false;

            if (vm.PurchaseOrderPos.ItemIsLast(vm.PurchaseOrderPos[LastVisibleItemIndex]))
            {
                await vm.LoadMoreData();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the page in code; grid and template bindings resolve against the page's
        /// BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;

            var mainGrid = new Grid
            {
                RowSpacing = 4,
                ColumnSpacing = 4,
                Padding = new Thickness(4)
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            // order header
            lblPriority = new Label();
            Grid.SetRow(lblPriority, 0);
            Grid.SetColumnSpan(lblPriority, 5);
            lblPriority.SetBinding(VisualElement.BackgroundColorProperty, "PurchaseOrder.OrderStateColor");
            mainGrid.Children.Add(lblPriority);

            var lblSupplierCaption = new Label { Text = jalmerexRES.Supplier, FontAttributes = FontAttributes.Bold };
            Grid.SetRow(lblSupplierCaption, 1);
            Grid.SetColumn(lblSupplierCaption, 0);
            mainGrid.Children.Add(lblSupplierCaption);

            var lblSupplierNumber = new Label();
            Grid.SetRow(lblSupplierNumber, 1);
            Grid.SetColumn(lblSupplierNumber, 1);
            lblSupplierNumber.SetBinding(Label.TextProperty, "PurchaseOrder.SupplierNumber");
            mainGrid.Children.Add(lblSupplierNumber);

            var lblOrderSum = new Label { HorizontalTextAlignment = TextAlignment.End };
            Grid.SetRow(lblOrderSum, 1);
            Grid.SetColumn(lblOrderSum, 2);
            Grid.SetColumnSpan(lblOrderSum, 2);
            lblOrderSum.SetBinding(Label.TextProperty, "PurchaseOrder.OrderSumF");
            mainGrid.Children.Add(lblOrderSum);

            var lblCurrUnit = new Label();
            Grid.SetRow(lblCurrUnit, 1);
            Grid.SetColumn(lblCurrUnit, 4);
            lblCurrUnit.SetBinding(Label.TextProperty, "PurchaseOrder.CurrUnit");
            mainGrid.Children.Add(lblCurrUnit);

            var lblMatchcode = new Label();
            Grid.SetRow(lblMatchcode, 2);
            Grid.SetColumnSpan(lblMatchcode, 5);
            lblMatchcode.SetBinding(Label.TextProperty, "PurchaseOrder.Matchcode");
            mainGrid.Children.Add(lblMatchcode);

            var lblReferenceCaption = new Label { Text = jalmerexRES.ReferenceText, FontAttributes = FontAttributes.Bold };
            Grid.SetRow(lblReferenceCaption, 3);
            Grid.SetColumn(lblReferenceCaption, 0);
            mainGrid.Children.Add(lblReferenceCaption);

            var lblReferenceText = new Label();
            Grid.SetRow(lblReferenceText, 3);
            Grid.SetColumn(lblReferenceText, 1);
            Grid.SetColumnSpan(lblReferenceText, 4);
            lblReferenceText.SetBinding(Label.TextProperty, "PurchaseOrder.ReferenceText");
            mainGrid.Children.Add(lblReferenceText);

            var lblDateCaption = new Label { Text = jalmerexRES.Date, FontAttributes = FontAttributes.Bold };
            Grid.SetRow(lblDateCaption, 4);
            Grid.SetColumn(lblDateCaption, 0);
            mainGrid.Children.Add(lblDateCaption);

            var lblOrderDate = new Label();
            Grid.SetRow(lblOrderDate, 4);
            Grid.SetColumn(lblOrderDate, 1);
            lblOrderDate.SetBinding(Label.TextProperty, "PurchaseOrder.OrderDateD");
            mainGrid.Children.Add(lblOrderDate);

            var lblDeliveryCaption = new Label { Text = jalmerexRES.Delivery, FontAttributes = FontAttributes.Bold };
            Grid.SetRow(lblDeliveryCaption, 4);
            Grid.SetColumn(lblDeliveryCaption, 2);
            mainGrid.Children.Add(lblDeliveryCaption);

            var lblDeliveryDate = new Label();
            Grid.SetRow(lblDeliveryDate, 4);
            Grid.SetColumn(lblDeliveryDate, 3);
            Grid.SetColumnSpan(lblDeliveryDate, 2);
            lblDeliveryDate.SetBinding(Label.TextProperty, "PurchaseOrder.DeliveryDateD");
            mainGrid.Children.Add(lblDeliveryDate);

            // search bar
            var searchGrid = new Grid();
            Grid.SetRow(searchGrid, 5);
            Grid.SetColumn(searchGrid, 0);
            Grid.SetColumnSpan(searchGrid, 5);
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            txtSearch = new Entry();
            Grid.SetRow(txtSearch, 0);
            Grid.SetColumn(txtSearch, 0);
            txtSearch.SetBinding(Entry.TextProperty, "SearchText", BindingMode.TwoWay);
            txtSearch.Completed += SearchTextCompletedHandler;
            txtSearch.Style = (Style)resources["SearchBar"];
            searchGrid.Children.Add(txtSearch);

            cmdListViewSearch = new Button();
            Grid.SetRow(cmdListViewSearch, 0);
            Grid.SetColumn(cmdListViewSearch, 1);
            cmdListViewSearch.SetBinding(Button.CommandProperty, "SearchCommand");
            cmdListViewSearch.Style = (Style)resources["SearchButton"];
            searchGrid.Children.Add(cmdListViewSearch);

            cmdListViewFilter = new Button();
            Grid.SetRow(cmdListViewFilter, 0);
            Grid.SetColumn(cmdListViewFilter, 2);
            cmdListViewFilter.SetBinding(Button.CommandProperty, "FilterCommand");
            cmdListViewFilter.Style = (Style)resources["FilterButton"];
            searchGrid.Children.Add(cmdListViewFilter);

            cmdListViewSort = new Button();
            Grid.SetRow(cmdListViewSort, 0);
            Grid.SetColumn(cmdListViewSort, 3);
            cmdListViewSort.SetBinding(Button.CommandProperty, "SortCommand");
            cmdListViewSort.Style = (Style)resources["SortButton"];
            searchGrid.Children.Add(cmdListViewSort);

            mainGrid.Children.Add(searchGrid);

            // list header
            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 6);
            Grid.SetColumn(headerGrid, 0);
            Grid.SetColumnSpan(headerGrid, 5);
            headerGrid.Style = (Style)resources["ListViewHeader"];
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

            var headerStyle = (Style)resources["lblListViewHeader"];

            var lblPosHeader = new Label { Text = jalmerexRES.Pos, Style = headerStyle };
            Grid.SetRow(lblPosHeader, 0);
            Grid.SetColumn(lblPosHeader, 0);
            headerGrid.Children.Add(lblPosHeader);

            var lblProductNumberHeader = new Label { Text = jalmerexRES.ProductNumber, Style = headerStyle };
            Grid.SetRow(lblProductNumberHeader, 0);
            Grid.SetColumn(lblProductNumberHeader, 1);
            headerGrid.Children.Add(lblProductNumberHeader);

            var lblQuantityHeader = new Label { Text = jalmerexRES.Quantity, Style = headerStyle, HorizontalTextAlignment = TextAlignment.End };
            Grid.SetRow(lblQuantityHeader, 0);
            Grid.SetColumn(lblQuantityHeader, 2);
            headerGrid.Children.Add(lblQuantityHeader);

            var lblUnitHeader = new Label { Text = jalmerexRES.Unit, Style = headerStyle };
            Grid.SetRow(lblUnitHeader, 0);
            Grid.SetColumn(lblUnitHeader, 3);
            headerGrid.Children.Add(lblUnitHeader);

            var lblPriceHeader = new Label { Text = jalmerexRES.Price, Style = headerStyle, HorizontalTextAlignment = TextAlignment.End };
            Grid.SetRow(lblPriceHeader, 0);
            Grid.SetColumn(lblPriceHeader, 4);
            headerGrid.Children.Add(lblPriceHeader);

            var lblPriceSHeader = new Label { Text = jalmerexRES.PriceS, Style = headerStyle, HorizontalTextAlignment = TextAlignment.End };
            Grid.SetRow(lblPriceSHeader, 0);
            Grid.SetColumn(lblPriceSHeader, 5);
            headerGrid.Children.Add(lblPriceSHeader);

            var lblDescriptionHeader = new Label { Text = jalmerexRES.Description, Style = headerStyle };
            Grid.SetRow(lblDescriptionHeader, 1);
            Grid.SetColumn(lblDescriptionHeader, 0);
            Grid.SetColumnSpan(lblDescriptionHeader, 6);
            headerGrid.Children.Add(lblDescriptionHeader);

            var lblDescriptionAdditionalHeader = new Label { Text = jalmerexRES.DescriptionAdditional, Style = headerStyle };
            Grid.SetRow(lblDescriptionAdditionalHeader, 2);
            Grid.SetColumn(lblDescriptionAdditionalHeader, 0);
            Grid.SetColumnSpan(lblDescriptionAdditionalHeader, 6);
            headerGrid.Children.Add(lblDescriptionAdditionalHeader);

            esbAsyncLoadingBar = new ProgressBar();
            Grid.SetRow(esbAsyncLoadingBar, 3);
            Grid.SetColumnSpan(esbAsyncLoadingBar, 6);
            esbAsyncLoadingBar.Style = (Style)resources["ListViewLoadingBar"];
            headerGrid.Children.Add(esbAsyncLoadingBar);

            mainGrid.Children.Add(headerGrid);

            // position list
            var refreshView = new RefreshView();
            Grid.SetRow(refreshView, 7);
            Grid.SetColumn(refreshView, 0);
            Grid.SetColumnSpan(refreshView, 5);

            lstPurchaseOrderPos = new CollectionView();
            lstPurchaseOrderPos.SetBinding(ItemsView.ItemsSourceProperty, "PurchaseOrderPos");
            lstPurchaseOrderPos.SelectionMode = SelectionMode.Single;
            lstPurchaseOrderPos.SelectionChanged += CollectionView_ItemSelected;
            lstPurchaseOrderPos.Scrolled += CollectionView_Scrolled;
            var positionTemplate = new PositionTemplate { root = this };
            lstPurchaseOrderPos.ItemTemplate = new DataTemplate(positionTemplate.LoadDataTemplate);
            refreshView.Content = lstPurchaseOrderPos;

            mainGrid.Children.Add(refreshView);

            // bottom toolbar
            var toolbarGrid = new Grid();
            Grid.SetRow(toolbarGrid, 8);
            Grid.SetColumn(toolbarGrid, 0);
            Grid.SetColumnSpan(toolbarGrid, 5);
            toolbarGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            toolbarGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            cmdDecQuantity = new Button();
            Grid.SetRow(cmdDecQuantity, 0);
            Grid.SetColumn(cmdDecQuantity, 0);
            cmdDecQuantity.SetBinding(Button.CommandProperty, "DecQuantityCommand");
            cmdDecQuantity.Style = (Style)resources["DecQuantityButton"];
            toolbarGrid.Children.Add(cmdDecQuantity);

            txtQuantity = new Entry
            {
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(txtQuantity, 0);
            Grid.SetColumn(txtQuantity, 1);
            Grid.SetColumnSpan(txtQuantity, 3);
            txtQuantity.SetBinding(Entry.TextProperty, "PosQuantity", BindingMode.TwoWay);
            txtQuantity.Style = (Style)resources["BottomToolbarEntry"];
            toolbarGrid.Children.Add(txtQuantity);

            cmdIncQuantity = new Button();
            Grid.SetRow(cmdIncQuantity, 0);
            Grid.SetColumn(cmdIncQuantity, 4);
            cmdIncQuantity.SetBinding(Button.CommandProperty, "IncQuantityCommand");
            cmdIncQuantity.Style = (Style)resources["IncQuantityButton"];
            toolbarGrid.Children.Add(cmdIncQuantity);

            cmdDelete = new Button();
            Grid.SetRow(cmdDelete, 1);
            Grid.SetColumn(cmdDelete, 0);
            cmdDelete.SetBinding(Button.CommandProperty, "DeletePositionCommand");
            cmdDelete.Style = (Style)resources["CancelButton"];
            toolbarGrid.Children.Add(cmdDelete);

            cmdInfo = new Button();
            Grid.SetRow(cmdInfo, 1);
            Grid.SetColumn(cmdInfo, 2);
            cmdInfo.SetBinding(Button.CommandProperty, "PosDetailsCommand");
            cmdInfo.Style = (Style)resources["InfoButton"];
            toolbarGrid.Children.Add(cmdInfo);

            cmdPhoto = new Button();
            Grid.SetRow(cmdPhoto, 1);
            Grid.SetColumn(cmdPhoto, 3);
            cmdPhoto.SetBinding(Button.CommandProperty, "TakePhotoCommand");
            cmdPhoto.Style = (Style)resources["PhotoButton"];
            toolbarGrid.Children.Add(cmdPhoto);

            cmdConfirm = new Button();
            Grid.SetRow(cmdConfirm, 1);
            Grid.SetColumn(cmdConfirm, 4);
            cmdConfirm.SetBinding(Button.CommandProperty, "ConfirmPositionCommand");
            cmdConfirm.Style = (Style)resources["CheckButton"];
            toolbarGrid.Children.Add(cmdConfirm);

            mainGrid.Children.Add(toolbarGrid);

            Content = mainGrid;
        }
    }
}
