// Stand-in for the ERP server: the generic GET. Every list and
// single-record read goes through GenericGet: Clause fields, ID elements, ReferenceEntity,
// AddClause tokens, SearchValue, the user's stored view filter and sort, paging, and RecordCount =
// all matches. GetDefs says per ServiceMethod which table it reads and what is special about it.
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ErpServer;

/// <summary>How one GET ServiceMethod reads its table.</summary>
public sealed class GetDef
{
    public string Table { get; init; }
    /// <summary>Sort view (sortTarget) and filter view (filterTarget) of the list, if it has them.</summary>
    public string View { get; init; }
    public string FilterView { get; init; }
    /// <summary>ID elements outside Clause: element → field (0 or empty = not given).</summary>
    public (string Param, string Field)[] Params { get; init; } = Array.Empty<(string, string)>();
    /// <summary>Clause field names that name another field in this table.</summary>
    public Dictionary<string, string> ClauseAliases { get; init; }
    /// <summary>Clause fields the special code below handles itself.</summary>
    public string[] Consumed { get; init; } = Array.Empty<string>();
    /// <summary>Rows computed from other tables instead of the table's own rows.</summary>
    public Func<Call, IEnumerable<XElement>> Source { get; init; }
    /// <summary>Extra condition from special request elements (SpecialClause, DataCombo …).</summary>
    public Func<Call, XElement, bool> Where { get; init; }
    /// <summary>Computed fields of the reply copy (stock sums, locks …).</summary>
    public Action<Call, XElement> Decorate { get; init; }
    /// <summary>More matches for a search value than the record's own fields (e.g. positions).</summary>
    public Func<Call, XElement, string, bool> SearchAlso { get; init; }
    /// <summary>Rows offered to an empty-row picker (GetEmptyRow=True).</summary>
    public bool EmptyRow { get; init; }
}

public sealed partial class Erp
{
    static readonly (string, string)[] None = Array.Empty<(string, string)>();

