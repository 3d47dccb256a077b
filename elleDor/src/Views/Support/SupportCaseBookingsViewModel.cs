/*
 * Drives the page that lists the bookings of one support case. It loads the bookings from the web
 * service, marks each one as selected from the case's stored list of checked positions, and
 * enables the page's controls from the case's signature, completion and booked-order state. The
 * commands lead through signing, hiding unselected bookings, confirming and mailing, and each path
 * ends in Save. Save writes the selected IDs back into the case, sends it to the service and
 * reloads the list. Dialogs hand their entered text back through the InfoViewEntry application
 * property, and IsProgressActive is the busy flag shared by loading and saving.
 */
using System.Windows.Input;
using Xamarin.Forms;

using elleDor.Interfaces;
using elleDor.Classes.Tools;
using elleDor.Common;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.VO.Support;
using elleDor.Services.Results;
using elleDor.Services.Results.Support;
using elleDor.UX.Tools;
using Infrastructure;

namespace elleDor.Views.Support
{
	public class SupportCaseBookingsViewModel : BaseViewModel
    {
		private SupportCaseBookingsList _casebookings;
		/// <summary>
		/// The case whose bookings are shown; its checked positions, filter mode and signature
		/// fields are read while loading and changed before each save.
		/// </summary>
		public SupportCaseVO SCase { get; }
        public SupportCaseBookingsList SupportCaseBookings
        {
            get { return _casebookings; }

            set
                { SetValue(ref _casebookings, value); }
        }

		public ICommand SignCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand SendConfirmationCommand { get; }
        public ICommand SendConfirmationNoSignCommand { get; }
        public ICommand HideUnselectedCommand { get; }

        public SupportCaseBookingsViewModel(IApp app, IPageInteractionContext context, SupportCaseVO scase) : base(app, context)
        {
            SCase = scase;
            this.SearchCommand = new AsyncCommand(this.LoadSearchData);

            this.SignCommand = new AsyncCommand(this.ConfirmSignature);
            this.SaveCommand = new AsyncCommand(this.SavePositions);
            this.ConfirmCommand = new AsyncCommand(this.ConfirmPositions);
            this.SendConfirmationCommand = new AsyncCommand(this.SendOrder);
            this.HideUnselectedCommand = new AsyncCommand(this.HideUnselectedBookings);

            Initialize(context.CurrentPage);
        }

