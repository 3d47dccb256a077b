/*
 * Builds a menu page as a single-column grid of tappable icon-and-label rows, one per destination,
 * and reports taps through the Navigating event instead of opening pages itself. The constructor
 * always adds the start entry first. It then adds entries that depend on settings: the first three
 * need only a permission, and the rest need both a module and a permission. A star-sized empty row
 * takes up the spare height, and the settings entry comes last. NavigationCell builds each row and
 * wires its taps to TriggerNavigationEvent, which raises Navigating with the destination page
 * type.
 */
using elleDor.Views.Tools;
using elleDor.Interfaces;
using elleDor.UX.Base;
using elleDor.UX.Support;
using elleDor.Resources;
using elleDor.UX;
using System;
using Xamarin.Forms;
using elleDor.UX.PPS;
using elleDor.UX.Devices;
using elleDor.UX.Projects;
using elleDor.Classes.Tools;
using Infrastructure;
namespace elleDor.UX.Tools
{
    public class MainMenuPage : BaseContentPage
    {
        #region Member
        /// <summary>
        /// The view model is assigned in the same statement as BindingContext, so this field and
        /// the page's binding context hold the same instance.
        /// </summary>
        MainMenuPageView _viewModel;
        #endregion
        #region Events
        /// <summary>
        /// Raised with the page type given as the generic argument of the tapped cell; whoever
        /// subscribes decides how to open that page, and with no subscriber a tap has no effect.
        /// </summary>
        public event Action<Type> Navigating;
        #endregion
        #region Constructor
        /// <summary>
        /// Reads settings once, so entries whose permission or module changes later stay as built
        /// until a new page is created.
        /// </summary>
        public MainMenuPage()
        {
            // Set Bindings
            BindingContext = _viewModel = new MainMenuPageView(Get<IApp>(), Get<IPageInteractionContext>());

            // The title is the start menu text with two dots appended, not a separate resource.
            Title = jalmerexRES.MainMenuStart + "..";
            IconImageSource = "home.png";
            // The resource must exist under this key and hold a Color for the cast to succeed.
            BackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];

            // Only on iOS is the whole content shifted down by 30 units from the top.
            if (CommonFunctions.IsiOS())
                this.Padding = new Thickness(0, 30, 0, 0);

            // Rows start at 0, which Start takes. Every optional entry adds one Auto row and
            // then takes the current index, which keeps row definitions and children in step.
            int CurrentRow = 0;
            // Set Grid
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition
            { Width = GridLength.Star });

            // Row 0 is always present and always holds the start entry.
            grid.RowDefinitions.Add(new RowDefinition
            { Height = GridLength.Auto });

            var button = NavigationCell<StartPage>(jalmerexRES.MainMenuStart, "home.png");
            Grid.SetRow(button, CurrentRow);
            grid.Children.Add(button);
            CurrentRow++;