    Dictionary<string, GetDef> _getDefs;
    Dictionary<string, GetDef> GetDefs => _getDefs ??= new(StringComparer.OrdinalIgnoreCase)
    {
        ["Devices"] = new() { Table = "Devices", View = "Devices" },
        ["DeviceService"] = new() { Table = "DeviceService", Params = new[] { ("RecordID", "DeviceID") } },
        ["DeviceServiceTypes"] = new() { Table = "DeviceServiceTypes" },
        ["DeviceServiceProducts"] = new() { Table = "DeviceServiceProducts" },
        ["DeviceServiceIntervalDays"] = new() { Table = "DeviceServiceIntervalDays" },

        ["SupportCases"] = new() { Table = "SupportCases", View = "SupportCases", Params = new[] { ("CaseID", "CaseID") } },
        ["SupportCaseBookingsProcess"] = new() { Table = "SupportCaseBookingsProcess", Source = SupportCaseBookings },
        ["SupportCaseStates"] = new() { Table = "SupportCaseStates" },
        ["SupportDepartments"] = new() { Table = "SupportDepartments" },
        ["SupportDepartmentUsers"] = new() { Table = "SupportDepartmentUsers" },

        ["Projects"] = new() { Table = "Projects", View = "Projects" },
        ["ProjectActivities"] = new() { Table = "ProjectActivities", View = "ProjectActivities" },

        ["CommissioningOrders"] = new()
        {
            Table = "CommissioningOrders", View = "CommissioningOrders",
            Params = new[] { ("CommissioningOrderID", "CommissioningOrderID") },
            // Closed orders leave the warehouse lists; a read by ID still finds them.
            Where = (c, r) => c.I("CommissioningOrderID") > 0 || !r.B("IsClosed"),
            SearchAlso = (c, r, s) => CommissioningPositionHit(r.I("CommissioningOrderID"), s) != null,
        },
        ["CommissioningOrderPos"] = new() { Table = "CommissioningOrderPos", View = "CommissioningOrderPos" },
        ["QAOrders"] = new() { Table = "QAOrders", View = "QAOrders" },

        ["Inventories"] = new() { Table = "Inventories", View = "Inventories", Decorate = DecorateInventory },
        ["InventoryPos"] = new()
        {
            Table = "InventoryPos", View = "InventoryPos",
            Decorate = (c, r) => r.Set("SetCurrentSelected", SearchText(c).Length > 0),
        },

        ["StockSessions"] = new()
        {
            Table = "StockSessions", View = "StockSessions",
            Where = (c, r) => c.S("SpecialClause") != "GetUserDailySession" ||
                              (c.IsMe(r.S("UserInitials")) && r.T("EditDate").Date == DateTime.Today && !r.B("ReadOnly")),
        },
        ["StockSessionPos"] = new() { Table = "StockSessionPos", View = "StockSessionPos" },

        ["SalesOrders"] = new() { Table = "SalesOrders", View = "SalesOrders", Params = new[] { ("SalesOrderID", "OrderID") }, Decorate = (c, r) => DecorateOrder(c, r, Sales) },
        ["SalesOrderPos"] = new() { Table = "SalesOrderPos", View = "SalesOrderPos", Params = new[] { ("SalesOrderID", "OrderID") } },
        ["SalesOrderTypes"] = new() { Table = "SalesOrderTypes", Where = (c, r) => c.I("OrderType") == 0 || r.I("OrderType") != c.I("OrderType") },
        ["PurchaseOrders"] = new() { Table = "PurchaseOrders", View = "PurchaseOrders", Params = new[] { ("PurchaseOrderID", "OrderID") }, Decorate = (c, r) => DecorateOrder(c, r, Purchase) },
        ["PurchaseOrderPos"] = new() { Table = "PurchaseOrderPos", View = "PurchaseOrderPos", Params = new[] { ("PurchaseOrderID", "OrderID") } },
        ["PurchaseOrderTypes"] = new() { Table = "PurchaseOrderTypes", Where = (c, r) => c.I("OrderType") == 0 || r.I("OrderType") != c.I("OrderType") },

        ["PPSOrders"] = new() { Table = "PPSOrders", View = "PPSOrders", Params = new[] { ("PPSOrderID", "PPSOrderID") } },
        ["PPSOrderPos"] = new()
        {
            Table = "PPSOrderPos", View = "PPSOrderPos",
            // State1–5: the quantity that reached recorded, planned, released, started, finished. An order is
            // released whole when it is created; a booking starts and finishes its quantity at once.
            Decorate = (c, r) => r.Set("State1", r.D("PosQuantity")).Set("State2", r.D("PosQuantity")).Set("State3", r.D("PosQuantity")).Set("State4", r.D("State5")),
        },
        ["PPSOrderWorkPlans"] = new() { Table = "PPSOrderWorkPlans", View = "PPSOrderWorkPlans" },
        ["PPSOrderPositionProtocolBreakTypes"] = new() { Table = "PPSOrderPositionProtocolBreakTypes" },

        ["Warehouses"] = new() { Table = "Warehouses", View = "Warehouses", Where = WarehouseCombo, Decorate = DecorateWarehouse, EmptyRow = true },
        ["ProductUnits"] = new() { Table = "ProductUnits", Params = new[] { ("ProductID", "ProductID") } },
        ["DatabaseUsers"] = new() { Table = "DatabaseUsers", EmptyRow = true },
        ["Products"] = new() { Table = "Products", View = "Products", Decorate = DecorateProduct },
        ["ProductStock"] = new() { Table = "ProductStock", View = "ProductStocks", Params = new[] { ("ProductID", "ProductID"), ("VariantID", "VariantID") } },
        ["ProductStockSessionPos"] = new()
        {
            Table = "ProductStockSessionPos", View = "ProductStockSessionPos",
            ClauseAliases = new(StringComparer.OrdinalIgnoreCase) { ["SessionID"] = "StockSessionID" },
        },
        ["ProductSerialNumbers"] = new()
        {
            Table = "ProductSerialNumbers", View = "SerialNumbers",
            Where = (c, r) => c.S("IdentGroups").Trim().Length == 0 ||
                              Regex.Matches(c.S("IdentGroups"), @"\d+").Select(m => m.Value).Contains(r.S("IdentGroup")),
        },
        ["ProductCharges"] = new() { Table = "ProductCharges", View = "Charges" },
        ["ProductVariants"] = new()
        {
            Table = "ProductVariants", View = "Variants", Consumed = new[] { "WarehouseID" },
            Decorate = DecorateVariant,
            Where = (c, r) => Warehouse(c) == 0 || StockOf(r.I("ProductID"), r.I("VariantID"), Warehouse(c)) > 0,
        },

        ["Addresses"] = new() { Table = "Addresses", View = "Addresses" },
        ["AddressContacts"] = new() { Table = "AddressContacts" },
        ["Tasks"] = new() { Table = "Tasks", View = "Tasks" },

        ["EmployeeTime"] = new()
        {
            Table = "EmployeeTime", View = "EmployeeTimes",
            // From the menu (no entity, no ID) the list shows the caller's own times.
            Where = (c, r) => c.Clause.Count > 0 || r.I("EmployeeID") == c.MyEmployeeID,
        },
        ["Activities"] = new() { Table = "Activities" },
        ["WageTypes"] = new() { Table = "WageTypes" },
        ["MaterialBooking"] = new() { Table = "MaterialBooking", View = "MaterialBookings" },

        ["CheckLists"] = new() { Table = "CheckLists", Params = new[] { ("EntityName", "EntityName") }, Where = (c, r) => !r.B("IsTemplate") },
        ["CheckListSteps"] = new() { Table = "CheckListSteps" },
        ["CheckListStepPos"] = new() { Table = "CheckListStepPos" },

        ["EntityDocument"] = new() { Table = "EntityDocuments" },
        ["EntityDocuments"] = new()
        {
            Table = "EntityDocuments", View = "Documents", Consumed = new[] { "EntityName" },
            Where = (c, r) => c.Clause.FirstOrDefault(f => f.Name == "EntityName") is not { } f || SameEntity(r.S("EntityName"), f.Value),
            Decorate = (c, r) => r.Field("DocData")?.Remove(),
        },
        ["EntityPrint"] = new() { Table = "EntityPrint", Params = new[] { ("EntityName", "EntityName") } },
        ["EntityLabels"] = new() { Table = "EntityLabels", Params = new[] { ("EntityName", "EntityName") } },
    };

