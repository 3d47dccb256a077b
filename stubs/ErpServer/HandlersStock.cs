// Stand-in for the ERP server: stock. One booking routine moves a quantity of a product (variant,
// charges, serial numbers) out of a source and/or into a target warehouse, updates the stock rows
// (ProductStock), charge rows and serial numbers and writes a movement row
// (ProductStockSessionPos). Stock sessions, inventories, material bookings, commissioning and PPS
// all book through it. Also here: products, warehouses, serial numbers and charges.
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ErpServer;

/// <summary>One stock movement: Source only = out, Target only = in, both = transfer.</summary>
public sealed class Movement
{
    public int ProductID, VariantID, Source, Target, SessionID;
    public decimal Quantity;
    public List<(int ChargeID, decimal Quantity)> Charges { get; } = new();
    public List<int> Serials { get; } = new();
    public string RefEntity = "", RefInfo = "";
    /// <summary>Inventory correction: no stock, charge or serial checks.</summary>
    public bool Correction;
}

public sealed partial class Erp
{
    const int WarehouseTypeDevice = 2;

    XElement ProductRow(int productId) =>
        Db["Products"].Rows.FirstOrDefault(r => r.I("ProductID") == productId && r.I("VariantID") == 0)
        ?? throw new ErpError($"Product {productId} not found.");

    int WarehouseTypeOf(int warehouseId) => Db["Warehouses"].Find(warehouseId)?.I("WarehouseType") ?? 0;
    string WarehouseDesc(int warehouseId) => warehouseId <= 0 ? "" : Db["Warehouses"].Find(warehouseId)?.S("WarehouseDesc") ?? "";

    /// <summary>The warehouse of a request: Clause WarehouseID, else the WarehouseID element.</summary>
    static int Warehouse(Call c) =>
        c.Clause.FirstOrDefault(f => f.Name.Equals("WarehouseID", StringComparison.OrdinalIgnoreCase)) is { } f ? Val.Int(f.Value) : c.I("WarehouseID");

    /// <summary>Stock of a product; variant -1 = all variants, warehouse 0 = all warehouses.</summary>
    decimal StockOf(int productId, int variantId, int warehouseId) =>
        Db["ProductStock"].Rows.Where(r => r.I("ProductID") == productId && (variantId < 0 || r.I("VariantID") == variantId)
                                           && (warehouseId <= 0 || r.I("WarehouseID") == warehouseId)).Sum(r => r.D("Quantity"));

    /// <summary>Stock units in one unit of a product (its Factor); 1 for a unit the product does not list.</summary>
    decimal UnitFactor(int productId, string unit) =>
        Db["ProductUnits"].Where("ProductID", productId).FirstOrDefault(u => string.Equals(u.S("UnitName"), unit.Trim(), StringComparison.OrdinalIgnoreCase))
            is { } row && row.D("Factor") > 0 ? row.D("Factor") : 1;

    /// <summary>Where a product is normally taken from / put to.</summary>
    int DefaultWarehouse(XElement product) => product.I("DefaultWarehouseID") > 0 ? product.I("DefaultWarehouseID") : 1;

    /// <summary>Where to take a product from for another warehouse: the warehouse holding most of it (else the main warehouse 1).</summary>
    int SourceFor(int productId, int variantId, int notWarehouse)
    {
        var best = Db["ProductStock"].Rows.Where(s => s.I("ProductID") == productId && s.I("VariantID") == variantId && s.I("WarehouseID") != notWarehouse
                                                      && s.D("Quantity") > 0 && Db["Warehouses"].Find(s.I("WarehouseID")) is { } w && !w.B("Blocked") && !w.B("InActive"))
            .OrderByDescending(s => s.D("Quantity")).FirstOrDefault();
        return best?.I("WarehouseID") ?? (notWarehouse == 1 ? DefaultWarehouse(ProductRow(productId)) : 1);
    }

    XElement UsableWarehouse(int id)
    {
        var w = Db["Warehouses"].Find(id) ?? throw new ErpError($"Warehouse {id} not found.");
        if (w.B("InActive") || w.B("Blocked")) throw new ErpError($"Warehouse {w.S("WarehouseDesc")} is blocked.");
        return w;
    }

    XElement StockRow(int productId, int variantId, int warehouseId)
    {
        var t = Db["ProductStock"];
        var row = t.Rows.FirstOrDefault(r => r.I("ProductID") == productId && r.I("VariantID") == variantId && r.I("WarehouseID") == warehouseId);
        if (row != null) return row;
        var product = ProductRow(productId);
        var unit = product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit");
        return t.Insert(t.NewRow().Set("ProductID", productId).Set("VariantID", variantId).Set("WarehouseID", warehouseId)
            .Set("Quantity", 0).Set("BaseDecimals", product.I("BaseDecimals")).Set("WarehouseDesc", WarehouseDesc(warehouseId))
            .Set("VariantDesc", variantId > 0 ? Db["ProductVariants"].Find(variantId)?.S("VariantDesc") ?? "" : "")
            .Set("WarehouseUnit", unit).Set("UnitDesc", unit));
    }

