/*
 * Test double that answers every request with XML text read from a resource file instead of a
 * network call, leaving the parsing to the base class.
 */
using Infrastructure;
using elleDor.Interfaces;
using System;
using System.Threading.Tasks;

namespace elleDor.Services
{
    public class WebServiceClientMock : WebServiceClientBase, IWebServiceClient
    {
        public override Task<String> ExecuteRequest(WebServiceRequest webserviceRequest)
        {
            return Task.FromResult(LoadResource(webserviceRequest.ServiceMethod));
        }

        private string LoadResource(string serviceMethod)
        {
            var ass = System.Reflection.Assembly.GetExecutingAssembly();

            var names = ass.GetManifestResourceNames();

            // The resource name comes from the lowercased method, e.g. ServiceMethod "GetItem"
            // reads "find_getitem.xml".
            var text = ResourceHelper.ReadToEndResourceFile("find_" + serviceMethod.ToLower() + ".xml");

            return text;
        }
    }
}
