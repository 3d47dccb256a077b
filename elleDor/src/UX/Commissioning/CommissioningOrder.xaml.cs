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
			INameScope scope = NameScope.GetNameScope(this);
			// As x:Name does, the name is also the control's StyleId.
			void Register(string name, Element element) { scope.RegisterName(name, element); element.StyleId = name; }
			Register(nameof(lblPriority), lblPriority);
			Register(nameof(lblReferenceReceiverMatchCode), lblReferenceReceiverMatchCode);
			Register(nameof(txtSearch), txtSearch);
			Register(nameof(cmdListViewSearch), cmdListViewSearch);
			Register(nameof(cmdListViewFilter), cmdListViewFilter);
			Register(nameof(cmdListViewSort), cmdListViewSort);
			Register(nameof(esbAsyncLoadingBar), esbAsyncLoadingBar);
			Register(nameof(lstCommissioningOrderPos), lstCommissioningOrderPos);
			Register(nameof(cmdStop), cmdStop);
			Register(nameof(cmdPrintReference), cmdPrintReference);
			Register(nameof(cmdPrint), cmdPrint);
			Register(nameof(cmdMemo), cmdMemo);
			Register(nameof(cmdStart), cmdStart);
		}
	}
}
