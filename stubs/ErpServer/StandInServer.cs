// Stand-in for the ERP server: the SOAP 1.1 endpoint. HTTP POST to http://127.0.0.1:<port>/ (any
// path) with SOAPAction "http://tempuri.org/<Operation>"; the body names the operation
// (gsGetServiceResponse, gsSetServiceRequest, gsGetServiceResponse2, gsLogInClientID) and carries
// the connection data, ServiceMethod and the ServiceParams fragment as escaped text. The reply's
// <OperationResult> holds the <ServiceResult> document as escaped text; a malformed request gets
// HTTP 500 with a SOAP Fault. Tests can use it in-process (HandleSoap, Execute) or over loopback.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ErpServer;

public sealed class StandInServer : IDisposable
{
    static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Tempuri = "http://tempuri.org/";
    static readonly string[] Operations = { "gsGetServiceResponse", "gsSetServiceRequest", "gsGetServiceResponse2", "gsLogInClientID" };

    HttpListener _listener;
    Thread _loop;
    int _outboxShown;

    /// <summary>Data/ next to this assembly (the .csproj copies Data/*.xml there).</summary>
    public static string DefaultDataFolder =>
        Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location) ?? AppContext.BaseDirectory, "Data");

    /// <summary>Loads a fresh copy of the data files: every instance starts from them.</summary>
    public StandInServer(string dataFolder = null)
    {
        DataFolder = Path.GetFullPath(dataFolder ?? DefaultDataFolder);
        Erp = new Erp(DataStore.Load(DataFolder));
    }

    public string DataFolder { get; }
    public Erp Erp { get; }
    /// <summary>The in-memory tables (for tests that look at what a request changed).</summary>
    public DataStore Data => Erp.Db;
    public int Port { get; private set; }
    public string Url => $"http://127.0.0.1:{Port}/";
    public bool IsRunning => _listener?.IsListening == true;

    /// <summary>One line per request: time, user, operation, ServiceMethod, ProcessType, result code (and print/mail jobs).</summary>
    public event Action<string> RequestLogged;

    /// <summary>Listens on 127.0.0.1 only; port 0 picks a free port (see <see cref="Port"/>).</summary>
    public void Start(int port = 0)
    {
        if (IsRunning) throw new InvalidOperationException($"The ERP stand-in already listens on {Url}.");
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        _listener = new HttpListener();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _loop = new Thread(Accept) { IsBackground = true, Name = "ERP stand-in" };
        _loop.Start();
    }

    public void Stop()
    {
        var l = _listener;
        _listener = null;
        if (l == null) return;
        try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
        _loop?.Join(2000);
    }

    public void Dispose() => Stop();

    void Accept()
    {
        var listener = _listener;
        while (listener != null && listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }                        // stopped
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        try
        {
            int status;
            string body;
            if (ctx.Request.HttpMethod != "POST")
                (status, body) = Fault("The ERP stand-in answers SOAP 1.1 POST requests only.");
            else
            {
                string text;
                using (var reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding ?? Encoding.UTF8))
                    text = reader.ReadToEnd();
                (status, body) = HandleSoap(text, ctx.Request.Headers["SOAPAction"]);
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.OutputStream.Close();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"ERP stand-in: {e.Message}");
            try { ctx.Response.Abort(); } catch { }
        }
    }

    /// <summary>Answers one SOAP envelope: (200, reply envelope) or (500, SOAP Fault).</summary>
    public (int Status, string Body) HandleSoap(string envelope, string soapAction = null)
    {
        XElement method;
        try
        {
            var root = XDocument.Parse(envelope ?? "").Root;
            if (root?.Name != SoapNs + "Envelope") return LogFault("The request is not a SOAP 1.1 envelope.");
            method = root.Element(SoapNs + "Body")?.Elements().FirstOrDefault();
        }
        catch (XmlException e) { return LogFault($"The request is not well-formed XML: {e.Message}"); }
        if (method == null) return LogFault("The SOAP body is empty.");
        var op = method.Name.LocalName;
        if (method.Name.Namespace != Tempuri || !Operations.Contains(op))
            return LogFault($"Unknown operation '{method.Name}' (expected {string.Join(", ", Operations)} in namespace {Tempuri}).");
        var action = soapAction?.Trim().Trim('"');
        if (!string.IsNullOrEmpty(action) && action != Tempuri.NamespaceName + op)
            return LogFault($"SOAPAction '{action}' does not match the operation '{op}'.");

        string F(string name) => (string)(method.Element(Tempuri + name) ?? method.Element(name));
        var serviceMethod = F("ServiceMethod");
        if (string.IsNullOrWhiteSpace(serviceMethod)) return LogFault($"{op}: <ServiceMethod> is missing.");
        XElement serviceParams;
        var paramsText = F("ServiceParams");
        try
        {
            serviceParams = string.IsNullOrWhiteSpace(paramsText) ? new XElement("ServiceParams") : XElement.Parse(paramsText);
        }
        catch (XmlException e) { return LogFault($"{op} {serviceMethod}: ServiceParams is not well-formed XML: {e.Message}"); }
        if (serviceParams.Name != "ServiceParams") return LogFault($"{op} {serviceMethod}: ServiceParams must be a <ServiceParams> element.");

        var call = new Call
        {
            SoapMethod = op, InstanceName = F("InstanceName") ?? "", DataBase = F("DataBase") ?? "", UserName = F("UserName") ?? "",
            Password = F("Password") ?? "", ClientID = F("ClientID") ?? "", ServiceMethod = serviceMethod.Trim(),
            BookingUser = F("BookingUser") ?? "", P = serviceParams,
        };
        var reply = Erp.Handle(call);
        Log($"{call} -> {reply.ResultCode}{(reply.ResultCode != 0 ? " " + reply.Error : "")}");
        var outbox = Data.Outbox;
        lock (outbox)
            for (; _outboxShown < outbox.Count; _outboxShown++) Log("    " + outbox[_outboxShown]);
        return (200, Envelope(new XElement(Tempuri + (op + "Response"),
            new XElement(Tempuri + (op + "Result"), reply.ToXml().ToString(SaveOptions.DisableFormatting)))));
    }

    /// <summary>
    /// In-process request without SOAP: returns the &lt;ServiceResult&gt; element. Parameters is
    /// the inside of ServiceParams (as WebServiceRequest's factories build it).
    /// </summary>
    public XElement Execute(string soapMethod, string serviceMethod, string parameters = "", string userName = "demouser",
                            string password = "<demo-password>", string dataBase = "wfUser_DEMO_ZM", string instanceName = "demo",
                            string bookingUser = "")
    {
        var call = new Call
        {
            SoapMethod = soapMethod, ServiceMethod = serviceMethod, UserName = userName, Password = password, DataBase = dataBase,
            InstanceName = instanceName, BookingUser = bookingUser, ClientID = "",
            P = XElement.Parse("<ServiceParams><RecordPageSize>50</RecordPageSize>" + parameters + "</ServiceParams>"),
        };
        var reply = Erp.Handle(call);
        Log($"{call} -> {reply.ResultCode}{(reply.ResultCode != 0 ? " " + reply.Error : "")}");
        return reply.ToXml();
    }

    (int, string) LogFault(string reason)
    {
        Log($"FAULT {reason}");
        return Fault(reason);
    }

    static (int, string) Fault(string reason) =>
        (500, Envelope(new XElement(SoapNs + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", reason))));

    static string Envelope(XElement content) =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        new XElement(SoapNs + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soap", SoapNs.NamespaceName),
            new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
            new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
            new XElement(SoapNs + "Body", content)).ToString(SaveOptions.DisableFormatting);

    void Log(string line) => RequestLogged?.Invoke($"{DateTime.Now:HH:mm:ss} {line}");
}
