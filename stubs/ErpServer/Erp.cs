// Stand-in for the ERP server: the engine. It checks the caller against its own users, then hands
// the request to the GET engine (Query.cs) or to the SET handler named by
// ServiceMethod/ProcessType (the tables below; the handlers live in Handlers*.cs).
using System.Xml.Linq;

namespace ErpServer;

public sealed partial class Erp
{
    public DataStore Db { get; }

    readonly object _gate = new();
    readonly Dictionary<string, Func<Call, Reply>> _gets;
    readonly Dictionary<string, Func<Call, Reply>> _sets;
    readonly Dictionary<string, string> _clientIds = new(StringComparer.OrdinalIgnoreCase);

    public Erp(DataStore db)
    {
        Db = db;
        _gets = new(StringComparer.OrdinalIgnoreCase)
        {
            // GETs that are not a plain table read; every other GET goes through the generic
            // engine with the definition in GetDefs (Query.cs).
            ["DataService"] = GetDataCombo,
            ["CheckListTemplates"] = GetCheckListTemplates,
            ["ProductPlanning"] = GetProductPlanning,
        };
        _sets = new(StringComparer.OrdinalIgnoreCase)
        {
            ["DeviceProcess/MemoText"] = c => SetField(c, "Devices", c.I("RecordID"), "MemoText", c.S("MemoText")),
            ["DeviceProcess/SaveDeviceService"] = SaveDeviceService,

            ["SupportCaseProcess/SupportCaseProcess"] = SaveSupportCase,
            ["SupportCaseProcess/TakeOnMe"] = c => TakeOnMe(c, "SupportCases", "HandlingUser", "UserName"),
            ["SupportCaseProcess/MemoText"] = c => SetField(c, "SupportCases", c.I("RecordID"), "MemoText", c.S("MemoText")),
            ["SupportCaseBookingsProcess/SupportCaseBookingsProcess"] = SaveSupportCaseBookings,

            ["ProjectsProcess/TakeOnMe"] = c => TakeOnMe(c, "Projects", "ProjectManagerInitials", "ProjectManager"),
            ["ProjectsProcess/ActivityCompleted"] = ActivityCompleted,
            ["ProjectsProcess/CreateActivitySupportCase"] = CreateActivitySupportCase,

            ["CommissioningOrderProcess/CommissioningOrderCreate"] = CommissioningOrderCreate,
            ["CommissioningOrderProcess/CommissioningOrderClose"] = CommissioningOrderClose,
            ["CommissioningOrderProcess/CommissioningOrderPriority"] = c =>
                SetField(c, "CommissioningOrders", c.I("CommissioningOrderID"), "Priority", Priority(c)),
            ["CommissioningOrderProcess/OrderPosSave"] = CommissioningPosSave,
            ["CommissioningOrderProcess/OrderPosProcess"] = CommissioningPosProcess,
            ["CommissioningOrderProcess/OrderPosSplit"] = CommissioningPosSplit,
            ["CommissioningOrderProcess/OrderPrint"] = c => PrintJob(c, "CommissioningOrders", c.I("RecordID"), "Kommissionierauftrag"),
            ["CommissioningOrderProcess/ReferenceOrderPrint"] = c => PrintJob(c, "CommissioningOrders", c.I("RecordID"), "Referenzbeleg"),
            ["CommissioningOrderProcess/OrderMemoText"] = c => SetField(c, "CommissioningOrders", c.I("RecordID"), "MemoText", c.S("MemoText")),

            ["Inventories/InventoryCreate"] = InventoryCreate,
            ["Inventories/InventoryCancel"] = InventoryCancel,
            ["Inventories/InventoryClose"] = InventoryClose,
            ["Inventories/InventoryAddProduct"] = InventoryAddProduct,
            ["Inventories/InventorySetOption"] = InventorySetOption,
            ["InventoryPos/InventoryPosProcess"] = InventoryPosCount,

            ["StockSessions/StockSessionCreate"] = StockSessionCreate,
            ["StockSessions/StockSessionSave"] = StockSessionBook,
            ["StockSessions/StockSessionDelete"] = StockSessionDelete,
            ["StockSessionPos/StockSessionPosSave"] = StockSessionPosSave,
            ["StockSessionPos/StockSessionPosDelete"] = StockSessionPosDelete,

            ["SalesOrderProcess/SalesOrderSave"] = c => OrderSave(c, Sales),
            ["SalesOrderProcess/SalesOrderProcess"] = c => OrderProcess(c, Sales),
            ["SalesOrderProcess/SalesOrderTransform"] = c => OrderTransform(c, Sales),
            ["SalesOrderProcess/ReleaseLocks"] = c => OrderReleaseLocks(c, Sales),
            ["SalesOrderPosProcess/SalesOrderPosConfirm"] = c => OrderPosConfirm(c, Sales),
            ["PurchaseOrderProcess/PurchaseOrderSave"] = c => OrderSave(c, Purchase),
            ["PurchaseOrderProcess/PurchaseOrderProcess"] = c => OrderProcess(c, Purchase),
            ["PurchaseOrderProcess/PurchaseOrderTransform"] = c => OrderTransform(c, Purchase),
            ["PurchaseOrderProcess/ReleaseLocks"] = c => OrderReleaseLocks(c, Purchase),
            ["PurchaseOrderPosProcess/PurchaseOrderPosConfirm"] = c => OrderPosConfirm(c, Purchase),

            ["PPSOrderProcess/PPSOrderCreate"] = PPSOrderCreate,
            ["PPSOrderProcess/PPSOrderState"] = PPSOrderState,
            ["PPSOrderProcess/PPSOrderBlock"] = PPSOrderBlock,
            ["PPSOrderProcess/PPSOrderPriority"] = c => SetField(c, "PPSOrders", c.I("RecordID"), "esbPriority", Priority(c)),
            ["PPSOrderProcess/PPSOrderCommission"] = PPSOrderCommission,
            ["PPSOrderProcess/PPSOrderCommissionCleanUp"] = PPSOrderCommissionCleanUp,
            ["PPSOrderPosProcess/PPSOrderPosConfirm"] = PPSOrderPosConfirm,
            ["PPSOrderPosProcess/PPSOrderPosLock"] = PPSOrderPosLock,
            ["PPSOrderPosProcess/PPSOrderPosProtocol"] = PPSOrderPosProtocol,

            ["DataService/MemoText"] = c => SetEntityText(c, "MemoText"),
            ["DataService/HeaderText"] = c => SetEntityText(c, "HeaderText"),
            ["DataService/FooterText"] = c => SetEntityText(c, "FooterText"),
            ["DataService/SaveViewSort"] = SaveViewSort,
            ["DataService/SaveViewFilter"] = SaveViewFilter,

            ["SaveEntityDocument/SaveEntityDocument"] = SaveEntityDocument,
            ["EntityPrint/EntityPrint"] = EntityPrint,
            ["EntityLabelPrint/PrintEntityLabel"] = EntityLabelPrint,

            ["EmployeeTime/EmployeeTimeStart"] = EmployeeTimeStart,
            ["EmployeeTime/EmployeeTimeStop"] = EmployeeTimeStop,
            ["EmployeeTime/EmployeeTimeStopWatch"] = EmployeeTimeStopWatch,
            ["EmployeeTime/SaveEmployeeTime"] = SaveEmployeeTime,
            ["EmployeeTime/EmployeeTimeDelete"] = EmployeeTimeDelete,

            ["MaterialBooking/MaterialBookingSave"] = MaterialBookingSave,
            ["MaterialBooking/MaterialBookingDelete"] = MaterialBookingDelete,

            ["ProductSerialNumbers/ProductSerialNumbers"] = SaveSerialNumbers,
            ["ProductCharges/ProductCharge"] = SaveCharge,

            ["CheckListTemplates/"] = CheckListFromTemplate,
            ["CheckLists/CheckListDelete"] = CheckListDelete,
            ["CheckLists/CheckListClose"] = CheckListClose,
            ["CheckListStepPos/CheckListStepPos"] = CheckListStepPosValue,

            ["Tasks/SaveTask"] = SaveTask,
            ["Tasks/NewTask"] = NewTask,
        };
    }

