// Stand-in for the ERP server: service work. Devices and their services, support cases (create,
// edit, take over), the service report of a case (its times and material, computed from the
// employee times and material bookings booked on it; confirming it creates a sales order), and
// projects with their activities.
using System.Xml.Linq;

namespace ErpServer;

public sealed partial class Erp
{
    // ================================================================ devices

    Reply SaveDeviceService(Call c)
    {
        var device = Need("Devices", c.I("RecordID"), "Device");
        var t = Db["DeviceService"];
        var data = c.Data;
        int id = data.I("DeviceServiceID");
        if (data.S("Description").Trim().Length == 0 && !HasPermission(c, "esbDevManag_AppAllowDeviceServiceWithoutDesc"))
            throw new ErpError("The service needs a description.");
        var type = data.I("ServiceTypeID") > 0
            ? Db["DeviceServiceTypes"].Find(data.I("ServiceTypeID")) ?? throw new ErpError($"Service type {data.I("ServiceTypeID")} does not exist.")
            : null;
        XElement service;
        if (id == 0)
        {
            service = t.NewRow();
            ApplyData(t, service, data, except: new[] { "SupportCaseID", "SupportCaseNumber" });
            service.Set("DeviceID", device.I("DeviceID"));
            if (service.T("ServiceDate") == DateTime.MinValue) service.Set("ServiceDate", DateTime.Today);
            t.Insert(service);
        }
        else
        {
            service = Need("DeviceService", id, "Device service");
            if (service.I("DeviceID") != device.I("DeviceID")) throw new ErpError($"Service {id} does not belong to device {device.S("DeviceNumber")}.");
            ApplyData(t, service, data, except: new[] { "DeviceID", "SupportCaseID", "SupportCaseNumber" });
        }
        if (type != null)
        {
            service.Set("ServiceTypeDesc", type.S("ServiceTypeDesc"));
            if (service.I("ServiceIntervalDays") == 0) service.Set("ServiceIntervalDays", type.I("DefaultInterval"));
        }
        var interval = Db["DeviceServiceIntervalDays"].Where("ServiceIntervalDays", service.I("ServiceIntervalDays")).FirstOrDefault();
        service.Set("ServiceIntervalDesc", interval?.S("ServiceIntervalDesc") ?? (service.I("ServiceIntervalDays") > 0 ? $"{service.I("ServiceIntervalDays")} Tage" : ""));
        var next = service.T("NextServiceDateMan") > DateTime.MinValue ? service.T("NextServiceDateMan")
                 : service.I("ServiceIntervalDays") > 0 && service.T("ServiceDate") > DateTime.MinValue ? service.T("ServiceDate").AddDays(service.I("ServiceIntervalDays"))
                 : DateTime.MinValue;
        service.Set("NextServiceDate", next);
        if (data.I("SupportCaseID") == -1)
        {
            var caseRow = NewSupportCase(c, device.I("CustomerAddressID"), device.I("DeviceID"), 0,
                $"{service.S("ServiceTypeDesc")} {service.S("Description")}".Trim());
            service.Set("SupportCaseID", caseRow.I("CaseID")).Set("SupportCaseNumber", caseRow.S("CaseNumber"));
        }
        if (service.B("Completed"))
            device.Set("LastService", service.T("ServiceDate")).Set("NextService", next);
        else if (next > DateTime.MinValue && (device.T("NextService") == DateTime.MinValue || next < device.T("NextService")))
            device.Set("NextService", next);
        device.Set("ServiceType", service.S("ServiceTypeDesc")).Set("ServiceIntervall", service.S("ServiceIntervalDesc")).Set("ChangeDate", DateTime.Now);
        return Reply.Text(service.I("DeviceServiceID"), service.I("DeviceServiceID"));
    }

    // ================================================================ support cases

