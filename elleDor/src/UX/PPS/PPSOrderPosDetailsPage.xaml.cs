/*
 * Shows a tabbed detail view for one production order position and hands selections from its tabs
 * back to an underlying PPSOrderPage when it disappears. Serial-number and charge tabs are added
 * only when the position has them, and the stock session positions tab only for positions that are
 * not work processes. The stock, planning, product documents and employee times tabs are always
 * present. The serial-number, charge and stock tabs are kept in fields so OnDisappearing can read
 * their PageResult after the user leaves.
 */
using elleDor.Services.Results.Tools.Products;
using elleDor.Services.VO.Tools;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace elleDor.UX.PPS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPSOrderPosDetailsPage : TabbedPage
    {
        /// <summary>
        /// pgSN and pgCH stay null when their tab is not created, and OnDisappearing checks each
        /// one before casting.
        /// </summary>
        Page pgSN;
        Page pgCH;
        Page pgPS;

        public PPSOrderPosDetailsPage(Services.VO.PPS.PPSOrderPosVO pos, PPSOrderPage pageParent, decimal QuantityOpen)
        {
            InitializeComponent();

            this.SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            this.BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            this.Title = pos.ProductNumber + " " + pos.PosDescriptionTextVariant;
            
            if (pos.HasSerialNumbers)
            {
                pgSN = new Tools.Products.ProductSerialNumbersPage(pos.ProductID, pos.VariantID, 11100, pos.PPSOrderPosID, null, pageParent);
                this.Children.Add(pgSN);
            }

            if (pos.HasCharges)
            {
                // Zero counts as no quantity supplied, so the position's own value is used:
                // passing 0 with pos.QuantityOpen 5 gives the charges page 5.
                if (QuantityOpen == 0)
                    QuantityOpen = pos.QuantityOpen;
                    
                pgCH = new Tools.Products.ProductChargesPage(pos.ProductID, 0, pos.WarehouseID, QuantityOpen, null, pageParent);
                this.Children.Add(pgCH);
            }
            pgPS = new Tools.Products.ProductStock(pos.ProductID, pos.VariantID, 11100, pos.PPSOrderPosID, pageParent);
            this.Children.Add(pgPS);
                

            if (!pos.IsWorkProcess)
                this.Children.Add(new Tools.Products.ProductStockSessionPositionsPage(pos.ProductID, 0, "PPSOrderPositions", pos.PPSOrderPosID));

            this.Children.Add(new Tools.Products.ProductPlanning(pos.ProductID, pos.VariantID));
            this.Children.Add(new Tools.Documents.EntityDocuments("Products", pos.ProductID));
           
           this.Children.Add(new Tools.EmployeeTimesPage("PPSOrderPositions", pos.PPSOrderPosID, false));
        }

        protected override void OnDisappearing()
        {
            // Works on a list copy of the navigation stack.
            var navigationStack = this.Navigation.NavigationStack.ToList();

            foreach (var page in navigationStack)
            {
                // Needs an exact type match, so subclasses of PPSOrderPage are skipped.
                if (page.GetType() == typeof(PPSOrderPage))
                {
                    PPSOrderPage orderPage = (PPSOrderPage)page;
                    // Writes back only when the tab produced a result, so leaving without a
                    // selection changes nothing on the order page.
                    if (pgSN != null && ((Tools.Products.ProductSerialNumbersPage)pgSN).PageResult != null)
                    {
                        orderPage.vm._PPSOrderPos.SerialNumbers = (ProductSerialNumbersList)((Tools.Products.ProductSerialNumbersPage)pgSN).PageResult;
                        orderPage.UpdateOpenQuantity(Convert.ToDecimal(orderPage.vm._PPSOrderPos.SerialNumbers.selectedQuantity()));
                    }
                    // If both serial numbers and charges have results, UpdateOpenQuantity runs
                    // twice and the charge quantity is applied last.
                    if (pgCH != null && ((Tools.Products.ProductChargesPage)pgCH).PageResult != null)
                    {
                        orderPage.vm._PPSOrderPos.Charges = (ProductChargesList)((Tools.Products.ProductChargesPage)pgCH).PageResult;
                        orderPage.UpdateOpenQuantity(orderPage.vm._PPSOrderPos.Charges.selectedQuantity());
                    }
                    if (pgPS != null && ((Tools.Products.ProductStock)pgPS).PageResult != null)
                        orderPage.SelectedStock = (ProductStockVO)((Tools.Products.ProductStock)pgPS).PageResult;

                }
            }

            base.OnDisappearing();
        }
    }
}
