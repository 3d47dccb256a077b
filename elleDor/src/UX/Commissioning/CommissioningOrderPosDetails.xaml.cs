/*
 * Builds a tabbed details view for one commissioning order position. Serial-number and charge tabs
 * appear only when the position has them, followed in every case by a stock tab and a documents
 * tab for the product. The parent position page is passed into the serial, charge and stock tabs,
 * and the stock tab's result flows back into the parent's SelectedStock when this page disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.UX.Tools.Products;
using elleDor.UX.Tools.Documents;
using elleDor.Enums;

namespace elleDor.UX.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningOrderPosDetailsPage : TabbedPage
    {
        private readonly ProductStock pgPS;
        /// <summary>
        /// Receives the picked stock when this page disappears.
        /// </summary>
        private readonly CommissioningOrderPosPage pageParent;

        public CommissioningOrderPosDetailsPage(CommissionOrderPosVO pos, CommissioningOrderPosPage pageParent)
        {
            InitializeComponent();
            this.pageParent = pageParent;

            //--- Set tabbed theme
            this.SelectedTabColor = (Color)Application.Current.Resources["TabbedBackgroundColor"];
            this.BarBackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];

            this.Title = $"{pos.ProductNumber} {pos.Description}";

            // The last argument is true only for stock-removal positions.
            if (pos.HasSerialNumbers)
                this.Children.Add(new ProductSerialNumbersPage(pos.ProductID, pos.VariantID, (int)EntityType.CommissioningOrderPos, pos.CommissioningOrderPosID, pos.SerialNumbers, pageParent, pageParent, pos.CommissioningType == (int)CommissionOrderVO.CommissioningTypes.StockRemoval));

            if (pos.HasCharges)
                this.Children.Add(new ProductChargesPage(pos.ProductID, pos.VariantID, 0, pos.Quantity, pos.Charges, pageParent, pageParent, pos.Unit, "esbCommissioningOrderPos", pos.CommissioningOrderPosID, false));
            // Kept in pgPS so OnDisappearing can read its result.
            this.Children.Add(pgPS = new ProductStock(pos.ProductID, pos.VariantID, (int)EntityType.CommissioningOrderPos, pos.CommissioningOrderPosID, pageParent, pageParent));
            this.Children.Add(new EntityDocuments("Products", pos.ProductID));
        }

        /// <summary>
        /// Hands the stock picked on the stock tab to the position page, as the PPS and inventory
        /// details pages do, whenever this page disappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            // A null PageResult means nothing was picked, so the parent's warehouse and quantity
            // stay as they were.
            if (pgPS.PageResult != null)
                pageParent.SelectedStock = (ProductStockVO)pgPS.PageResult;
            base.OnDisappearing();
        }
    }

}
