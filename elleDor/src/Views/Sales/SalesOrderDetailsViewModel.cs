/*
 * Shows one sales order on its page and writes it back to the web service. The constructor stores
 * the order and sets the reference controls from it. Save sends the order as produced by
 * ToString(true) and turns any failure into an error message.
 */
using elleDor.Classes.Tools;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.VO.Sales;
using Infrastructure;
using System;

namespace elleDor.Views.Sales
{
    public class SalesOrderDetailsViewModel : BaseViewModel
    {
        public SalesOrderVO _Salesorder { get; }
        /// <summary>
        /// The order is stored before RefreshButtonState runs, because that method reads it and
        /// also looks up the reference controls by name on the current page.
        /// </summary>
        public SalesOrderDetailsViewModel(IApp app, IPageInteractionContext context, SalesOrderVO salesorder) : base(app, context)
        {
            this._Salesorder = salesorder;
            Initialize(context.CurrentPage);
            RefreshButtonState();
        }

        public async System.Threading.Tasks.Task Save()
        {
            try
            {
                // An order with OrderID 0 is never sent, and no progress or error is shown for it.
                if (_Salesorder.OrderID == 0) { return; }
                this.IsProgressActive = true;
                var oResult = await WebServiceClient.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetSalesOrder(_Salesorder.OrderID, _Salesorder.ToString(true)));
                // A nonzero result code is raised as an exception, so the catch block both clears
                // the progress flag and shows the server's message.
                if (oResult.ResultCode != 0) { throw new Exception(oResult.ErrorMessage); }
                this.IsProgressActive = false;
            }
            catch (Exception ex)
            {
                this.IsProgressActive = false;
                await _CommonFunctions.ShowErrorMessage(jalmerexRES.SalesOrderErrorSavingData + ": " + ex.Message);
            }
        }

        public void RefreshButtonState()
        {
            // The three reference inputs can be edited only while the order's CurrentError passes
            // IsNoE.
            bool bSet = _Salesorder.CurrentError.IsNoE();
            ((Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtReferenceSign")).IsEnabled = bSet;
            ((Xamarin.Forms.Entry)Context.CurrentPage.FindByName("txtReferenceOrderNumber")).IsEnabled = bSet;
            ((Infrastructure.elleDorDatePicker)Context.CurrentPage.FindByName("cboReferenceDate")).IsEnabled = bSet;
            // DateTime.MinValue marks an unset reference date; the picker then keeps whatever date
            // it already shows.
            if (_Salesorder.ReferenceDate != DateTime.MinValue)
            {
                ((Infrastructure.elleDorDatePicker)Context.CurrentPage.FindByName("cboReferenceDate")).Date = _Salesorder.ReferenceDate;
            }
        }
    }
}
