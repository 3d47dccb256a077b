/*
 * Sends one request to the ERP server as a SOAP call and hands back a string for the caller to
 * parse. ExecuteRequest reads the app settings, builds an HttpClient with the configured timeout
 * and certificate handling, and wraps the connection settings and the request's fields in an
 * envelope. It posts the envelope and takes the text out of the reply. The caller gets either the
 * result element's text, a fault message or the raw body, and must tell these apart itself.
 * Network errors and timeouts are not caught here and reach the caller.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using elleDor.Classes.Tools;

namespace elleDor.Services
{
    /// <summary>
    /// The transport to the ERP server: each request is a SOAP 1.1 call of its SoapMethod on
    /// http(s)://ServerName:Port/, carrying the connection settings, and its result element holds
    /// the ServiceResult XML as text. A SOAP fault comes back as its message.
    /// </summary>
    public class WebServiceClientSoap : WebServiceClientBase
    {
        /// <summary>
        /// Soap qualifies the envelope and body, and Service qualifies the call, its parameters and
        /// the expected result element.
        /// </summary>
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://tempuri.org/";

        public override async Task<string> ExecuteRequest(WebServiceRequest webserviceRequest)
        {
            var settings = App.Current.Settings;
            // When IgnoreSelfSignedCertificates is set, the callback below accepts any server
            // certificate, whatever the validation errors. The client disposes this handler when
            // the using block ends.
            var handler = new HttpClientHandler();
            if (settings.IgnoreSelfSignedCertificates)
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;

            // A Timeout of 0 or less in the settings falls back to 30 seconds.
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(settings.Timeout > 0 ? settings.Timeout : 30) })
            {
                // The stored password goes through gsDecode before it is sent.
                var call = new XElement(Service + webserviceRequest.SoapMethod,
                    new XElement(Service + "InstanceName", settings.InstanceName),
                    new XElement(Service + "DataBase", settings.DataBase),
                    new XElement(Service + "UserName", settings.UserName),
                    new XElement(Service + "Password", StringFunctions.gsDecode(settings.Password)),
                    new XElement(Service + "ClientID", settings.ClientID),
                    new XElement(Service + "ServiceMethod", webserviceRequest.ServiceMethod),
                    new XElement(Service + "ServiceParams", webserviceRequest.ServiceParams),
                    new XElement(Service + "BookingUser", webserviceRequest.BookingUser));
                var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", call));

                var url = (settings.UseHTTP ? "http" : "https") + "://" + settings.ServerName + ":" + settings.Port + "/";
                var request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml")
                };
                // The header is the quoted service namespace followed directly by the method name.
                request.Headers.Add("SOAPAction", "\"" + Service.NamespaceName + webserviceRequest.SoapMethod + "\"");

                // The status code is not checked, so a fault reply sent with an error status still
                // reaches the parsing below.
                var response = await client.SendAsync(request);
                var text = await response.Content.ReadAsStringAsync();
                try
                {
                    var reply = XDocument.Parse(text);
                    var result = reply.Descendants(Service + webserviceRequest.SoapMethod + "Result").FirstOrDefault();
                    // The method name plus "Result" is looked up first, then an unqualified
                    // faultstring, and otherwise the whole body is returned.
                    return result?.Value ?? reply.Descendants("faultstring").FirstOrDefault()?.Value ?? text;
                }
                catch (XmlException)
                {
                    // A body that is not XML is returned unchanged.
                    return text;
                }
            }
        }
    }
}
