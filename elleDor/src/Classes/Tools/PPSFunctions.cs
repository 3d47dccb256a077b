/*
 * Opens PPS orders in a page and creates new ones through the web service client. The ID overload
 * of OpenPPSOrder loads the order and passes each returned record to the record overload. The
 * record overload pushes a PPSOrderPage onto the navigation of the stored page context.
 * PPSOrderCreate asks the server to create an order, then loads that order and returns it.
 */
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.PPS;
using elleDor.Services.VO.PPS;
using elleDor.UX.PPS;
using System;
using System.Threading.Tasks;

namespace elleDor.Classes.Tools
{
    public class PPSFunctions
    {
        /// <summary>
        /// Client, page context and message helper are set once in the constructor and shared by
        /// the methods.
        /// </summary>
        private readonly IWebServiceClient _wsc;
        private readonly IPageInteractionContext _context;
        private readonly CommonFunctions _comm;

        public PPSFunctions(IWebServiceClient webservice, IPageInteractionContext context)
        {
            _comm = new CommonFunctions();


            _wsc = webservice;
            _context = context;
        }

        public async Task OpenPPSOrder(int PPSOrderID)
        {
            CommonFunctions oComm = new CommonFunctions();

            try
            {
                var request = WebServiceRequest.GetPPSOrder(PPSOrderID);
                var result = await _wsc.ExecuteRequestForResult<PPSOrdersList>(request);

                if (result.ResultCode != 0)
                {
                    throw new Exception(result.ErrorMessage);
                }

                var list = new PPSOrdersList() { RecordCount = result.RecordCount };
                foreach (var vo in result.ServiceMessage)
                {
                    list.Add(vo);
                }

                // An empty list ends the method with no page and no message; each returned order
                // gets its own pushed page.
                if (list.Count > 0)
                {
                    foreach (PPSOrderVO obj in list)
                    {
                        await OpenPPSOrder(obj);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors from the request, including a non-zero ResultCode, are shown with the
                // caption Dokumente.
                await oComm.ShowErrorMessage(ex.Message, "Dokumente", 2000);
            }
        }

        public async Task OpenPPSOrder(PPSOrderVO pps)
        {
            try
            {
                await _context.Navigation.PushAsync(new PPSOrderPage(pps), true);
            }
            catch (Exception ex)
            {

                await _comm.ShowErrorMessage(ex.Message);
            }
        }

        public async Task<PPSOrderVO> PPSOrderCreate(int productID, int variantID, decimal quantity)
        {
            int docCnt = 0;

            try
            {
                // Without an internet connection, no request is made and null is returned without
                // a message.
                if (CommonFunctions.IsInternetConnected())
                {
                    var request = WebServiceRequest.SetPPSOrderCreate(productID, variantID, quantity);

                    var result = await _wsc.ExecuteRequestForResult<IntegerResult>(request);

                    docCnt = result.ServiceMessage.Value;

                    // The integer result holds the new order's ID. An error is raised only when
                    // the code is non-zero and no ID came back, so a positive ID is used even with
                    // a non-zero code.
                    if (result.ResultCode != 0 && docCnt == 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }

                    if (docCnt > 0)
                    {
                        var requestDoc = WebServiceRequest.GetPPSOrder(docCnt);
                        var resultDoc = await _wsc.ExecuteRequestForResult<PPSOrdersList>(requestDoc);

                        if (resultDoc.ResultCode != 0)
                        {
                            throw new Exception(resultDoc.ErrorMessage);
                        }
                        else
                        {
                            // Returns the first order of the reply; an empty reply falls through
                            // to null.
                            foreach (PPSOrderVO vo in resultDoc.ServiceMessage)
                            {
                                return vo;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                await _comm.ShowErrorMessage(ex.Message);
                return null;
            }
        }
    }
}
