/*
 * Opens task-related pages and creates tasks through the web service client, pushing pages onto
 * the navigation held by the interaction context. Creating a task takes two round trips: the
 * service first returns the new record's ID, and that ID is then used to fetch the full task.
 * Command strings stored on tasks are split into an entity key and an ID, the matching record is
 * fetched, and one detail page is pushed for each returned record. OpenTask and TaskCreate show
 * errors to the user themselves, while OpenTaskCommand lets service errors propagate as exceptions
 * to its caller.
 */
using System;
using System.Threading.Tasks;
using Infrastructure;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;
using elleDor.UX.Devices;
using elleDor.UX.Inventory;
using elleDor.UX.Projects;
using elleDor.UX.PPS;
using elleDor.UX.Tools.Products;
using elleDor.UX.Tools.Tasks;
using elleDor.UX.Sales;
using elleDor.UX.Purchase;
using elleDor.UX.Commissioning;
using elleDor.UX.Stock;
using elleDor.UX.Support;

namespace elleDor.Classes.Tools
{
    public class TaskFunctions
    {
        private readonly IWebServiceClient _wsc;
        private readonly IPageInteractionContext _context;
        /// <summary>
        /// Created in the constructor and used only to display the error messages caught in
        /// OpenTask and TaskCreate.
        /// </summary>
        private readonly CommonFunctions _comm;

        public TaskFunctions(IWebServiceClient webservice, IPageInteractionContext context)
        {
            _comm = new CommonFunctions();

            _wsc = webservice;
            _context = context;
        }

        /// <summary>
        /// Pushes the detail page for a task. A null task is ignored, and any exception from
        /// building or pushing the page is shown as an error message instead of being rethrown.
        /// </summary>
        public async Task OpenTask(TaskVO task)
        {
            try
            {
                if (task == null)
                {
                    return;
                }

                var taskDetail = new TaskBaseData(task);
                await _context.Navigation.PushAsync(taskDetail, true);
            }
            catch (Exception ex)
            {
                await _comm.ShowErrorMessage(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Creates a task on the server and returns it as loaded back from the server. It returns
        /// null when there is no connection, when no ID came back, or after an error was shown. The
        /// parameters default to an empty description, no entity and ID 0.
        /// </summary>
        public async Task<TaskVO> TaskCreate(string taskDesc = "", string entity = "", int entityDataID = 0)
        {
            try
            {
                // Without a connection no request is sent, and the method falls through to return
                // null without any message.
                if (CommonFunctions.IsInternetConnected())
                {
                    var result = await _wsc.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetNewTask(taskDesc, entity, entityDataID));

                    // The ID of the created record; 0 or less means nothing usable was created.
                    var RID = result.ServiceMessage.Value;

                    // An error only counts when no ID came back. With ResultCode 3 and RID 12 the
                    // task is still fetched, while ResultCode 3 and RID 0 throws; ResultCode 0
                    // with RID 0 returns null silently.
                    if (result.ResultCode != 0 && RID == 0)
                    {
                        throw new Exception(result.ErrorMessage);
                    }

                    if (RID > 0)
                    {
                        // Reloads the new task by its ID, so the caller gets the server's full
                        // record rather than only the values it sent.
                        var result2 = await _wsc.ExecuteRequestForResult<TasksList>(WebServiceRequest.GetTask(RID));

                        if (result2.ResultCode != 0)
                        {
                            throw new Exception(result2.ErrorMessage);
                        }

                        // Returns the first task of the list; an empty list falls through to
                        // return null.
                        foreach (TaskVO task in result2.ServiceMessage)
                        {
                            return task;
                        }

                    }

                }

                return null;
                
            }
            catch (Exception ex)
            {
                // Any failure, including the service errors thrown above, is shown to the user and
                // turned into a null result, so callers must check for null.
                await _comm.ShowErrorMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Expects a string in the form "Key;ID", such as "SalesOrders;42". The key picks which
        /// record type is fetched and which page is pushed. An empty command is ignored, and keys
        /// not listed below do nothing.
        /// </summary>
        public async Task OpenTaskCommand(string taskCommand)
        {
            if (taskCommand.IsNoE())
            {
                return;
            }

            // commands[0] is the entity key and commands[1] the record ID, which each case below
            // converts with CInt.
            var commands = taskCommand.Split(';');

            // Every case follows the same pattern: fetch by ID, throw the service error message on
            // a non-zero ResultCode, then push one page per returned record. Nothing here catches
            // those exceptions, so they reach the caller.
            switch(commands[0])
            {
                case ("Products"):
                    var result1 = await _wsc.ExecuteRequestForResult<ProductsList>(WebServiceRequest.GetProduct(commands[1].CInt()));

                    if (result1.ResultCode != 0)
                    {
                        throw new Exception(result1.ErrorMessage);
                    }

                    // If the service returns several records, each gets its own page pushed in
                    // turn; an empty list pushes nothing.
                    foreach (var product in result1.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new ProductPage(product), true);
                    }
                    break;
                case ("esbDevices"):
                    var result5 = await _wsc.ExecuteRequestForResult<Services.Results.Devices.DeviceList>(WebServiceRequest.GetDevice(commands[1].CInt()));

                    if (result5.ResultCode != 0)
                    {
                        throw new Exception(result5.ErrorMessage);
                    }

                    foreach (var device in result5.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new DevicePage(device), true);
                    }
                    break;

                case ("SupportCases"):
                    var result6 = await _wsc.ExecuteRequestForResult<Services.Results.Support.SupportCaseList>(WebServiceRequest.GetSupportCase(commands[1].CInt()));

                    if (result6.ResultCode != 0)
                    {
                        throw new Exception(result6.ErrorMessage);
                    }

                    foreach (var order in result6.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new SupportCasePage(order, false), true);
                    }
                    break;

                case ("PPSOrders"):
                    var result2 = await _wsc.ExecuteRequestForResult<Services.Results.PPS.PPSOrdersList>(WebServiceRequest.GetPPSOrder(commands[1].CInt()));

                    if (result2.ResultCode != 0)
                    {
                        throw new Exception(result2.ErrorMessage);
                    }

                    foreach (var order in result2.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new PPSOrderPage(order), true);
                    }
                    break;
                case ("StockSessions"):
                    var resultStockSession = await _wsc.ExecuteRequestForResult<Services.Results.Stock.StockSessionList>(WebServiceRequest.GetStockSession(commands[1].CInt()));

                    if (resultStockSession.ResultCode != 0)
                    {
                        throw new Exception(resultStockSession.ErrorMessage);
                    }

                    foreach (var session in resultStockSession.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new StockSessionPage(session), true);
                    }
                    break;
                case ("esbCommissioningOrders"):
                    var resultCommissioning = await _wsc.ExecuteRequestForResult<Services.Results.Commissioning.CommissionOrderList>(WebServiceRequest.GetCommissioningOrder(commands[1].CInt()));

                    if (resultCommissioning.ResultCode != 0)
                    {
                        throw new Exception(resultCommissioning.ErrorMessage);
                    }

                    foreach (var commission in resultCommissioning.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new CommissioningOrderPage(commission), true);
                    }
                    break;