    /// <summary>A new case for an address and/or device (a device brings its customer address).</summary>
    XElement NewSupportCase(Call c, int addressId, int deviceId, int projectId, string description)
    {
        var device = deviceId > 0 ? Need("Devices", deviceId, "Device") : null;
        if (addressId == 0 && device != null) addressId = device.I("CustomerAddressID");
        if (addressId == 0) throw new ErpError("A support case needs an address or a device.");
        var address = Need("Addresses", addressId, "Address");
        var state = Db["SupportCaseStates"].Rows.First();
        var department = Db["SupportDepartments"].Rows.First();
        var t = Db["SupportCases"];
        var row = t.NewRow()
            .Set("AddressID", addressId).Set("CustomerID", addressId).Set("CustomerNumber", address.S("AddressNumber"))
            .Set("AddressNumber", address.S("AddressNumber")).Set("AddressMatchCode", address.S("Matchcode"))
            .Set("AddressName1", address.S("Name1")).Set("AddressName2", address.S("Name2")).Set("AddressStreet1", address.S("Street"))
            .Set("AddressStreet2", address.S("Street2")).Set("AddressPostalCode", address.S("PostalCode")).Set("AddressCity", address.S("City"))
            .Set("AddressPhoneNr", address.S("PhoneNr")).Set("PhoneNr", address.S("PhoneNr"))
            .Set("AddressMapLat", address.S("MapLat")).Set("AddressMapLng", address.S("MapLng"))
            .Set("ProjectID", projectId).Set("CaseDesc", description).Set("CasePriority", 0).Set("PriorityDesc", "Normal")
            .Set("CaseStateID", state.I("CaseStateID")).Set("DepartmentID", department.I("DepartmentID"))
            .Set("HandlingUser", c.MyInitials).Set("UserName", c.MyName).Set("CreatorUser", c.MyInitials).Set("SourceDesc", "App")
            .Set("CreationDate", DateTime.Now).Set("DueDate", DateTime.Today.AddDays(7)).Set("IsActive", true).Set("InvoiceType", 11);
        if (device != null)
            row.Set("DeviceID", deviceId).Set("ProductID", device.I("ProductID")).Set("ProductNumber", device.S("ProductNumber"))
               .Set("ProductMatchcode", device.S("ProductMatchCode")).Set("ProductName1", device.S("ProductName1"))
               .Set("ProductName2", device.S("ProductName2")).Set("SerialNumber", device.S("DeviceSerialNumber"));
        RefreshSupportCase(row);
        t.Insert(row);
        return row.Set("CaseNumber", Number("SC", row.I("CaseID")));
    }

    /// <summary>Fills the descriptions that follow from a case's IDs (state, department, contact, handler).</summary>
    void RefreshSupportCase(XElement row)
    {
        var state = Db["SupportCaseStates"].Find(row.I("CaseStateID")) ?? throw new ErpError($"Support case state {row.I("CaseStateID")} does not exist.");
        bool completed = state.B("IsCompleted");
        row.Set("CaseState", state.I("CaseStateID")).Set("CaseStateDesc", state.S("CaseStateDesc")).Set("StatusColor", state.S("StatusColor"))
           .Set("IsCompleted", completed).Set("CompletedDate", completed ? (row.T("CompletedDate") > DateTime.MinValue ? row.T("CompletedDate") : DateTime.Now) : DateTime.MinValue)
           .Set("ChangeDate", DateTime.Now)
           .Set("PriorityDesc", row.I("CasePriority") switch { -1 => "Niedrig", 1 => "Hoch", 2 => "Dringend", _ => "Normal" });
        var department = Db["SupportDepartments"].Find(row.I("DepartmentID"));
        if (row.I("DepartmentID") > 0 && department == null) throw new ErpError($"Department {row.I("DepartmentID")} does not exist.");
        row.Set("DepartmentDesc", department?.S("DepartmentDesc") ?? "");
        var contact = row.I("ContactID") > 0 ? Db["AddressContacts"].Find(row.I("ContactID")) ?? throw new ErpError($"Contact {row.I("ContactID")} does not exist.") : null;
        row.Set("ContactMatchCode", contact?.S("Matchcode") ?? "").Set("ContactPhoneNr", contact?.S("PhoneNr") ?? "")
           .Set("ContactMobilePhoneNr", contact?.S("MobilePhone") ?? "").Set("ContactEMail", contact?.S("EMail") ?? row.S("ContactEMail"));
        var handler = Db["DatabaseUsers"].Rows.FirstOrDefault(u => string.Equals(u.S("UserInitials"), row.S("HandlingUser"), StringComparison.OrdinalIgnoreCase));
        if (row.S("HandlingUser").Length > 0 && handler == null) throw new ErpError($"Unknown user '{row.S("HandlingUser")}'.");
        row.Set("UserName", handler?.S("UserName") ?? "");
    }

