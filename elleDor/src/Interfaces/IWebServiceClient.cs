/*
 * Web service client contract. The constraint on T lets an implementation construct the result and
 * call Parse on it.
 */
using System.Threading.Tasks;
using elleDor.Services;

namespace elleDor.Interfaces
{
	public interface IWebServiceClient
	{
        Task RefreshEnvironment();
        Task<string> ExecuteRequest(WebServiceRequest webserviceRequest);
		Task<ServiceResult<T>> ExecuteRequestForResult<T>(WebServiceRequest request)
		   where T : IResult, new();
	}
}
