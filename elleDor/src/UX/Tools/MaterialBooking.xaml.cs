/*
 * Page that shows one material booking: it builds a view model from the booking and the read-only
 * flag, binds it, and passes the warehouse pickers' events to it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using elleDor.Services.VO.Tools;
using elleDor.Views.Tools.MaterialBookings;
using elleDor.Resources;
using elleDor.Services;
using Infrastructure;
using elleDor.Interfaces;

namespace elleDor.UX.Tools
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MaterialBookingPage : BaseContentPage
	{
		private elleDor.Views.Tools.MaterialBookings.MaterialBookingViewModel vm;

		public MaterialBookingPage(elleDor.Services.VO.Tools.MaterialBookingVO mat, bool readOnly = false)
		{
			Title = "Materialerfassung - Neu";
			// A nonzero MaterialBookingID marks an existing booking, so its product match code
			// replaces the title for a new one.
			if (mat.MaterialBookingID != 0)
			{
				Title = mat.ProductMatchCode;
			}
			// vm keeps the bound view model so the handlers below can call it.
			BindingContext = vm = new MaterialBookingViewModel(Get<IApp>(), Get<IPageInteractionContext>(), mat, readOnly);

			InitializeComponent();
		}

		private async void SelectSourceWarehouse(object sender, EventArgs e)
		{
			await vm.SelectSourceWarehouse();
		}

		private async void SelectTargetWarehouse(object sender, EventArgs e)
		{
			await vm.SelectTargetWarehouse();
		}
	}
}
