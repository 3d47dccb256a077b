// Stand-in for the ERP server: the value formats of the wire. The app sends decimals in its device
// culture ("1,5" or "1.5"), dates as DateTime.ToString() ("13.12.2024 00:00:00"), bools as -1/0
// or True/False; the stand-in stores and answers ISO dates, invariant decimals and -1/0 bools.
using System.Globalization;
using System.Xml.Linq;

namespace ErpServer;

/// <summary>Parsing and formatting of field values.</summary>
public static class Val
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static readonly string[] DateFormats =
    {
        "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd",
        "dd.MM.yyyy HH:mm:ss", "d.M.yyyy H:mm:ss", "dd.MM.yyyy HH:mm", "dd.MM.yyyy", "d.M.yyyy",
        "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss", "MM/dd/yyyy HH:mm:ss", "M/d/yyyy",
        "HH:mm:ss", "H:mm:ss", "HH:mm", "H:mm",
    };

    public static bool TryDec(string text, out decimal value)
    {
        value = 0;
        var s = (text ?? "").Trim().Replace(" ", "");
        if (s.Length == 0) return false;
        int comma = s.LastIndexOf(','), dot = s.LastIndexOf('.');
        if (comma >= 0 && dot >= 0)
            s = comma > dot ? s.Replace(".", "").Replace(',', '.') : s.Replace(",", "");
        else if (comma >= 0)
            s = s.Replace(',', '.');
        return decimal.TryParse(s, NumberStyles.Float, Inv, out value);
    }

    public static decimal Dec(string text) => TryDec(text, out var d) ? d : 0m;

    public static int Int(string text)
    {
        var s = (text ?? "").Trim();
        if (int.TryParse(s, NumberStyles.Integer, Inv, out var i)) return i;
        return TryDec(s, out var d) ? (int)Math.Truncate(d) : 0;
    }

    /// <summary>"-1", "1", "true", "on", "yes" are true; everything else (incl. empty) is false.</summary>
    public static bool Bool(string text)
    {
        var s = (text ?? "").Trim().ToLowerInvariant();
        return s is "-1" or "1" or "true" or "on" or "yes" or "wahr";
    }

    public static bool TryDate(string text, out DateTime value)
    {
        var s = (text ?? "").Trim();
        value = DateTime.MinValue;
        if (s.Length == 0) return false;
        return DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out value)
            || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out value);
    }

    public static DateTime Date(string text) => TryDate(text, out var d) ? d : DateTime.MinValue;

    public static string Str(decimal d) => d.ToString("0.##########", Inv);
    public static string Str(bool b) => b ? "-1" : "0";
    public static string Str(DateTime d) => d <= DateTime.MinValue.AddDays(1) ? "" : d.ToString("yyyy-MM-ddTHH:mm:ss", Inv);

    /// <summary>Formats any value the way records store it.</summary>
    public static string Format(object value) => value switch
    {
        null => "",
        string s => s,
        bool b => Str(b),
        decimal m => Str(m),
        double f => Str((decimal)f),
        int i => i.ToString(Inv),
        long l => l.ToString(Inv),
        DateTime t => Str(t),
        TimeSpan ts => ts.ToString(@"hh\:mm\:ss", Inv),
        _ => Convert.ToString(value, Inv),
    };

    static readonly System.Text.RegularExpressions.Regex LooksDate =
        new(@"^(\d{1,2}\.\d{1,2}\.\d{4}|\d{1,2}/\d{1,2}/\d{4}|\d{4}-\d{2}-\d{2})([ T]\d{1,2}:\d{2}(:\d{2})?( ?[AP]M)?)?$");
    static readonly System.Text.RegularExpressions.Regex LooksDecimal = new(@"^-?\d+,\d+$");

    /// <summary>
    /// Turns a value the app sent (ProcessData) into the stored form: device-culture dates become
    /// ISO (MinValue becomes empty), "1,5" becomes "1.5". <paramref name="kind"/> is what the
    /// table already holds in that field ('d' date, 'n' number, 's' text, '?' unknown).
    /// </summary>
    public static string Normalize(string value, char kind)
    {
        var s = value ?? "";
        var t = s.Trim();
        if ((kind == 'd' || kind == '?') && LooksDate.IsMatch(t) && TryDate(t, out var d))
            return Str(d);
        if ((kind == 'n' || kind == '?') && LooksDecimal.IsMatch(t) && TryDec(t, out var m))
            return Str(m);
        return s;
    }

    /// <summary>Kind of a stored value: 'd' ISO date, 'n' number, 's' text, '?' empty.</summary>
    public static char KindOf(string stored)
    {
        if (string.IsNullOrEmpty(stored)) return '?';
        if (stored.Length >= 10 && stored[4] == '-' && stored[7] == '-' && TryDate(stored, out _)) return 'd';
        return decimal.TryParse(stored, NumberStyles.Float, Inv, out _) ? 'n' : 's';
    }
}

/// <summary>Field access on record elements (one child element per field).</summary>
public static class Rec
{
    public static XElement Field(this XElement r, string name)
    {
        var e = r.Element(name);
        if (e != null) return e;
        foreach (var c in r.Elements())
            if (string.Equals(c.Name.LocalName, name, StringComparison.OrdinalIgnoreCase)) return c;
        return null;
    }

    public static bool Has(this XElement r, string name) => r.Field(name) != null;
    public static string S(this XElement r, string name) => r.Field(name)?.Value ?? "";
    public static int I(this XElement r, string name) => Val.Int(r.S(name));
    public static decimal D(this XElement r, string name) => Val.Dec(r.S(name));
    public static bool B(this XElement r, string name) => Val.Bool(r.S(name));
    public static DateTime T(this XElement r, string name) => Val.Date(r.S(name));

    /// <summary>Sets a field (adds it when missing); values are formatted by <see cref="Val.Format"/>.</summary>
    public static XElement Set(this XElement r, string name, object value)
    {
        var e = r.Field(name);
        if (e == null) r.Add(new XElement(name, Val.Format(value)));
        else e.Value = Val.Format(value);
        return r;
    }

    public static XElement Copy(this XElement r) => new(r);
}
