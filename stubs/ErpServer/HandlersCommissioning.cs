// Stand-in for the ERP server: commissioning (warehouse picking) orders and their positions:
// create (new, from target stocks), close, priority, add/change/delete/split positions, book or
// cancel a position (moves the stock), memo texts. Sales/purchase processing and PPS create
// commissioning orders through NewCommissioningOrder/AddCommissioningPos.
using System.Xml.Linq;

namespace ErpServer;

public sealed partial class Erp
{
    bool HasPermission(Call c, string permission) =>
        c.User.S("Permissions").Split(';', StringSplitOptions.TrimEntries).Contains(permission, StringComparer.OrdinalIgnoreCase);

    XElement NewCommissioningOrder(Call c, int type, string description, string reference, string receiver)
    {
        var kind = Db["CommissioningTypes"].Find(type) ?? throw new ErpError($"Commissioning type {type} is not known.");
        var t = Db["CommissioningOrders"];
        var order = t.Insert(t.NewRow().Set("Commissioned", 0).Set("CommissioningType", type).Set("Priority", 0)
            .Set("CommissioningTypeDesc", kind.S("TypeDesc")).Set("CommissioningTypeColor", kind.S("TypeColor"))
            .Set("CommissioningTypeEntryColor", kind.S("EntryColor")).Set("Description", description)
            .Set("ReferenceReceiverMatchCode", receiver).Set("ReferenceOrderNumber", reference).Set("ReferenceMainReference", reference)
            .Set("CommissionUserName", c.MyName).Set("AddOnlyWarehouseProducts", kind.B("AddOnlyWarehouseProducts"))
            .Set("AskBeforeBooking", kind.B("AskBeforeBooking")).Set("CommissionDate", DateTime.Now).Set("IsClosed", false));
        return order.Set("CommissioningOrderNumber", Number("KO", order.I("CommissioningOrderID")));
    }

    XElement AddCommissioningPos(XElement order, XElement product, int variantId, decimal quantity, int source, int destination)
    {
        var t = Db["CommissioningOrderPos"];
        var siblings = t.Where("CommissioningOrderID", order.I("CommissioningOrderID")).ToList();
        var unit = product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit");
        var variant = variantId > 0 ? Db["ProductVariants"].Find(variantId)?.S("VariantDesc") ?? "" : "";
        var pos = t.NewRow().Set("CommissioningOrderID", order.I("CommissioningOrderID"))
            .Set("PosIndex", siblings.Select(p => p.I("PosIndex")).DefaultIfEmpty(0).Max() + 1)
            .Set("ProductID", product.I("ProductID")).Set("ProductNumber", product.S("ProductNumber")).Set("EANNumber", product.S("EANNumber"))
            .Set("Description", product.S("Name1")).Set("VariantID", variantId).Set("VariantDesc", variant)
            .Set("DescriptionVariant", variant.Length > 0 ? $"{product.S("Name1")} - {variant}" : product.S("Name1"))
            .Set("Quantity", quantity).Set("OrderQuantity", quantity).Set("Unit", unit).Set("OrderUnit", unit)
            .Set("UnitDecimals", product.I("BaseDecimals")).Set("CommissioningType", order.I("CommissioningType"))
            .Set("ProductType", product.I("ProductType")).Set("HasCharges", product.B("HasCharges")).Set("HasSerialNumbers", product.B("HasSerialNumbers"))
            .Set("Commissioned", false).Set("IsInTransfer", false).Set("WeightUnit", product.S("WeightUnit"))
            .Set("SourceWarehouseID", source).Set("DestinationWarehouseID", destination);
        FillCommissioningPos(pos);
        t.Insert(pos);
        RefreshCommissioningOrder(order);
        return pos;
    }

    void FillCommissioningPos(XElement pos)
    {
        int source = pos.I("SourceWarehouseID"), dest = pos.I("DestinationWarehouseDeviceID") > 0 ? pos.I("DestinationWarehouseDeviceID") : pos.I("DestinationWarehouseID");
        pos.Set("SourceWarehouseDesc", WarehouseDesc(source)).Set("TransferWarehouseDesc", WarehouseDesc(pos.I("TransferWarehouseID")))
           .Set("DestinationWarehouseDesc", WarehouseDesc(pos.I("DestinationWarehouseID")))
           .Set("DestinationWarehouseDeviceDesc", WarehouseDesc(pos.I("DestinationWarehouseDeviceID")))
           .Set("WarehouseID", dest > 0 ? dest : source).Set("IsStockRemoval", dest <= 0)
           .Set("MovementType", source > 0 && dest > 0 ? "Umlagerung" : source > 0 ? "Entnahme" : "Einlagerung")
           .Set("WeightS", pos.D("Quantity") * (Db["Products"].Rows.FirstOrDefault(p => p.I("ProductID") == pos.I("ProductID"))?.D("ProductWeight") ?? 0));
    }