    static readonly string[] SupportCaseEditable =
    {
        "CaseDesc", "SupportQuestion", "SupportReply", "CaseStateID", "ContactID", "DepartmentID", "HandlingUser", "CasePriority",
        "DueDate", "CategoryID1", "CategoryID2", "CategoryID3", "MemoText", "IsPublic", "ContactEMail",
    };

    Reply SaveSupportCase(Call c)
    {
        var data = c.Data;
        int id = c.I("RecordID");
        if (id == 0)
        {
            var row = NewSupportCase(c, data.I("AddressID"), data.I("DeviceID"), data.I("ProjectID"), data.S("CaseDesc").Trim());
            // Only what the app filled in; the defaults of NewSupportCase stay for the rest.
            var cases = Db["SupportCases"];
            ApplyData(cases, row, data, only: SupportCaseEditable.Where(f => Val.Normalize(data.S(f), cases.Kind(f)).Trim() is { Length: > 0 } v && v != "0"));
            RefreshSupportCase(row);
            return Reply.Text(row.I("CaseID"), row.I("CaseID"));
        }
        var existing = Need("SupportCases", id, "Support case");
        if (existing.B("esbSupportFreeze")) throw new ErpError($"Support case {existing.S("CaseNumber")} is frozen.");
        var edited = existing.Copy();
        ApplyData(Db["SupportCases"], edited, data, only: SupportCaseEditable);
        // The app edits the state as CaseState and the handler as HandlingUser; it sends CaseStateID and
        // UserName back as it loaded them.
        if (data.Element("CaseState") != null)
            edited.Set("CaseStateID", data.I("CaseState"));
        RefreshSupportCase(edited);
        existing.ReplaceNodes(edited.Nodes());
        return Reply.Text(id, id);
    }

    /// <summary>The service report of a case: its employee times (Z…) and material (M…), computed.</summary>
    IEnumerable<XElement> SupportCaseBookings(Call c)
    {
        var t = Db["SupportCaseBookingsProcess"];
        foreach (var sc in Db["SupportCases"].Rows)
        {
            var checkedIds = sc.S("CheckedInvoicePositions").Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            XElement Row(string token, int id, int typeId, string type, string initial, string number, string typeDesc, string desc,
                         string unit, decimal qty, decimal sum, decimal cost, DateTime date, XElement source)
            {
                var order = source.I("OrderID") > 0 ? Db["SalesOrders"].Find(source.I("OrderID")) : null;
                return t.NewRow().Set("BookingID", id).Set("CaseID", sc.I("CaseID")).Set("BookingTypeID", typeId)
                    .Set("CustomerID", sc.I("CustomerID")).Set("CustomerNumber", sc.S("CustomerNumber"))
                    .Set("OrderID", source.I("OrderID")).Set("OrderNumber", order?.S("OrderNumber") ?? "")
                    .Set("InvoiceType", sc.I("InvoiceType")).Set("SupportCaseBookingID", token).Set("BookingType", type)
                    .Set("TypeDesc", type).Set("TypeInitial", initial).Set("BookingTypeNumber", number).Set("BookingTypeDesc", typeDesc)
                    .Set("BookingDesc", desc).Set("Unit", unit).Set("Quantity", qty).Set("Sum", sum).Set("CostSum", cost)
                    .Set("BookingDate", date).Set("Booked", source.I("OrderID") > 0).Set("ShowBookingPrices", sc.B("ShowBookingPrices"))
                    .Set("Selected", checkedIds.Contains(token)).Set("EmployeeTimeActivityName", typeId == 1 ? typeDesc : "");
            }
            foreach (var time in Db["EmployeeTime"].Rows.Where(e => SameEntity(e.S("EntityName"), "SupportCases") && e.I("EntityDataID") == sc.I("CaseID")))
                yield return Row($"Z{time.I("EmployeeTimeID")}", time.I("EmployeeTimeID"), 1, "Zeit", "Z", time.S("ActivityID"), time.S("ActivityName"),
                    time.S("Memo").Length > 0 ? time.S("Memo") : $"{time.S("EmployeeName")} {time.S("Description")}".Trim(), time.S("Unit"),
                    time.D("Quantity"), time.D("Sum"), time.D("SumEmployeeCost"), time.T("Date"), time);
            foreach (var mat in Db["MaterialBooking"].Rows.Where(m => SameEntity(m.S("EntityName"), "SupportCases") && m.I("EntityDataID") == sc.I("CaseID")))
            {
                var price = Db["Products"].Rows.FirstOrDefault(p => p.I("ProductID") == mat.I("ProductID"))?.D("PriceUnit") ?? 0;
                yield return Row($"M{mat.I("MaterialBookingID")}", mat.I("MaterialBookingID"), 2, "Material", "M", mat.S("ProductNumber"), mat.S("Name1"),
                    mat.S("Memo"), mat.S("StockUnit"), mat.D("Quantity"), Math.Round(price * mat.D("Quantity"), 2), 0, mat.T("Date"), mat);
            }
        }
    }