    // ---------------------------------------------------------------- the engine

    Reply GenericGet(Call c, GetDef def)
    {
        var t = Db[def.Table];
        IEnumerable<XElement> rows = def.Source?.Invoke(c) ?? t.Rows;
        bool single = false;

        // 1. Clause fields (a ReplaceClause=True request replaces them by its AddClause).
        if (!c.B("ReplaceClause"))
            foreach (var f in c.Clause)
            {
                if (def.Consumed.Contains(f.Name, StringComparer.OrdinalIgnoreCase)) continue;
                var name = def.ClauseAliases != null && def.ClauseAliases.TryGetValue(f.Name, out var a) ? a : f.Name;
                var field = t.FieldName(name);
                if (field == null) continue;                       // not a column of this table
                if (f.IgnoreZero && Val.Dec(f.Value) == 0) continue;
                if (field == t.Key && f.Operator == "equal") single = true;
                rows = rows.Where(r => ClauseMatch(r.S(field), f));
            }

        // 2. ID elements outside Clause.
        foreach (var (param, field) in def.Params)
        {
            var v = c.S(param).Trim();
            if (v.Length == 0 || v == "0" || !t.HasField(field)) continue;
            if (field == t.Key) single = true;
            rows = rows.Where(r => SameValue(r.S(field), v));
        }

        // 3. The list as a tab of another record.
        var refEntity = c.S("ReferenceEntity").Trim();
        if (refEntity.Length > 0 && c.Has("ReferenceEntityID") && RefFields.TryGetValue(refEntity, out var candidates)
            && candidates.FirstOrDefault(t.HasField) is { } refField)
        {
            var id = c.S("ReferenceEntityID").Trim();
            rows = rows.Where(r => SameValue(r.S(refField), id));
        }

        // 4. AddClause: the tokens the stand-in understands; other SQL is ignored.
        foreach (var rule in AddClauseRules(c, t, c.S("AddClause")))
            rows = rows.Where(rule);

        // 5. Special request elements.
        if (def.Where != null) rows = rows.Where(r => def.Where(c, r));

        // The reply works on copies with the computed fields filled in.
        var list = rows.Select(r => r.Copy()).ToList();
        if (def.Decorate != null) foreach (var r in list) def.Decorate(c, r);

        // 6. Search value (typed or scanned): any field, case-insensitive.
        var search = SearchText(c);
        if (search.Length > 0)
            list = list.Where(r => r.Elements().Any(e => !e.HasElements && e.Name.LocalName != "DocData" &&
                                                         e.Value.Contains(search, StringComparison.OrdinalIgnoreCase))
                                   || (def.SearchAlso?.Invoke(c, r, search) ?? false)).ToList();

        // 7. The user's stored filter of this view (lists only, not reads by ID).
        var me = c.User.S("UserName");
        var filterView = def.FilterView ?? def.View;
        var filter = filterView != null && Db.Filters.TryGetValue((me, filterView), out var fs) ? fs : "";
        if (filter.Length > 0 && !single)
            list = list.Where(r => FilterMatch(c, filterView, filter, r)).ToList();

        // 8. The user's stored sort of this view.
        var order = def.View != null && Db.Sorts.TryGetValue((me, def.View), out var os) ? os : "";
        if (order.Length > 0) list = Sort(list, t, order);

        // 9. Empty picker row, RecordCount = all matches, then the page.
        if (def.EmptyRow && c.B("GetEmptyRow"))
        {
            var empty = new XElement(t.Record);
            if (t.Key != null) empty.Add(new XElement(t.Key, "0"));
            empty.Add(t.Fields.Where(f => f != t.Key).Take(2).Select(f => new XElement(f, "")));
            list.Insert(0, empty);
        }
        int total = list.Count;
        if (c.Has("RecordPage"))
        {
            int size = c.I("RecordPageSize") > 0 ? c.I("RecordPageSize") : 50;
            int page = Math.Max(1, c.I("RecordPage"));
            list = list.Skip((page - 1) * size).Take(size).ToList();
        }

        int scanId = 0;
        if (c.ServiceMethod == "CommissioningOrders" && search.Length > 0 && total == 1)
            scanId = CommissioningPositionHit(list[0].I("CommissioningOrderID"), search)?.I("CommissioningOrderPosID") ?? 0;

        return Reply.List(new XElement(t.Container, list), total, filter, order, scanId);
    }

