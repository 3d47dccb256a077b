/*
 * Wraps the employee time-tracking calls of the web service: creating a time entry for an entity,
 * starting and stopping time, a stopwatch call and deleting an entry. The entity name and ID given
 * to the second constructor are used only by InitEmployeeTime; the other methods take their target
 * as parameters. Start, stop, stopwatch and delete share one result pattern: they vibrate on
 * success, show the service error otherwise, and do not catch exceptions from the request.
 */
using System;
using System.Threading.Tasks;
using elleDor.Interfaces;
using elleDor.Services;
using elleDor.Services.Results;
using elleDor.Services.Results.Tools;
using elleDor.Services.VO.Tools;

namespace elleDor.Classes.Tools
{
    public class TimeFunctions
    {
        readonly bool _init;
        private readonly IWebServiceClient _wsc;
        private readonly string _entityName;
        private readonly int _entityDataID;

        public TimeFunctions(IWebServiceClient webservice)
        {
            _wsc = webservice;
            _init = true;
        }

        public TimeFunctions(IWebServiceClient webservice, string EntityName, int EntityDataID)
        {
            _wsc = webservice;
            _init = true;
            _entityName = EntityName;
            _entityDataID = EntityDataID;
        }

        /// <summary>
        /// Creates a new time entry for the stored entity and returns it as read back from the
        /// server. If any step fails, the locally built object is returned instead, so failure is
        /// signalled neither by an exception nor by null.
        /// </summary>
        public async Task<EmployeeTimeVO> InitEmployeeTime()
        {
            var emp = new EmployeeTimeVO { EntityName = this._entityName, EntityDataID = this._entityDataID };

            try
            {
                //BEGIN: Insert EmployeeTimeHead
                var initResult = await _wsc.ExecuteRequestForResult<IntegerResult>(WebServiceRequest.SetEmployeeTime(emp.EmployeeTimeID, emp.ToString(true)));

                // This insert is judged by a non-empty ErrorMessage rather than by ResultCode,
                // unlike the read that follows.
                if (!string.IsNullOrEmpty(initResult.ErrorMessage))
                {
                    throw new Exception(initResult.ErrorMessage);
                }

                // The ID returned by the insert replaces the local one and is used to read the
                // full record back.
                emp.EmployeeTimeID = initResult.ServiceMessage.Value;
                var infoResult = await _wsc.ExecuteRequestForResult<EmployeeTimesList>(WebServiceRequest.GetEmployeeTime(emp.EmployeeTimeID));

                if (infoResult.ResultCode != 0)
                {
                    throw new Exception(infoResult.ErrorMessage);
                }

                // Each returned record overwrites emp, so with several records the last one wins.
                // An empty list keeps the locally built object with the new ID.
                foreach (EmployeeTimeVO model in infoResult.ServiceMessage)
                {
                    emp = model;
                }

            }
            catch (Exception)
            {
                return emp;
            }
            return emp;
        }

        /// <summary>
        /// Starts or stops time on an entity depending on Start. The activity ID is sent only with
        /// a start; the stop request does not take it.
        /// </summary>
        public async Task SetEmployeeTime(string EntityName, string EntityDataID, bool Start, string selectedUser = "", string referenceEntityName = "", int referenceEntityDataID = 0, int activityID = 0)
        {
            if (!_init)
            {
                return;
            }

            var oComm = new CommonFunctions();

            ServiceResult<StringResult> wss;

            if (Start)
            {
                wss = await _wsc.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetEmployeeTimeStart(EntityName, EntityDataID, selectedUser, referenceEntityName, referenceEntityDataID, activityID));

            }
            else
            {
                wss = await _wsc.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetEmployeeTimeStop(EntityName, EntityDataID, selectedUser, referenceEntityName, referenceEntityDataID));
            }

            // A zero ResultCode gives feedback through Vibrate(0); any other code shows the
            // service's error text.
            if (wss.ResultCode == 0)
            {
                CommonFunctions.Vibrate(0);
            }
            else
            {
                await oComm.ShowErrorMessage(wss.ErrorMessage);
            }

        }

        public async Task SetEmployeeTimeStopWatch(int EmployeeTimeID, string EntityName = "", int EntityDataID = 0, string referenceEntityName = "", int referenceEntityDataID = 0)
        {
            if (!_init)
            {
                return;
            }

            var oComm = new CommonFunctions();

            var result = await _wsc.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetEmployeeTimeStopWatch(EmployeeTimeID, EntityName, EntityDataID, referenceEntityName, referenceEntityDataID));

            if (result.ResultCode == 0)
            {
                CommonFunctions.Vibrate(0);
            }
            else
            {
                await oComm.ShowErrorMessage(result.ErrorMessage);
            }

        }

        public async Task EmployeeTimeDelete(int EmployeeTimeID)
        {
            if (!_init)
            {
                return;
            }

            var oComm = new CommonFunctions();

            var result = await _wsc.ExecuteRequestForResult<StringResult>(WebServiceRequest.SetEmployeeTimeDelete(EmployeeTimeID));

            if (result.ResultCode == 0)
            {
                CommonFunctions.Vibrate(0);
            }
            else
            {
                await oComm.ShowErrorMessage(result.ErrorMessage);
            }

        }

    }
}
