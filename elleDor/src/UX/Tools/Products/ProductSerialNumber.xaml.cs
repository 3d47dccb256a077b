/*
 * Shows a product serial-number page: its title comes from the passed record, and a view model
 * built from app services becomes its binding context. When the page disappears, the view model's
 * selected serial numbers become its result and are also copied to the calling page, if one was
 * given.
 */
using elleDor.Interfaces;
using elleDor.Views.Tools.Products;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Tools.Products;
using Infrastructure;

namespace elleDor.UX.Tools.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductSerialNumberPage : BaseContentPage
    {
        private ProductSerialNumberViewModel vm;

        public ProductSerialNumberPage(ProductSerialNumberVO sn, BaseContentPage PageNavigateFrom = null)
        {
            this.Title = "Seriennummer - Neu";
            // A SerialID of zero keeps the "new" title; any other ID shows the record's serial
            // number.
            if (sn.SerialID != 0)
            {
                this.Title = sn.SerialNumber;
            }

            this._PageNavigateFrom = PageNavigateFrom;

            // The binding context is set before InitializeComponent, so it is already in place
            // when the XAML loads.
            this.BindingContext = this.vm = new ProductSerialNumberViewModel(this.Get<IApp>(), this.Get<IPageInteractionContext>(), sn);
            this.InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            this.PageResult = vm.SelectedSerialNumbers;

            if (_PageNavigateFrom != null)
                this._PageNavigateFrom.PageResult = this.PageResult;

            base.OnDisappearing();
        }

        public void OnButtonClicked(object sender, EventArgs args)
        {
            // Button handling is passed straight to the view model.
            vm.OnButtonClicked(sender, args);
        }
    }
}