    XElement ChargeRow(int chargeId, int warehouseId, bool create)
    {
        var t = Db["ProductCharges"];
        var row = t.Rows.FirstOrDefault(r => r.I("ChargeID") == chargeId && r.I("WarehouseID") == warehouseId);
        if (row != null || !create) return row;
        var any = t.Rows.First(r => r.I("ChargeID") == chargeId);
        if (any.I("WarehouseID") == 0 && any.D("Quantity") == 0)
            return any.Set("WarehouseID", warehouseId).Set("WarehouseDesc", WarehouseDesc(warehouseId));
        return t.Insert(any.Copy().Set("ChargePosID", 0).Set("WarehouseID", warehouseId).Set("WarehouseDesc", WarehouseDesc(warehouseId)).Set("Quantity", 0));
    }

    static List<(int, decimal)> CheckedCharges(XElement data) =>
        data.Element("Charges")?.Elements("Charge").Where(ch => Val.Bool(ch.S("IsChecked")))
            .Select(ch => (ch.I("ChargeID"), ch.D("Quantity"))).ToList() ?? new();

    static List<int> CheckedSerials(XElement data) =>
        data.Element("SerialNumbers")?.Elements("SerialNumber").Where(s => Val.Bool(s.S("IsChecked")))
            .Select(s => s.I("SerialID")).ToList() ?? new();

    /// <summary>
    /// Books a movement (or only checks it when <paramref name="dryRun"/>). Refuses with the reason
    /// when the product, warehouses, stock, charges or serial numbers don't fit. Returns the movement row.
    /// </summary>
    XElement Book(Call c, Movement m, bool dryRun = false)
    {
        var product = ProductRow(m.ProductID);
        var pn = $"{product.S("ProductNumber")} {product.S("Matchcode")}".Trim();
        if (!product.B("IsStock")) throw new ErpError($"{pn} is not a stock product.");
        if (m.Quantity <= 0) throw new ErpError($"The quantity of {pn} must be greater than 0.");
        if (m.Source <= 0 && m.Target <= 0) throw new ErpError($"No warehouse is given for {pn}.");
        if (m.Source > 0 && m.Source == m.Target) throw new ErpError($"Source and target warehouse of {pn} are the same.");
        var src = m.Source > 0 ? UsableWarehouse(m.Source) : null;
        var dst = m.Target > 0 ? UsableWarehouse(m.Target) : null;
        if (m.VariantID > 0 && Db["ProductVariants"].Find(m.VariantID)?.I("ProductID") != m.ProductID)
            throw new ErpError($"Variant {m.VariantID} does not belong to {pn}.");
        if (product.B("HasVariants") && m.VariantID == 0) throw new ErpError($"Choose a variant of {pn}.");
        var unit = product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit");
        if (!m.Correction)
        {
            if (src != null && !src.B("AllowNegative"))
            {
                var have = StockOf(m.ProductID, m.VariantID, m.Source);
                if (have < m.Quantity)
                    throw new ErpError($"Not enough stock of {pn} in {src.S("WarehouseDesc")}: {Val.Str(have)} {unit} available, {Val.Str(m.Quantity)} needed.");
            }
            if (product.B("HasCharges"))
            {
                if (m.Charges.Count == 0) throw new ErpError($"{pn} is managed by charge: select the charges.");
                var sum = m.Charges.Sum(x => x.Quantity);
                if (sum != m.Quantity) throw new ErpError($"The charges of {pn} add up to {Val.Str(sum)}, not {Val.Str(m.Quantity)}.");
                foreach (var (id, q) in m.Charges)
                {
                    var any = Db["ProductCharges"].Rows.FirstOrDefault(r => r.I("ChargeID") == id && r.I("ProductID") == m.ProductID)
                              ?? throw new ErpError($"Charge {id} does not belong to {pn}.");
                    if (src != null && (ChargeRow(id, m.Source, false)?.D("Quantity") ?? 0) < q)
                        throw new ErpError($"Charge {any.S("ChargeNumber")} has only {Val.Str(ChargeRow(id, m.Source, false)?.D("Quantity") ?? 0)} {unit} in {src.S("WarehouseDesc")}.");
                }
            }
            if (product.B("HasSerialNumbers"))
            {
                if (m.Serials.Count != m.Quantity)
                    throw new ErpError($"{pn} needs {Val.Str(m.Quantity)} serial numbers, {m.Serials.Count} selected.");
                foreach (var id in m.Serials)
                {
                    var s = Db["ProductSerialNumbers"].Find(id);
                    if (s == null || s.I("ProductID") != m.ProductID) throw new ErpError($"Serial number {id} does not belong to {pn}.");
                    if (src != null && s.I("WarehouseID") != m.Source)
                        throw new ErpError($"Serial number {s.S("SerialNumber")} is not in {src.S("WarehouseDesc")}.");
                    if (src == null && s.I("WarehouseID") > 0)
                        throw new ErpError($"Serial number {s.S("SerialNumber")} is already in stock ({s.S("WarehouseDesc")}).");
                }
            }
        }
        if (dryRun) return null;

        if (src != null) { var r = StockRow(m.ProductID, m.VariantID, m.Source); r.Set("Quantity", r.D("Quantity") - m.Quantity); }
        if (dst != null) { var r = StockRow(m.ProductID, m.VariantID, m.Target); r.Set("Quantity", r.D("Quantity") + m.Quantity); }
        if (product.B("HasCharges"))
            foreach (var (id, q) in m.Charges)
            {
                if (src != null) { var r = ChargeRow(id, m.Source, false); r?.Set("Quantity", r.D("Quantity") - q).Set("MovementDate", DateTime.Now); }
                if (dst != null) { var r = ChargeRow(id, m.Target, true); r.Set("Quantity", r.D("Quantity") + q).Set("MovementDate", DateTime.Now); }
            }
        if (product.B("HasSerialNumbers"))
            foreach (var id in m.Serials)
                Db["ProductSerialNumbers"].Find(id)?.Set("WarehouseID", Math.Max(0, m.Target)).Set("WarehouseDesc", WarehouseDesc(m.Target));

        var moves = Db["ProductStockSessionPos"];
        return moves.Insert(moves.NewRow()
            .Set("StockSessionID", m.SessionID).Set("ProductID", m.ProductID).Set("PosState", 1).Set("BaseDecimals", product.I("BaseDecimals"))
            .Set("SourceWarehouseID", Math.Max(0, m.Source)).Set("TargetWarehouseID", Math.Max(0, m.Target)).Set("Quantity", m.Quantity)
            .Set("Price", product.D("PriceUnit")).Set("ProductNumber", product.S("ProductNumber")).Set("MatchCode", product.S("Matchcode"))
            .Set("Name1", product.S("Name1")).Set("Name2", product.S("Name2")).Set("Unit", unit).Set("UserName", c.MyName)
            .Set("SourceWarehouseDesc", WarehouseDesc(m.Source)).Set("TargetWarehouseDesc", WarehouseDesc(m.Target))
            .Set("ReferenceEntity", m.RefEntity).Set("ReferenceInfo", m.RefInfo)
            .Set("ProductInfo", m.VariantID > 0 ? Db["ProductVariants"].Find(m.VariantID)?.S("VariantDesc") ?? "" : "")
            .Set("ErrorText", "").Set("EditDate", DateTime.Now).Set("MovementDate", DateTime.Now));
    }

