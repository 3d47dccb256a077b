/*
 * Opens purchase orders in a page. The ID overload of OpenPurchaseOrder loads the order through
 * the web service client and passes each returned record to the record overload. The record
 * overload pushes a PurchaseOrderPage onto the stored page context's navigation. Failures are
 * shown as error messages rather than thrown.
 */
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Purchase;
using elleDor.Services.VO.Purchase;
using elleDor.UX.Purchase;
using System;
using System.Threading.Tasks;

namespace elleDor.Classes.Tools
{
    /// <summary>
    /// Klasse für Zusatzfunktionen an Belegen
    /// </summary>
    public class PurchaseFunctions
    {
        /// <summary>
        /// Set once in the constructor; the ID overload uses its own CommonFunctions instead of
        /// _comm.
        /// </summary>
        private readonly IWebServiceClient _wsc;
        private readonly IPageInteractionContext _context;
        private readonly CommonFunctions _comm;

        public PurchaseFunctions(IWebServiceClient webservice, IPageInteractionContext context)
        {
            _comm = new CommonFunctions();


            _wsc = webservice;
            _context = context;
        }

        public async Task OpenPurchaseOrder(int OrderID)
        {
            CommonFunctions oComm = new CommonFunctions();

            try
            {
                var request = WebServiceRequest.GetPurchaseOrder(OrderID);
                var result = await _wsc.ExecuteRequestForResult<PurchaseOrdersList>(request);

                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }

                var list = new PurchaseOrdersList() { RecordCount = result.RecordCount };
                foreach (var vo in result.ServiceMessage)
                {
                    list.Add(vo);
                }

                // When no records come back nothing happens, not even a message; each record gets
                // its own page.
                if (list.Count > 0)
                {
                    foreach (PurchaseOrderVO obj in list)
                    {
                        await OpenPurchaseOrder(obj);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Request errors are shown with the caption VK-Beleg; navigation errors are
                // already handled in the record overload.
                await oComm.ShowErrorMessage(ex.Message, "VK-Beleg", 2000);
            }
        }

        public async Task OpenPurchaseOrder(PurchaseOrderVO Purchase)
        {
            try
            {
                await _context.Navigation.PushAsync(new PurchaseOrderPage(Purchase), true);
            }
            catch (Exception ex)
            {

                await _comm.ShowErrorMessage(ex.Message);
            }
        }
    }
}
