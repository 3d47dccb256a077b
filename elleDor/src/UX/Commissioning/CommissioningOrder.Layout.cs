/*
 * Builds the order page's whole view tree in code. An outer five-column grid holds the order
 * header labels bound under "_commorder", a search row, a list header, a pull-to-refresh list of
 * positions and a bottom row of command buttons. Small helpers place views into grid cells, create
 * bound labels and command buttons, look up styles first in page and then in application
 * resources, and turn definition strings into grid rows and columns. InitializeLayout assigns the
 * control fields, then calls RegisterNames, and only then sets Content.
 */
using Xamarin.Forms;
using elleDor.Resources;
using Infrastructure;

namespace elleDor.UX.Commissioning
{
    public partial class CommissioningOrderPage : BaseContentPage
    {
        private void InitializeLayout()
        {
            // Row 0 is a 5-unit strip for the priority colour. Rows 1–7 size to their content, row
            // 8 takes all remaining height for the position list, and row 9 holds the buttons.
            var root = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(4),
                ColumnDefinitions = Columns("80,*,70,65,30"),
                RowDefinitions = Rows("5,Auto,Auto,Auto,Auto,Auto,Auto,Auto,*,Auto")
            };

            // Order header
            lblPriority = new Label();
            // The label has no text, so only its bound background shows, as a thin coloured bar
            // across all five columns.
            lblPriority.SetBinding(VisualElement.BackgroundColorProperty, "_commorder.PriorityColor");
            Place(root, lblPriority, 0, 0, 5);

            Place(root, BoldLabel(jalmerexRES.Date), 1, 0);
            Place(root, BoundLabel("_commorder.CommissionDateFD"), 1, 1);
            Place(root, BoldLabel(jalmerexRES.Reference), 1, 2);
            // Spans columns 3–4, which are 70 + 65 wide.
            Place(root, BoundLabel("_commorder.ReferenceOrderNumber"), 1, 3, 2);

            Place(root, BoldLabel(jalmerexRES.User), 2, 0);
            Place(root, BoundLabel("_commorder.CommissionUserName"), 2, 1);

            Place(root, BoldLabel(jalmerexRES.Referral), 3, 0);
            Place(root, BoundLabel("_commorder.ReferenceMainReference"), 3, 1);
            var weightLabel = BoundLabel("_commorder.WeightSumF");
            // Right-aligned across columns 2–3, so the number sits directly before the "kg" unit
            // in column 4.
            weightLabel.HorizontalTextAlignment = TextAlignment.End;
            Place(root, weightLabel, 3, 2, 2);
            Place(root, new Label { Text = "kg" }, 3, 4);

            Place(root, BoundLabel("_commorder.Description"), 4, 0, 4);

            lblReferenceReceiverMatchCode = BoundLabel("_commorder.ReferenceReceiverMatchCode");
            Place(root, lblReferenceReceiverMatchCode, 5, 0, 5);

            // Search bar
            var searchGrid = new Grid
            {
                ColumnDefinitions = Columns("*,50,50,50"),
                RowDefinitions = Rows("50")
            };
            Place(root, searchGrid, 6, 0, 5);

            txtSearch = new Entry { Style = StaticStyle("SearchBar") };
            // TwoWay pushes typed text back into SearchText. Completed fires when the user
            // confirms entry on the keyboard.
            txtSearch.SetBinding(Entry.TextProperty, "SearchText", BindingMode.TwoWay);
            txtSearch.Completed += SearchTextCompletedHandler;
            Place(searchGrid, txtSearch, 0, 0);

            cmdListViewSearch = CommandButton("SearchCommand", "SearchButton");
            Place(searchGrid, cmdListViewSearch, 0, 1);
            cmdListViewFilter = CommandButton("FilterCommand", "FilterButton");
            Place(searchGrid, cmdListViewFilter, 0, 2);
            cmdListViewSort = CommandButton("SortCommand", "SortButton");
            Place(searchGrid, cmdListViewSort, 0, 3);

            // List header
            var headerGrid = new Grid
            {
                Style = StaticStyle("ListViewHeader"),
                ColumnDefinitions = Columns("10,70,30,30,30,20,40,*"),
                RowDefinitions = Rows("Auto,Auto,1")
            };
            Place(root, headerGrid, 7, 0, 5);

