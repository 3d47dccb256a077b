// Stand-in for the ERP server: sales and purchase orders (one set of handlers for both: header
// save, process/finalise, transform into another order type, position confirm/delete, edit locks)
// and the product planning computed from the open orders.
using System.Xml.Linq;

namespace ErpServer;

/// <summary>What differs between sales and purchase orders.</summary>
public sealed record OrderKind(string Orders, string Positions, string Types, string IdParam, string PosIdParam,
                               string Entity, int CommissioningType, string Label, string[] Editable);

public sealed partial class Erp
{
    static readonly OrderKind Sales = new("SalesOrders", "SalesOrderPos", "SalesOrderTypes", "SalesOrderID", "SalesOrderPosID",
        "SalesOrders", 0, "Sales order",
        new[] { "ReferenceSign", "ReferenceOrderNumber", "ReferenceDate", "ReferenceText", "DeliveryDate", "HeaderText", "FooterText", "MemoText", "ContactID", "ContactName" });

    static readonly OrderKind Purchase = new("PurchaseOrders", "PurchaseOrderPos", "PurchaseOrderTypes", "PurchaseOrderID", "PurchaseOrderPosID",
        "PurchaseOrders", 1, "Purchase order",
        new[] { "ReferenceSign", "ReferenceOrderNumber", "SupplierDate", "ReferenceText", "DeliveryDate", "HeaderText", "FooterText", "MemoText", "ContactID", "ContactName" });

    string UserFullName(string login) =>
        Db["Logins"].Rows.FirstOrDefault(l => string.Equals(l.S("UserName"), login, StringComparison.OrdinalIgnoreCase))?.S("FullName") ?? login;

    /// <summary>Reading one order locks it for the reader; others see it read-only until ReleaseLocks.</summary>
    void DecorateOrder(Call c, XElement r, OrderKind kind)
    {
        var row = Db[kind.Orders].Find(r.I("OrderID"));
        var me = c.User.S("UserName");
        if (c.I(kind.IdParam) > 0 && row.S("LockedBy").Length == 0 && row.I("OrderState") != 1)
            row.Set("LockedBy", me);
        var lockedBy = row.S("LockedBy");
        bool other = lockedBy.Length > 0 && !string.Equals(lockedBy, me, StringComparison.OrdinalIgnoreCase);
        r.Set("LockedBy", lockedBy).Set("IsReadOnly", other).Set("IsReadOnlyMsg", other ? $"Beleg wird von {UserFullName(lockedBy)} bearbeitet." : "");
    }

    XElement EditableOrder(Call c, OrderKind kind, int id, bool processedToo = false)
    {
        var order = Need(kind.Orders, id, kind.Label);
        var lockedBy = order.S("LockedBy");
        if (lockedBy.Length > 0 && !string.Equals(lockedBy, c.User.S("UserName"), StringComparison.OrdinalIgnoreCase))
            throw new ErpError($"{kind.Label} {order.S("OrderNumber")} is being edited by {UserFullName(lockedBy)}.");
        if (!processedToo && order.I("OrderState") == 1)
            throw new ErpError($"{kind.Label} {order.S("OrderNumber")} is processed and can no longer be changed.");
        return order;
    }

    List<XElement> OrderPositions(OrderKind kind, XElement order) =>
        Db[kind.Positions].Where("OrderID", order.I("OrderID")).Where(p => !p.B("PosDeleted")).ToList();

    void RecalcOrder(OrderKind kind, XElement order)
    {
        decimal sum = 0, weight = 0;
        foreach (var p in OrderPositions(kind, order))
        {
            var line = Math.Round(p.D("Quantity") * p.D("Price") * (1 - p.D("Discount") / 100m), 2);
            p.Set("PriceS", line).Set("DiscountS", Math.Round(p.D("Quantity") * p.D("Price") - line, 2)).Set("WeightS", p.D("Quantity") * p.D("Weight"));
            sum += line;
            weight += p.D("Quantity") * p.D("Weight");
        }
        var tax = Math.Round(sum * 0.19m, 2);
        order.Set("OrderSum", sum).Set("TaxSum", tax).Set("OrderSumGross", sum + tax).Set("WeightSum", weight);
    }

    Reply OrderSave(Call c, OrderKind kind)
    {
        var order = EditableOrder(c, kind, c.I("RecordID"), processedToo: true);
        ApplyData(Db[kind.Orders], order, c.Data, only: kind.Editable);
        return Reply.Text("");
    }