    /// <summary>Answers one request; a refusal or a fault of the stand-in becomes ResultCode -1000.</summary>
    public Reply Handle(Call c)
    {
        lock (_gate)
        {
            try
            {
                c.Db = Db;
                c.User = Authenticate(c);
                return c.SoapMethod switch
                {
                    "gsGetServiceResponse2" => CheckConnection(c),
                    "gsLogInClientID" => Reply.Text(ClientIdOf(c)),
                    "gsGetServiceResponse" => Get(c),
                    "gsSetServiceRequest" => Set(c),
                    _ => throw new ErpError($"Unknown SOAP operation '{c.SoapMethod}'."),
                };
            }
            catch (ErpError e)
            {
                return Reply.Fail(e.Message);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"ERP stand-in: {c} failed: {e}");
                return Reply.Fail($"ERP stand-in internal error in {c.ServiceMethod}/{c.ProcessType}: {e.Message}");
            }
        }
    }

    Reply Get(Call c)
    {
        if (_gets.TryGetValue(c.ServiceMethod, out var special)) return special(c);
        if (GetDefs.TryGetValue(c.ServiceMethod, out var def)) return GenericGet(c, def);
        throw new ErpError($"Unknown ServiceMethod '{c.ServiceMethod}' (GET).");
    }

    Reply Set(Call c)
    {
        if (_sets.TryGetValue($"{c.ServiceMethod}/{c.ProcessType}", out var handler)) return handler(c);
        if (_sets.Keys.Any(k => k.StartsWith(c.ServiceMethod + "/", StringComparison.OrdinalIgnoreCase)))
            throw new ErpError($"Unknown ProcessType '{c.ProcessType}' for ServiceMethod '{c.ServiceMethod}'.");
        throw new ErpError($"Unknown ServiceMethod '{c.ServiceMethod}' (SET).");
    }

    // ---------------------------------------------------------------- users and connection

    XElement Authenticate(Call c)
    {
        var logins = Db["Logins"].Rows;
        static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        if (!logins.Any(l => Eq(l.S("InstanceName"), c.InstanceName)))
            throw new ErpError($"Unknown instance '{c.InstanceName}'.");
        if (!logins.Any(l => Eq(l.S("InstanceName"), c.InstanceName) && Eq(l.S("DataBase"), c.DataBase)))
            throw new ErpError($"Unknown database '{c.DataBase}' on instance '{c.InstanceName}'.");
        var user = logins.FirstOrDefault(l => Eq(l.S("InstanceName"), c.InstanceName) && Eq(l.S("DataBase"), c.DataBase) && Eq(l.S("UserName"), c.UserName))
                   ?? throw new ErpError($"Unknown user '{c.UserName}' on database '{c.DataBase}'.");
        if (user.S("Password") != (c.Password ?? ""))
            throw new ErpError($"Wrong password for user '{c.UserName}'.");
        if (user.B("InActive"))
            throw new ErpError($"User '{c.UserName}' is locked.");
        return user;
    }

    /// <summary>One client ID per user and device, handed out in order (CL-0001, CL-0002 …).</summary>
    string ClientIdOf(Call c)
    {
        var key = $"{c.DataBase}|{c.User.S("UserName")}|{c.S("DeviceSerial")}";
        if (!_clientIds.TryGetValue(key, out var id))
            _clientIds[key] = id = $"CL-{_clientIds.Count + 1:0000}-{c.User.S("Initials")}";
        return id;
    }

    /// <summary>
    /// The Settings record. Editions and AddInModules are licences: the stand-in refuses every
    /// licence, so both are always empty, whatever the data says.
    /// </summary>
    Reply CheckConnection(Call c)
    {
        var terminalUsers = Db["Employees"].Rows
            .Where(e => e.B("IsTerminalUser") && string.Equals(e.S("DataBase"), c.DataBase, StringComparison.OrdinalIgnoreCase))
            .Select(e => $"{e.S("EmployeeName")}#-#{e.S("EmployeeID")}");
        var permissions = c.User.S("Permissions").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.OrdinalIgnoreCase).Select(p => $"{p}#=#-1");
        var bg = c.User.S("BackgroundImage");
        var setting = new XElement("Setting",
            new XElement("BackgroundImage", bg.Length == 0 ? "--NOLOAD--" : bg),
            new XElement("TerminalUsers", string.Join(";", terminalUsers)),
            new XElement("Editions", ""),
            new XElement("AddInModules", ""),
            new XElement("Permissions", string.Join(";", permissions)),
            new XElement("ClientID", ClientIdOf(c)));
        return Reply.List(new XElement("Settings", setting), 1);
    }
}