    void RefreshCommissioningOrder(XElement order)
    {
        var positions = Db["CommissioningOrderPos"].Where("CommissioningOrderID", order.I("CommissioningOrderID")).ToList();
        order.Set("WeightSum", positions.Sum(p => p.D("WeightS")))
             .Set("Commissioned", positions.Count > 0 && positions.All(p => p.B("Commissioned")) ? 1 : 0);
    }

    /// <summary>The position of an order a scanned/typed search value points at (open ones first).</summary>
    XElement CommissioningPositionHit(int orderId, string search) =>
        Db["CommissioningOrderPos"].Where("CommissioningOrderID", orderId)
            .Where(p => new[] { "ProductNumber", "EANNumber", "Description", "VariantDesc" }.Any(f => p.S(f).Contains(search, StringComparison.OrdinalIgnoreCase)))
            .OrderBy(p => p.B("Commissioned")).FirstOrDefault();

    XElement OpenCommissioningOrder(int id)
    {
        var order = Need("CommissioningOrders", id, "Commissioning order");
        if (order.B("IsClosed")) throw new ErpError($"Commissioning order {order.S("CommissioningOrderNumber")} is closed.");
        return order;
    }

    (XElement Pos, XElement Order) OpenCommissioningPos(int id)
    {
        var pos = Need("CommissioningOrderPos", id, "Commissioning position");
        return (pos, OpenCommissioningOrder(pos.I("CommissioningOrderID")));
    }

    Reply CommissioningOrderCreate(Call c)
    {
        var option = c.S("CommissioningOrderOption").Trim();
        int id = c.I("CommissioningOptionID");
        List<XElement> refill;
        string desc;
        switch (option)
        {
            case "CommissioningOrderNew":
                // A goods-in order: the app lets the user add products only to inbound types.
                var order = NewCommissioningOrder(c, 1, "Neuer Kommissionierauftrag", "", "");
                return Reply.Text(order.I("CommissioningOrderID"), order.I("CommissioningOrderID"));
            case "ProductStockTargetStocks":
                var product = ProductRow(id);
                refill = Db["TargetStocks"].Rows.Where(r => r.I("ProductID") == id).ToList();
                desc = $"Sollbestände {product.S("ProductNumber")} {product.S("Matchcode")}";
                break;
            case "WarehouseStockTargetStocks":
                var warehouse = UsableWarehouse(id);
                refill = Db["TargetStocks"].Rows.Where(r => r.I("WarehouseID") == id).ToList();
                desc = $"Sollbestände {warehouse.S("WarehouseDesc")}";
                break;
            default:
                throw new ErpError($"Unknown CommissioningOrderOption '{option}'.");
        }
        refill = refill.Where(r => StockOf(r.I("ProductID"), r.I("VariantID"), r.I("WarehouseID")) < r.D("TargetQuantity")).ToList();
        if (refill.Count == 0) throw new ErpError($"All target stocks are met ({desc}).");
        var comm = NewCommissioningOrder(c, 8, desc, "", "");
        foreach (var r in refill)
        {
            var product = ProductRow(r.I("ProductID"));
            int from = SourceFor(r.I("ProductID"), r.I("VariantID"), r.I("WarehouseID"));
            AddCommissioningPos(comm, product, r.I("VariantID"), r.D("TargetQuantity") - StockOf(r.I("ProductID"), r.I("VariantID"), r.I("WarehouseID")),
                from, r.I("WarehouseID"));
        }
        return Reply.Text(comm.I("CommissioningOrderID"), comm.I("CommissioningOrderID"));
    }

    Reply CommissioningOrderClose(Call c)
    {
        if (!HasPermission(c, "esbDispo_AppAllowCommissionOrderClose"))
            throw new ErpError($"{c.MyName} may not close commissioning orders.");
        var order = OpenCommissioningOrder(c.I("CommissioningOrderID"));
        order.Set("IsClosed", true).Set("Commissioned", 1);
        return Reply.Text("");
    }

