/*
 * Drives the whole app through Host commands against the loopback ERP server that TestApp starts.
 * The tests cover the first start without settings, saving settings and the connection check
 * behind it, reloading stored settings at the next start, and the menu. Most tests use connected:
 * false, so nothing is stored beforehand and EnterSettings must fill the settings page. Output
 * holds what the device showed after the last command, so assertions read screen text, while
 * Settings and stored files are checked directly.
 */
using System;
using AndroidHost;
using elleDor.Classes.Tools;
using Xamarin.Forms;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// The start, the settings, the connection to the ERP server and the menu.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Fills the settings page with the stand-in's address and the given password.
        /// </summary>
        private static string EnterSettings(TestApp app, string password)
        {
            // Demo fills the demo values first. The server, port and password are then overwritten
            // so the app reaches the local server, and HTTP is switched on as in TestApp's own
            // stored settings. Returns the screen shown after Save.
            return app.Do("tap Zu den Einstellungen", "toolbar Demo", "type txtServer 127.0.0.1", "type txtServerPort " + app.Server.Port,
                "type txtPassword " + password, "toggle HTTP statt HTTPS verwenden", "tap cmdSave");
        }

        [Fact]
        public void FirstStartAsksForSettingsAndDemoFillsThem()
        {
            using var app = new TestApp(connected: false);
            // Without stored settings, the start page offers only the way to the settings.
            Assert.Contains("button: Zu den Einstellungen", app.Output);
            app.Do("tap Zu den Einstellungen");
            Assert.Contains("== Einstellungen (AppSettingsPage)", app.Output);
            // An empty entry shows its placeholder in parentheses, so "(" right after the name
            // means no server is set yet.
            Assert.Contains("entry txtServer: (", app.Output);
            app.Do("toolbar Demo");
            Assert.Contains("entry txtServer: cloud1.demo-server.example", app.Output);
            Assert.Contains("entry txtUserName: demouser", app.Output);
        }

        [Fact]
        public void SaveWithoutServerAsksForIt()
        {
            using var app = new TestApp(connected: false);
            app.Do("tap Zu den Einstellungen", "tap cmdSave");
            Assert.Contains("Bitte geben Sie die Serveradresse an", app.Output);
            // The refused save stores nothing, so the server name stays null.
            Assert.Null(app.Host.App.Settings.ServerName);
        }

        [Fact]
        public void SavingConnectsGrantsPermissionsAndRebuildsTheMenu()
        {
            using var app = new TestApp(connected: false);
            // Saving checks the connection first. On success the app returns to the start page
            // holding the server's permissions, BDE users and a client ID.
            EnterSettings(app, "<demo-password>");
            Assert.Contains("== Start (StartPage)", app.Output);
            var settings = app.Host.App.Settings;
            Assert.True(settings.HasPermission("esbTools_AppMenuShowAddresses"));
            Assert.NotEmpty(settings.BDEUsers);
            Assert.False(string.IsNullOrEmpty(settings.ClientID));
            // No add-in modules are granted, so Geräte and Verkauf are absent from the menu while
            // the entries allowed by the permissions appear.
            Assert.Empty(settings.AddInModules);
            app.Do("menu");
            Assert.Contains("label: Adressen", app.Output);
            Assert.Contains("label: Artikel", app.Output);
            Assert.Contains("label: Aufgaben", app.Output);
            Assert.DoesNotContain("label: Geräte", app.Output);
            Assert.DoesNotContain("label: Verkauf", app.Output);
        }

        [Fact]
        public void WrongPasswordShowsTheServersReasonAndGrantsNothing()
        {
            using var app = new TestApp(connected: false);
            // The app stays on the settings page, shows the ErrorMessage the server sent, and
            // keeps no permission.
            EnterSettings(app, "falsch");
            Assert.Contains("== Einstellungen (AppSettingsPage)", app.Output);
            Assert.Contains("Wrong password", app.Output);
            Assert.Empty(app.Host.App.Settings.Permissions);
        }

        [Fact]
        public void StoredSettingsComeBackOnTheNextStartAndTheStartPageRefreshesThem()
        {
            string folder;
            using (var app = new TestApp(connected: false))
            {
                EnterSettings(app, "<demo-password>");
                // The data folder is remembered so the second Host below can read the same stored
                // settings.
                folder = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                var stored = AppSettings.LoadOrCreate();
                Assert.Equal("127.0.0.1", stored.ServerName);
                Assert.True(stored.UseHTTP);

                // The start page asks the server again on every appearance (S1).
                stored.PermissionsString = "esbTools_AppMenuShowTasks#=#-1";
                // Cutting the permissions to tasks only and clearing the client ID makes the
                // refresh visible: both come back filled only if the server is asked again.
                stored.ClientID = "";
                stored.Save();
                var host = new Host();
                // The variable points at that folder right before Start, so the new Host loads
                // what was saved above.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
                host.Start();
                // Port comes from storage, while the address permission and the client ID can only
                // come from the new server request.
                Assert.Equal(app.Server.Port, host.App.Settings.Port);
                Assert.True(host.App.Settings.HasPermission("esbTools_AppMenuShowAddresses"));
                Assert.False(string.IsNullOrEmpty(host.App.Settings.ClientID));
            }
        }

        [Fact]
        public void ThemeLanguageAndFullScreenTakeEffectAtTheNextStart()
        {
            using var app = new TestApp();
            var settings = AppSettings.LoadOrCreate();
            // Theme, language and full screen are stored and then read by a new Host at its start;
            // the running Host is not changed.
            settings.AppTheme = "Dunkel";
            settings.AppLanguage = "English";
            settings.FullScreenMode = true;
            settings.Save();
            var host = new Host();
            var output = host.Start();
            Assert.Contains("full screen on", output);
            Assert.Equal(Color.FromHex("#212121"), (Color)host.App.Resources["PrimaryBackgroundColor"]);
            output = host.Execute("menu");
            Assert.Contains("label: Addresses", output);
            Assert.Contains("label: Settings", output);
            // The texts of App.xaml's styles follow the stored language too, either way.
            output = host.Execute("tap Addresses");
            Assert.Contains("entry txtSearch: (Search...)", output);
            // The NewLine after each text makes the match exact, so "Filter" cannot pass as the
            // start of "Filtern".
            Assert.Contains("button cmdListViewFilter: Filter" + System.Environment.NewLine + "button cmdListViewSort: Sort" + System.Environment.NewLine, output);
            // Switching back to Deutsch and starting again checks that the German texts return.
            settings.AppLanguage = "Deutsch";
            settings.Save();
            host = new Host();
            host.Start();
            output = host.Execute("menu") + host.Execute("tap Adressen");
            Assert.Contains("entry txtSearch: (Suchen...)", output);
            Assert.Contains("button cmdListViewFilter: Filtern" + System.Environment.NewLine + "button cmdListViewSort: Sortieren" + System.Environment.NewLine, output);
        }

        [Fact]
        public void TheMenuOpensEachPageItShows()
        {
            using var app = new TestApp();
            // Each entry is opened from a fresh menu. The page's class name must appear and the
            // menu page must be gone, so each tap also closes the menu.
            foreach (var (entry, page) in new[] { ("Adressen", "AddressesPage"), ("Artikel", "ProductsPage"), ("Aufgaben", "TasksPage"), ("Einstellungen", "AppSettingsPage"), ("Start", "StartPage") })
            {
                app.Do("menu", "tap " + entry);
                Assert.Contains("(" + page + ")", app.Output);
                Assert.DoesNotContain("(MainMenuPage)", app.Output);
            }
        }
    }
}
