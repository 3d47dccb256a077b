using Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace elleDor.UX.Commissioning
{
	public partial class CommissioningOrderPage : BaseContentPage
	{
		// The controls that InitializeLayout builds in code.
		private Label lblPriority;
		private Label lblReferenceReceiverMatchCode;
		private Entry txtSearch;
		private Button cmdListViewSearch;
		private Button cmdListViewFilter;
		private Button cmdListViewSort;
		private ProgressBar esbAsyncLoadingBar;
		private CollectionView lstCommissioningOrderPos;
		private Button cmdStop;
		private Button cmdPrintReference;
		private Button cmdPrint;
		private Button cmdMemo;
		private Button cmdStart;

		/// <summary>
		/// One position row, built from the item template in CommissioningOrder.xaml.
		/// </summary>
		private object LoadCommissioningOrderPosTemplate()
		{
			return ((DataTemplate)Resources["LoadDataTemplate"]).CreateContent();
		}

		/// <summary>
		/// Registers the controls under their field names, as x:Name does, so that the view model
		/// finds them with FindByName. SetNameScope keeps the scope the XAML already gave the page.
		/// </summary>
		private void RegisterNames()
		{
			NameScope.SetNameScope(this, new NameScope());
			INameScope names = NameScope.GetNameScope(this);
			names.RegisterName(nameof(lblPriority), lblPriority);
			names.RegisterName(nameof(lblReferenceReceiverMatchCode), lblReferenceReceiverMatchCode);
			names.RegisterName(nameof(txtSearch), txtSearch);
			names.RegisterName(nameof(cmdListViewSearch), cmdListViewSearch);
			names.RegisterName(nameof(cmdListViewFilter), cmdListViewFilter);
			names.RegisterName(nameof(cmdListViewSort), cmdListViewSort);
			names.RegisterName(nameof(esbAsyncLoadingBar), esbAsyncLoadingBar);
			names.RegisterName(nameof(lstCommissioningOrderPos), lstCommissioningOrderPos);
			names.RegisterName(nameof(cmdStop), cmdStop);
			names.RegisterName(nameof(cmdPrintReference), cmdPrintReference);
			names.RegisterName(nameof(cmdPrint), cmdPrint);
			names.RegisterName(nameof(cmdMemo), cmdMemo);
			names.RegisterName(nameof(cmdStart), cmdStart);
		}
	}
}
