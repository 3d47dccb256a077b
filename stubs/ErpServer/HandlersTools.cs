// Stand-in for the ERP server: the generic SET helpers (find, insert, update from ProcessData,
// set one field) and the handlers of the cross-module services: tasks, memo texts, documents,
// printing, data combos, checklists, employee times and material bookings.
using System.Text;
using System.Xml.Linq;

namespace ErpServer;

public sealed partial class Erp
{
    // ================================================================ generic helpers

    /// <summary>A row by its ID, or a refusal naming what was not found.</summary>
    XElement Need(string table, int id, string what = null)
    {
        var t = Db[table];
        return (t.Name == "Products" ? t.Rows.Where(r => r.I("ProductID") == id).OrderBy(r => r.I("VariantID")).FirstOrDefault() : t.Find(id))
               ?? throw new ErpError($"{what ?? table} {id} not found.");
    }

    /// <summary>
    /// Copies the fields of a ProcessData VO into a row: only fields the table knows, never the
    /// key, nothing with sub-elements (charge/serial lists); values are normalised to the stored
    /// formats (German decimals and dates).
    /// </summary>
    static void ApplyData(Table t, XElement row, XElement data, IEnumerable<string> only = null, IEnumerable<string> except = null)
    {
        var onlySet = only == null ? null : new HashSet<string>(only, StringComparer.OrdinalIgnoreCase);
        var exceptSet = new HashSet<string>(except ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        foreach (var e in data.Elements())
        {
            var name = t.FieldName(e.Name.LocalName);
            if (name == null || e.HasElements || name == t.Key || exceptSet.Contains(name)) continue;
            if (onlySet != null && !onlySet.Contains(name)) continue;
            row.Set(name, Val.Normalize(e.Value, t.Kind(name)));
        }
    }

    Reply SetField(Call c, string table, int id, string field, object value)
    {
        Need(table, id).Set(field, value);
        return Reply.Text("");
    }

    Reply TakeOnMe(Call c, string table, string initialsField, string nameField)
    {
        var row = Need(table, c.I("RecordID"));
        row.Set(initialsField, c.MyInitials).Set(nameField, c.MyName);
        if (row.Has("ChangeDate")) row.Set("ChangeDate", DateTime.Now);
        return Reply.Text(c.MyInitials);
    }

    static int Priority(Call c)
    {
        var p = c.I("Priority");
        if (p is < -1 or > 2) throw new ErpError($"Priority {p} is not valid (-1 low, 0 normal, 1 high, 2 urgent).");
        return p;
    }

    static string Number(string prefix, int id) => $"{prefix}-{id:00000}";

    // ---------------------------------------------------------------- entities by name

    /// <summary>Entity names of the app (EntityName, ReferenceEntity, TaskCommand, photo names) → table.</summary>
    static readonly Dictionary<string, string> EntityTables = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Addresses"] = "Addresses", ["Contacts"] = "AddressContacts", ["Products"] = "Products",
        ["ProductVariants"] = "ProductVariants", ["Tasks"] = "Tasks", ["Task"] = "Tasks",
        ["esbDevices"] = "Devices", ["SupportCases"] = "SupportCases", ["Projects"] = "Projects",
        ["esbProjectActivities"] = "ProjectActivities", ["PPSOrders"] = "PPSOrders",
        ["PPSOrderPositions"] = "PPSOrderPos", ["StockSessions"] = "StockSessions",
        ["esbCommissioningOrders"] = "CommissioningOrders", ["esbCommissioningOrderPos"] = "CommissioningOrderPos",
        ["Inventories"] = "Inventories", ["InventoryPos"] = "InventoryPos",
        ["SalesOrders"] = "SalesOrders", ["SalesOrderPos"] = "SalesOrderPos",
        ["PurchaseOrders"] = "PurchaseOrders", ["PurchaseOrderPos"] = "PurchaseOrderPos",
        ["esbCheckLists"] = "CheckLists", ["esbCheckListStepPos"] = "CheckListStepPos", ["esbQAOrders"] = "QAOrders",
    };

    /// <summary>Numeric entity IDs (checklists, employee times).</summary>
    static readonly Dictionary<string, int> EntityNumbers = new(StringComparer.OrdinalIgnoreCase)
    {
        ["SupportCases"] = 7600, ["Projects"] = 6100, ["PPSOrders"] = 11000, ["PPSOrderPositions"] = 11100, ["esbQAOrders"] = 70800,
    };

    static bool SameEntity(string a, string b)
    {
        static string N(string s) => string.Equals(s?.Trim(), "Task", StringComparison.OrdinalIgnoreCase) ? "Tasks" : s?.Trim() ?? "";
        return string.Equals(N(a), N(b), StringComparison.OrdinalIgnoreCase);
    }

    XElement FindEntity(string entityName, int id)
    {
        if (!EntityTables.TryGetValue(entityName?.Trim() ?? "", out var table))
            throw new ErpError($"Unknown entity '{entityName}'.");
        return Need(table, id, entityName);
    }