    /// <summary>OrderPosSave: one field group of a position (SaveField), or a new position for a product.</summary>
    Reply CommissioningPosSave(Call c)
    {
        var field = c.S("SaveField").Trim();
        if (field == "ProductID" && c.I("CommissioningOrderID") > 0)
        {
            var order = OpenCommissioningOrder(c.I("CommissioningOrderID"));
            var product = ProductRow(Val.Int(c.S("ProcessData")));
            if (order.B("AddOnlyWarehouseProducts") && !product.B("IsStock"))
                throw new ErpError($"Only stock products can be added to commissioning order {order.S("CommissioningOrderNumber")}.");
            int type = order.I("CommissioningType"), wh = DefaultWarehouse(product);
            bool incoming = type is 1 or 2;
            var pos = AddCommissioningPos(order, product, c.I("VariantID"), 1, incoming ? 0 : wh, incoming ? wh : 0);
            return Reply.Text(pos.I("CommissioningOrderPosID"), pos.I("CommissioningOrderPosID"));
        }
        var (p, o) = OpenCommissioningPos(c.I("RecordID"));
        if (p.B("Commissioned")) throw new ErpError($"Position {p.I("PosIndex")} is already commissioned.");
        var data = c.Data;
        void SetWarehouse(string idField)
        {
            int id = data.I(idField);
            if (id > 0) UsableWarehouse(id);
            p.Set(idField, id);
        }
        switch (field)
        {
            case "txtSourceWarehouse": SetWarehouse("SourceWarehouseID"); break;
            case "txtTransferWarehouse": SetWarehouse("TransferWarehouseID"); break;
            case "txtTargetWarehouseDevice": SetWarehouse("DestinationWarehouseDeviceID"); break;
            case "txtTargetWarehouse": SetWarehouse("DestinationWarehouseID"); break;
            case "Unit":
                var unit = data.S("Unit").Trim();
                var units = Db["ProductUnits"].Where("ProductID", p.I("ProductID")).Select(u => u.S("UnitName")).ToList();
                if (!units.Contains(unit, StringComparer.OrdinalIgnoreCase))
                    throw new ErpError($"'{unit}' is not a unit of {p.S("ProductNumber")} ({string.Join(", ", units)}).");
                p.Set("Unit", unit);
                break;
            case "Quantity":
                if (!Val.TryDec(data.S("Quantity"), out var qty) || qty < 0) throw new ErpError($"'{data.S("Quantity")}' is not a quantity.");
                p.Set("Quantity", qty);
                break;
            case "OrderQuantity;OrderUnit":
                if (!Val.TryDec(data.S("OrderQuantity"), out var oq) || oq <= 0) throw new ErpError($"'{data.S("OrderQuantity")}' is not a quantity.");
                var orderUnit = data.S("OrderUnit").Trim().Length > 0 ? data.S("OrderUnit").Trim() : p.S("OrderUnit");
                // A material request: the requested quantity is what the position moves.
                p.Set("OrderQuantity", oq).Set("OrderUnit", orderUnit).Set("Quantity", oq).Set("Unit", orderUnit);
                break;
            case "cmdDelete":
                Db["CommissioningOrderPos"].Delete(p);
                RefreshCommissioningOrder(o);
                return Reply.Text("");
            default:
                throw new ErpError($"Unknown SaveField '{field}'.");
        }
        FillCommissioningPos(p);
        RefreshCommissioningOrder(o);
        return Reply.Text(p.I("CommissioningOrderPosID"));
    }

