using System;
using System.IO;
using AndroidHost;
using elleDor.Classes.Tools;
using ErpServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace elleDor.Tests
{
    /// <summary>
    /// The app as a user runs it: its own data folder, the ERP stand-in on loopback, settings that
    /// point at it, and the Android stand-in driven by the user's commands.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        private static Host _platform;

        public StandInServer Server { get; }
        public Host Host { get; }
        public string Output { get; private set; }

        /// <summary>
        /// A fresh data folder for the settings and files of one run.
        /// </summary>
        public static string Isolate()
        {
            var folder = Path.Combine(Path.GetTempPath(), "elleDor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            return folder;
        }

        /// <summary>
        /// Forms' platform and a running App, for tests of single classes.
        /// </summary>
        public static void Platform()
        {
            if (_platform != null)
                return;
            Isolate();
            _platform = new Host();
            _platform.Start();
        }

        /// <summary>
        /// connected: settings of the demo user on the stand-in are stored before the start, with
        /// the given permissions ("name#=#-1;…", null for what the server grants).
        /// </summary>
        public TestApp(bool connected = true, string password = "<demo-password>")
        {
            Isolate();
            Server = new StandInServer();
            Server.Start(0);
            if (connected)
            {
                var settings = new AppSettings
                {
                    ServerName = "127.0.0.1",
                    Port = Server.Port,
                    UseHTTP = true,
                    InstanceName = "demo",
                    DataBase = "wfUser_DEMO_ZM",
                    UserName = "demouser",
                    Password = StringFunctions.gsEncode(password),
                    Timeout = 30,
                    PermissionsString = (string)Server.Execute("gsGetServiceResponse2", "CheckConnection").Element("ServiceMessage")?.Element("Settings")?.Element("Setting")?.Element("Permissions")
                };
                settings.Save();
            }
            Host = new Host("50.9375,6.9603");
            _platform = Host;
            Output = Host.Start();
        }

        /// <summary>
        /// Grants add-in modules ("Support;DevManag") and editions ("WWS8") in the test's own call,
        /// as a licence from the server would, and rebuilds the main page so the menu shows them.
        /// </summary>
        public string License(string modules, string editions = null)
        {
            var settings = Host.App.Settings;
            settings.AddInModulesString = string.Join(";", Array.ConvertAll(modules.Split(';'), m => m + "#=#-1"));
            if (editions != null)
                settings.EditionsString = string.Join("|", Array.ConvertAll(editions.Split(';'), e => e + ";1"));
            Host.App.MainPage = new elleDor.Common.Infrastructure.MainMasterDetailPage();
            return Do("show");
        }

        /// <summary>
        /// Runs the user's commands one after the other; Output is what the device shows last.
        /// </summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Output = Host.Execute(command);
            return Output;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
