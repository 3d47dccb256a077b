/*
 * Shows a production order's work plan in a page titled with the order number and description,
 * bound to a view model built from app services and the order. Scroll events go to the base page's
 * handler, and the OnCurrentScroll override loads more entries once the last visible item is the
 * list's final one.
 */
using elleDor.Resources;
using elleDor.Services.VO.PPS;
using elleDor.Views.PPS;
using Infrastructure;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.PPS
{
    // Seite für Arbeitgänge
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPSOrderWorkPlanPage : BaseContentPage
    {
        PPSOrderWorkPlanViewModel vm;

        // Konstruktor
        public PPSOrderWorkPlanPage(PPSOrderVO pps)
        {
            Title = pps.PPSOrderNumber + " - " + pps.DescriptionTextVariant;
            InitializeComponent();
            // The view model is also kept in a field so OnCurrentScroll can read its list.
            BindingContext = vm = new PPSOrderWorkPlanViewModel(Get<elleDor.Interfaces.IApp>(), Get<Infrastructure.IPageInteractionContext>(), pps);
        }

        // Event : Lister wird gescrollt
        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            OnCollectionViewScrolled(sender, e);
        }

        // Aktuell angezeigten Eintrag
        public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            // Returns false while no list exists, so nothing is loaded.
            if (vm.PPSOrderWorkPlan == null)
                return false;

            var last = vm.PPSOrderWorkPlan;
            if (last.ItemIsLast(last[LastVisibleItemIndex]))
            {
                // Returns true only after more entries were requested.
                await vm.LoadMoreData();
                return true;
            }

            return false;
        }
    }
}
