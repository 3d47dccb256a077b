/*
 * Displays one product charge: the constructor sets the page title from the charge and binds a
 * view model built around it, and button clicks go straight to that view model.
 */
using System;
using elleDor.Services.VO;
using Xamarin.Forms;
using elleDor.Services.VO.Tools.Products;
using elleDor.Views;
using Infrastructure;
using Xamarin.Forms.Xaml;
using elleDor.Views.Tools.Products;
using elleDor.Interfaces;


namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductChargePage : BaseContentPage
    {
        ProductChargeViewModel vm;

        public ProductChargePage(ProductChargeVO charge)
        {
            Title = "Charge - Neu";
            // A ChargePosID of zero keeps the default title; any other value shows the charge's
            // name instead.
            if (charge.ChargePosID != 0) Title = charge.ChargeName;
            // The view model is also kept in a field so that OnButtonClicked can forward to it.
            BindingContext = vm = new ProductChargeViewModel(Get<IApp>(), Get<IPageInteractionContext>(), charge);
           
            InitializeComponent();
        }

        public void OnButtonClicked(object sender, EventArgs args)
        {
            vm.OnButtonClicked(sender, args);
        }
    }

}
