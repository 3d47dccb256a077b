/*
 * Handles list events for the document page: picking an item opens that document through the
 * shared view model, and scroll events go to the base page handler.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services.VO.Tools;
using Infrastructure;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Tools.Documents
{
    public partial class EntityDocuments : BaseContentPage
    {
        private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView && this.vm != null)
            {
                var dvo = (DocumentVO)e.CurrentSelection.FirstOrDefault();

                if (dvo == null)
                    return;

                // The id and the document object are both stored on the view model before
                // OpenDocument is awaited.
                this.vm.CurrDocumentID = dvo.DocumentID;
                this.vm._doc = dvo;

                await this.vm.OpenDocument();
            }
        }

        private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            base.OnCollectionViewScrolled(sender, e);
        }
        /// <summary>
        /// Reports true only when the last visible item is the list's final item, after the next
        /// batch has been loaded.
        /// </summary>
        public async override Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
        {
            if (this.vm.Documents == null)
                return false;

            if (this.vm.Documents.ItemIsLast(this.vm.Documents[LastVisibleItemIndex]) == true)
            {
                await this.vm.LoadMoreData();
                return true;
            }
            return false;
        }
    }
}