            // Addresses, products and tasks check only a permission, with no module check.
            if (App.Current.Settings.HasPermission("esbTools_AppMenuShowAddresses"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<Addresses.AddressesPage>(jalmerexRES.MainMenuAddresses, "contact.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            if (App.Current.Settings.HasPermission("esbTools_AppMenuShowProducts"))
            {

                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                // Shares material.png with the material bookings entry further down, so the two
                // rows differ only by their text.
                button = NavigationCell<Products.ProductsPage>(jalmerexRES.MainMenuProducts, "material.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }


            if (App.Current.Settings.HasPermission("esbTools_AppMenuShowTasks"))
            {

                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<Tasks.TasksPage>(jalmerexRES.MainMenuTasks, "checklist.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            // Both the module and the permission must be present; if either is missing, no row is
            // added and CurrentRow stays put. For example, with addresses and products hidden but
            // tasks shown, tasks lands in row 1 rather than row 3.
            if (App.Current.Settings.HasModule("FastSale") && App.Current.Settings.HasPermission("esbFastSale_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<Sales.SalesOrdersPage>(jalmerexRES.MainMenuSales, "sales.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            if (App.Current.Settings.HasModule("FastPurch") && App.Current.Settings.HasPermission("esbFastPurch_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<Purchase.PurchaseOrdersPage>(jalmerexRES.MainMenuPurchase, "purchase.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            // The same pattern as the entries above, applied to the PPS orders page from the
            // imported PPS namespace.
            if (App.Current.Settings.HasModule("AddPPS") && App.Current.Settings.HasPermission("esbAddPPS_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<PPSOrdersPage>(jalmerexRES.MainMenuPPS, "pps.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            if (App.Current.Settings.HasModule("Dispo") && App.Current.Settings.HasPermission("esbDispo_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<Commissioning.StockOrders>(jalmerexRES.MainMenuStock, "stock.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            // The devices entry is also gated on its own module and permission pair, like the
            // others from FastSale on.
            if (App.Current.Settings.HasModule("DevManag") && App.Current.Settings.HasPermission("esbDevManag_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<DevicesPage>(jalmerexRES.MainMenuDevices, "device.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            if (App.Current.Settings.HasModule("Support") && App.Current.Settings.HasPermission("esbSupport_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<SupportCasesPage>(jalmerexRES.MainMenuService, "support.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            if (App.Current.Settings.HasModule("PrjAcc") && App.Current.Settings.HasPermission("esbPrjAcc_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<ProjectsPage>(jalmerexRES.MainMenuProjects, "project.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            if (App.Current.Settings.HasModule("EmpTimes") && App.Current.Settings.HasPermission("esbEmpTimes_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<EmployeeTimesPage>(jalmerexRES.MainMenuEmployeeTimes, "time.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }

            // The last conditional entry; whatever CurrentRow holds after it is the row index the
            // filler takes.
            if (App.Current.Settings.HasModule("MatBook") && App.Current.Settings.HasPermission("esbMatBook_AppMenuShow"))
            {
                grid.RowDefinitions.Add(new RowDefinition
                { Height = GridLength.Auto });

                button = NavigationCell<MaterialBookingsPage>(jalmerexRES.MainMenuMaterialBooking, "material.png");
                Grid.SetRow(button, CurrentRow);
                grid.Children.Add(button);
                CurrentRow++;
            }
         

            // Filler
            grid.RowDefinitions.Add(new RowDefinition
            { Height = GridLength.Star });

            // An empty label in the only star-sized row takes the leftover height, which pushes
            // the settings entry to the bottom of the page.
            var filler = new Label
            { };

            Grid.SetRow(filler, CurrentRow);
            grid.Children.Add(filler);
            CurrentRow++;

            // secondary
            grid.RowDefinitions.Add(new RowDefinition
            { Height = GridLength.Auto });

            // Settings has no permission or module check, so it is always shown. It is the last
            // row, which is why CurrentRow is not increased after it.
            button = NavigationCell<AppSettingsPage>(jalmerexRES.MainMenuSettings, "settings.png");
            Grid.SetRow(button, CurrentRow);
            grid.Children.Add(button);

            // The grid is assigned as page content only after every row definition and child has
            // been added.
            Content = grid;
        }
        #endregion
        #region Methoden
        /// <summary>
        /// Builds one 30-unit-high row with a fixed 50-unit icon column and a star-width label
        /// column. T is used only as the type reported when the row is tapped.
        /// </summary>
        private Grid NavigationCell<T>(string text, string imageName)
        {
            var grid = new Grid
            {

                RowSpacing = 0,
                ColumnSpacing = 0,

            };
            grid.RowDefinitions.Add(new RowDefinition
            { Height = 30 });

            grid.ColumnDefinitions.Add(new ColumnDefinition
            { Width = 50 });

            grid.ColumnDefinitions.Add(new ColumnDefinition
            { Width = GridLength.Star });

            // One recognizer is shared by the image and the label, so tapping either one triggers
            // the same navigation. The grid itself gets no recognizer, so a tap on empty space in
            // its columns does nothing.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {

                // Because the lambda is inside the generic method, each cell keeps its own T and
                // reports its own page type.
                TriggerNavigationEvent<T>();
            };

            var image = new Image
            {
                Source = imageName,
                VerticalOptions = LayoutOptions.Center,

                Margin = new Thickness(0, 0, 0, 0)
            };
            image.GestureRecognizers.Add(tapGestureRecognizer);

            // Add Menu Button 
            var label = new Label
            {
                Text = text,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                HeightRequest = 30,
                Margin = new Thickness(0, 0, 0, 0)
            };

            label.GestureRecognizers.Add(tapGestureRecognizer);

            // Adds the child at column 0, row 0; the label goes into column 1 of the same row.
            grid.Children.Add(image, 0, 0);

            grid.Children.Add(label, 1, 0);

            return grid;
        }

        /// <summary>
        /// Navigating is invoked with the null-conditional operator, so nothing happens when there
        /// is no subscriber. Exceptions thrown synchronously by a subscriber are caught here, and
        /// only their message is written to the console, so they do not escape the tap handler.
        /// </summary>
        private void TriggerNavigationEvent<T>()
        {
            try
            {
                Navigating?.Invoke(typeof(T));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        #endregion
    }
}
