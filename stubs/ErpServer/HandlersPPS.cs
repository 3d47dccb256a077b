// Stand-in for the ERP server: production (PPS) orders. Create an order from a product's resource
// list (positions and work plan), finish it (book the finished goods in), block, priority,
// commission its materials, clean up a production warehouse, and per position: book a quantity
// (consumes the material), lock, start/stop the position protocol.
using System.Xml.Linq;

namespace ErpServer;

public sealed partial class Erp
{
    XElement WorkablePPSOrder(int id)
    {
        var order = Need("PPSOrders", id, "Production order");
        if (order.B("IsBlocked")) throw new ErpError($"Production order {order.S("PPSOrderNumber")} is blocked.");
        if (order.B("IsClosed")) throw new ErpError($"Production order {order.S("PPSOrderNumber")} is closed.");
        return order;
    }

    Reply PPSOrderCreate(Call c)
    {
        var product = ProductRow(c.I("RecordID"));
        if (!product.B("IsResourceList")) throw new ErpError($"{product.S("ProductNumber")} has no resource list and cannot be produced.");
        if (!Val.TryDec(c.S("Quantity"), out var qty) || qty <= 0) throw new ErpError($"'{c.S("Quantity")}' is not a quantity to produce.");
        var bom = Db["ResourceLists"].Where("ProductID", product.I("ProductID")).OrderBy(r => r.I("PosIndex")).ToList();
        if (bom.Count == 0) throw new ErpError($"The resource list of {product.S("ProductNumber")} is empty.");
        int variantId = c.I("VariantID");
        var unit = product.S("ProductionUnit").Length > 0 ? product.S("ProductionUnit") : product.S("BaseUnit");
        var t = Db["PPSOrders"];
        var order = t.Insert(t.NewRow()
            .Set("DescriptionText", product.S("Name1")).Set("ProductID", product.I("ProductID")).Set("ProductNumber", product.S("ProductNumber")).Set("ComponentNumber", product.S("ProductNumber")).Set("VariantID", variantId)
            .Set("ProductName1", product.S("Name1")).Set("ProductName2", product.S("Name2"))
            .Set("VariantDesc", variantId > 0 ? Db["ProductVariants"].Find(variantId)?.S("VariantDesc") ?? "" : "")
            .Set("OrderQuantity", qty).Set("OrderUnit", unit).Set("BaseDecimals", product.I("BaseDecimals"))
            .Set("CreationUser", c.MyInitials).Set("CreationUserName", c.MyName).Set("CreationDate", DateTime.Now)
            .Set("StartDate", DateTime.Today).Set("EndDate", DateTime.Today.AddDays(5)).Set("DeliveryDate", DateTime.Today.AddDays(7))
            .Set("esbPriority", 0).Set("ProductWeight", product.D("ProductWeight")).Set("ProductWeightSum", product.D("ProductWeight") * qty)
            .Set("ProductWeightUnit", product.S("WeightUnit")).Set("WarehouseIn", DefaultWarehouse(product))
            .Set("WarehouseInDesc", WarehouseDesc(DefaultWarehouse(product))).Set("HasCharges", product.B("HasCharges"))
            .Set("HasSerialNumbers", product.B("HasSerialNumbers")).Set("HasAutomaticCharge", product.B("HasCharges"))
            .Set("PPSProductionGroupDesc", product.S("ProductGroupDesc")).Set("IsClosed", false).Set("IsBlocked", false));
        var number = Number("FA", order.I("PPSOrderID"));
        order.Set("PPSOrderNumber", number).Set("MainPPSOrderNumber", number)
             .Set("StockSessionID", NewStockSession(c, $"Produktion {number}").Set("ReadOnly", true).I("SessionID"));
        var positions = Db["PPSOrderPos"];
        var plans = Db["PPSOrderWorkPlans"];
        var start = DateTime.Today.AddHours(7);
        foreach (var b in bom)
        {
            bool component = b.I("ComponentProductID") > 0;
            var part = component ? ProductRow(b.I("ComponentProductID")) : null;
            var posUnit = component ? (part.S("StockUnit").Length > 0 ? part.S("StockUnit") : part.S("BaseUnit")) : "h";
            var posQty = component ? b.D("QuantityPerUnit") * qty : b.D("DurationPerUnit") * qty;
            var pos = positions.Insert(positions.NewRow().Set("PPSOrderID", order.I("PPSOrderID")).Set("PPSOrderNumber", number)
                .Set("PosIndex", b.I("PosIndex")).Set("ShowPosNumber", b.S("PosIndex")).Set("PosLevel", Math.Max(1, b.I("PosLevel")))
                .Set("ComponentPosTypeID", component ? 1 : 0).Set("IsComponent", component).Set("IsWorkProcess", !component)
                .Set("ProductID", part?.I("ProductID") ?? 0).Set("ProductNumber", part?.S("ProductNumber") ?? "")
                .Set("WorkProcessNumber", b.S("WorkProcessNumber")).Set("WorkProcessID", component ? 0 : b.I("ResourceID"))
                .Set("PosDescriptionText", component ? part.S("Name1") : b.S("Description"))
                .Set("WarehouseID", component ? DefaultWarehouse(part) : 0).Set("WarehouseDesc", component ? WarehouseDesc(DefaultWarehouse(part)) : "")
                .Set("PosQuantity", posQty).Set("QuantityOpen", posQty).Set("DefaultRestQuantity", posQty).Set("PosUnit", posUnit)
                .Set("BaseComponentQuantity", component ? b.D("QuantityPerUnit") : b.D("DurationPerUnit"))
                .Set("PosDecimals", component ? part.I("BaseDecimals") : 2).Set("HasCharges", part?.B("HasCharges") ?? false)
                .Set("HasSerialNumbers", part?.B("HasSerialNumbers") ?? false).Set("AllowOverbooking", !component)
                .Set("PosTypeIcon", component ? "component.png" : "workprocess.png").Set("esbPosIsClosed", false));
            if (component) continue;
            var hours = b.D("DurationPerUnit") * qty;
            var end = start.AddHours((double)hours);
            plans.Insert(plans.NewRow().Set("PPSOrderID", order.I("PPSOrderID")).Set("PPSOrderPosID", pos.I("PPSOrderPosID"))
                .Set("PPSOrderWorkPlanPosID", pos.I("PPSOrderPosID")).Set("ResourceID", b.I("ResourceID")).Set("PosNumber", b.S("PosIndex"))
                .Set("DescriptionText", b.S("Description")).Set("ResourceDesc", b.S("ResourceDesc")).Set("TimeUnit", "h").Set("UnitDesc", "Stunden")
                .Set("TimeDesc", $"{Val.Str(hours)} h").Set("esbColor", b.S("ResourceColor")).Set("StartDate", start).Set("EndDate", end)
                .Set("Duration", hours));
            start = end;
        }
        return Reply.Text(order.I("PPSOrderID"), order.I("PPSOrderID"));
    }

