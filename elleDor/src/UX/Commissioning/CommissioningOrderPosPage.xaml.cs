/*
 * Shows one commissioning order position, titled with its description and registered as the search
 * context for warehouse lookups, with all behaviour handed to a view model used as the binding
 * context.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services.VO.Commissioning;
using elleDor.Services.VO.Tools;
using elleDor.Views.Commissioning;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Commissioning
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class CommissioningOrderPosPage : BaseContentPage
	{
		CommissioningOrderPosViewModel _ViewModel { get; set; }

		public CommissioningOrderPosPage(CommissionOrderPosVO commpos, CommissionOrderVO comm)
		{
			InitializeComponent();

			Icon = AppResources.Missing;
			Title = commpos.Description;
			AutomationId = commpos.CommissioningOrderPosID.ToString();
			CurrentContentPage = this;
			CurrentSearchContextElement = "txtSourceWarehouse";
			SearchContext = "CommissioningOrderPos";
			SearchContextKey = "CommissioningOrderPosID";
			_ViewModel = new CommissioningOrderPosViewModel(App.CurrentApp, PageContext, commpos, comm, this);
			BindingContext = _ViewModel;
			// Hooked to Appearing so that search results and sub-page selections are applied each
			// time this page shows again.
			Appearing += _ViewModel.CurrentPageOnAppearing;
		}
	}
}