    static string SearchText(Call c) => c.S("SearchValue").Trim();

    static bool SameValue(string a, string b)
    {
        if (string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
        return Val.TryDec(a, out var x) && Val.TryDec(b, out var y) && x == y && !a.Contains(',') && !b.Contains(',');
    }

    static bool ClauseMatch(string value, ClauseField f)
    {
        if (f.Operator == "in")
        {
            // "1,2,3", "'A','B'" or SQL such as "ISNULL(5,-1),-1" (SupportCaseBookings): the literals.
            var items = f.DataType == "int"
                ? Regex.Matches(f.Value, @"-?\d+").Select(m => m.Value)
                : f.Value.Split(',').Select(s => s.Trim().Trim('\''));
            return items.Any(i => SameValue(value, i));
        }
        if (f.DataType == "int") return Val.Dec(value) == Val.Dec(f.Value);
        return SameValue(value, f.Value);
    }

    static readonly Dictionary<string, string[]> RefFields = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Addresses"] = new[] { "AddressID", "CustomerAddressID" },
        ["esbDevices"] = new[] { "DeviceID" },
        ["Devices"] = new[] { "DeviceID" },
        ["Projects"] = new[] { "ProjectID" },
        ["SupportCases"] = new[] { "SupportCaseID", "CaseID" },
    };

    /// <summary>The AddClause SQL fragments the stand-in honours.</summary>
    IEnumerable<Func<XElement, bool>> AddClauseRules(Call c, Table t, string sql)
    {
        if (string.IsNullOrWhiteSpace(sql)) yield break;
        Match m;
        if (sql.Contains("#NoVariants#", StringComparison.OrdinalIgnoreCase) && t.HasField("VariantID"))
            yield return r => r.I("VariantID") == 0;
        if (Regex.IsMatch(sql, @"IsStock\s*=\s*-1", RegexOptions.IgnoreCase) && t.HasField("IsStock"))
            yield return r => r.B("IsStock");
        if (Regex.IsMatch(sql, @"tdStockTargetStocks", RegexOptions.IgnoreCase) && t.Name is "Products" or "Warehouses")
            yield return r => Db["TargetStocks"].Rows.Any(x => x.I(t.Key) == r.I(t.Key));
        if ((m = Regex.Match(sql, @"\bw\.WarehouseType\s*=\s*(\d+)", RegexOptions.IgnoreCase)).Success && t.HasField("WarehouseType"))
        {
            var type = int.Parse(m.Groups[1].Value);
            yield return r => r.I("WarehouseType") == type;
        }
        if (Regex.IsMatch(sql, @"\bw\.InActive\s*=\s*0", RegexOptions.IgnoreCase) && t.HasField("InActive"))
            yield return r => !r.B("InActive");
        if (Regex.IsMatch(sql, @"\bwt\.UsePPSCommissioning\s*=\s*-1", RegexOptions.IgnoreCase) && t.HasField("UsePPSCommissioning"))
            yield return r => r.B("UsePPSCommissioning");
        if (Regex.IsMatch(sql, @"\bwtx\.WarehouseDevice\s*=\s*-1", RegexOptions.IgnoreCase) && t.HasField("WarehouseType"))
            yield return r => r.I("WarehouseType") == WarehouseTypeDevice;
        if ((m = Regex.Match(sql, @"\b(?:sm\.|x\.)ProductID\s*=\s*(\d+)", RegexOptions.IgnoreCase)).Success && t.Name == "Warehouses")
        {
            var product = int.Parse(m.Groups[1].Value);
            yield return r => StockOf(product, -1, r.I("WarehouseID")) > 0;
        }
        if (Regex.IsMatch(sql, @"0\s*=\s*\(SELECT ISNULL\(SUM\(WarehouseQuantity\)", RegexOptions.IgnoreCase) && t.Name == "Warehouses")
            yield return r => Db["ProductStock"].Rows.Where(s => s.I("WarehouseID") == r.I("WarehouseID")).Sum(s => s.D("Quantity")) == 0;
        if ((m = Regex.Match(sql, @"w\.WarehouseDesc\s+LIKE\s+'%(.*?)%'", RegexOptions.IgnoreCase)).Success)
        {
            var text = m.Groups[1].Value.Replace("''", "'");
            yield return r => r.S("WarehouseDesc").Contains(text, StringComparison.OrdinalIgnoreCase);
        }
        if (t.Name == "AddressContacts")
        {
            var ids = Regex.Matches(sql, @"AddressID\s*=\s*(\d+)", RegexOptions.IgnoreCase).Select(x => x.Groups[1].Value).ToList();
            if (ids.Count > 0) yield return r => ids.Contains(r.S("AddressID"));
        }
    }

