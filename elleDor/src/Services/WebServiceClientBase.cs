/*
 * Produces a typed ServiceResult<T> from a web service call. The environment is refreshed and
 * applied to the request, a subclass's ExecuteRequest returns the raw text, and that text is
 * parsed only when it looks like XML. Subclasses supply just the transport, and the result is
 * shaped here. A reply that is not XML, or that fails to parse, becomes a result with ResultCode
 * -1000 instead of an exception.
 */
using elleDor.Interfaces;
using System;
using System.Threading.Tasks;

namespace elleDor.Services
{
	public abstract class WebServiceClientBase : IWebServiceClient
    {
        #region Properties
        private readonly IAppEnvironment _environment;
        #endregion

        public abstract Task<String> ExecuteRequest(WebServiceRequest webserviceRequest);

        protected WebServiceClientBase()
        {
            this._environment = new Common.AppEnvironment();
        }

        public Task RefreshEnvironment()
        {
            return _environment.Refresh();
        }

        public async Task<ServiceResult<T>> ExecuteRequestForResult<T>(WebServiceRequest request) where T : IResult, new()
        {
            try
            {
                // Refresh has to finish before BuildWithEnvironment so that the request is built
                // from current environment values.
                await RefreshEnvironment();

                request.BuildWithEnvironment(_environment);

                var resultText = await ExecuteRequest(request);

                var serviceResult = new ServiceResult<T>();

                // A reply is treated as XML only when its first non-whitespace character is '<',
                // e.g. "  <ServiceResult>…". Null, empty or plain-text replies go to the -1000
                // path below, with the raw text as the message.
                if(!String.IsNullOrEmpty(resultText) && resultText.TrimStart().StartsWith("<"))
                {
                    try
                    {
                        var content = System.Xml.Linq.XDocument.Parse(resultText);
                        var el = content.Element("ServiceResult");

                        serviceResult.Parse(el);

                        return serviceResult;
                    }
                    catch(Exception ex)
                    {
                        serviceResult.ResultCode = -1000;
                        serviceResult.ErrorMessage = ex.Message;
                        return serviceResult;
                    }
                }

                serviceResult.ResultCode = -1000;
                serviceResult.ErrorMessage = resultText;

                return serviceResult;
            }
            catch (Exception)
            {
                throw;
            }        
        }
    }
}