    /// <summary>"number name" of any record, for descriptions, print-outs and mails.</summary>
    static string Display(XElement r)
    {
        string First(params string[] fields) => fields.Select(r.S).FirstOrDefault(v => v.Length > 0) ?? "";
        var number = First("OrderNumber", "CaseNumber", "ProjectNumber", "PPSOrderNumber", "CommissioningOrderNumber", "QAOrderNumber",
                           "DeviceNumber", "ProductNumber", "AddressNumber", "ContactNumber", "CheckListNumber", "InventoryID", "SessionID", "TaskID");
        var name = First("CaseDesc", "DescriptionText", "Description", "ProjectMatchCode", "DeviceName", "Matchcode", "Name1",
                         "InventoryDesc", "SessionDesc", "CheckListName", "TaskDesc", "LastName", "StepPosDesc", "PosDescriptionText");
        return $"{number} {name}".Trim();
    }

    // ================================================================ tasks

    static readonly string[] TaskStates = { "Offen", "In Bearbeitung", "Erledigt" };

    void RefreshTask(XElement task)
    {
        var state = Math.Clamp(task.I("TaskState"), 0, 2);
        task.Set("TaskState", state).Set("TaskStateDesc", TaskStates[state]).Set("TaskDone", state == 2).Set("ChangedDate", DateTime.Now);
        foreach (var f in new[] { "UserName", "CreatorName" })
            if (task.S(f).Length > 0 && !Db["DatabaseUsers"].Rows.Any(u => string.Equals(u.S("UserInitials"), task.S(f), StringComparison.OrdinalIgnoreCase)))
                throw new ErpError($"Unknown user '{task.S(f)}' in {f}.");
    }

    Reply SaveTask(Call c)
    {
        var t = Db["Tasks"];
        var data = c.Data;
        int id = c.I("RecordID") > 0 ? c.I("RecordID") : data.I("TaskID");
        XElement task;
        if (id == 0)
        {
            if (data.S("TaskDesc").Trim().Length == 0) throw new ErpError("The task needs a description.");
            task = t.NewRow();
            ApplyData(t, task, data);
            if (task.S("UserName").Length == 0) task.Set("UserName", c.MyInitials);
            if (task.S("CreatorName").Length == 0) task.Set("CreatorName", c.MyInitials);
            if (task.T("TaskDate") == DateTime.MinValue) task.Set("TaskDate", DateTime.Today);
            task.Set("CreationDate", DateTime.Now);
            RefreshTask(task);
            t.Insert(task);
        }
        else
        {
            task = Need("Tasks", id, "Task");
            if (data.Element("TaskDesc") != null && data.S("TaskDesc").Trim().Length == 0) throw new ErpError("The task needs a description.");
            var edited = task.Copy();
            ApplyData(t, edited, data, except: new[] { "CreationDate", "TaskCommand", "ChangedDate" });
            RefreshTask(edited);                                   // refuses unknown users before anything changes
            task.ReplaceNodes(edited.Nodes());
        }
        return Reply.Text(task.I("TaskID"), task.I("TaskID"));
    }

    Reply NewTask(Call c)
    {
        var entity = c.S("Entity").Trim();
        int id = c.I("EntityDataID");
        var t = Db["Tasks"];
        var task = t.NewRow();
        var desc = c.S("TaskDesc").Trim();
        if (entity.Length > 0)
        {
            var target = FindEntity(entity, id);
            task.Set("TaskCommand", $"{entity};{id}");
            if (desc.Length == 0) desc = $"Aufgabe zu {Display(target)}";
            if (target.I("AddressID") > 0) task.Set("AddressID", target.I("AddressID"));
        }
        if (desc.Length == 0) throw new ErpError("The task needs a description or an entity.");
        task.Set("TaskDesc", desc).Set("UserName", c.MyInitials).Set("CreatorName", c.MyInitials)
            .Set("TaskDate", DateTime.Today).Set("TaskDueDate", DateTime.Today.AddDays(7)).Set("CreationDate", DateTime.Now)
            .Set("Importance", 0).Set("TaskState", 0).Set("TaskType", 1).Set("PriorityDesc", "Normal");
        RefreshTask(task);
        t.Insert(task);
        return Reply.Text(task.I("TaskID"), task.I("TaskID"));
    }

    // ================================================================ memo texts (DataService)

    Reply SetEntityText(Call c, string textType)
    {
        var entity = c.Need("EntityName");
        var row = FindEntity(entity, c.I("RecordID"));
        var t = Db[EntityTables[entity.Trim()]];
        // A checklist position's memo is the value memo; its MemoText is the hint from the template.
        var field = textType == "MemoText" ? (t.HasField("StepPosValueMemo") ? "StepPosValueMemo" : t.HasField("MemoText") ? "MemoText" : t.HasField("Memo") ? "Memo" : null) : t.FieldName(textType);
        if (field == null) throw new ErpError($"{entity} has no {textType}.");
        row.Set(field, c.S("MemoText"));
        return Reply.Text("");
    }

    // ================================================================ documents

