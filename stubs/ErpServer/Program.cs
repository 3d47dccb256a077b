// Stand-in for the ERP server: the console program.
//   dotnet run --project stubs/ErpServer -- 8085 [data folder] [--no-stdin]
// Listens on http://127.0.0.1:<port>/ and prints one line per request until Ctrl+C, "quit" or the
// end of standard input (--no-stdin: only Ctrl+C / SIGTERM stop it, for runs in the background).
namespace ErpServer;

public static class Program
{
    public static int Main(string[] args)
    {
        var rest = args.Where(a => a != "--no-stdin").ToList();
        bool watchStdin = rest.Count == args.Length;
        if (rest.Count > 2 || (rest.Count > 0 && !int.TryParse(rest[0], out _)))
        {
            Console.Error.WriteLine("usage: ErpServer [port=8085] [data folder] [--no-stdin]");
            return 2;
        }
        int port = rest.Count > 0 ? int.Parse(rest[0]) : 8085;
        using var server = new StandInServer(rest.Count > 1 ? rest[1] : null);
        server.RequestLogged += line => Console.WriteLine(line);
        server.Start(port);
        var users = server.Data["Logins"].Rows.Select(l => $"{l.S("UserName")}@{l.S("DataBase")}");
        Console.WriteLine($"ERP stand-in listening on {server.Url} (instance demo; users {string.Join(", ", users)}; data {server.DataFolder}).");
        Console.WriteLine(watchStdin ? "Ctrl+C, 'quit' or end of input stops it." : "Ctrl+C stops it.");

        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => done.Set();
        if (watchStdin)
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit") { }
                }
                catch (IOException) { }
                done.Set();
            }) { IsBackground = true }.Start();
        done.Wait();
        server.Stop();
        Console.WriteLine("ERP stand-in stopped.");
        return 0;
    }
}