        protected override async void CurrentPageOnAppearing(object sender, System.EventArgs eventArgs)
        {
			// init is cleared only for the length of this reload and set again afterward, so every
			// appearance reloads the list.
			init = false;
			await this.LoadSearchData();
			init = true;
        }
        public async System.Threading.Tasks.Task LoadData(bool forceReload = false)
        {
            if (this.IsProgressActive) { return; }
            this.IsProgressActive = true;
			// Found by name on the current page; if it is missing, setting its color throws inside
			// the try and is reported as a load error.
			CollectionView lstSupportCaseBookings = (CollectionView)Context.CurrentPage.FindByName("lstSupportCaseBookings");
			try
            {
                bool hasOrder = false;
				// The tint shows the mode: red at 25% opacity for all bookings, green at 40% when
				// only checked positions are shown.
				lstSupportCaseBookings.BackgroundColor = ColorConstants.RedOpa(0.25);
				if (SCase.ShowOnlyCheckedInvoicePositions) { lstSupportCaseBookings.BackgroundColor = ColorConstants.GreenOpa(0.4); }

				ServiceResult<SupportCaseBookingsList> result = await this.WebServiceClient.ExecuteRequestForResult<SupportCaseBookingsList>(WebServiceRequest.GetSupportCaseBookings(SCase.CaseID));

                if (result.ResultCode != 0)
                    throw new System.Exception(result.ErrorMessage);

                // A fresh list is built when the current one is empty or a reload is forced, so
                // paged results are appended and the total count is taken from the first response.
                if (forceReload || this.SupportCaseBookings.RecordCount == 0)
                    this.SupportCaseBookings = new SupportCaseBookingsList() { RecordCount = result.RecordCount };

                this.SetFilterSortColor(result.CurrentSetFilter, result.CurrentSetOrderBy);

				foreach (SupportCaseBookingsVO t in result.ServiceMessage)
                {
					// hasOrder turns true at the first booking with an OrderID above 0 and stays
					// true, and after that, bookings with OrderID 0 are skipped. Example: OrderIDs
					// 0, 5, 0 in that order add the first two and skip the third.
					if (!hasOrder) { hasOrder = t.OrderID > 0; }
					t.ShowBookingPrices = SCase.ShowBookingPrices;
					// A booking counts as selected when its whole ID is found in the ';'-separated
					// list of marked positions.
					t.Selected = StringFunctions.InStr(-1, ";" + SCase.CheckedInvoicePositions + ";", ";" + t.SupportCaseBookingID + ";") > 0;

					// Example of the match: with "12;7" stored, booking 7 is found as ";7;" in
					// ";12;7;", while booking 1 is not, though "1" alone would match inside "12".
					// In checked-only mode, unselected bookings are left out.
					if (t.Selected || !SCase.ShowOnlyCheckedInvoicePositions)
					{
                        if (!hasOrder || t.OrderID != 0) { this.SupportCaseBookings.Add(t); }
                    }
                }
				// Button state depends on the freshly loaded list's BookedOrderID, so it is
				// refreshed only after a successful load.
				RefreshButtonState();
			}
            catch (System.Exception ex)
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.SupportCaseBookingErrorLoadingData + ": " + ex.Message);
            }
            // This is cleared after the catch, so a failed load does not leave the page busy.
            this.IsProgressActive = false;
        }
        public async System.Threading.Tasks.Task LoadMoreData()
        {
            if (this.IsProgressActive) { return; }
            this.currentPage = this.currentPage + 1;
            await this.LoadData();
        }
        public async System.Threading.Tasks.Task LoadSearchData()
        {
            if (this.IsProgressActive) { return; }
            this.currentPage = 1;
            // An empty list has RecordCount 0, which makes LoadData build a fresh list with the
            // server's count.
            this.SupportCaseBookings = new SupportCaseBookingsList();
            await this.LoadData();
        }

		private void RefreshButtonState()
		{
			bool hasCustomerSignature = SCase.HasCustomerSignature;
            bool isCompleted = SCase.IsCompleted;

            // All of these controls are looked up by name, and this method expects each of them to
            // exist on the current page.
            Button cmdHideUnselected = (Button)Context.CurrentPage.FindByName("cmdHideUnselected");
			Button cmdSign = (Button)Context.CurrentPage.FindByName("cmdSign");
            Button cmdConfirm = (Button)Context.CurrentPage.FindByName("cmdConfirm");
            Button cmdSend = (Button)Context.CurrentPage.FindByName("cmdSend");

			CheckBox chkSupportCaseSelectAllBookings = (CheckBox)Context.CurrentPage.FindByName("chkSupportCaseSelectAllBookings");
            CheckBox chkSupportCaseObligingness = (CheckBox)Context.CurrentPage.FindByName("chkSupportCaseObligingness");
            chkSupportCaseObligingness.IsChecked = SCase.IsObligingness;

			Picker cboInvoiceType = (Picker)Context.CurrentPage.FindByName("cboInvoiceType");

			// Hiding and the obligingness box lock once a signature exists. Signing needs the
			// checked-only view and no booked order. Confirming needs a signature or a booked
			// order, and sending needs a booked order. A completed case disables every control set
			// here.
			cmdHideUnselected.IsEnabled = (!hasCustomerSignature && !isCompleted);
            chkSupportCaseSelectAllBookings.IsEnabled = !isCompleted;
            chkSupportCaseObligingness.IsEnabled = !hasCustomerSignature && !isCompleted;
            cmdSign.IsEnabled = (SCase.ShowOnlyCheckedInvoicePositions && SupportCaseBookings.BookedOrderID == 0 && !isCompleted);
            cmdConfirm.IsEnabled = ((hasCustomerSignature || SupportCaseBookings.BookedOrderID > 0)) && !isCompleted;
            cmdSend.IsEnabled = ((SupportCaseBookings.BookedOrderID > 0)) && !isCompleted;
            cboInvoiceType.IsEnabled = !isCompleted;

			// InvoiceType selects the picker index: 11 gives 0, 3 gives 1 and 8 gives 2. Any other
			// value falls back to 1, the same as 3.
			switch (SCase.InvoiceType)
			{
                case 3:
					cboInvoiceType.SelectedIndex = 1;
					break;
                case 8:
					cboInvoiceType.SelectedIndex = 2;
					break;
                case 11:
					cboInvoiceType.SelectedIndex = 0;
					break;
                default:
					cboInvoiceType.SelectedIndex = 1;
					break;
            }

			// Highlighting marks finished steps: signed, filtered to checked positions, and order
			// booked.
			cmdSign.SetButtonHightlighted(hasCustomerSignature, 0.5);
			cmdHideUnselected.SetButtonHightlighted(SCase.ShowOnlyCheckedInvoicePositions, 0.5);
			cmdConfirm.SetButtonHightlighted((SupportCaseBookings.BookedOrderID > 0), 0.5);
        }

        private async System.Threading.Tasks.Task ConfirmSignature()
        {
            // The current signer name is prefilled, and on confirm OpenSignaturePage reads the
            // entered name.
            await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.SupportCaseBookingWhoIsSigning, jalmerexRES.SupportCaseBookingSignature,
																								0, new AsyncCommand(this.OpenSignaturePage),
																								null, jalmerexRES.SupportCaseBookingPleaseEnterName, SCase.CustomerSignatureName,
																								null, false);
        }
        private async System.Threading.Tasks.Task OpenSignaturePage()
        {
			SCase.CustomerSignatureName = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");
			 // SendOrder reads this property before opening its own dialog, so clearing it keeps
			 // the signer name from being taken as an e-mail address.
			 CommonFunctions.SetApplicationCurrentProperty("InfoViewEntry", string.Empty);

			// onlysave skips the reload, so the name is stored with the case before the signature
			// page opens.
			await Save(false, false, true);
			await this.Context.Navigation.PushAsync(new SignaturePage("SupportCases", SCase.CaseID, SCase.CustomerSignatureName), false);
        }

		private async System.Threading.Tasks.Task HideUnselectedBookings()
		{
			// Turning the filter on needs at least one marked booking; turning it off is always
			// allowed.
			if (!SupportCaseBookings.HasChecked && !SCase.ShowOnlyCheckedInvoicePositions)
			{
				await _CommonFunctions.ShowWarnMessage(jalmerexRES.SupportCaseBookingNoPositionsMarked, jalmerexRES.SupportCaseBookingPositions);
				return;
			}

            // Save later rebuilds CheckedInvoicePositions from the Selected flags, which replaces
            // what this loop appends.
            foreach (SupportCaseBookingsVO t in SupportCaseBookings)
            {
				if (!SCase.CheckedInvoicePositions.IsNoE()) { SCase.CheckedInvoicePositions += ";"; }
                SCase.CheckedInvoicePositions += t.SupportCaseBookingID;
			}
			// The mode is toggled before saving, so the reload inside Save shows the new view.
			SCase.ShowOnlyCheckedInvoicePositions = !(SCase.ShowOnlyCheckedInvoicePositions);
			await SavePositions();
		}

        private async System.Threading.Tasks.Task SavePositions()
        {
			await Save(false);
        }
		private async System.Threading.Tasks.Task ConfirmPositions()
        {
            // Once an order is booked, confirming prints that sales order instead of going on to
            // create one.
            if (SupportCaseBookings.BookedOrderID > 0)
            {
                await PrintEntity("SalesOrders", SupportCaseBookings.BookedOrderID, "", 0, true);
                return;
            }

            // Without signature data the user must confirm before going on, and both routes
            // continue to the photo check.
            if (SCase.CustomerSignatureData.IsNoE())
            {
                await _CommonFunctions.ShowConfirmMessage(jalmerexRES.SupportcaseBookingNoSignature, jalmerexRES.SupportCaseBookingNoSignatureTitle, 0, new AsyncCommand(this.ConfirmPositionsNoSign));
                return;
            }
			await CheckPhotoCount();
        }
        private async System.Threading.Tasks.Task ConfirmPositionsNoSign()
        {
			await CheckPhotoCount();
        }
		private async System.Threading.Tasks.Task CheckPhotoCount()
        {
            // Photos stored for this case are counted. If there are any, the user picks between
            // sending them first and saving right away, and both choices end in SaveOrderFinal.
            int photos = PhotoManager.GetEntityPhotoCount("SupportCases", DataTypeFunctions.CStr(SCase.CaseID));

            if (photos > 0)
            {
                await _CommonFunctions.ShowConfirmMessage(jalmerexRES.SupportCaseBookingOpenPictureSync.gsReplace("$1", photos.ToString()), jalmerexRES.SupportCaseBookingSync, 0, new AsyncCommand(this.SendCasePhotos), new AsyncCommand(this.SaveOrderFinal));
                return;
            }
            await SaveOrderFinal();
        }

		private async System.Threading.Tasks.Task SendCasePhotos()
        {
			MediaFunctions mediaFunctions = new MediaFunctions();

			await mediaFunctions.SendPictures(this.WebServiceClient, this.Context.CurrentPage, "SupportCases", SCase.CaseID, false);
			await SaveOrderFinal();
        }

		private async System.Threading.Tasks.Task SendOrder()
        {
			// Text left in the entry property by an earlier dialog replaces the stored address and
			// prefills this dialog.
			string Entry = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");
			if (!Entry.IsNoE()) { SCase.ContactEMail = Entry; }

            await _CommonFunctions.ShowInfoWithEntry(jalmerexRES.SupportCaseBookingSendMail, jalmerexRES.SupportCaseBookingMail,
																								0, new AsyncCommand(this.SendOrderFinal),
																								null, jalmerexRES.SupportCaseBookingEnterMail, SCase.ContactEMail,
																								null, false);
        }
        private async System.Threading.Tasks.Task SaveOrderFinal()
        {
            // createOrder is passed to the service, and the reload that follows refreshes
            // BookedOrderID, on which send and confirm depend.
            await Save(true);
        }
        private async System.Threading.Tasks.Task SendOrderFinal()
        {
			string Entry = (string)CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry");
			if (!Entry.IsNoE()) { SCase.ContactEMail = Entry; }

            // An empty address stops here, before anything is saved.
            if (SCase.ContactEMail.IsNoE())
            {
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.SupportCaseBookingNoMailSet);
                return;
            }

			await Save(false, true);
        }

        public async System.Threading.Tasks.Task Save(bool createOrder = false, bool sendMail = false, bool onlysave = false)
        {
            try
            {
                IsProgressActive = true;

				// The list is rebuilt from scratch as the ';'-joined IDs of the selected bookings
				// in list order; for example, selected bookings 12 and 7 give "12;7".
				SCase.CheckedInvoicePositions = string.Empty;
                foreach (SupportCaseBookingsVO t in SupportCaseBookings)
                {
                    if (t.Selected)
					{
						if (!SCase.CheckedInvoicePositions.IsNoE()) { SCase.CheckedInvoicePositions += ";"; }
						SCase.CheckedInvoicePositions += t.SupportCaseBookingID;
					}
				}

				// The whole case is sent as text, together with the flags and the current
				// BookedOrderID.
				ServiceResult<StringResult> result = await this.WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetSupportCaseBookings(SCase.CaseID, SCase.ToString(true), createOrder, sendMail, SupportCaseBookings.BookedOrderID));

                if (result.ResultCode != 0)
                    throw new System.Exception(result.ErrorMessage);

                // This is cleared before the reload because LoadData returns at once while
                // IsProgressActive is true.
                IsProgressActive = false;

                if (!onlysave) { await this.LoadData(true); }
            }
            catch (System.Exception ex)
            {
                // On failure the list is not reloaded.
                await _CommonFunctions.ShowErrorMessage(ex.Message);
                IsProgressActive = false;
            }
        }
    }
}
