// Stand-in for the Android device: reads one command a line and prints what the device shows.
// Usage: dotnet run --project stubs/AndroidHost [-- --position lat,lon]
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var position = args.Length > 1 && args[0] == "--position" ? args[1] : null;
            var host = new Host(position);
            Console.Write(host.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.Write(host.Execute(line));
            }
        }
    }
}
