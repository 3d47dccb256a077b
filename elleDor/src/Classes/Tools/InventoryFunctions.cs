/*
 * Opens and creates inventories for the UI, using a web-service client and the page's navigation
 * context. CreateInventory makes two service calls: it asks the service to create an inventory for
 * a record and receives a new id, then fetches the inventory with that id and returns the first
 * entry. Errors are shown with ShowErrorMessage and lead to a null result or to no navigation, so
 * callers must handle null.
 */
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Inventory;
using elleDor.Services.VO.Inventory;
using elleDor.UX.Inventory;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace elleDor.Classes.Tools
{
    public class InventoryFunctions
    {
        /// <summary>
        /// CreateInventory casts these values to int, so the numbers 1 and 2 are what the service
        /// receives.
        /// </summary>
        public enum inventoryOpenType
        {
            ProductInventory = 1,
            WarehouseInventory = 2
        }

        private readonly IWebServiceClient _wsc;
        private readonly CommonFunctions _comm;
        private readonly IPageInteractionContext _context;
        public InventoryFunctions(IWebServiceClient webservice, IPageInteractionContext context)
        {
            _comm = new CommonFunctions();
            _wsc = webservice;
            _context = context;
        }

        public async Task OpenInventory(InventoryVO inventory)
        {
            try
            {
                // A null inventory is ignored and no navigation happens.
                if (inventory == null) return;

                await _context.Navigation.PushAsync(new InventoryPage(inventory));
            }
            catch (Exception ex)
            {
                await _comm.ShowErrorMessage(ex.Message);
            }
            
        }

        /// <summary>
        /// Returns null when there is no internet connection, when the returned id is not positive,
        /// when the fetched list is empty, or after an error has been shown.
        /// </summary>
        public async Task<InventoryVO> CreateInventory(int recordID, inventoryOpenType iot)
        {
            try
            {
                if (CommonFunctions.IsInternetConnected())
                {
                    // first create a new inventory
                    var retval = await _wsc.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetInventoryCreate(recordID, (int)iot));
                    // A non-zero ResultCode is turned into an exception so that the catch below
                    // shows ErrorMessage.
                    if (retval.ResultCode != 0) throw new Exception(retval.ErrorMessage);

                    var result = retval.ServiceMessage.Value;

                    if (result > 0)
                    {
                        // get inventory with id result
                        var list = await _wsc.ExecuteRequestForResult<InventoryList>(WebServiceRequest.GetInventory(result));
                        if (list.ResultCode != 0) throw new Exception(list.ErrorMessage);

                        // Returns the first inventory in the list; any further entries are
                        // ignored.
                        foreach (var item in list.ServiceMessage)
                        {
                            return item;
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