    // ---------------------------------------------------------------- views: sort and filter

    /// <summary>Every view of the app (sortTarget/filterTarget): its table and its filter keys.</summary>
    static readonly Dictionary<string, (string Table, string[] Filters)> Views = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Addresses"] = ("Addresses", new[] { "AllAddresses", "Customers", "Suppliers", "Favorites" }),
        ["Products"] = ("Products", new[] { "AllProducts", "NoVariants", "StockProducts", "ResourceLists", "Favorites" }),
        ["ProductStocks"] = ("ProductStock", new[] { "AllStocks", "StandardWarehouses", "StockDevices" }),
        ["ProductStockSessionPos"] = ("ProductStockSessionPos", Array.Empty<string>()),
        ["Charges"] = ("ProductCharges", new[] { "AllCharges", "StockCharges", "Expired", "ExpiredStock" }),
        ["SerialNumbers"] = ("ProductSerialNumbers", new[] { "AllSerialNumbers", "StockSerialNumbers" }),
        ["Variants"] = ("ProductVariants", new[] { "AllVariants", "StockVariants" }),
        ["Warehouses"] = ("Warehouses", new[] { "AllWarehouses", "Warehouses", "WarehouseDevice", "WarehouseMedia" }),
        ["Tasks"] = ("Tasks", new[] { "AllTasks", "MyTasks", "MyAssignedTasks", "Overdue" }),
        ["Documents"] = ("EntityDocuments", Array.Empty<string>()),
        ["EmployeeTimes"] = ("EmployeeTime", new[] { "AllBookings", "ThisWeek", "LastWeek", "Last2Weeks", "Last3Weeks", "Last4Weeks", "ThisMonth", "LastMonth" }),
        ["MaterialBookings"] = ("MaterialBooking", new[] { "AllBookings", "OpenBookings", "BookedBookings" }),
        ["Devices"] = ("Devices", Array.Empty<string>()),
        ["SupportCases"] = ("SupportCases", new[] { "MyCases", "MyOpenCases", "AllCases", "OpenCases", "ClosedCases", "Radius10", "Radius30", "Radius50" }),
        ["Projects"] = ("Projects", new[] { "MyProjects", "MyOpenProjects", "AllProjects", "OpenProjects", "ClosedProjects", "Radius10", "Radius30", "Radius50" }),
        ["ProjectActivities"] = ("ProjectActivities", new[] { "MyActivities", "MyOpenActivities", "AllActivities", "OpenActivities", "ClosedActivities" }),
        ["SalesOrders"] = ("SalesOrders", new[] { "AllOrders", "OpenOrders", "Offers", "Orders", "Deliveries", "Invoices" }),
        ["PurchaseOrders"] = ("PurchaseOrders", new[] { "AllOrders", "OpenOrders", "Orders", "Deliveries", "Invoices" }),
        ["SalesOrderPos"] = ("SalesOrderPos", new[] { "AllPositions", "OpenPositions" }),
        ["PurchaseOrderPos"] = ("PurchaseOrderPos", new[] { "AllPositions", "OpenPositions" }),
        ["PPSOrders"] = ("PPSOrders", new[] { "AllOrders", "AllOpenOrders", "AllClosedOrders", "MyOrders", "PlanningHorizon" }),
        ["PPSOrderPos"] = ("PPSOrderPos", new[] { "AllPositions", "OnlyFirstLevel", "OpenPositions", "BookedPositions" }),
        ["PPSOrderWorkPlans"] = ("PPSOrderWorkPlans", Array.Empty<string>()),
        ["CommissioningOrders"] = ("CommissioningOrders", new[] { "MyCommissioningOrders", "SalesCommissioningOrders", "PurchaseCommissioningOrders", "PPSCommissioningOrders", "PPSCommissionCommissioningOrders", "StockCommissioningOrders", "AllCommissioningOrders" }),
        ["CommissioningOrderPos"] = ("CommissioningOrderPos", new[] { "AllPositions", "OpenPositions", "BookedPositions" }),
        ["QAOrders"] = ("QAOrders", new[] { "MyQAOrders", "SalesQAOrders", "PurchaseQAOrders", "PPSQAOrders", "StockQAOrders", "AllQAOrders" }),
        ["Inventories"] = ("Inventories", new[] { "MyOpenInventories", "MyInventories", "AllOpenInventories", "AllInventories" }),
        ["InventoryPos"] = ("InventoryPos", new[] { "AllPositions", "UncountPositions", "CountPositions" }),
        ["StockSessions"] = ("StockSessions", new[] { "MyStockSessions", "AllStockSessions" }),
        ["StockSessionPos"] = ("StockSessionPos", new[] { "AllPositions", "NewPositions", "BookedPositions", "ErrorPositions" }),
    };

    /// <summary>What each filter key means, on the reply copy of a record.</summary>
    bool FilterMatch(Call c, string view, string filter, XElement r)
    {
        DateTime today = DateTime.Today, monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), first = new(today.Year, today.Month, 1);
        bool Between(string field, DateTime from, DateTime to) => r.T(field) >= from && r.T(field) < to;
        bool Radius(string lat, string lng, double km)
        {
            if (!double.TryParse(c.S("Latitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var la) ||
                !double.TryParse(c.S("Longitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lo) || (la == 0 && lo == 0))
                return false;                                      // the device sent no position
            double rla = (double)r.D(lat), rlo = (double)r.D(lng);
            if (rla == 0 && rlo == 0) return false;
            double d2r = Math.PI / 180, dla = (rla - la) * d2r, dlo = (rlo - lo) * d2r;
            double h = Math.Sin(dla / 2) * Math.Sin(dla / 2) + Math.Cos(la * d2r) * Math.Cos(rla * d2r) * Math.Sin(dlo / 2) * Math.Sin(dlo / 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(h)) <= km;
        }
        return (view, filter) switch
        {
            ("Addresses", "Customers") => r.B("IsCustomer"),
            ("Addresses", "Suppliers") => r.B("IsSupplier"),
            (_, "Favorites") => r.B("IsFavorite"),
            ("Products", "NoVariants") => r.I("VariantID") == 0,
            ("Products", "StockProducts") => r.B("IsStock"),
            ("Products", "ResourceLists") => r.B("IsResourceList"),
            ("ProductStocks", "StandardWarehouses") => WarehouseTypeOf(r.I("WarehouseID")) != WarehouseTypeDevice,
            ("ProductStocks", "StockDevices") => WarehouseTypeOf(r.I("WarehouseID")) == WarehouseTypeDevice,
            ("Charges", "StockCharges") => r.D("Quantity") > 0,
            ("Charges", "Expired") => r.T("ExpirationDate") > DateTime.MinValue && r.T("ExpirationDate") < today,
            ("Charges", "ExpiredStock") => r.T("ExpirationDate") > DateTime.MinValue && r.T("ExpirationDate") < today && r.D("Quantity") > 0,
            ("SerialNumbers", "StockSerialNumbers") => r.I("WarehouseID") > 0,
            ("Variants", "StockVariants") => r.D("Quantity") > 0,
            ("Warehouses", "Warehouses") => r.I("WarehouseType") is 1 or 4 or 5,
            ("Warehouses", "WarehouseDevice") => r.I("WarehouseType") == WarehouseTypeDevice,
            ("Warehouses", "WarehouseMedia") => r.I("WarehouseType") == 3,
            ("Tasks", "MyTasks") => c.IsMe(r.S("UserName")),
            ("Tasks", "MyAssignedTasks") => c.IsMe(r.S("CreatorName")) && !c.IsMe(r.S("UserName")),
            ("Tasks", "Overdue") => r.T("TaskDueDate") > DateTime.MinValue && r.T("TaskDueDate").Date < today && r.I("TaskState") != 2,
            ("EmployeeTimes", "ThisWeek") => Between("Date", monday, monday.AddDays(7)),
            ("EmployeeTimes", "LastWeek") => Between("Date", monday.AddDays(-7), monday),
            ("EmployeeTimes", "Last2Weeks") => Between("Date", today.AddDays(-14), today.AddDays(1)),
            ("EmployeeTimes", "Last3Weeks") => Between("Date", today.AddDays(-21), today.AddDays(1)),
            ("EmployeeTimes", "Last4Weeks") => Between("Date", today.AddDays(-28), today.AddDays(1)),
            ("EmployeeTimes", "ThisMonth") => Between("Date", first, first.AddMonths(1)),
            ("EmployeeTimes", "LastMonth") => Between("Date", first.AddMonths(-1), first),
            ("MaterialBookings", "OpenBookings") => !r.B("Processed"),
            ("MaterialBookings", "BookedBookings") => r.B("Processed"),
            ("SupportCases", "MyCases") => c.IsMe(r.S("HandlingUser")),
            ("SupportCases", "MyOpenCases") => c.IsMe(r.S("HandlingUser")) && !r.B("IsCompleted"),
            ("SupportCases", "OpenCases") => !r.B("IsCompleted"),
            ("SupportCases", "ClosedCases") => r.B("IsCompleted"),
            ("SupportCases", "Radius10") => Radius("AddressMapLat", "AddressMapLng", 10),
            ("SupportCases", "Radius30") => Radius("AddressMapLat", "AddressMapLng", 30),
            ("SupportCases", "Radius50") => Radius("AddressMapLat", "AddressMapLng", 50),
            ("Projects", "MyProjects") => c.IsMe(r.S("ProjectManagerInitials")) || c.IsMe(r.S("ProjectManager")),
            ("Projects", "MyOpenProjects") => (c.IsMe(r.S("ProjectManagerInitials")) || c.IsMe(r.S("ProjectManager"))) && !r.B("IsCompleted"),
            ("Projects", "OpenProjects") => !r.B("IsCompleted"),
            ("Projects", "ClosedProjects") => r.B("IsCompleted"),
            ("Projects", "Radius10") => Radius("ProjectAddressMapLat", "ProjectAddressMapLng", 10),
            ("Projects", "Radius30") => Radius("ProjectAddressMapLat", "ProjectAddressMapLng", 30),
            ("Projects", "Radius50") => Radius("ProjectAddressMapLat", "ProjectAddressMapLng", 50),
            ("ProjectActivities", "MyActivities") => c.IsMe(r.S("UserName")) || c.IsMe(r.S("EmployeeName")),
            ("ProjectActivities", "MyOpenActivities") => (c.IsMe(r.S("UserName")) || c.IsMe(r.S("EmployeeName"))) && !r.B("Completed"),
            ("ProjectActivities", "OpenActivities") => !r.B("Completed"),
            ("ProjectActivities", "ClosedActivities") => r.B("Completed"),
            ("SalesOrders" or "PurchaseOrders", "OpenOrders") => !r.B("OrderCompleted"),
            ("SalesOrders" or "PurchaseOrders", "Offers" or "Orders" or "Deliveries" or "Invoices") =>
                Db[view == "SalesOrders" ? "SalesOrderTypes" : "PurchaseOrderTypes"].Where("OrderType", r.I("OrderType")).Any(x => x.S("FilterGroup") == filter),
            ("SalesOrderPos" or "PurchaseOrderPos", "OpenPositions") => !r.B("PosCompleted"),
            ("PPSOrders", "AllOpenOrders") => !r.B("IsClosed"),
            ("PPSOrders", "AllClosedOrders") => r.B("IsClosed"),
            ("PPSOrders", "MyOrders") => c.IsMe(r.S("CreationUser")) || c.IsMe(r.S("CreationUserName")),
            ("PPSOrders", "PlanningHorizon") => !r.B("IsClosed") && r.T("StartDate").Date <= today.AddDays(14),
            ("PPSOrderPos", "OnlyFirstLevel") => r.I("PosLevel") <= 1,
            ("PPSOrderPos", "OpenPositions") => !r.B("IsPosFinished"),
            ("PPSOrderPos", "BookedPositions") => r.D("PosQuantity") - r.D("QuantityOpen") > 0,
            ("CommissioningOrders", "MyCommissioningOrders") => c.IsMe(r.S("CommissionUserName")),
            ("CommissioningOrders", "SalesCommissioningOrders") => r.I("CommissioningType") == 0,
            ("CommissioningOrders", "PurchaseCommissioningOrders") => r.I("CommissioningType") == 1,
            ("CommissioningOrders", "PPSCommissioningOrders") => r.I("CommissioningType") is 2 or 4,
            ("CommissioningOrders", "PPSCommissionCommissioningOrders") => r.I("CommissioningType") is 6 or 7,
            ("CommissioningOrders", "StockCommissioningOrders") => r.I("CommissioningType") is 5 or 8,
            ("CommissioningOrderPos", "OpenPositions") => !r.B("Commissioned"),
            ("CommissioningOrderPos", "BookedPositions") => r.B("Commissioned"),
            ("QAOrders", "MyQAOrders") => c.IsMe(r.S("QAUser")),
            ("QAOrders", "SalesQAOrders") => r.I("CommissioningType") == 0,
            ("QAOrders", "PurchaseQAOrders") => r.I("CommissioningType") == 1,
            ("QAOrders", "PPSQAOrders") => r.I("CommissioningType") is 2 or 4 or 6,
            ("QAOrders", "StockQAOrders") => r.I("CommissioningType") is 5 or 8,
            ("Inventories", "MyOpenInventories") => c.IsMe(r.S("StartUser")) && !r.B("IsClosed"),
            ("Inventories", "MyInventories") => c.IsMe(r.S("StartUser")),
            ("Inventories", "AllOpenInventories") => !r.B("IsClosed"),
            ("InventoryPos", "UncountPositions") => !r.B("IsCounted"),
            ("InventoryPos", "CountPositions") => r.B("IsCounted"),
            ("StockSessions", "MyStockSessions") => c.IsMe(r.S("UserInitials")) || c.IsMe(r.S("UserName")),
            ("StockSessionPos", "NewPositions") => r.I("PosState") == 0,
            ("StockSessionPos", "BookedPositions") => r.I("PosState") == 1,
            ("StockSessionPos", "ErrorPositions") => r.I("PosState") == 2,
            _ => true,                                             // All… filters
        };
    }

    /// <summary>Field names the app's sort strings use for what the records call otherwise.</summary>
    static readonly Dictionary<string, string> SortAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["WarehouseQuantity"] = "Quantity",
        ["OrderPosIndex"] = "PosIndex",
        ["ProductGroupTree"] = "ProductGroupDesc",
        ["ProductGroupName"] = "ProductGroupDesc",
        ["CreationDate"] = "CommissionDate",                       // commissioning orders have no CreationDate
    };

    /// <summary>
    /// Parses an ORDER BY fragment ("CasePriority DESC, DueDate", "SUM(sw.WarehouseQuantity)",
    /// "COALESCE(WorkProcessNumber, ProductNumber)"): per term the candidate fields and DESC.
    /// A term none of whose fields the table has is an error.
    /// </summary>
    static List<(string[] Fields, bool Desc)> ParseSort(Table t, string order)
    {
        var terms = new List<(string[], bool)>();
        foreach (var raw in Regex.Split(order, @",(?![^(]*\))"))
        {
            var term = raw.Trim();
            if (term.Length == 0) continue;
            bool desc = Regex.IsMatch(term, @"\s+DESC$", RegexOptions.IgnoreCase);
            term = Regex.Replace(term, @"\s+(DESC|ASC)$", "", RegexOptions.IgnoreCase).Trim();
            var inner = Regex.Match(term, @"^\w+\((.*)\)$");
            var names = (inner.Success ? inner.Groups[1].Value : term).Split(',')
                .Select(n => n.Trim()).Select(n => n.Contains('.') ? n[(n.LastIndexOf('.') + 1)..] : n)
                .Select(n => t.FieldName(n) ?? (SortAliases.TryGetValue(n, out var a) ? t.FieldName(a) : null))
                .Where(n => n != null).ToArray();
            if (names.Length == 0) throw new ErpError($"Cannot sort {t.Name} by '{raw.Trim()}': no such field.");
            terms.Add((names, desc));
        }
        return terms;
    }

    static List<XElement> Sort(List<XElement> list, Table t, string order)
    {
        var terms = ParseSort(t, order);
        IOrderedEnumerable<XElement> sorted = null;
        foreach (var (fields, desc) in terms)
        {
            Func<XElement, string> key = r => fields.Select(r.S).FirstOrDefault(v => v.Length > 0) ?? "";
            sorted = sorted == null
                ? (desc ? list.OrderByDescending(key, ValueComparer) : list.OrderBy(key, ValueComparer))
                : (desc ? sorted.ThenByDescending(key, ValueComparer) : sorted.ThenBy(key, ValueComparer));
        }
        return sorted?.ToList() ?? list;
    }

    /// <summary>Numbers as numbers, ISO dates as dates, text case-insensitively.</summary>
    static readonly IComparer<string> ValueComparer = Comparer<string>.Create((a, b) =>
    {
        if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) &&
            decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return x.CompareTo(y);
        return string.Compare(a, b, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
    });

    Reply SaveViewSort(Call c)
    {
        var view = c.Need("ViewName").Trim();
        if (!Views.TryGetValue(view, out var v)) throw new ErpError($"Unknown view '{view}'.");
        var sort = c.S("SortString").Trim();
        if (sort.Length > 0) ParseSort(Db[v.Table], sort);       // refuses unknown fields
        var key = (c.User.S("UserName"), view);
        if (sort.Length == 0) Db.Sorts.Remove(key); else Db.Sorts[key] = sort;
        return Reply.Text(sort);
    }

    Reply SaveViewFilter(Call c)
    {
        var view = c.Need("ViewName").Trim();
        if (!Views.TryGetValue(view, out var v)) throw new ErpError($"Unknown view '{view}'.");
        var filter = c.S("FilterString").Trim();
        if (filter.Length > 0 && !v.Filters.Contains(filter, StringComparer.OrdinalIgnoreCase))
            throw new ErpError($"Unknown filter '{filter}' for view '{view}' (known: {string.Join(", ", v.Filters)}).");
        filter = v.Filters.FirstOrDefault(f => string.Equals(f, filter, StringComparison.OrdinalIgnoreCase)) ?? "";
        var key = (c.User.S("UserName"), view);
        if (filter.Length == 0) Db.Filters.Remove(key); else Db.Filters[key] = filter;
        return Reply.Text(filter);
    }
}
