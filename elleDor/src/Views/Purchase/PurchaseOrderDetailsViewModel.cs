/*
 * Backs the detail page of one purchase order. The constructor keeps the order, binds the view
 * model to the current page, and then sets the editable controls from the order's state. Save
 * posts the whole order back to the web service. RefreshButtonState finds its controls by name, so
 * it needs Initialize to have run and a page that holds controls with those names.
 */
using System;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.VO.Purchase;
using elleDor.Resources;
using Infrastructure;
using Xamarin.Forms;

namespace elleDor.Views.Purchase
{
    public class PurchaseOrderDetailsViewModel : BaseViewModel
    {
        public PurchaseOrderVO _Purchaseorder { get; }

        public PurchaseOrderDetailsViewModel(IApp app, IPageInteractionContext context, PurchaseOrderVO Purchaseorder) : base(app, context)
        {
            _Purchaseorder = Purchaseorder;

            Initialize(context.CurrentPage);
            RefreshButtonState();
        }

        public async Task Save()
        {
            try
            {
                // An order whose ID is 0 is not sent, and the method returns without touching the
                // progress flag or showing a message.
                if(_Purchaseorder.OrderID == 0) return;

                IsProgressActive = true;
                // The order is sent as its ToString(true) text together with its ID. Any result
                // code other than 0 becomes an exception, so the catch block shows the server's
                // message after the localized prefix.
                var serviceResult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetPurchaseOrder(_Purchaseorder.OrderID, _Purchaseorder.ToString(true)));

                if (serviceResult.ResultCode != 0) throw new Exception(serviceResult.ErrorMessage);

                IsProgressActive = false;
            }
            catch (Exception ex)
            {
                IsProgressActive = false;
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.PurchaseOrderErrorSavingData + ": " + ex.Message, "", 0, null);
            }

        }

        public void RefreshButtonState()
        {
            // All three fields share this one flag, so they are either all editable or all locked,
            // depending on whether IsNoE holds for CurrentError.
            var isEnabled = _Purchaseorder.CurrentError.IsNoE();
            Context.CurrentPage.FindByName<Entry>("txtReferenceSign").IsEnabled = isEnabled;
            Context.CurrentPage.FindByName<Entry>("txtReferenceOrderNumber").IsEnabled = isEnabled;
            Context.CurrentPage.FindByName<elleDorDatePicker>("cboSupplierDate").IsEnabled = isEnabled;
            
            // DateTime.MinValue counts as no date, so in that case the picker keeps whatever date
            // it already shows.
            if (_Purchaseorder.SupplierDate != DateTime.MinValue)
            {
                Context.CurrentPage.FindByName<elleDorDatePicker>("cboSupplierDate").Date = _Purchaseorder.SupplierDate;
            }


        }
    }
}
