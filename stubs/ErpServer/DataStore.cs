// Stand-in for the ERP server: its in-memory database. Every XML file of the data folder is loaded
// at start; each container element is one table (attribute ServiceMethod = the GET that serves it,
// Key = its ID field, Internal="true" = never served). Changes stay in memory.
using System.Xml.Linq;

namespace ErpServer;

/// <summary>One table: the reply's container and record element names, the key and the rows.</summary>
public sealed class Table
{
    public string Name { get; init; }
    public string Container { get; init; }
    public string Record { get; init; }
    public string Key { get; init; }
    public bool Internal { get; init; }
    public string File { get; init; }
    public List<XElement> Rows { get; } = new();

    /// <summary>Field names in first-seen order, and what each holds ('d', 'n', 's', '?').</summary>
    public List<string> Fields { get; } = new();
    readonly Dictionary<string, char> _kinds = new(StringComparer.OrdinalIgnoreCase);

    public bool HasField(string name) => _kinds.ContainsKey(name);
    public string FieldName(string name) => Fields.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
    public char Kind(string name) => _kinds.TryGetValue(name, out var k) ? k : '?';

    internal void Learn(XElement row)
    {
        foreach (var f in row.Elements())
        {
            var n = f.Name.LocalName;
            var k = f.HasElements ? 's' : Val.KindOf(f.Value);
            if (!_kinds.TryGetValue(n, out var old)) { Fields.Add(n); _kinds[n] = k; }
            else if (old == '?' || (old == 'n' && k == 's')) _kinds[n] = k == '?' ? old : k;
        }
    }

    public int NextId() => Rows.Count == 0 ? 1 : Rows.Max(r => r.I(Key)) + 1;

    public XElement Find(int id) => Rows.FirstOrDefault(r => r.I(Key) == id);

    public IEnumerable<XElement> Where(string field, object value)
    {
        var v = Val.Format(value);
        return Rows.Where(r => string.Equals(r.S(field), v, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A new row with every known field empty (empty reads as 0/false/MinValue in the app).</summary>
    public XElement NewRow() => new(Record, Fields.Select(f => new XElement(f, "")));

    /// <summary>Adds a row; a key of 0 gets the next free ID. Returns the row.</summary>
    public XElement Insert(XElement row)
    {
        if (Key != null && row.I(Key) <= 0) row.Set(Key, NextId());
        Rows.Add(row);
        Learn(row);
        return row;
    }

    public void Delete(XElement row) => Rows.Remove(row);
}

/// <summary>All tables plus the per-user view settings (sort and filter).</summary>
public sealed partial class DataStore
{
    readonly Dictionary<string, Table> _tables = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Stored sort and filter per (user, view), set by DataService SaveViewSort/SaveViewFilter.</summary>
    public Dictionary<(string User, string View), string> Sorts { get; } = new();
    public Dictionary<(string User, string View), string> Filters { get; } = new();

    /// <summary>Jobs the stand-in "printed" or "mailed" (it has no printer and no mail server).</summary>
    public List<string> Outbox { get; } = new();

    public IEnumerable<Table> Tables => _tables.Values;

    public Table this[string name] =>
        _tables.TryGetValue(name, out var t) ? t : throw new ErpError($"The stand-in has no table '{name}'.");

    public bool TryGet(string name, out Table table) => _tables.TryGetValue(name, out table);

    public static DataStore Load(string folder)
    {
        if (!Directory.Exists(folder))
            throw new DirectoryNotFoundException($"ERP stand-in data folder not found: {folder}");
        var store = new DataStore();
        foreach (var file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
        {
            var doc = XDocument.Load(file, LoadOptions.None);
            foreach (var container in doc.Root.Elements())
            {
                var name = (string)container.Attribute("ServiceMethod") ?? container.Name.LocalName;
                var records = container.Elements().ToList();
                var table = new Table
                {
                    Name = name,
                    Container = container.Name.LocalName,
                    Record = (string)container.Attribute("Record") ?? records.FirstOrDefault()?.Name.LocalName
                             ?? throw new InvalidDataException($"{file}: <{container.Name}> needs rows or a Record attribute"),
                    Key = (string)container.Attribute("Key"),
                    Internal = (bool?)container.Attribute("Internal") ?? false,
                    File = Path.GetFileName(file),
                };
                if (store._tables.ContainsKey(name))
                    throw new InvalidDataException($"{file}: table '{name}' is defined twice");
                foreach (var r in records)
                {
                    var row = new XElement(r.Name.LocalName, r.Elements().Select(e => new XElement(e.Name.LocalName, Resolve(e.Value))));
                    table.Rows.Add(row);
                    table.Learn(row);
                }
                foreach (var f in ((string)container.Attribute("Fields") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    table.Learn(new XElement("x", new XElement(f, "")));
                store._tables[name] = table;
            }
        }
        return store;
    }
}

public sealed partial class DataStore
{
    static readonly System.Text.RegularExpressions.Regex Relative = new(@"^today(?<d>[+-]\d+)?(?: (?<t>\d{1,2}:\d{2}))?$");

    /// <summary>
    /// Dates in the data files may be relative to the day the stand-in starts ("today",
    /// "today-3", "today+14 08:30"), so "overdue", "this week" and "today's session" stay true.
    /// </summary>
    static string Resolve(string value)
    {
        var m = Relative.Match(value);
        if (!m.Success) return value;
        var d = DateTime.Today.AddDays(m.Groups["d"].Success ? int.Parse(m.Groups["d"].Value) : 0);
        if (m.Groups["t"].Success) d = d.Add(TimeSpan.Parse(m.Groups["t"].Value));
        return Val.Str(d);
    }
}

/// <summary>A refusal of the ERP: answered as ResultCode -1000 with the message.</summary>
public sealed class ErpError : Exception
{
    public ErpError(string message) : base(message) { }
}