    /// <summary>OrderPosProcess: book (Commissioned 0) or cancel (Commissioned -1) a position, or set its memo/warehouse.</summary>
    Reply CommissioningPosProcess(Call c)
    {
        var (pos, order) = OpenCommissioningPos(c.I("RecordID"));
        if (c.Has("MemoText") && !c.Has("ProcessData"))
        {
            pos.Set("MemoText", c.S("MemoText"));
            return Reply.Text("");
        }
        if (pos.B("Commissioned")) throw new ErpError($"Position {pos.I("PosIndex")} ({pos.S("ProductNumber")}) is already commissioned.");
        if (c.Has("WarehouseID") && !c.Has("ProcessData"))
        {
            int wh = c.I("WarehouseID");
            UsableWarehouse(wh);
            pos.Set(c.B("TargetWarehouse") ? "DestinationWarehouseID" : "SourceWarehouseID", wh);
            FillCommissioningPos(pos);
            return Reply.Text("");
        }
        var data = c.Data;
        if (data.B("Commissioned"))
        {
            pos.Set("Commissioned", true).Set("Cancelled", true).Set("StateColor", "#B0B0B0").Set("CommissionDate", DateTime.Now);
            RefreshCommissioningOrder(order);
            return Reply.Text("cancelled");
        }
        foreach (var f in new[] { "SourceWarehouseID", "TransferWarehouseID", "DestinationWarehouseID", "DestinationWarehouseDeviceID" })
            if (data.Element(f) != null) pos.Set(f, data.I(f));
        decimal qty = data.Element("Quantity") != null ? data.D("Quantity") : pos.D("Quantity");
        int target = pos.I("DestinationWarehouseDeviceID") > 0 ? pos.I("DestinationWarehouseDeviceID") : pos.I("DestinationWarehouseID");
        var movement = new Movement
        {
            ProductID = pos.I("ProductID"), VariantID = pos.I("VariantID"), Quantity = qty * UnitFactor(pos.I("ProductID"), pos.S("Unit")),
            Source = pos.I("SourceWarehouseID"), Target = target,
            RefEntity = "esbCommissioningOrderPos", RefInfo = pos.S("CommissioningOrderPosID"),
        };
        movement.Charges.AddRange(CheckedCharges(data));
        movement.Serials.AddRange(CheckedSerials(data));
        Book(c, movement);
        pos.Set("Quantity", qty).Set("Commissioned", true).Set("CommissionDate", DateTime.Now).Set("StateColor", "#94E0B3");
        FillCommissioningPos(pos);
        RefreshCommissioningOrder(order);
        return Reply.Text("booked");
    }

    /// <summary>SplitType 0 reduce by n, 1 split off n, 2 divide into n positions, 3 batches of n.</summary>
    Reply CommissioningPosSplit(Call c)
    {
        var (pos, order) = OpenCommissioningPos(c.I("RecordID"));
        if (pos.B("Commissioned")) throw new ErpError($"Position {pos.I("PosIndex")} is already commissioned.");
        int type = c.I("SplitType");
        decimal n = c.I("SplitQuantity"), qty = pos.D("Quantity");
        if (n <= 0) throw new ErpError("Enter a quantity greater than 0.");
        var parts = new List<decimal>();
        switch (type)
        {
            case 0:
                if (n >= qty) throw new ErpError($"Cannot reduce {Val.Str(qty)} by {Val.Str(n)}.");
                pos.Set("Quantity", qty - n);
                break;
            case 1:
                if (n >= qty) throw new ErpError($"Cannot split {Val.Str(n)} off {Val.Str(qty)}.");
                pos.Set("Quantity", qty - n);
                parts.Add(n);
                break;
            case 2:
                if (n < 2 || n > qty) throw new ErpError($"Cannot divide {Val.Str(qty)} into {Val.Str(n)} positions.");
                var each = Math.Floor(qty / n);
                pos.Set("Quantity", qty - each * (n - 1));
                parts.AddRange(Enumerable.Repeat(each, (int)n - 1));
                break;
            case 3:
                if (n >= qty) throw new ErpError($"Batches of {Val.Str(n)} need more than {Val.Str(qty)}.");
                pos.Set("Quantity", n);
                for (var rest = qty - n; rest > 0; rest -= n) parts.Add(Math.Min(n, rest));
                break;
            default:
                throw new ErpError($"SplitType {type} is not known (0 reduce, 1 split, 2 divide, 3 batch).");
        }
        FillCommissioningPos(pos);
        var t = Db["CommissioningOrderPos"];
        int index = t.Where("CommissioningOrderID", order.I("CommissioningOrderID")).Max(p => p.I("PosIndex"));
        foreach (var part in parts)
        {
            var copy = pos.Copy().Set("CommissioningOrderPosID", 0).Set("PosIndex", ++index).Set("Quantity", part).Set("OrderQuantity", part).Set("MemoText", "");
            FillCommissioningPos(copy);
            t.Insert(copy);
        }
        RefreshCommissioningOrder(order);
        return Reply.Text(parts.Count + 1);
    }
}