    Reply SaveEntityDocument(Call c)
    {
        var fileName = c.S("FileName").Trim();
        string entity = c.S("EntityName").Trim(), refEntity = c.S("ReferenceEntityName").Trim();
        int id = c.I("EntityDataID"), refId = c.I("ReferenceEntityDataID");
        if (entity.Length == 0)
        {
            // Photo sync: "{Entity}_{ID}_{RefEntity}_{RefID}_{ddMMyyyyHHmmss}.jpg" is the only link.
            var parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            if (parts.Length < 5 || !int.TryParse(parts[1], out id))
                throw new ErpError($"File name '{fileName}' does not name an entity (expected Entity_ID_RefEntity_RefID_time.jpg).");
            entity = parts[0];
            refId = Val.Int(parts[^2]);
            refEntity = string.Join("_", parts[2..^2]);
        }
        if (fileName.Length == 0) throw new ErpError("The document needs a file name.");
        FindEntity(entity, id);
        var base64 = c.S("BinaryData64").Trim();
        if (base64.Length == 0) throw new ErpError($"No file content was sent for '{fileName}'.");
        try { Convert.FromBase64String(base64); }
        catch (FormatException) { throw new ErpError($"The content of '{fileName}' is not valid base64."); }
        var doc = AddDocument(c, entity, id, fileName, base64, refEntity, refId);
        return Reply.Text(doc.I("DocumentID"), doc.I("DocumentID"));
    }

    XElement AddDocument(Call c, string entity, int id, string fileName, string base64, string refEntity = "", int refId = 0)
    {
        var ext = Path.GetExtension(fileName).ToLowerInvariant();
        var (type, typeDesc) = ext switch
        {
            ".jpg" or ".jpeg" or ".png" or ".gif" or ".bmp" => (1, "Bild"),
            ".pdf" => (2, "PDF"),
            _ => (3, "Dokument"),
        };
        var t = Db["EntityDocuments"];
        var doc = t.NewRow()
            .Set("DocumentType", type).Set("DocumentTypeDesc", typeDesc).Set("TypeDescription", typeDesc)
            .Set("DocumentDesc", Path.GetFileNameWithoutExtension(fileName)).Set("DocumentPath", fileName)
            .Set("CreationUser", c.MyInitials).Set("CreationUserName", c.MyName).Set("CreationDate", DateTime.Now)
            .Set("DocData", base64).Set("EntityName", SameEntity(entity, "Task") ? "Tasks" : entity).Set("ReferenceID", id)
            .Set("ReferenceEntityName", refEntity).Set("ReferenceEntityDataID", refId);
        return t.Insert(doc);
    }

    // ================================================================ printing

    XElement PrintForm(string entity, int formId)
    {
        var forms = Db["EntityPrint"].Rows.Where(f => SameEntity(f.S("EntityName"), entity)).ToList();
        if (forms.Count == 0) throw new ErpError($"There is no print form for {entity}.");
        if (formId <= 0) return forms.FirstOrDefault(f => f.B("DefaultFormID")) ?? forms[0];
        return forms.FirstOrDefault(f => f.I("FormID") == formId) ?? throw new ErpError($"Print form {formId} does not belong to {entity}.");
    }

    Reply EntityPrint(Call c)
    {
        var entity = c.Need("EntityName");
        var row = FindEntity(entity, c.I("EntityDataID"));
        var form = PrintForm(entity, c.I("PrintFormID"));
        int count = Math.Max(1, c.I("PrintCount"));
        if (!c.B("Download"))
            return PrintJob(c, EntityTables[entity.Trim()], Val.Int(row.S(Db[EntityTables[entity.Trim()]].Key)), form.S("FormDesc"), count);

        var title = $"{form.S("FormDesc")} {Display(row)}";
        var lines = new List<string> { title, "", $"Erstellt {DateTime.Now:dd.MM.yyyy HH:mm} von {c.MyName}", "" };
        // The readable fields of the record (no IDs, flags, colours or empty values).
        foreach (var f in row.Elements().Where(e => !e.HasElements && e.Value.Length is > 0 and < 80 && e.Value is not ("0" or "-1")
                                                    && !e.Name.LocalName.EndsWith("ID") && !e.Name.LocalName.EndsWith("Color")))
            lines.Add($"{f.Name.LocalName}: {(Val.TryDate(f.Value, out var d) && f.Value.Contains('T') ? d.ToString("dd.MM.yyyy") : f.Value)}");
        var positions = entity switch
        {
            "SalesOrders" => Db["SalesOrderPos"].Where("OrderID", row.I("OrderID")),
            "PurchaseOrders" => Db["PurchaseOrderPos"].Where("OrderID", row.I("OrderID")),
            _ => Enumerable.Empty<XElement>(),
        };
        foreach (var p in positions)
            lines.Add($"{p.S("PosNumber"),-4} {p.S("ProductNumber"),-10} {p.S("Name1"),-30} {p.S("Quantity"),8} {p.S("Unit")}");
        var fileName = $"{form.S("FormDesc")} {Display(row).Split(' ')[0]}.pdf";
        var doc = new XElement("Document",
            new XElement("DocumentID", 0), new XElement("DocumentType", 2), new XElement("DocumentDesc", title),
            new XElement("DocumentTypeDesc", "PDF"), new XElement("TypeDescription", "PDF"), new XElement("DocumentPath", fileName),
            new XElement("CreationUser", c.MyInitials), new XElement("CreationUserName", c.MyName),
            new XElement("CreationDate", Val.Str(DateTime.Now)), new XElement("DocData", Convert.ToBase64String(Pdf(lines))));
        return Reply.List(new XElement("Documents", doc), 1);
    }

