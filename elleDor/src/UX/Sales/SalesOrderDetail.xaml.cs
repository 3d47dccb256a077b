/*
 * Shows one sales order's details and writes edits to its reference sign, reference order number
 * and reference date back into the view model's order, saving after each change. Entry edits are
 * saved only after OnEntryDirty has flagged them, and date changes are ignored while the
 * constructor runs.
 */
using Infrastructure;
using elleDor.Services.VO.Sales;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace elleDor.UX.Sales
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SalesOrderDetails : Infrastructure.BaseContentPage
	{
		#region Properties


		Views.Sales.SalesOrderDetailsViewModel vm;
		/// <summary>
		/// Set by OnEntryDirty and cleared after a save, so OnEntryTextChanged writes back only
		/// text that was flagged.
		/// </summary>
		bool entrydirty = false;
		bool pickerdirty = false;
		/// <summary>
		/// True during construction, so date changes raised while the page binds do not trigger a
		/// save.
		/// </summary>
		bool inload = false;

		#endregion



		#region Constructors

		public SalesOrderDetails(SalesOrderVO Sales)
		{
			inload = true;
			this.Title = Sales.OrderNumber + " - " + Sales.Matchcode; ;
			this.IconImageSource = "info.png";
			InitializeComponent();
			this.BindingContext = vm = new Views.Sales.SalesOrderDetailsViewModel(this.Get<Interfaces.IApp>(), this.Get<Infrastructure.IPageInteractionContext>(), Sales);
			inload = false;
		}

		#endregion

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		private async void OnEntryTextChanged(object sender, System.EventArgs e)
		{
			Entry entry = sender as Entry;
			if (entry != null && entrydirty)
			{
				// An entry with any other AutomationId is not copied, but Save still runs.
				switch (entry.AutomationId)
				{
					case "txtReferenceSign": vm._Salesorder.ReferenceSign = entry.Text; break;
					case "txtReferenceOrderNumber": vm._Salesorder.ReferenceOrderNumber = entry.Text; break;
				}
				await vm.Save();
				entrydirty = false;
			}
		}

		private void OnEntryDirty(object sender, TextChangedEventArgs e)
		{
			if (sender is Entry)
			{
				entrydirty = true;
			}
		}


		private async void OnPickerChanged(object sender, System.EventArgs e)
		{
			elleDorDatePicker entry = sender as elleDorDatePicker;
			if (entry != null && inload == false)
			{
				switch (entry.AutomationId)
				{
					// Only this picker is written back; any other picker is ignored.
					case "cboReferenceDate":
						vm._Salesorder.ReferenceDate = entry.Date;
						await vm.Save();
						break;
				}
			}
		}

	}
}
