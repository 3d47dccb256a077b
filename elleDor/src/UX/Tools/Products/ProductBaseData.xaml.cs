/*
 * Shows a product's base data page, with a view model built from the app, the page interaction
 * context and the given product, and toolbar items whose commands call that view model.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Tools;
using elleDor.Views.Tools.Products;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Products 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductBaseData : Infrastructure.BaseContentPage
    {
        private ProductBaseDataViewModel vm;

        public ProductBaseData(ProductVO prod)
        {
            if (CommonFunctions.IsWindows()) { Title = jalmerexRES.Products; }

            IconImageSource = "material.png";
            // The same view model instance is kept in the field and set as binding context, so the
            // toolbar commands below act on the page's bound data.
            BindingContext = vm = new ProductBaseDataViewModel(Get<IApp>(), Get<Infrastructure.IPageInteractionContext>(), prod);

            #region ToolBar menu displaying

            // The empty activation action does nothing; tapping runs the assigned Command.
            var photo = new ToolbarItem(jalmerexRES.Photo, "camera.png", () => { }, ToolbarItemOrder.Primary) { Command = vm.TakePhotoCommand };
            ToolbarItems.Add(photo);

            // The options item is added only when the settings report the "Dispo" module.
            if (App.Current.Settings.HasModule("Dispo"))
            {
                var actions = new ToolbarItem(jalmerexRES.Options, "options.png", () => { }, ToolbarItemOrder.Primary) { Command = vm.ActionMenuCommand };
                ToolbarItems.Add(actions);
            }

            #endregion

            InitializeComponent();
        }
    }
}
