/*
 * Opens sales orders in a page. The ID overload of OpenSalesOrder loads the order through the web
 * service client and passes each returned record to the record overload. The record overload
 * pushes a SalesOrderPage onto the stored page context's navigation. Failures are shown as error
 * messages rather than thrown.
 */
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Resources;
using elleDor.Services;
using elleDor.Services.Results.Sales;
using elleDor.Services.VO.Sales;
using elleDor.UX.Sales;
using System;
using System.Threading.Tasks;

namespace elleDor.Classes.Tools
{
    /// <summary>
    /// Klasse für Zusatzfunktionen an Belegen
    /// </summary>
    public class SalesFunctions
    {
        /// <summary>
        /// Set once in the constructor; the ID overload uses its own CommonFunctions instead of
        /// _comm.
        /// </summary>
        private readonly IWebServiceClient _wsc;
        private readonly IPageInteractionContext _context;
        private readonly CommonFunctions _comm;

        public SalesFunctions(IWebServiceClient webservice, IPageInteractionContext context)
        {
            _comm = new CommonFunctions();


            _wsc = webservice;
            _context = context;
        }

        public async Task OpenSalesOrder(int OrderID)
        {
            CommonFunctions oComm = new CommonFunctions();

            try
            {
                var request = WebServiceRequest.GetSalesOrder(OrderID);
                var result = await _wsc.ExecuteRequestForResult<SalesOrdersList>(request);

                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }

                var list = new SalesOrdersList() { RecordCount = result.RecordCount };
                foreach (var vo in result.ServiceMessage)
                {
                    list.Add(vo);
                }

                // When no records come back nothing happens, not even a message; each record gets
                // its own page.
                if (list.Count > 0)
                {
                    foreach (SalesOrderVO obj in list)
                    {
                        await OpenSalesOrder(obj);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Request errors, including a non-zero ResultCode, are shown with the caption
                // VK-Beleg.
                await oComm.ShowErrorMessage(ex.Message, "VK-Beleg", 2000);
            }
        }

        public async Task OpenSalesOrder(SalesOrderVO sales)
        {
            try
            {
                // Pushed with animation; a failure here is shown with the default caption.
                await _context.Navigation.PushAsync(new SalesOrderPage(sales), true);
            }
            catch (Exception ex)
            {

                await _comm.ShowErrorMessage(ex.Message);
            }
        }
    }
}