            // Column 0 of the header grid is a 10-unit indent. Row 0 carries the description
            // across columns 1–7, and row 1 carries the per-field captions.
            Place(headerGrid, HeaderLabel(jalmerexRES.Description), 0, 1, 7);
            Place(headerGrid, HeaderLabel(jalmerexRES.ProductNumber), 1, 1);
            // Quantity spans the two 30-wide columns 2–3, and weight spans columns 4–5 (30 + 20).
            Place(headerGrid, HeaderLabel(jalmerexRES.Quantity), 1, 2, 2);
            Place(headerGrid, HeaderLabel(jalmerexRES.Weight), 1, 4, 2);
            Place(headerGrid, HeaderLabel(jalmerexRES.Type), 1, 6);
            Place(headerGrid, HeaderLabel(jalmerexRES.Warehouse), 1, 7);

            esbAsyncLoadingBar = new ProgressBar();
            // Sits in the 1-unit-high row 2 and spans all eight columns, so it shows as a thin
            // line under the captions.
            Place(headerGrid, esbAsyncLoadingBar, 2, 0, 8);

            // Positions
            lstCommissioningOrderPos = new CollectionView();
            lstCommissioningOrderPos.SetBinding(ItemsView.ItemsSourceProperty, "CommissioningOrderPos");
            lstCommissioningOrderPos.SelectionChanged += CollectionView_ItemSelected;
            lstCommissioningOrderPos.Scrolled += CollectionView_Scrolled;
            // The factory overload calls LoadCommissioningOrderPosTemplate each time a new item
            // view is needed.
            lstCommissioningOrderPos.ItemTemplate = new DataTemplate(LoadCommissioningOrderPosTemplate);

            // Wrapping the list lets a pull gesture raise Refreshing.
            var refreshView = new RefreshView { Content = lstCommissioningOrderPos };
            refreshView.Refreshing += RefreshViewRefreshing;
            Place(root, refreshView, 8, 0, 5);

            // Commands
            var buttonGrid = new Grid
            {
                ColumnDefinitions = Columns("*,*,*,*,*"),
                RowDefinitions = Rows("*")
            };
            Place(root, buttonGrid, 9, 0, 5);

            cmdStop = CommandButton("StopEmployeeTimeCommand", "StopButton");
            Place(buttonGrid, cmdStop, 0, 0);
            cmdPrintReference = CommandButton("PrintReferenceCommand", "Print");
            Place(buttonGrid, cmdPrintReference, 0, 1);
            cmdPrint = CommandButton("PrintCommand", "OverView");
            Place(buttonGrid, cmdPrint, 0, 2);
            cmdMemo = CommandButton("EditMemoTextCommand", "MemoButton");
            Place(buttonGrid, cmdMemo, 0, 3);
            cmdStart = CommandButton("StartEmployeeTimeCommand", "StartButton");
            Place(buttonGrid, cmdStart, 0, 4);

            // Runs after every control field above has been assigned.
            RegisterNames();
            Content = root;
        }

        /// <summary>
        /// Sets the grid attached properties before adding the view. The span is only written when
        /// it is above 1, because 1 is the default. For example, Place(root, x, 3, 2, 2) puts x in
        /// row 3 across columns 2 and 3. The view is returned typed as T so it can be used inline.
        /// </summary>
        private static T Place<T>(Grid grid, T view, int row, int column, int columnSpan = 1) where T : View
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            if (columnSpan > 1)
                Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
            return view;
        }

        private static Label BoldLabel(string text)
        {
            return new Label { Text = text, FontAttributes = FontAttributes.Bold };
        }

        private static Label BoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private Label HeaderLabel(string text)
        {
            return new Label { Text = text, Style = StaticStyle("lblListViewHeader") };
        }

        private Button CommandButton(string commandPath, string styleKey)
        {
            var button = new Button { Style = StaticStyle(styleKey) };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        private Style StaticStyle(string key)
        {
            // Page resources win over application resources for the same key. If the key maps to
            // something that is not a Style, the "as" cast yields null. A null result leaves the
            // control with no explicit style.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }

        private static ColumnDefinitionCollection Columns(string definition)
        {
            // Parses a comma-separated list in which numbers are absolute widths, "*" is a star
            // share and "Auto" sizes to content. For example, "80,*,70" gives 80 absolute, one
            // star share and 70 absolute.
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definition);
        }

        private static RowDefinitionCollection Rows(string definition)
        {
            // Uses the same string format as Columns, but produces row heights.
            return (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(definition);
        }
    }
}