    Reply PrintJob(Call c, string table, int id, string what, int count = 1)
    {
        var row = Need(table, id);
        var job = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {c.MyInitials}: {count}x {what} {Display(row)}";
        Db.Outbox.Add("print " + job);
        return Reply.Text($"{what} {Display(row)} gedruckt ({count}x).");
    }

    Reply EntityLabelPrint(Call c)
    {
        var entity = c.Need("EntityName");
        var row = FindEntity(entity, c.I("EntityDataID"));
        var label = Db["EntityLabels"].Rows.FirstOrDefault(l => SameEntity(l.S("EntityName"), entity) && l.I("FormID") == c.I("PrintFormID"))
                    ?? throw new ErpError($"Label {c.I("PrintFormID")} does not belong to {entity}.");
        var refText = c.S("ReferenceEntityName").Length > 0 ? $" ({c.S("ReferenceEntityName")} {c.I("ReferenceEntityDataID")})" : "";
        int count = Math.Max(1, c.I("PrintCount"));
        Db.Outbox.Add($"label {DateTime.Now:yyyy-MM-dd HH:mm:ss} {c.MyInitials}: {count}x {label.S("LabelDesc")} {Display(row)}{refText}");
        return Reply.Text($"{count}x {label.S("LabelDesc")} gedruckt.");
    }