    Reply OrderProcess(Call c, OrderKind kind)
    {
        var order = EditableOrder(c, kind, c.I("RecordID"));
        var positions = OrderPositions(kind, order);
        if (positions.Count == 0) throw new ErpError($"{kind.Label} {order.S("OrderNumber")} has no positions.");
        var data = c.Data;
        var signer = data.S("CustomerSignatureName").Trim();
        if (signer.Length > 0) order.Set("esbSignatureName", signer);
        var image = data.S("CustomerSignatureImage");
        if (image.Contains("base64,"))
            AddDocument(c, kind.Entity, order.I("OrderID"), $"Unterschrift {order.S("OrderNumber")}.png", image[(image.IndexOf("base64,") + 7)..]);
        order.Set("OrderState", 1).Set("ProcessFinal", true).Set("BookingDate", DateTime.Today).Set("LockedBy", "");
        var type = Db[kind.Types].Where("OrderType", order.I("OrderType")).FirstOrDefault();
        if (type != null && type.B("CreatesCommissioning") && order.I("CommissioningOrderID") == 0)
        {
            var stock = positions.Where(p => Db["Products"].Rows.Any(x => x.I("ProductID") == p.I("ProductID") && x.B("IsStock"))).ToList();
            if (stock.Count > 0)
            {
                var comm = NewCommissioningOrder(c, kind.CommissioningType, $"{(kind == Sales ? "Verkauf" : "Einkauf")} {order.S("OrderNumber")}",
                    order.S("OrderNumber"), order.S("Matchcode"));
                foreach (var p in stock)
                {
                    var product = ProductRow(p.I("ProductID"));
                    int wh = p.I("WarehouseID") > 0 ? p.I("WarehouseID") : DefaultWarehouse(product);
                    AddCommissioningPos(comm, product, p.I("VariantID"), p.D("Quantity"),
                        kind == Sales ? wh : 0, kind == Sales ? 0 : wh);
                }
                order.Set("CommissioningOrderID", comm.I("CommissioningOrderID"));
            }
        }
        return Reply.Text(order.I("CommissioningOrderID") > 0 ? order.S("CommissioningOrderID") : "");
    }

    Reply OrderTransform(Call c, OrderKind kind)
    {
        var order = EditableOrder(c, kind, c.I("RecordID"), processedToo: true);
        if (order.I("OrderState") != 1) throw new ErpError($"{kind.Label} {order.S("OrderNumber")} must be processed before it can be transformed.");
        var type = Db[kind.Types].Where("OrderType", c.I("OrderType")).FirstOrDefault()
                   ?? throw new ErpError($"Order type {c.I("OrderType")} does not exist.");
        if (type.I("OrderType") == order.I("OrderType")) throw new ErpError($"{kind.Label} {order.S("OrderNumber")} already is a {type.S("TypeDesc")}.");
        var orders = Db[kind.Orders];
        var copy = order.Copy().Set("OrderID", 0).Set("OrderType", type.I("OrderType")).Set("OrderTypeInitials", type.S("TypeInitials"))
            .Set("OrderTypeDesc", type.S("TypeDesc")).Set("OrderState", 0).Set("OrderDate", DateTime.Today).Set("CreationDate", DateTime.Now)
            .Set("Completed", false).Set("OrderCompleted", false).Set("OrderCompleted1", false).Set("ProcessFinal", false)
            .Set("CommissioningOrderID", 0).Set("esbSignatureName", "").Set("LockedBy", "").Set("BookingDate", "")
            .Set("ReferenceText", $"aus {order.S("OrderTypeDesc")} {order.S("OrderNumber")}").Set("UserName", c.MyName);
        orders.Insert(copy);
        copy.Set("OrderNumber", Number(type.S("TypeInitials"), copy.I("OrderID")));
        var positions = Db[kind.Positions];
        foreach (var p in OrderPositions(kind, order))
            positions.Insert(p.Copy().Set("OrderPosID", 0).Set("OrderID", copy.I("OrderID")).Set("PosCompleted", false).Set("PosCompleted1", false)
                .Set("ReferenceNumber", order.S("OrderNumber")));
        order.Set("OrderCompleted", true).Set("Completed", true);
        RecalcOrder(kind, copy);
        return Reply.Text(copy.I("OrderID"), copy.I("OrderID"));
    }