    /// <summary>State 5: the finished quantity is reported and booked into the goods-in warehouse.</summary>
    Reply PPSOrderState(Call c)
    {
        var order = WorkablePPSOrder(c.I("RecordID"));
        if (c.I("State") != 5) throw new ErpError($"State {c.I("State")} cannot be set from the app (5 = finished).");
        if (!Val.TryDec(c.S("Quantity"), out var qty) || qty <= 0) throw new ErpError($"'{c.S("Quantity")}' is not a finished quantity.");
        int warehouse = c.I("WarehouseInID") > 0 ? c.I("WarehouseInID") : order.I("WarehouseIn");
        int device = c.I("WarehouseDeviceInID") > 0 ? c.I("WarehouseDeviceInID") : 0;
        int target = device > 0 ? device : warehouse;
        if (target <= 0) throw new ErpError("Choose the warehouse for the finished goods.");
        var employee = Employee(c, c.S("SelectedUser").Length > 0 ? c.S("SelectedUser") : c.BookingUser);
        var product = ProductRow(order.I("ProductID"));
        var movement = new Movement
        {
            ProductID = product.I("ProductID"), VariantID = order.I("VariantID"), Quantity = qty, Target = target,
            SessionID = order.I("StockSessionID"), RefEntity = "PPSOrders", RefInfo = order.S("PPSOrderID"),
        };
        movement.Charges.AddRange(CheckedCharges(c.Data));
        movement.Serials.AddRange(CheckedSerials(c.Data));
        if (product.B("HasCharges") && movement.Charges.Count == 0)
        {
            // Production creates its own charge when none was picked.
            var charges = Db["ProductCharges"];
            int chargeId = charges.Rows.Select(r => r.I("ChargeID")).DefaultIfEmpty(0).Max() + 1;
            var chargeNumber = $"{order.S("PPSOrderNumber")}-{charges.Rows.Count(r => r.S("ChargeNumber").StartsWith(order.S("PPSOrderNumber"))) + 1}";
            Book(c, new Movement { ProductID = product.I("ProductID"), VariantID = order.I("VariantID"), Quantity = qty, Target = target, Correction = true }, dryRun: true);
            charges.Insert(charges.NewRow().Set("ChargeID", chargeId).Set("ProductID", product.I("ProductID")).Set("VariantID", order.I("VariantID"))
                .Set("WarehouseID", 0).Set("Quantity", 0).Set("ChargeNumber", chargeNumber).Set("ChargeName", order.S("DescriptionText"))
                .Set("ChargeDescription", $"Produktion {order.S("PPSOrderNumber")}").Set("CreationDate", DateTime.Now).Set("ProductionDate", DateTime.Today)
                .Set("BaseDecimals", product.I("BaseDecimals")).Set("Unit", order.S("OrderUnit")).Set("QABlockStateDesc", "frei"));
            movement.Charges.Add((chargeId, qty));
        }
        Book(c, movement);
        var done = order.D("State5") + qty;
        order.Set("State5", done).Set("WarehouseIn", warehouse).Set("WarehouseInDesc", WarehouseDesc(warehouse))
             .Set("WarehouseDeviceIn", device).Set("WarehouseDeviceInDesc", WarehouseDesc(device)).Set("FinishedBy", employee.S("EmployeeName"));
        if (c.S("OrderUnit").Trim().Length > 0) order.Set("OrderUnit", c.S("OrderUnit").Trim());
        if (done >= order.D("OrderQuantity")) order.Set("IsClosed", true).Set("EndDate", DateTime.Now);
        return Reply.Text(Val.Str(done));
    }

