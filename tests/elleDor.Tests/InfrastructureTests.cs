/*
 * Tests the shared infrastructure that pages rely on: settings storage, licences and permissions,
 * platform checks, app-wide properties and message boxes. Settings are stored as delimited strings
 * and parsed into dictionaries for users, editions, add-in modules and permissions. The running
 * app reads modules and permissions from its live settings. Message boxes pass the user's choice
 * or entry to their command through app-wide properties, and run the command only when it is
 * confirmed.
 */
using System;
using System.Linq;
using elleDor.Classes.Tools;
using Xamarin.Forms;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Settings storage, licences and permissions, and the shared functions pages branch on.
    /// </summary>
    public class InfrastructureTests
    {
        [Fact]
        public void SettingsRoundTripThroughLocalStorageAndParseTheirLists()
        {
            // Isolate starts from empty local storage, so settings saved by other tests cannot
            // leak in.
            TestApp.Isolate();
            var settings = new AppSettings
            {
                ServerName = "erp.example",
                TerminalUsers = "Anna Berg#-#3;Karl Fink#-#5",
                EditionsString = "WWS8;2|CRM;x",
                AddInModulesString = "Support#=#-1;Label#=#0",
                PermissionsString = "esbTools_AppMenuShowAddresses#=#-1;esbTools_AppMenuShowTasks#=#off"
            };
            settings.Save();

            var loaded = AppSettings.LoadOrCreate();
            Assert.Equal("erp.example", loaded.ServerName);
            // The profile name falls back to "Profil 1" when none is set.
            Assert.Equal("Profil 1", loaded.ProfileName);
            // Terminal users are split on ";" into entries and on "#-#" into name and id.
            Assert.Equal("5", loaded.BDEUsers["Karl Fink"]);
            Assert.Equal(2, loaded.Editions["WWS8"]);
            // Editions are split on "|" and ";". The non-numeric "x" becomes 0.
            Assert.Equal(0, loaded.Editions["CRM"]);
            Assert.True(loaded.AddInModules["Support"]);
            // "-1" means enabled and "0" means disabled.
            Assert.False(loaded.AddInModules["Label"]);
            // Any value other than "-1", such as "off", counts as no permission.
            Assert.False(loaded.Permissions["esbTools_AppMenuShowTasks"]);

            // Empty text leaves the lists as they were.
            loaded.AddInModulesString = "";
            // Setting the string to empty does not clear the parsed dictionary.
            Assert.True(loaded.AddInModules["Support"]);

            TestApp.Isolate();
            // After isolating again, nothing is stored, so a fresh settings object with no server
            // comes back.
            Assert.Null(AppSettings.LoadOrCreate().ServerName);
        }

        [Fact]
        public void ModulesAndPermissionsAreReadFromTheRunningApp()
        {
            using var app = new TestApp();
            var settings = app.Host.App.Settings;
            Assert.False(settings.HasModule("Support"));
            Assert.True(settings.HasPermission("esbTools_AppMenuShowAddresses"));
            Assert.False(settings.HasPermission("no_such_permission"));
            app.License("Support");
            // HasModule reads the live settings, so licensing later affects the same object.
            Assert.True(settings.HasModule("Support"));
        }

        [Fact]
        public void PlatformChecksAndAppWideValues()
        {
            // Platform sets up an Android device for the platform checks.
            TestApp.Platform();
            Assert.True(CommonFunctions.IsAndroid());
            Assert.False(CommonFunctions.IsWindows());
            Assert.False(CommonFunctions.IsiOS());
            Assert.True(CommonFunctions.IsInternetConnected());

            CommonFunctions.SetApplicationCurrentProperty("InfoViewEntry", "3");
            Assert.Equal("3", CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"));
            CommonFunctions.ResetApplicationCurrentProperty("InfoViewEntry");
            // Resetting removes the property, so reading it gives null.
            Assert.Null(CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry"));
        }

        [Fact]
        public void MessageBoxesRunTheirCommandOnlyOnYes()
        {
            using var app = new TestApp();
            var runs = 0;
            var functions = new CommonFunctions();
            // The picker's value is stored under its AutomationId while the box is shown, and its
            // index under the same id plus "Index".
            var picker = new Picker { AutomationId = "cboChoice", StyleId = "cboChoice", ItemsSource = new[] { "eins", "zwei" }, SelectedIndex = 0 };
            _ = functions.ShowConfirmMessage("Wirklich?", "Frage", 0, new Command(() => runs++), null, null, null, picker);
            var shown = app.Do("show");
            Assert.Contains("label: Wirklich?", shown);
            // Index 0 is stored before the user makes any choice.
            Assert.Equal("eins", CommonFunctions.GetApplicationCurrentProperty("cboChoice"));
            app.Do("pick cboChoice zwei", "tap Nein");
            Assert.Equal(0, runs);
            // Nein skips the command, and the box closes.
            Assert.DoesNotContain("Wirklich?", app.Output);

            _ = functions.ShowConfirmMessage("Wirklich?", "Frage", 0, new Command(() => runs++), null, null, null, picker);
            app.Do("show", "tap Ja");
            Assert.Equal(1, runs);
            Assert.Equal("zwei", CommonFunctions.GetApplicationCurrentProperty("cboChoice"));
            // Ja stores the newly picked value "zwei" and its index 1.
            Assert.Equal(1, CommonFunctions.GetApplicationCurrentProperty("cboChoiceIndex"));
        }

        [Fact]
        public void EntryAndListBoxesHandTheirValueToTheCommand()
        {
            using var app = new TestApp();
            object chosen = null;
            var functions = new CommonFunctions();
            // The command reads the typed value through the InfoViewEntry property.
            _ = functions.ShowInfoWithEntry("Menge?", "Buchen", 0, new Command(() => chosen = CommonFunctions.GetApplicationCurrentProperty("InfoViewEntry")), null, "Menge", "1", null, true);
            app.Do("show", "type InfoViewEntry 7", "tap OK");
            Assert.Equal("7", chosen);

            // The dictionary keys are shown as buttons. The tapped key's value becomes the command
            // parameter, so tapping the second name yields "5".
            _ = functions.ShowListMessage("Mitarbeiter", "", new System.Collections.Generic.Dictionary<string, string> { { "Anna Berg", "3" }, { "Karl Fink", "5" } }, new Command(p => chosen = p));
            app.Do("show", "tap Karl Fink");
            Assert.Equal("5", chosen);
        }

        [Fact]
        public void TimedErrorBoxesCloseByThemselves()
        {
            using var app = new TestApp();
            // The box closes after 1500 ms, so waiting 2000 ms is enough for it to disappear.
            _ = new CommonFunctions().ShowErrorMessage("Server nicht erreichbar", "Fehler", 1500);
            Assert.Contains("label: Server nicht erreichbar", app.Do("show"));
            Assert.DoesNotContain("Server nicht erreichbar", app.Do("wait 2000"));
        }
    }
}