    /// <summary>A one-page PDF with the given lines (Helvetica, WinAnsi).</summary>
    static byte[] Pdf(IEnumerable<string> lines)
    {
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var text = new StringBuilder("BT /F1 10 Tf 50 800 Td 13 TL\n");
        foreach (var l in lines.Take(58)) text.Append('(').Append(Esc(l)).Append(") '\n");
        text.Append("ET");
        var latin1 = Encoding.Latin1;
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:0000000000} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return latin1.GetBytes(pdf.ToString());
    }

    // ================================================================ data combos

    /// <summary>GET DataService (ProcessType DataCombo): "key#-#value;…" of the named combo.</summary>
    Reply GetDataCombo(Call c)
    {
        if (c.ProcessType != "DataCombo") throw new ErpError($"Unknown ProcessType '{c.ProcessType}' for GET DataService.");
        var name = c.Need("DataCombo").Trim();
        var items = Db["DataCombos"].Rows.Where(r => string.Equals(r.S("DataCombo"), name, StringComparison.OrdinalIgnoreCase)).ToList();
        if (items.Count == 0) throw new ErpError($"Unknown DataCombo '{name}'.");
        var pairs = items.Select(r => $"{r.S("ItemKey")}#-#{r.S("ItemValue")}");
        if (c.B("GetEmptyRow")) pairs = pairs.Prepend("#-#0");
        return Reply.Text(string.Join(";", pairs));
    }

    // ================================================================ checklists

    IEnumerable<XElement> Templates(string entity) =>
        Db["CheckLists"].Rows.Where(r => r.B("IsTemplate") && (r.S("TemplateEntityName").Length == 0 || SameEntity(r.S("TemplateEntityName"), entity)));

    Reply GetCheckListTemplates(Call c) =>
        Reply.Text(string.Join(";", Templates(c.S("EntityName")).Select(r => $"{r.S("CheckListName")}#-#{r.S("CheckListID")}")));

    Reply CheckListFromTemplate(Call c)
    {
        var entity = c.Need("EntityName").Trim();
        int dataId = c.I("EntityDataID");
        FindEntity(entity, dataId);
        var template = Templates(entity).FirstOrDefault(r => r.I("CheckListID") == c.I("CheckListID"))
                       ?? throw new ErpError($"Checklist template {c.I("CheckListID")} does not exist for {entity}.");
        var lists = Db["CheckLists"];
        var list = template.Copy().Set("CheckListID", 0).Set("IsTemplate", false).Set("TemplateEntityName", "")
            .Set("EntityID", EntityNumbers.GetValueOrDefault(entity)).Set("EntityName", entity).Set("EntityDataID", dataId)
            .Set("IsCompleted", false).Set("CreationDate", DateTime.Now).Set("ChangeDate", DateTime.Now)
            .Set("CreationUser", c.MyInitials).Set("CreationUserName", c.MyName).Set("ChangeUser", c.MyInitials).Set("ChangeUserName", c.MyName)
            .Set("CompleteDate", "").Set("CompleteUser", "").Set("CompleteUserName", "");
        lists.Insert(list);
        int newId = list.I("CheckListID");
        list.Set("CheckListNumber", Number("CL", newId));
        var steps = Db["CheckListSteps"];
        var positions = Db["CheckListStepPos"];
        foreach (var step in steps.Where("CheckListID", template.I("CheckListID")).ToList())
        {
            var newStep = steps.Insert(step.Copy().Set("CheckListStepID", 0).Set("CheckListID", newId));
            foreach (var pos in positions.Where("CheckListStepID", step.I("CheckListStepID")).ToList())
                positions.Insert(pos.Copy().Set("CheckListStepPosID", 0).Set("CheckListID", newId)
                    .Set("CheckListStepID", newStep.I("CheckListStepID")).Set("CheckListIsCompleted", false)
                    .Set("StepPosChecked", false).Set("StepPosValue", pos.S("StepPosValueDefault").Contains(';') ? "" : pos.S("StepPosValueDefault"))
                    .Set("StepPosValue2", "").Set("StepPosValueMemo", "").Set("HighlightRow", false));
            RefreshPredecessors(newStep.I("CheckListStepID"));
        }
        return Reply.Text(newId, newId);
    }

    Reply CheckListDelete(Call c)
    {
        var list = Need("CheckLists", c.I("CheckListID"), "Checklist");
        if (list.B("IsTemplate")) throw new ErpError("A checklist template cannot be deleted here.");
        Db["CheckListStepPos"].Rows.RemoveAll(p => p.I("CheckListID") == list.I("CheckListID"));
        Db["CheckListSteps"].Rows.RemoveAll(s => s.I("CheckListID") == list.I("CheckListID"));
        Db["CheckLists"].Delete(list);
        return Reply.Text("");
    }

    Reply CheckListClose(Call c)
    {
        var list = Need("CheckLists", c.I("CheckListID"), "Checklist");
        bool close = c.B("CloseCheckList");
        list.Set("IsCompleted", close).Set("ChangeDate", DateTime.Now).Set("ChangeUser", c.MyInitials).Set("ChangeUserName", c.MyName)
            .Set("CompleteDate", close ? DateTime.Now : DateTime.MinValue).Set("CompleteUser", close ? c.MyInitials : "")
            .Set("CompleteUserName", close ? c.MyName : "");
        foreach (var p in Db["CheckListStepPos"].Where("CheckListID", list.I("CheckListID"))) p.Set("CheckListIsCompleted", close);
        return Reply.Text(close ? "closed" : "open");
    }

    /// <summary>Stores an entered value (Value1, or Value2 = the "to" value) and answers it normalised.</summary>
    Reply CheckListStepPosValue(Call c)
    {
        var pos = Need("CheckListStepPos", c.I("RecordID"), "Checklist position");
        var list = Need("CheckLists", pos.I("CheckListID"), "Checklist");
        if (list.B("IsCompleted")) throw new ErpError($"Checklist {list.S("CheckListNumber")} is closed.");
        if (!pos.B("PredecessorComplete")) throw new ErpError("Complete the previous positions of this step first.");
        bool second = c.Has("Value2");
        var input = (second ? c.S("Value2") : c.S("Value1")).Trim();
        string stored = input;
        int type = pos.I("StepPosType"), dataType = pos.I("StepPosValueDataType");
        if (type == 2)
        {
            stored = Val.Str(Val.Bool(input));
            pos.Set("StepPosChecked", Val.Bool(input));
        }
        else if (input.Length > 0 && type == 3)
        {
            var options = pos.S("StepPosValueDefault").Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            stored = options.FirstOrDefault(o => string.Equals(o, input, StringComparison.OrdinalIgnoreCase))
                     ?? throw new ErpError($"'{input}' is not one of: {string.Join(", ", options)}.");
        }
        else if (input.Length > 0 && dataType is 1 or 2)
        {
            if (!Val.TryDec(input, out var d)) throw new ErpError($"'{input}' is not a number.");
            if (dataType == 1 && d != Math.Truncate(d)) throw new ErpError($"'{input}' is not a whole number.");
            stored = Val.Str(d);
            if (input.Contains(',')) stored = stored.Replace('.', ',');
            decimal? min = Val.TryDec(pos.S("ToleranceMin"), out var a) ? a : Val.TryDec(pos.S("StepPosValueMin"), out a) ? a : null;
            decimal? max = Val.TryDec(pos.S("ToleranceMax"), out var b) ? b : Val.TryDec(pos.S("StepPosValueMax"), out b) ? b : null;
            bool outside = (min.HasValue && d < min) || (max.HasValue && d > max);
            pos.Set("HighlightRow", outside).Set("HighlightColor", outside ? "#FF6666" : "");
        }
        else if (input.Length > 0 && dataType is 3 or 4 or 5)
        {
            if (!Val.TryDate(input, out var d)) throw new ErpError($"'{input}' is not a date or time.");
            stored = d.ToString(dataType == 3 ? "dd.MM.yyyy" : dataType == 4 ? "dd.MM.yyyy HH:mm" : "HH:mm");
        }
        pos.Set(second ? "StepPosValue2" : "StepPosValue", stored);
        if (type != 2)
            pos.Set("StepPosChecked", pos.S("StepPosValue").Length > 0 && (type != 1 || pos.S("StepPosValue2").Length > 0));
        RefreshPredecessors(pos.I("CheckListStepID"));
        list.Set("ChangeDate", DateTime.Now).Set("ChangeUser", c.MyInitials).Set("ChangeUserName", c.MyName);
        return Reply.Text(stored);
    }

    /// <summary>A position may be filled once every earlier one marked CompleteForNext is done.</summary>
    void RefreshPredecessors(int stepId)
    {
        bool open = false;
        foreach (var p in Db["CheckListStepPos"].Where("CheckListStepID", stepId).OrderBy(p => p.I("StepPosIndex")))
        {
            p.Set("PredecessorComplete", !open);
            if (p.I("CompleteForNext") == 1 && !p.B("StepPosChecked")) open = true;
        }
    }

    // ================================================================ employee times

    /// <summary>The employee a booking is for: the terminal user picked (name or ID) or the caller.</summary>
    XElement Employee(Call c, string selected)
    {
        var employees = Db["Employees"].Rows;
        selected = (selected ?? "").Trim();
        if (selected.Length > 0)
            return employees.FirstOrDefault(e => e.S("EmployeeID") == selected || string.Equals(e.S("EmployeeName"), selected, StringComparison.OrdinalIgnoreCase)
                                                 || string.Equals(e.S("Initials"), selected, StringComparison.OrdinalIgnoreCase))
                   ?? throw new ErpError($"Unknown employee '{selected}'.");
        return employees.FirstOrDefault(e => e.I("EmployeeID") == c.MyEmployeeID)
               ?? throw new ErpError($"User {c.UserName} is not an employee.");
    }

    void FillTime(XElement time, XElement employee)
    {
        time.Set("EmployeeID", employee.I("EmployeeID")).Set("EmployeeNumber", employee.S("EmployeeNumber")).Set("EmployeeName", employee.S("EmployeeName"));
        var activity = Db["Activities"].Find(time.I("ActivityID"));
        if (activity != null) time.Set("ActivityName", activity.S("ActivityName")).Set("ActivityColor", activity.S("ActivityColor"));
        var wage = Db["WageTypes"].Find(time.I("WageTypeID"));
        if (wage != null) time.Set("WageTypeDesc", wage.S("WageTypeDesc"));
        if (time.S("Unit").Length == 0) time.Set("Unit", "Std");
        // The quantity the app sends is kept; only a time without one gets To − From − Break.
        if (time.D("Quantity") == 0 && !time.B("ManualQuantity") && !time.B("StopWatchActive") && time.S("TimeFrom").Length > 0 && time.S("TimeTo").Length > 0)
        {
            var hours = (decimal)(Val.Date(time.S("TimeTo")).TimeOfDay - Val.Date(time.S("TimeFrom")).TimeOfDay).TotalHours - time.D("BreakTime");
            time.Set("Quantity", Math.Round(Math.Max(0, hours), 2));
        }
        decimal wageRate = activity?.D("ActivityWage") ?? 0;
        time.Set("Sum", Math.Round(time.D("Quantity") * wageRate, 2)).Set("SumEmployeeCost", Math.Round(time.D("Quantity") * employee.D("HourlyCost"), 2));
        time.Set("StopWatchColor", time.B("StopWatchActive") ? "#94E0B3" : "");
    }

    XElement RunningTime(Call c, string entity, string entityId, string refEntity, int refId, int employeeId) =>
        Db["EmployeeTime"].Rows.FirstOrDefault(t => t.B("StopWatchActive") && t.I("EmployeeID") == employeeId
            && SameEntity(t.S("EntityName"), entity) && t.S("EntityDataID") == entityId
            && SameEntity(t.S("ReferenceEntityName"), refEntity) && t.I("ReferenceEntityDataID") == refId);

    /// <summary>Marks the running time on the record the app shows it on.</summary>
    void ShowRunningTime(string entity, string entityId, string refEntity, int refId, XElement time, XElement employee)
    {
        if (SameEntity(refEntity, "esbProjectActivities") && Db["ProjectActivities"].Find(refId) is { } act)
            act.Set("EmployeeTimeID", time?.I("EmployeeTimeID") ?? 0);
        if (SameEntity(entity, "PPSOrderPositions") && Db["PPSOrderPos"].Find(Val.Int(entityId)) is { } pos)
            pos.Set("ActEmployeeTimeUser", time == null ? "" : employee.S("EmployeeName"));
        if (SameEntity(entity, "esbCheckListStepPos") && Db["CheckListStepPos"].Find(Val.Int(entityId)) is { } step)
            step.Set("StopWatchActive", time != null);
    }

    Reply EmployeeTimeStart(Call c)
    {
        string entity = c.Need("EntityName").Trim(), entityId = c.S("EntityDataID").Trim(), refEntity = c.S("ReferenceEntityName").Trim();
        int refId = c.I("ReferenceEntityDataID");
        var target = FindEntity(entity, Val.Int(entityId));
        if (refEntity.Length > 0) FindEntity(refEntity, refId);
        var employee = Employee(c, c.S("SelectedUser"));
        if (RunningTime(c, entity, entityId, refEntity, refId, employee.I("EmployeeID")) != null)
            throw new ErpError($"{employee.S("EmployeeName")} already has a running time on {Display(target)}.");
        var t = Db["EmployeeTime"];
        var time = t.NewRow().Set("EntityName", entity).Set("EntityDataID", entityId).Set("EntityID", EntityNumbers.GetValueOrDefault(entity))
            .Set("ReferenceEntityName", refEntity).Set("ReferenceEntityDataID", refId).Set("ActivityID", c.I("ActivityID"))
            .Set("Date", DateTime.Today).Set("TimeFrom", DateTime.Now.ToString("HH:mm:00")).Set("StopWatchActive", true)
            .Set("StopWatchStart", DateTime.Now).Set("Description", Display(target));
        FillTime(time, employee);
        t.Insert(time);
        ShowRunningTime(entity, entityId, refEntity, refId, time, employee);
        return Reply.Text(time.I("EmployeeTimeID"), time.I("EmployeeTimeID"));
    }

    void StopTime(XElement time)
    {
        var started = time.T("StopWatchStart");
        var hours = started == DateTime.MinValue ? 0 : (decimal)(DateTime.Now - started).TotalHours;
        time.Set("StopWatchActive", false).Set("TimeTo", DateTime.Now.ToString("HH:mm:00"))
            .Set("Quantity", Math.Round(time.D("Quantity") + hours, 2)).Set("ManualQuantity", true).Set("StopWatchStart", "");
        FillTime(time, Db["Employees"].Rows.First(e => e.I("EmployeeID") == time.I("EmployeeID")));
    }

    Reply EmployeeTimeStop(Call c)
    {
        string entity = c.Need("EntityName").Trim(), entityId = c.S("EntityDataID").Trim(), refEntity = c.S("ReferenceEntityName").Trim();
        int refId = c.I("ReferenceEntityDataID");
        var employee = Employee(c, c.S("SelectedUser"));
        var time = RunningTime(c, entity, entityId, refEntity, refId, employee.I("EmployeeID"))
                   ?? throw new ErpError($"{employee.S("EmployeeName")} has no running time on {entity} {entityId}.");
        StopTime(time);
        ShowRunningTime(entity, entityId, refEntity, refId, null, employee);
        return Reply.Text(time.I("EmployeeTimeID"), time.I("EmployeeTimeID"));
    }

    Reply EmployeeTimeStopWatch(Call c)
    {
        int id = c.I("EmployeeTimeID");
        if (id == 0) return EmployeeTimeStart(c);
        var time = Need("EmployeeTime", id, "Employee time");
        if (time.B("Processed") || time.B("IsReadOnly")) throw new ErpError($"Employee time {id} is already processed.");
        var employee = Db["Employees"].Rows.First(e => e.I("EmployeeID") == time.I("EmployeeID"));
        if (time.B("StopWatchActive"))
        {
            StopTime(time);
            ShowRunningTime(time.S("EntityName"), time.S("EntityDataID"), time.S("ReferenceEntityName"), time.I("ReferenceEntityDataID"), null, employee);
        }
        else
        {
            time.Set("StopWatchActive", true).Set("StopWatchStart", DateTime.Now).Set("StopWatchColor", "#94E0B3");
            ShowRunningTime(time.S("EntityName"), time.S("EntityDataID"), time.S("ReferenceEntityName"), time.I("ReferenceEntityDataID"), time, employee);
        }
        return Reply.Text(time.B("StopWatchActive") ? "started" : "stopped");
    }

    Reply SaveEmployeeTime(Call c)
    {
        var t = Db["EmployeeTime"];
        var data = c.Data;
        int id = c.I("RecordID") > 0 ? c.I("RecordID") : data.I("EmployeeTimeID");
        XElement time;
        if (id == 0)
        {
            var entity = data.S("EntityName").Trim();
            if (entity.Length > 0) FindEntity(entity, data.I("EntityDataID"));
            time = t.NewRow();
            ApplyData(t, time, data, except: new[] { "Processed", "IsReadOnly", "StopWatchActive", "Sum", "SumEmployeeCost" });
            if (time.T("Date") == DateTime.MinValue) time.Set("Date", DateTime.Today);
            if (entity.Length > 0) time.Set("EntityID", EntityNumbers.GetValueOrDefault(entity));
            if (time.S("Description").Length == 0 && entity.Length > 0) time.Set("Description", Display(FindEntity(entity, data.I("EntityDataID"))));
            FillTime(time, data.I("EmployeeID") > 0 ? Employee(c, data.S("EmployeeID")) : Employee(c, ""));
            t.Insert(time);
        }
        else
        {
            time = Need("EmployeeTime", id, "Employee time");
            if (time.B("Processed") || time.B("IsReadOnly")) throw new ErpError($"Employee time {id} is already processed.");
            ApplyData(t, time, data, except: new[] { "Processed", "IsReadOnly", "StopWatchActive", "EmployeeID", "EntityName", "EntityDataID", "EntityID", "Sum", "SumEmployeeCost", "OrderID" });
            FillTime(time, Db["Employees"].Rows.First(e => e.I("EmployeeID") == time.I("EmployeeID")));
        }
        if (Db["Activities"].Find(time.I("ActivityID")) == null && time.I("ActivityID") != 0)
            throw new ErpError($"Activity {time.I("ActivityID")} does not exist.");
        return Reply.Text(time.I("EmployeeTimeID"), time.I("EmployeeTimeID"));
    }

    Reply EmployeeTimeDelete(Call c)
    {
        var time = Need("EmployeeTime", c.I("EmployeeTimeID"), "Employee time");
        if (time.B("Processed") || time.B("IsReadOnly") || time.I("OrderID") > 0)
            throw new ErpError($"Employee time {time.I("EmployeeTimeID")} is already processed and cannot be deleted.");
        Db["EmployeeTime"].Delete(time);
        ShowRunningTime(time.S("EntityName"), time.S("EntityDataID"), time.S("ReferenceEntityName"), time.I("ReferenceEntityDataID"), null, null);
        return Reply.Text("");
    }

    // ================================================================ material bookings

    Reply MaterialBookingSave(Call c)
    {
        var t = Db["MaterialBooking"];
        var data = c.Data;
        int id = data.I("MaterialBookingID");
        XElement booking;
        if (id == 0)
        {
            var product = Need("Products", data.I("ProductID"), "Product");
            var entity = data.S("EntityName").Trim();
            if (entity.Length > 0) FindEntity(entity, data.I("EntityDataID"));
            booking = t.NewRow();
            ApplyData(t, booking, data, except: new[] { "Processed", "StockSessionID", "StockSessionPosID" });
            int wh = DefaultWarehouse(product);
            booking.Set("ProductNumber", product.S("ProductNumber")).Set("ProductMatchCode", product.S("Matchcode"))
                .Set("ProductMatchCodeAdd", product.S("MatchcodeAdd")).Set("Name1", product.S("Name1")).Set("Name2", product.S("Name2"))
                .Set("Description", product.S("Name1")).Set("BaseUnit", product.S("BaseUnit")).Set("ProductBaseDecimals", product.I("BaseDecimals"))
                .Set("ProductStateText", product.B("InActive") ? "inaktiv" : "aktiv")
                .Set("DefaultWarehouseID", wh).Set("DefaultWarehouseDesc", WarehouseDesc(wh))
                .Set("EntityID", EntityNumbers.GetValueOrDefault(entity));
            if (booking.S("StockUnit").Length == 0) booking.Set("StockUnit", product.S("StockUnit").Length > 0 ? product.S("StockUnit") : product.S("BaseUnit"));
            if (booking.D("Quantity") <= 0) booking.Set("Quantity", 1);
            if (booking.T("Date") == DateTime.MinValue) booking.Set("Date", DateTime.Today);
            if (!booking.B("StockMovementAdd")) booking.Set("StockMovementRemove", true);
            if (booking.B("StockMovementRemove") && booking.I("SourceWarehouseID") == 0) booking.Set("SourceWarehouseID", wh);
            t.Insert(booking);
        }
        else
        {
            booking = Need("MaterialBooking", id, "Material booking");
            if (booking.B("Processed")) throw new ErpError($"Material booking {id} is already booked.");
            ApplyData(t, booking, data, only: new[] { "Quantity", "StockUnit", "SourceWarehouseID", "TargetWarehouseID", "Memo", "Date", "Description",
                                                      "StockMovementTypeID", "StockMovementAdd", "StockMovementRemove", "VariantID" });
        }
        bool add = booking.B("StockMovementAdd");
        booking.Set("StockMovementTypeID", add ? 3 : 1).Set("StockMovementName", add ? "Zugang" : "Entnahme")
            .Set("StockMovementDesc", add ? "Rücknahme ins Lager" : "Materialentnahme").Set("StockMovementRemove", !add)
            .Set("SourceWarehouseDesc", WarehouseDesc(booking.I("SourceWarehouseID"))).Set("TargetWarehouseDesc", WarehouseDesc(booking.I("TargetWarehouseID")))
            .Set("WarehouseDesc", add ? WarehouseDesc(booking.I("TargetWarehouseID")) : WarehouseDesc(booking.I("SourceWarehouseID")));
        if (data.B("DoProcess"))
        {
            var movement = new Movement
            {
                ProductID = booking.I("ProductID"), VariantID = booking.I("VariantID"),
                Quantity = booking.D("Quantity") * UnitFactor(booking.I("ProductID"), booking.S("StockUnit")),
                Source = add ? 0 : booking.I("SourceWarehouseID"), Target = add ? booking.I("TargetWarehouseID") : 0,
                RefEntity = booking.S("EntityName"), RefInfo = booking.S("EntityDataID"),
            };
            movement.Charges.AddRange(CheckedCharges(data));
            movement.Serials.AddRange(CheckedSerials(data));
            var moved = Book(c, movement);
            booking.Set("Processed", true).Set("DoProcess", false).Set("StockSessionPosID", moved.I("StockSessionPosID"));
        }
        return Reply.List(new XElement("MaterialBookings", booking.Copy()), 1);
    }

    Reply MaterialBookingDelete(Call c)
    {
        var booking = Need("MaterialBooking", c.I("MaterialBookingID"), "Material booking");
        if (booking.B("Processed") || booking.I("OrderID") > 0)
            throw new ErpError($"Material booking {booking.I("MaterialBookingID")} is already booked and cannot be deleted.");
        Db["MaterialBooking"].Delete(booking);
        return Reply.Text("");
    }
}