                case ("Projects"):
                    var resultProjects = await _wsc.ExecuteRequestForResult<Services.Results.Projects.ProjectList>(WebServiceRequest.GetProject(commands[1].CInt()));

                    if (resultProjects.ResultCode != 0)
                    {
                        throw new Exception(resultProjects.ErrorMessage);
                    }

                    foreach (var project in resultProjects.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new ProjectPage(project, false), true);
                    }
                    break;

                case ("Inventories"):
                    var resultInv = await _wsc.ExecuteRequestForResult<Services.Results.Inventory.InventoryList>(WebServiceRequest.GetInventory(commands[1].CInt()));

                    if (resultInv.ResultCode != 0)
                    {
                        throw new Exception(resultInv.ErrorMessage);
                    }

                    foreach (var inv in resultInv.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new InventoryPage(inv), true);
                    }
                    break;
                case ("SalesOrders"):
                    var result3 = await _wsc.ExecuteRequestForResult<Services.Results.Sales.SalesOrdersList>(WebServiceRequest.GetSalesOrder(commands[1].CInt()));

                    if (result3.ResultCode != 0)
                    {
                        throw new Exception(result3.ErrorMessage);
                    }

                    foreach (var order in result3.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new SalesOrderPage(order), true);
                    }
                    break;
                case ("PurchaseOrders"):
                    var result4 = await _wsc.ExecuteRequestForResult<Services.Results.Purchase.PurchaseOrdersList>(WebServiceRequest.GetPurchaseOrder(commands[1].CInt()));

                    if (result4.ResultCode != 0)
                    {
                        throw new Exception(result4.ErrorMessage);
                    }

                    foreach (var order in result4.ServiceMessage)
                    {
                        await _context.Navigation.PushAsync(new PurchaseOrderPage(order), true);
                    }
                    break;
            }


        }
    }
}