    Reply PPSOrderBlock(Call c)
    {
        var order = Need("PPSOrders", c.I("RecordID"), "Production order");
        if (order.B("IsClosed")) throw new ErpError($"Production order {order.S("PPSOrderNumber")} is closed.");
        order.Set("IsBlocked", !order.B("IsBlocked"));
        return Reply.Text(order.B("IsBlocked") ? "blocked" : "released");
    }

    /// <summary>A commissioning order bringing the open materials of the order to its production warehouse.</summary>
    Reply PPSOrderCommission(Call c)
    {
        var order = WorkablePPSOrder(c.I("RecordID"));
        int target = c.I("CommissionSessionWarehouseID") > 0 ? c.I("CommissionSessionWarehouseID") : order.I("CommissionWarehouseID");
        if (target <= 0) throw new ErpError("Choose the production warehouse the material goes to.");
        UsableWarehouse(target);
        var open = Db["PPSOrderPos"].Where("PPSOrderID", order.I("PPSOrderID"))
            .Where(p => p.I("ComponentPosTypeID") == 1 && !p.B("IsCommissioned") && p.D("QuantityOpen") > 0).ToList();
        if (open.Count == 0) throw new ErpError($"Production order {order.S("PPSOrderNumber")} has no open material to commission.");
        var desc = c.S("CommissionSessionDesc").Trim();
        var comm = NewCommissioningOrder(c, 6, desc.Length > 0 ? desc : $"Material {order.S("PPSOrderNumber")}", order.S("PPSOrderNumber"), order.S("CustomerMatchCode"));
        comm.Set("PPSRequestInsteadCommission", order.B("RequestInsteadCommission"));
        foreach (var p in open)
        {
            var part = ProductRow(p.I("ProductID"));
            AddCommissioningPos(comm, part, p.I("ReferenceKeyVariantID"), p.D("QuantityOpen"), SourceFor(part.I("ProductID"), p.I("ReferenceKeyVariantID"), target), target);
            p.Set("IsCommissioned", true).Set("WarehouseID", target).Set("WarehouseDesc", WarehouseDesc(target));
        }
        order.Set("CommissionWarehouseID", target);
        return Reply.Text(comm.I("CommissioningOrderID"), comm.I("CommissioningOrderID"));
    }

    /// <summary>A commissioning order taking everything left in a production warehouse back to stock.</summary>
    Reply PPSOrderCommissionCleanUp(Call c)
    {
        int warehouseId = c.I("CleanUpWarehouseID") > 0 ? c.I("CleanUpWarehouseID") : c.I("RecordID");
        var warehouse = UsableWarehouse(warehouseId);
        if (!warehouse.B("UsePPSCommissioning")) throw new ErpError($"{warehouse.S("WarehouseDesc")} is not a production warehouse.");
        var rows = Db["ProductStock"].Rows.Where(s => s.I("WarehouseID") == warehouseId && s.D("Quantity") > 0).ToList();
        if (rows.Count == 0) throw new ErpError($"{warehouse.S("WarehouseDesc")} is already empty.");
        var comm = NewCommissioningOrder(c, 7, $"Räumen {warehouse.S("WarehouseDesc")}", "", "");
        foreach (var s in rows)
        {
            var product = ProductRow(s.I("ProductID"));
            int back = DefaultWarehouse(product) != warehouseId ? DefaultWarehouse(product) : SourceFor(product.I("ProductID"), s.I("VariantID"), warehouseId);
            AddCommissioningPos(comm, product, s.I("VariantID"), s.D("Quantity"), warehouseId, back);
        }
        return Reply.Text(comm.I("CommissioningOrderID"), comm.I("CommissioningOrderID"));
    }