    // ---------------------------------------------------------------- reply decorations

    void DecorateProduct(Call c, XElement r)
    {
        r.Set("Stock", StockOf(r.I("ProductID"), -1, 0));
        if (r.I("VariantID") > 0) r.Set("VariantStock", StockOf(r.I("ProductID"), r.I("VariantID"), 0));
    }

    void DecorateVariant(Call c, XElement r)
    {
        int wh = Warehouse(c);
        r.Set("Quantity", StockOf(r.I("ProductID"), r.I("VariantID"), wh));
        if (wh > 0) r.Set("WarehouseID", wh).Set("WarehouseDesc", WarehouseDesc(wh));
    }

    void DecorateWarehouse(Call c, XElement r)
    {
        int id = r.I("WarehouseID");
        r.Set("HasStock", Db["ProductStock"].Rows.Any(s => s.I("WarehouseID") == id && s.D("Quantity") > 0));
        if (c.I("ProductID") <= 0) return;
        var product = ProductRow(c.I("ProductID"));
        r.Set("ProductStock", StockOf(product.I("ProductID"), -1, id)).Set("ProductDecimals", product.I("BaseDecimals"))
         .Set("ProductUnit", product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit")).Set("ShowProductStock", true);
    }

    /// <summary>Warehouses GET with DataCombo: the warehouse pickers of the app.</summary>
    bool WarehouseCombo(Call c, XElement r) => c.S("DataCombo").Trim() switch
    {
        "" => true,
        "esbPPSCommissioningWarehouses" => r.B("UsePPSCommissioning"),
        "esbTargetStockWarehouses" => Db["TargetStocks"].Rows.Any(t => t.I("WarehouseID") == r.I("WarehouseID")),
        var other => throw new ErpError($"Unknown DataCombo '{other}' for Warehouses."),
    };

    // ---------------------------------------------------------------- serial numbers and charges

    Reply SaveSerialNumbers(Call c)
    {
        var t = Db["ProductSerialNumbers"];
        var data = c.Data;
        int id = c.I("RecordID") > 0 ? c.I("RecordID") : data.I("SerialID");
        if (id > 0)
        {
            var row = Need("ProductSerialNumbers", id, "Serial number");
            var number = data.S("SerialNumber").Trim();
            if (number.Length > 0 && t.Rows.Any(r => r != row && r.I("ProductID") == row.I("ProductID") && r.S("SerialNumber") == number))
                throw new ErpError($"Serial number {number} already exists.");
            ApplyData(t, row, data, only: new[] { "SerialNumber", "MemoText" });
            return Reply.Text(row.I("IdentGroup"));
        }
        var product = ProductRow(data.I("ProductID"));
        if (!product.B("HasSerialNumbers")) throw new ErpError($"{product.S("ProductNumber")} is not managed by serial number.");
        var start = data.S("SerialNumber").Trim();
        if (start.Length == 0) throw new ErpError("Enter a serial number.");
        int count = Math.Max(1, data.I("GenerationCount"));
        var numbers = new List<string> { start };
        if (count > 1)
        {
            var m = Regex.Match(start, @"^(.*?)(\d+)$");
            if (!m.Success) throw new ErpError($"'{start}' has no number at its end to count up from.");
            var first = long.Parse(m.Groups[2].Value);
            numbers = Enumerable.Range(0, count).Select(i => m.Groups[1].Value + (first + i).ToString().PadLeft(m.Groups[2].Length, '0')).ToList();
        }
        var taken = numbers.FirstOrDefault(n => t.Rows.Any(r => r.I("ProductID") == product.I("ProductID") && r.S("SerialNumber") == n));
        if (taken != null) throw new ErpError($"Serial number {taken} already exists for {product.S("ProductNumber")}.");
        int warehouse = data.I("WarehouseID");
        if (warehouse > 0) UsableWarehouse(warehouse);
        int group = t.Rows.Select(r => r.I("IdentGroup")).DefaultIfEmpty(0).Max() + 1;
        foreach (var n in numbers)
            t.Insert(t.NewRow().Set("ProductID", product.I("ProductID")).Set("VariantID", data.I("VariantID")).Set("IdentGroup", group)
                .Set("WarehouseID", warehouse).Set("WarehouseDesc", WarehouseDesc(warehouse)).Set("GenerationCount", count)
                .Set("SerialNumber", n).Set("MemoText", data.S("MemoText")).Set("IsChecked", false));
        return Reply.Text(group);
    }

    Reply SaveCharge(Call c)
    {
        var t = Db["ProductCharges"];
        var data = c.Data;
        int id = c.I("RecordID") > 0 ? c.I("RecordID") : data.I("ChargeID");
        var descriptive = new[] { "ChargeNumber", "ChargeName", "ChargeDescription", "ChargeMemo", "ExpirationDate", "ProductionDate",
                                  "DeliveryLock", "DeliveryLockText", "Price" };
        var number = data.S("ChargeNumber").Trim();
        if (id > 0)
        {
            var rows = t.Rows.Where(r => r.I("ChargeID") == id).ToList();
            if (rows.Count == 0) throw new ErpError($"Charge {id} not found.");
            if (data.Element("ChargeNumber") != null && number.Length == 0) throw new ErpError("Enter a charge number.");
            if (t.Rows.Any(r => r.I("ChargeID") != id && r.I("ProductID") == rows[0].I("ProductID") && r.S("ChargeNumber") == number))
                throw new ErpError($"Charge number {number} already exists.");
            foreach (var r in rows) ApplyData(t, r, data, only: descriptive);
            return Reply.Text(id, id);
        }
        var product = ProductRow(data.I("ProductID"));
        if (!product.B("HasCharges")) throw new ErpError($"{product.S("ProductNumber")} is not managed by charge.");
        if (number.Length == 0) throw new ErpError("Enter a charge number.");
        if (t.Rows.Any(r => r.I("ProductID") == product.I("ProductID") && r.S("ChargeNumber") == number))
            throw new ErpError($"Charge number {number} already exists for {product.S("ProductNumber")}.");
        int chargeId = t.Rows.Select(r => r.I("ChargeID")).DefaultIfEmpty(0).Max() + 1;
        int warehouse = data.I("WarehouseID");
        var row = t.NewRow();
        ApplyData(t, row, data, only: descriptive);
        row.Set("ChargeID", chargeId).Set("ProductID", product.I("ProductID")).Set("VariantID", data.I("VariantID"))
           .Set("WarehouseID", warehouse).Set("WarehouseDesc", WarehouseDesc(warehouse)).Set("Quantity", 0)
           .Set("BaseDecimals", product.I("BaseDecimals")).Set("Unit", product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit"))
           .Set("CreationDate", DateTime.Now).Set("QABlockStateDesc", "frei");
        t.Insert(row);
        return Reply.Text(chargeId, chargeId);
    }

    // ---------------------------------------------------------------- stock sessions

    static readonly Dictionary<int, (string Name, string Desc)> MovementTypes = new()
    {
        [3] = ("Zugang", "Lagerzugang"), [1] = ("Abgang", "Lagerabgang"), [4] = ("Umbuchung", "Umlagerung"),
    };

    Reply StockSessionCreate(Call c)
    {
        var desc = c.S("StockSessionDesc").Trim();
        if (desc.Length == 0) throw new ErpError("The stock session needs a description.");
        var option = c.S("StockSessionOption").Trim();
        var refill = new List<XElement>();
        if (option == "StockTargetStocks")
        {
            int wh = c.I("SessionWarehouseID");
            var warehouse = UsableWarehouse(wh);
            refill = Db["TargetStocks"].Rows.Where(r => r.I("WarehouseID") == wh && StockOf(r.I("ProductID"), r.I("VariantID"), wh) < r.D("TargetQuantity")).ToList();
            if (refill.Count == 0) throw new ErpError($"The target stocks of {warehouse.S("WarehouseDesc")} are met.");
        }
        else if (option != "StockSessionNew") throw new ErpError($"Unknown StockSessionOption '{option}'.");
        var session = NewStockSession(c, desc);
        foreach (var r in refill)
        {
            int wh = c.I("SessionWarehouseID");
            int from = SourceFor(r.I("ProductID"), r.I("VariantID"), wh);
            var pos = Db["StockSessionPos"].NewRow().Set("SessionID", session.I("SessionID")).Set("ProductID", r.I("ProductID"))
                .Set("VariantID", r.I("VariantID")).Set("MovementType", 4).Set("SourceWarehouseID", from).Set("TargetWarehouseID", wh)
                .Set("Quantity", r.D("TargetQuantity") - StockOf(r.I("ProductID"), r.I("VariantID"), wh)).Set("PosState", 0)
                .Set("CreationUserInitials", c.MyInitials).Set("CreationUserName", c.MyName);
            FillStockPos(pos);
            Db["StockSessionPos"].Insert(pos);
        }
        return Reply.Text(session.I("SessionID"), session.I("SessionID"));
    }

    XElement NewStockSession(Call c, string desc)
    {
        var t = Db["StockSessions"];
        return t.Insert(t.NewRow().Set("DivisionNr", 1).Set("SessionDesc", desc).Set("EditDate", DateTime.Now).Set("MovementDate", DateTime.Today)
            .Set("ProcessMode", 0).Set("UserInitials", c.MyInitials).Set("UserName", c.MyName).Set("MovementType", 0).Set("ReadOnly", false));
    }

    /// <summary>Fills a position's product, movement and warehouse fields from its IDs.</summary>
    void FillStockPos(XElement pos)
    {
        var product = ProductRow(pos.I("ProductID"));
        int type = pos.I("MovementType");
        if (!MovementTypes.TryGetValue(type, out var mt))
            throw new ErpError($"Movement type {type} is not known (3 in, 1 out, 4 transfer).");
        if (type == 3) pos.Set("SourceWarehouseID", 0);
        if (type == 1) pos.Set("TargetWarehouseID", 0);
        if (type == 3 && pos.I("TargetWarehouseID") == 0) pos.Set("TargetWarehouseID", DefaultWarehouse(product));
        if (type != 3 && pos.I("SourceWarehouseID") == 0) pos.Set("SourceWarehouseID", DefaultWarehouse(product));
        if (pos.S("Unit").Length == 0) pos.Set("Unit", product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit"));
        pos.Set("ProductNumber", product.S("ProductNumber")).Set("ProductMatchCode", product.S("Matchcode"))
           .Set("ProductName1", product.S("Name1")).Set("ProductName2", product.S("Name2")).Set("EANNumber", product.S("EANNumber"))
           .Set("BaseDecimals", product.I("BaseDecimals")).Set("HasVariants", product.B("HasVariants"))
           .Set("HasCharge", product.B("HasCharges")).Set("HasSerialNumbers", product.B("HasSerialNumbers"))
           .Set("VariantInfo", pos.I("VariantID") > 0 ? Db["ProductVariants"].Find(pos.I("VariantID"))?.S("VariantDesc") ?? "" : "")
           .Set("AddPosition", type == 3).Set("RemovePosition", type == 1).Set("TransferWarehouse", type == 4)
           .Set("MovementName", mt.Name).Set("MovementDesc", mt.Desc)
           .Set("SourceWarehouseDesc", WarehouseDesc(pos.I("SourceWarehouseID"))).Set("TargetWarehouseDesc", WarehouseDesc(pos.I("TargetWarehouseID")));
        if (pos.D("Price") == 0) pos.Set("Price", product.D("PriceUnit"));
    }

    /// <summary>The movements of a position: one, or one per variant picked in SelectedVariants.</summary>
    List<Movement> MovementsOf(XElement pos, int sessionId)
    {
        Movement New(int variant, decimal qty) => new()
        {
            ProductID = pos.I("ProductID"), VariantID = variant, Quantity = qty * UnitFactor(pos.I("ProductID"), pos.S("Unit")), SessionID = sessionId,
            Source = pos.I("SourceWarehouseID"), Target = pos.I("TargetWarehouseID"),
            RefEntity = pos.S("ReferenceEntity").Length > 0 ? pos.S("ReferenceEntity") : "StockSessions",
            RefInfo = pos.S("ReferenceInfo").Length > 0 ? pos.S("ReferenceInfo") : sessionId.ToString(),
        };
        var entries = pos.S("SelectedVariants").Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(e => e.Split("##")).Where(p => p.Length >= 5)
            .Select(p => (Variant: Val.Int(p[0]), Serial: Val.Int(p[1]), Charge: Val.Int(p[3]), Qty: Val.Dec(p[4]))).ToList();
        var variantOnly = entries.Where(e => e.Variant > 0 && e.Serial == 0 && e.Charge == 0).ToList();
        if (variantOnly.Count > 0) return variantOnly.Select(e => New(e.Variant, e.Qty)).ToList();
        var m = New(pos.I("VariantID"), pos.D("Quantity"));
        m.Charges.AddRange(entries.Where(e => e.Charge > 0).Select(e => (e.Charge, e.Qty)));
        m.Serials.AddRange(entries.Where(e => e.Serial > 0).Select(e => e.Serial));
        return new List<Movement> { m };
    }

    void CheckStockPos(Call c, XElement pos)
    {
        try
        {
            foreach (var m in MovementsOf(pos, pos.I("SessionID"))) Book(c, m, dryRun: true);
            pos.Set("PosState", 0).Set("IsError", false).Set("ErrorText", "");
        }
        catch (ErpError e)
        {
            pos.Set("PosState", 2).Set("IsError", true).Set("ErrorText", e.Message);
        }
    }

    Reply StockSessionPosSave(Call c)
    {
        var t = Db["StockSessionPos"];
        var data = c.Data;
        int id = c.I("RecordID") > 0 ? c.I("RecordID") : data.I("PosID");
        var serverFields = new[] { "PosState", "IsBooked", "IsError", "ErrorText", "CreationUserInitials", "CreationUserName", "StateColor" };
        XElement pos;
        if (id == 0)
        {
            var session = Need("StockSessions", data.I("SessionID"), "Stock session");
            if (session.B("ReadOnly")) throw new ErpError($"Stock session {session.S("SessionDesc")} is booked and read-only.");
            pos = t.NewRow();
            ApplyData(t, pos, data, except: serverFields);
            if (pos.D("Quantity") <= 0) pos.Set("Quantity", 1);
            pos.Set("PosState", 0).Set("CreationUserInitials", c.MyInitials).Set("CreationUserName", c.MyName);
            FillStockPos(pos);
            t.Insert(pos);
        }
        else
        {
            pos = Need("StockSessionPos", id, "Stock session position");
            if (pos.I("PosState") == 1) throw new ErpError($"Position {id} is already booked.");
            var edited = pos.Copy();
            ApplyData(t, edited, data, except: serverFields.Append("SessionID").ToArray());
            FillStockPos(edited);
            pos.ReplaceNodes(edited.Nodes());
        }
        if (c.B("DoProcess")) CheckStockPos(c, pos);
        return Reply.Text(pos.I("PosID"), pos.I("PosID"));
    }

    Reply StockSessionPosDelete(Call c)
    {
        var pos = Need("StockSessionPos", c.I("RecordID"), "Stock session position");
        if (pos.I("PosState") == 1) throw new ErpError($"Position {pos.I("PosID")} is already booked and cannot be deleted.");
        Db["StockSessionPos"].Delete(pos);
        return Reply.Text("");
    }

    /// <summary>Books every open position of a session; failing ones get PosState 2 and their error.</summary>
    Reply StockSessionBook(Call c)
    {
        var session = Need("StockSessions", c.I("RecordID"), "Stock session");
        if (session.B("ReadOnly")) throw new ErpError($"Stock session {session.S("SessionDesc")} is already booked.");
        var positions = Db["StockSessionPos"].Where("SessionID", session.I("SessionID")).Where(p => p.I("PosState") != 1).ToList();
        if (positions.Count == 0) throw new ErpError($"Stock session {session.S("SessionDesc")} has no open positions.");
        var errors = new List<string>();
        foreach (var pos in positions)
        {
            FillStockPos(pos);
            CheckStockPos(c, pos);
            if (pos.I("PosState") == 2) { errors.Add($"{pos.S("ProductNumber")}: {pos.S("ErrorText")}"); continue; }
            foreach (var m in MovementsOf(pos, session.I("SessionID"))) Book(c, m);
            pos.Set("PosState", 1).Set("IsBooked", true);
        }
        session.Set("EditDate", DateTime.Now);
        if (errors.Count > 0)
            throw new ErpError($"{errors.Count} of {positions.Count} positions could not be booked. {string.Join(" ", errors)}");
        session.Set("ReadOnly", true).Set("ProcessMode", 1).Set("MovementDate", DateTime.Today);
        return Reply.Text($"{positions.Count} Positionen gebucht");
    }

    Reply StockSessionDelete(Call c)
    {
        var session = Need("StockSessions", c.I("RecordID"), "Stock session");
        var positions = Db["StockSessionPos"].Where("SessionID", session.I("SessionID")).ToList();
        if (positions.Any(p => p.I("PosState") == 1))
            throw new ErpError($"Stock session {session.S("SessionDesc")} has booked positions and cannot be deleted.");
        foreach (var p in positions) Db["StockSessionPos"].Delete(p);
        Db["StockSessions"].Delete(session);
        return Reply.Text("");
    }

    // ---------------------------------------------------------------- inventories

    void DecorateInventory(Call c, XElement r)
    {
        var positions = Db["InventoryPos"].Where("InventoryID", r.I("InventoryID")).ToList();
        r.Set("ToCount", positions.Count).Set("Counted", positions.Count(p => p.B("IsCounted")));
    }

    XElement NewInventoryPos(XElement inventory, XElement product, int variantId, int warehouseId)
    {
        var t = Db["InventoryPos"];
        var unit = product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit");
        var pos = t.Insert(t.NewRow().Set("InventoryID", inventory.I("InventoryID")).Set("ProductID", product.I("ProductID"))
            .Set("VariantID", variantId).Set("WarehouseID", warehouseId).Set("WarehouseDesc", WarehouseDesc(warehouseId))
            .Set("BaseDecimals", product.I("BaseDecimals")).Set("ProductNumber", product.S("ProductNumber"))
            .Set("BalanceSystem", StockOf(product.I("ProductID"), variantId, warehouseId)).Set("BalanceCount", 0)
            .Set("AverageValue", product.D("PriceUnit")).Set("PriceOpen", product.D("PriceUnit")).Set("Locked", false).Set("IsClosed", false)
            .Set("ProductMatchCode", product.S("Matchcode")).Set("ProductName1", product.S("Name1")).Set("ProductName2", product.S("Name2"))
            .Set("ProductGroupDesc", product.S("ProductGroupDesc")).Set("EANNumber", product.S("EANNumber"))
            .Set("ManufacturerNumber", product.S("ManufacturerNumber"))
            .Set("ProductVariantDesc", variantId > 0 ? Db["ProductVariants"].Find(variantId)?.S("VariantDesc") ?? "" : "")
            .Set("HasVariants", product.B("HasVariants")).Set("HasCharge", product.B("HasCharges")).Set("HasSerialNumbers", product.B("HasSerialNumbers"))
            .Set("Unit", unit).Set("InventoryUnit", unit).Set("IsCounted", false));
        return pos.Set("InventoryPosID", pos.I("PosID"));
    }

    /// <summary>Stock rows of a product (or of a warehouse) an inventory counts.</summary>
    IEnumerable<(XElement Product, int Variant, int Warehouse)> InventoryRows(int productId, int warehouseId)
    {
        var rows = Db["ProductStock"].Rows.Where(s => (productId == 0 || s.I("ProductID") == productId) && (warehouseId == 0 || s.I("WarehouseID") == warehouseId)
                                                      && s.D("Quantity") != 0).ToList();
        foreach (var s in rows) yield return (ProductRow(s.I("ProductID")), s.I("VariantID"), s.I("WarehouseID"));
        if (rows.Count == 0 && productId > 0)
        {
            var product = ProductRow(productId);
            yield return (product, 0, warehouseId > 0 ? warehouseId : DefaultWarehouse(product));
        }
    }

    Reply InventoryCreate(Call c)
    {
        int id = c.I("RecordID"), type = c.I("InventoryOpenType");
        string desc;
        int warehouseId = 0;
        List<(XElement, int, int)> rows;
        if (type == 1)
        {
            var product = ProductRow(id);
            if (!product.B("IsStock")) throw new ErpError($"{product.S("ProductNumber")} is not a stock product.");
            desc = $"Schnellinventur {product.S("ProductNumber")} {product.S("Matchcode")}";
            rows = InventoryRows(id, 0).ToList();
        }
        else if (type == 2)
        {
            var warehouse = UsableWarehouse(id);
            warehouseId = id;
            desc = $"Inventur {warehouse.S("WarehouseDesc")}";
            rows = InventoryRows(0, id).ToList();
            if (rows.Count == 0) throw new ErpError($"Warehouse {warehouse.S("WarehouseDesc")} holds no stock to count.");
        }
        else throw new ErpError($"InventoryOpenType {type} is not known (1 product, 2 warehouse).");
        var t = Db["Inventories"];
        var inventory = t.Insert(t.NewRow().Set("InventoryDesc", desc).Set("StartDate", DateTime.Now).Set("StartUser", c.MyInitials)
            .Set("StartUserName", c.MyName).Set("IsClosed", false).Set("IsFastCounted", type == 1).Set("IsAppInventory", true)
            .Set("WarehouseID", warehouseId).Set("WarehouseDesc", WarehouseDesc(warehouseId)));
        foreach (var (product, variant, wh) in rows) NewInventoryPos(inventory, product, variant, wh);
        return Reply.Text(inventory.I("InventoryID"), inventory.I("InventoryID"));
    }

    XElement OpenInventory(int id)
    {
        var inventory = Need("Inventories", id, "Inventory");
        if (inventory.B("IsClosed")) throw new ErpError($"Inventory {inventory.S("InventoryDesc")} is closed.");
        return inventory;
    }

    Reply InventoryCancel(Call c)
    {
        var inventory = OpenInventory(c.I("RecordID"));
        if (!inventory.B("IsAppInventory")) throw new ErpError($"Inventory {inventory.S("InventoryDesc")} was not started in the app and cannot be cancelled here.");
        Db["InventoryPos"].Rows.RemoveAll(p => p.I("InventoryID") == inventory.I("InventoryID"));
        Db["Inventories"].Delete(inventory);
        return Reply.Text("");
    }

    /// <summary>Books the difference between counted and current stock of every counted position.</summary>
    Reply InventoryClose(Call c)
    {
        var inventory = OpenInventory(c.I("RecordID"));
        if (!inventory.B("IsAppInventory")) throw new ErpError($"Inventory {inventory.S("InventoryDesc")} was not started in the app and cannot be closed here.");
        var positions = Db["InventoryPos"].Where("InventoryID", inventory.I("InventoryID")).ToList();
        var counted = positions.Where(p => p.B("IsCounted")).ToList();
        if (counted.Count == 0) throw new ErpError($"No position of inventory {inventory.S("InventoryDesc")} is counted yet.");
        int changed = 0;
        foreach (var p in counted)
        {
            var diff = p.D("BalanceCount") - StockOf(p.I("ProductID"), p.I("VariantID"), p.I("WarehouseID"));
            if (diff == 0) continue;
            Book(c, new Movement
            {
                ProductID = p.I("ProductID"), VariantID = p.I("VariantID"), Quantity = Math.Abs(diff), Correction = true,
                Source = diff < 0 ? p.I("WarehouseID") : 0, Target = diff > 0 ? p.I("WarehouseID") : 0,
                RefEntity = "Inventories", RefInfo = inventory.S("InventoryID"),
            });
            changed++;
        }
        foreach (var p in positions) p.Set("IsClosed", true).Set("PriceClose", p.D("PriceOpen"));
        inventory.Set("IsClosed", true).Set("CloseDate", DateTime.Now).Set("CloseUser", c.MyInitials).Set("CloseUserName", c.MyName);
        return Reply.Text($"{changed} Bestandskorrekturen gebucht");
    }

    Reply InventoryAddProduct(Call c)
    {
        var inventory = OpenInventory(c.I("RecordID"));
        var product = ProductRow(c.I("ProductID"));
        if (!product.B("IsStock")) throw new ErpError($"{product.S("ProductNumber")} is not a stock product.");
        var existing = Db["InventoryPos"].Where("InventoryID", inventory.I("InventoryID")).ToList();
        int added = 0;
        foreach (var (p, variant, wh) in InventoryRows(product.I("ProductID"), inventory.I("WarehouseID")))
        {
            if (existing.Any(e => e.I("ProductID") == p.I("ProductID") && e.I("VariantID") == variant && e.I("WarehouseID") == wh)) continue;
            NewInventoryPos(inventory, p, variant, wh);
            added++;
        }
        if (added == 0) throw new ErpError($"{product.S("ProductNumber")} is already part of inventory {inventory.S("InventoryDesc")}.");
        return Reply.Text(added);
    }

    Reply InventorySetOption(Call c)
    {
        var inventory = OpenInventory(c.I("RecordID"));
        var option = c.S("Option").Trim();
        if (option is not ("1" or "2")) throw new ErpError($"Inventory option '{option}' is not known (1 = booked stock, 2 = zero).");
        int n = 0;
        foreach (var p in Db["InventoryPos"].Where("InventoryID", inventory.I("InventoryID")).Where(p => !p.B("Locked") && !p.B("IsCounted")))
        {
            p.Set("BalanceCount", option == "1" ? StockOf(p.I("ProductID"), p.I("VariantID"), p.I("WarehouseID")) : 0m).Set("IsCounted", true);
            n++;
        }
        return Reply.Text(n);
    }

    Reply InventoryPosCount(Call c)
    {
        var pos = Need("InventoryPos", c.I("RecordID"), "Inventory position");
        OpenInventory(pos.I("InventoryID"));
        if (pos.B("Locked")) throw new ErpError($"Inventory position {pos.I("PosID")} is locked.");
        if (c.B("ResetCount"))
        {
            pos.Set("BalanceCount", 0).Set("IsCounted", false).Set("SelectedVariants", "");
            return Reply.Text("0");
        }
        if (!Val.TryDec(c.Need("BalanceCount"), out var count)) throw new ErpError($"'{c.S("BalanceCount")}' is not a quantity.");
        if (count < 0) throw new ErpError("A counted quantity cannot be negative.");
        pos.Set("BalanceCount", count).Set("IsCounted", true).Set("SelectedVariants", c.S("SelectedVariants"))
           .Set("CountUser", c.MyInitials).Set("CountDate", DateTime.Now);
        return Reply.Text(Val.Str(count));
    }
}
