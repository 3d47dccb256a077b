// Stand-in for the ERP server: one request as the app sends it (SOAP operation, connection data,
// ServiceMethod, the ServiceParams fragment) and the ServiceResult it gets back.
using System.Xml.Linq;

namespace ErpServer;

/// <summary>One Clause/Field of a GET: name (table prefix stripped), operator, value.</summary>
public sealed record ClauseField(string Name, string Operator, string Value, string DataType, bool IgnoreZero);

/// <summary>A parsed request plus the logged-in user.</summary>
public sealed class Call
{
    public string SoapMethod { get; init; }
    public string InstanceName { get; init; }
    public string DataBase { get; init; }
    public string UserName { get; init; }
    public string Password { get; init; }
    public string ClientID { get; init; }
    public string ServiceMethod { get; init; }
    public string BookingUser { get; init; }
    /// <summary>The &lt;ServiceParams&gt; element.</summary>
    public XElement P { get; init; }

    /// <summary>The stand-in's Logins row of the caller (set after the credentials were checked).</summary>
    public XElement User { get; set; }
    public DataStore Db { get; set; }

    public bool IsGet => SoapMethod is "gsGetServiceResponse" or "gsGetServiceResponse2";
    public string ProcessType => S("ProcessType");

    public bool Has(string name) => P.Element(name) != null;
    public string S(string name) => P.Element(name)?.Value ?? "";
    public int I(string name) => Val.Int(S(name));
    public decimal D(string name) => Val.Dec(S(name));
    public bool B(string name) => Val.Bool(S(name));

    /// <summary>A required element: missing → refusal naming it.</summary>
    public string Need(string name)
    {
        if (!Has(name)) throw new ErpError($"{ServiceMethod}/{ProcessType}: parameter <{name}> is missing.");
        return S(name);
    }

    /// <summary>&lt;ProcessData&gt; (a VO as one element per property).</summary>
    public XElement Data => P.Element("ProcessData") ?? new XElement("ProcessData");

    public List<ClauseField> Clause =>
        P.Elements("Clause").Elements("Field").Select(f =>
        {
            var name = (string)f.Element("Name") ?? "";
            var dot = name.LastIndexOf('.');
            return new ClauseField(dot >= 0 ? name[(dot + 1)..] : name,
                ((string)f.Element("Operator") ?? "equal").Trim().ToLowerInvariant(),
                (string)f.Element("Value") ?? "",
                ((string)f.Element("DataType") ?? "string").Trim().ToLowerInvariant(),
                Val.Bool((string)f.Element("IgnoreZeroValue")));
        }).Where(c => c.Name.Length > 0).ToList();

    // ---- who is calling ----
    public string MyInitials => User.S("Initials");
    public string MyName => User.S("FullName");
    public int MyEmployeeID => User.I("EmployeeID");

    /// <summary>True when a record's user field names the caller (login, initials or full name).</summary>
    public bool IsMe(string value) =>
        !string.IsNullOrWhiteSpace(value) &&
        new[] { User.S("UserName"), MyInitials, MyName }.Any(v => string.Equals(v, value.Trim(), StringComparison.OrdinalIgnoreCase));

    public override string ToString() => $"{UserName} {SoapMethod} {ServiceMethod} {ProcessType}".TrimEnd();
}

/// <summary>The &lt;ServiceResult&gt; document the app parses.</summary>
public sealed class Reply
{
    public int ResultCode { get; set; }
    public int RecordCount { get; set; }
    public string ReturnValue { get; set; } = "";
    public string Error { get; set; } = "";
    /// <summary>Content of &lt;ServiceMessage&gt;: elements and/or text.</summary>
    public List<object> Message { get; } = new();

    public static Reply Fail(string message) => new() { ResultCode = -1000, Error = message };

    /// <summary>StringResult/IntegerResult: only the value text in ServiceMessage.</summary>
    public static Reply Text(object value, object returnValue = null) => new Reply
    {
        ReturnValue = returnValue == null ? "" : Val.Format(returnValue),
    }.With(Val.Format(value));

    /// <summary>A list reply: container with records plus the view state.</summary>
    public static Reply List(XElement container, int total, string filterSet = "", string orderSet = "", int scanRecordId = 0)
    {
        var r = new Reply { RecordCount = total };
        r.Message.Add(container);
        r.Message.Add(new XElement("CurrentFilterSet", filterSet ?? ""));
        r.Message.Add(new XElement("CurrentOrderBySet", orderSet ?? ""));
        r.Message.Add(new XElement("CurrentScanRecordID", scanRecordId));
        return r;
    }

    Reply With(object content) { if (content is not string s || s.Length > 0) Message.Add(content); return this; }

    public XElement ToXml() => new("ServiceResult",
        new XElement("ResultCode", ResultCode),
        new XElement("RecordCount", RecordCount),
        new XElement("ReturnValue", ReturnValue ?? ""),
        new XElement("WarnMessage", Error ?? ""),
        new XElement("ErrorMessage", Error ?? ""),
        new XElement("ServiceMessage", Message.ToArray()));
}