    Reply OrderPosConfirm(Call c, OrderKind kind)
    {
        var order = EditableOrder(c, kind, c.I("RecordID"));
        var pos = Need(kind.Positions, c.I(kind.PosIdParam), "Order position");
        if (pos.I("OrderID") != order.I("OrderID"))
            throw new ErpError($"Position {pos.I("OrderPosID")} does not belong to {kind.Label} {order.S("OrderNumber")}.");
        var data = c.Data;
        if (data.B("PosDeleted"))
            Db[kind.Positions].Delete(pos);
        else
        {
            if (!Val.TryDec(data.S("Quantity"), out var qty)) throw new ErpError($"'{data.S("Quantity")}' is not a quantity.");
            if (qty < 0) throw new ErpError("A quantity cannot be negative.");
            if (pos.B("HasSerialNumbers") && qty != Math.Truncate(qty)) throw new ErpError("Products with serial numbers need whole quantities.");
            pos.Set("Quantity", qty).Set("PosCompleted", true);
        }
        RecalcOrder(kind, order);
        return Reply.Text("");
    }

    Reply OrderReleaseLocks(Call c, OrderKind kind)
    {
        var order = Need(kind.Orders, c.I("RecordID"), kind.Label);
        if (string.Equals(order.S("LockedBy"), c.User.S("UserName"), StringComparison.OrdinalIgnoreCase)) order.Set("LockedBy", "");
        return Reply.Text("");
    }

    // ---------------------------------------------------------------- product planning (computed)

    /// <summary>
    /// GET ProductPlanning: open demand and supply of a product from the open sales orders (0),
    /// purchase orders (1) and production orders (6); without Details one summary row.
    /// </summary>
    Reply GetProductPlanning(Call c)
    {
        int productId = c.I("ProductID"), variantId = c.I("VariantID");
        var product = ProductRow(productId);
        var unit = product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit");
        IEnumerable<XElement> OpenLines(OrderKind kind, int planningType) =>
            from p in Db[kind.Positions].Rows
            where p.I("ProductID") == productId && (variantId == 0 || p.I("VariantID") == variantId) && !p.B("PosDeleted")
            let o = Db[kind.Orders].Find(p.I("OrderID"))
            where o != null && !o.B("OrderCompleted")
            let t = Db[kind.Types].Where("OrderType", o.I("OrderType")).FirstOrDefault()
            where t != null && t.S("FilterGroup") == "Orders"
            select Plan(planningType, o.I("OrderID"), o.S("OrderNumber"), o.S("Matchcode"), $"{o.S("Name1")} {o.S("City")}".Trim(),
                        p.D("Quantity"), p.T("DeliveryDate") > DateTime.MinValue ? p.T("DeliveryDate") : o.T("DeliveryDate"));
        IEnumerable<XElement> Production() =>
            from o in Db["PPSOrders"].Rows
            where o.I("ProductID") == productId && (variantId == 0 || o.I("VariantID") == variantId) && !o.B("IsClosed")
            select Plan(6, o.I("PPSOrderID"), o.S("PPSOrderNumber"), o.S("CustomerMatchCode"), o.S("DescriptionText"),
                        Math.Max(0, o.D("OrderQuantity") - o.D("State5")), o.T("EndDate"));
        XElement Plan(int type, int orderId, string number, string reference, string description, decimal qty, DateTime delivery) =>
            new("ProductPlan", new XElement("ProductID", productId), new XElement("VariantID", variantId),
                new XElement("Decimals", product.I("BaseDecimals")), new XElement("PlanningType", type), new XElement("OrderID", orderId),
                new XElement("Quantity", Val.Str(qty)), new XElement("Unit", unit), new XElement("OrderNumber", number),
                new XElement("ReferenceNumber", reference), new XElement("ReferenceDeschription", description),
                new XElement("DeliveryDate", Val.Str(delivery)));

        var type = c.S("PlanningType").Trim();
        List<XElement> rows;
        if (c.B("Details") && type is "Sales" or "0") rows = OpenLines(Sales, 0).ToList();
        else if (c.B("Details") && type is "Purchase" or "1") rows = OpenLines(Purchase, 1).ToList();
        else if (c.B("Details") && type is "Production" or "6") rows = Production().ToList();
        else
        {
            decimal sales = OpenLines(Sales, 0).Sum(r => r.D("Quantity")), purchase = OpenLines(Purchase, 1).Sum(r => r.D("Quantity")),
                    pps = Production().Sum(r => r.D("Quantity")), stock = StockOf(productId, variantId == 0 ? -1 : variantId, 0);
            var summary = Plan(-1, 0, "", "", "", stock + purchase + pps - sales, DateTime.MinValue);
            summary.Add(new XElement("SalesPlanning", Val.Str(sales)), new XElement("PurchasePlanning", Val.Str(purchase)),
                        new XElement("PPSPlanning", Val.Str(pps)));
            rows = new List<XElement> { summary };
        }
        rows = rows.OrderBy(r => r.T("DeliveryDate")).ToList();
        return Reply.List(new XElement("ProductPlanning", rows), rows.Count);
    }
}
