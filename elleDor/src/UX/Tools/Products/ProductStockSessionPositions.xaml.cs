/*
 * Shows the stock-session positions of one product in a Xamarin.Forms page whose view model is
 * built from the product, stock session and entity identifiers passed in. Selection and scroll
 * events go to helpers on the base page, and OnCurrentScroll asks the view model for more data
 * when the last visible item is the last one loaded.
 */
#nullable disable
using elleDor.Classes.Tools;
using elleDor.Resources;
using elleDor.Services.VO.Tools;
using elleDor.Views.Tools.Products;
using Infrastructure;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace elleDor.UX.Tools.Products;

public partial class ProductStockSessionPositionsPage : BaseContentPage
{
    private ProductsStockSessionPositionsViewModel vm;

    public ProductStockSessionPositionsPage(int productID, int stockSessionID, string entityName, int entityDataID)
    {
        if (CommonFunctions.IsWindows())
        {
            this.Title = jalmerexRES.StockSessions;
        }
        base.IconImageSource = (ImageSource)"material.png";
        this.InitializeComponent();
        // The view model is kept in a field so OnCurrentScroll can reach its collection and
        // LoadMoreData.
        base.BindingContext = (object)(this.vm = new ProductsStockSessionPositionsViewModel(this.Get<elleDor.Interfaces.IApp>(), this.Get<IPageInteractionContext>(), productID, stockSessionID, entityName, entityDataID));
    }

    private async void CollectionView_ItemSelected(object sender, SelectionChangedEventArgs e)
    {
        await this.OnCollectionViewSelected(sender, e, typeof(ProductStockSessionPosVO));
    }

    private void CollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        this.OnCollectionViewScrolled(sender, e);
    }

    public override async Task<bool> OnCurrentScroll(int LastVisibleItemIndex)
    {
        // With no collection yet there is nothing to index, so no load is reported.
        if (this.vm.ProductStockSessionPos == null)
        {
            return false;
        }
        // For example, with 20 items loaded and index 19 visible, if ItemIsLast accepts item 19
        // the next batch loads and true is returned.
        if (this.vm.ProductStockSessionPos.ItemIsLast(this.vm.ProductStockSessionPos[LastVisibleItemIndex]))
        {
            await this.vm.LoadMoreData();
            return true;
        }
        return false;
    }
}