    Reply SaveSupportCaseBookings(Call c)
    {
        var sc = Need("SupportCases", c.I("RecordID"), "Support case");
        var data = c.Data;
        ApplyData(Db["SupportCases"], sc, data, only: new[] { "CheckedInvoicePositions", "ShowOnlyCheckedInvoicePositions", "IsObligingness", "InvoiceType", "ContactEMail" });
        sc.Set("InvoiceTypeDesc", sc.I("InvoiceType") switch { 3 => "Kulanz", 8 => "Garantie", _ => "Rechnung" });
        if (data.S("CustomerSignatureName").Trim().Length > 0) sc.Set("esbSignatureName", data.S("CustomerSignatureName").Trim());
        var image = data.S("CustomerSignatureImage");
        // Until the customer signs, the app sends a blank image; HasCustomerSignature says whether the pad holds strokes.
        if (data.B("HasCustomerSignature") && image.Contains("base64,"))
            AddDocument(c, "SupportCases", sc.I("CaseID"), $"Unterschrift {sc.S("CaseNumber")}.png", image[(image.IndexOf("base64,") + 7)..]);
        int orderId = c.I("BookedOrderID");
        if (c.B("CreateOrder"))
            orderId = OrderFromBookings(c, sc).I("OrderID");
        if (c.B("SendMail"))
        {
            var mail = sc.S("ContactEMail").Trim();
            if (mail.Length == 0) throw new ErpError("Enter the e-mail address the confirmation goes to.");
            var order = orderId > 0 ? Need("SalesOrders", orderId, "Sales order") : throw new ErpError("Confirm the report first: there is no order to send.");
            Db.Outbox.Add($"mail {DateTime.Now:yyyy-MM-dd HH:mm:ss} to {mail}: Servicebericht {sc.S("CaseNumber")} / {order.S("OrderNumber")}");
        }
        return Reply.Text(orderId > 0 ? orderId.ToString() : "");
    }