    (XElement Pos, XElement Order) WorkablePPSPos(int id)
    {
        var pos = Need("PPSOrderPos", id, "Production order position");
        var order = WorkablePPSOrder(pos.I("PPSOrderID"));
        if (pos.B("esbPosIsClosed")) throw new ErpError($"Position {pos.S("ShowPosNumber")} ({pos.S("PosDescriptionText")}) is locked.");
        return (pos, order);
    }

    /// <summary>Books a quantity on a position: components consume material from their warehouse.</summary>
    void BookPPSPos(Call c, XElement pos, XElement order, decimal qty, XElement employee)
    {
        if (!pos.B("AllowOverbooking") && qty > pos.D("QuantityOpen"))
            throw new ErpError($"Only {Val.Str(pos.D("QuantityOpen"))} {pos.S("PosUnit")} of {pos.S("PosDescriptionText")} are open.");
        if (pos.I("ComponentPosTypeID") == 1)
        {
            var movement = new Movement
            {
                ProductID = pos.I("ProductID"), Quantity = qty, SessionID = order.I("StockSessionID"),
                VariantID = c.I("VariantID") > 0 ? c.I("VariantID") : pos.I("ReferenceKeyVariantID"),
                Source = c.I("WarehouseID") > 0 ? c.I("WarehouseID") : pos.I("WarehouseID"),
                RefEntity = "PPSOrderPositions", RefInfo = pos.S("PPSOrderPosID"),
            };
            movement.Charges.AddRange(CheckedCharges(c.Data));
            movement.Serials.AddRange(CheckedSerials(c.Data));
            Book(c, movement);
        }
        var open = Math.Max(0, pos.D("QuantityOpen") - qty);
        pos.Set("QuantityOpen", open).Set("DefaultRestQuantity", open).Set("State5", pos.D("State5") + qty).Set("BookingQuantity", qty)
           .Set("IsPosFinished", open <= 0).Set("BookedBy", employee.S("EmployeeName"));
    }

    Reply PPSOrderPosConfirm(Call c)
    {
        var (pos, order) = WorkablePPSPos(c.I("RecordID"));
        if (!Val.TryDec(c.S("Quantity"), out var qty) || qty <= 0) throw new ErpError($"'{c.S("Quantity")}' is not a quantity to book.");
        var employee = Employee(c, c.S("SelectedUser").Length > 0 ? c.S("SelectedUser") : c.BookingUser);
        BookPPSPos(c, pos, order, qty, employee);
        return Reply.Text(Val.Str(pos.D("QuantityOpen")));
    }

    Reply PPSOrderPosLock(Call c)
    {
        var pos = Need("PPSOrderPos", c.I("RecordID"), "Production order position");
        bool locked = !c.B("PosLocked");
        pos.Set("esbPosIsClosed", locked).Set("IsClosed", locked ? 1 : 0);
        return Reply.Text(locked ? "locked" : "unlocked");
    }

    /// <summary>PosProtocolActive is the state the app shows: false = start, true = stop (and book Quantity).</summary>
    Reply PPSOrderPosProtocol(Call c)
    {
        var (pos, order) = WorkablePPSPos(c.I("RecordID"));
        var employee = Employee(c, c.S("SelectedUser").Length > 0 ? c.S("SelectedUser") : c.BookingUser);
        if (!c.B("PosProtocolActive"))
        {
            if (pos.B("PosProtocolActive")) throw new ErpError($"The protocol of {pos.S("PosDescriptionText")} is already running ({pos.S("ProtocolUser")}).");
            pos.Set("PosProtocolActive", true).Set("IsCurrentWorkingOrder", true).Set("ProtocolUser", employee.S("EmployeeName")).Set("ProtocolStart", DateTime.Now);
            return Reply.Text("started");
        }
        if (!pos.B("PosProtocolActive")) throw new ErpError($"The protocol of {pos.S("PosDescriptionText")} is not running.");
        var qty = c.D("Quantity");
        if (qty < 0) throw new ErpError("A quantity cannot be negative.");
        if (qty > 0) BookPPSPos(c, pos, order, qty, employee);
        pos.Set("PosProtocolActive", false).Set("IsCurrentWorkingOrder", false).Set("ProtocolUser", "").Set("ProtocolStart", "");
        return Reply.Text("stopped");
    }
}