    /// <summary>A delivery note for the selected, not yet ordered positions of a service report.</summary>
    XElement OrderFromBookings(Call c, XElement sc)
    {
        var bookings = SupportCaseBookings(c).Where(b => b.I("CaseID") == sc.I("CaseID") && b.B("Selected")).ToList();
        if (bookings.Count == 0) throw new ErpError("Select the positions of the report first.");
        if (bookings.FirstOrDefault(b => b.B("Booked")) is { } done)
            throw new ErpError($"{done.S("BookingTypeDesc")} is already in order {done.S("OrderNumber")}.");
        var type = Db["SalesOrderTypes"].Rows.First(r => r.S("FilterGroup") == "Deliveries");
        var address = Need("Addresses", sc.I("AddressID"), "Address");
        var orders = Db["SalesOrders"];
        var order = orders.Insert(orders.NewRow().Set("OrderType", type.I("OrderType")).Set("OrderTypeInitials", type.S("TypeInitials"))
            .Set("OrderTypeDesc", type.S("TypeDesc")).Set("OrderState", 0).Set("DivisionNr", 1).Set("CustomerID", address.I("AddressID"))
            .Set("AddressID", address.I("AddressID")).Set("CustomerNumber", address.S("AddressNumber")).Set("Matchcode", address.S("Matchcode"))
            .Set("Name1", address.S("Name1")).Set("Name2", address.S("Name2")).Set("Street1", address.S("Street")).Set("Country", address.S("Country"))
            .Set("PostalCode", address.S("PostalCode")).Set("City", address.S("City")).Set("UserName", c.MyName).Set("CurrUnit", "EUR")
            .Set("ReferenceText", $"Servicebericht {sc.S("CaseNumber")}").Set("ContactID", sc.I("ContactID")).Set("ContactName", sc.S("ContactMatchCode"))
            .Set("CreationDate", DateTime.Now).Set("OrderDate", DateTime.Today).Set("DeliveryDate", DateTime.Today)
            .Set("esbSignatureName", sc.S("esbSignatureName")));
        order.Set("OrderNumber", Number(type.S("TypeInitials"), order.I("OrderID")));
        var service = Db["Products"].Rows.First(p => p.B("IsService") && p.I("VariantID") == 0);
        var positions = Db["SalesOrderPos"];
        int index = 0;
        foreach (var b in bookings)
        {
            var product = b.I("BookingTypeID") == 1 ? service : ProductRow(Db["MaterialBooking"].Find(b.I("BookingID")).I("ProductID"));
            var price = sc.B("IsObligingness") ? 0 : b.D("Quantity") == 0 ? 0 : Math.Round(b.D("Sum") / b.D("Quantity"), 2);
            if (b.I("BookingTypeID") == 1 && price == 0 && !sc.B("IsObligingness")) price = service.D("PriceUnit");
            index++;
            positions.Insert(positions.NewRow().Set("OrderID", order.I("OrderID")).Set("PosIndex", index).Set("PosNumber", index)
                .Set("ProductID", product.I("ProductID")).Set("ProductType", product.I("ProductType")).Set("ProductNumber", product.S("ProductNumber"))
                .Set("ProductName", product.S("Name1")).Set("Name1", product.S("Name1")).Set("Name2", b.S("BookingDesc"))
                .Set("Unit", b.S("Unit")).Set("Quantity", b.D("Quantity")).Set("Price", price).Set("PriceDecimals", 2)
                .Set("QuantityDecimals", product.I("BaseDecimals")).Set("Weight", product.D("ProductWeight")).Set("WeightUnit", product.S("WeightUnit"))
                .Set("ReferenceNumber", sc.S("CaseNumber")).Set("DeliveryDate", DateTime.Today));
            var source = b.I("BookingTypeID") == 1 ? Db["EmployeeTime"].Find(b.I("BookingID")) : Db["MaterialBooking"].Find(b.I("BookingID"));
            source.Set("OrderID", order.I("OrderID"));
        }
        RecalcOrder(Sales, order);
        return order;
    }

    // ================================================================ projects

    Reply ActivityCompleted(Call c)
    {
        var activity = Need("ProjectActivities", c.I("RecordID"), "Project activity");
        var project = Need("Projects", activity.I("ProjectID"), "Project");
        if (project.B("IsCompleted")) throw new ErpError($"Project {project.S("ProjectNumber")} is completed.");
        bool done = c.B("Completed");
        if (done && activity.I("EmployeeTimeID") > 0) throw new ErpError($"Stop the running time of '{activity.S("Description")}' first.");
        activity.Set("Completed", done).Set("CompletedUserDate", done ? DateTime.Now : DateTime.MinValue).Set("UserName", c.MyName);
        return Reply.Text(done ? "completed" : "reopened");
    }

    Reply CreateActivitySupportCase(Call c)
    {
        var activity = Need("ProjectActivities", c.I("RecordID"), "Project activity");
        if (activity.I("CaseID") > 0) throw new ErpError($"Activity '{activity.S("Description")}' already has support case {activity.S("CaseNumber")}.");
        var project = Need("Projects", activity.I("ProjectID"), "Project");
        var sc = NewSupportCase(c, project.I("ProjectAddressID") > 0 ? project.I("ProjectAddressID") : project.I("AddressID"), 0,
            project.I("ProjectID"), $"{project.S("ProjectNumber")}: {activity.S("Description")}");
        activity.Set("CaseID", sc.I("CaseID")).Set("CaseNumber", sc.S("CaseNumber"));
        return Reply.Text(sc.I("CaseID"), sc.I("CaseID"));
    }
}
