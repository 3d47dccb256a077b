/*
 * Checks the project module: licences gate the menu entries, and OpenProject licenses modules,
 * opens a project list row and optionally a tab, returning an app the caller disposes. Tests then
 * act on base data, options and activities and check both the output and rows of app.Server.Data.
 */
using System.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Projects and their activities, licensed by the add-in module PrjAcc.
    /// </summary>
    public class ProjectTests
    {
        /// <summary>
        /// The app with the project modules licensed, on the tab of project PR-00001 (or another
        /// list row).
        /// </summary>
        private static TestApp OpenProject(int row = 0, string tab = null, string modules = "PrjAcc;EmpTimes;MatBook")
        {
            // This helper creates the TestApp itself; every caller takes it with using var so it
            // is disposed at the end of the test.
            var app = new TestApp();
            // Callers passing their own list, such as PrjAcc;Label or PrjAcc;Support, get those
            // modules instead of the default three.
            app.License(modules);
            app.Do("menu", "tap Projekte", "select lstProjects " + row);
            // With tab null the project stays on its base data.
            if (tab != null)
                app.Do("tab " + tab);
            return app;
        }

        [Fact]
        public void MenuOffersProjectsTimesAndMaterialOnlyWithTheirModules()
        {
            using var app = new TestApp();
            // No licence is set yet, so all three entries must be missing; licensing the same app
            // and reopening the menu shows them.
            app.Do("menu");
            Assert.DoesNotContain("label: Projekte", app.Output);
            Assert.DoesNotContain("label: Zeiterfassung", app.Output);
            Assert.DoesNotContain("label: Materialbuchung", app.Output);
            app.License("PrjAcc;EmpTimes;MatBook");
            app.Do("menu");
            Assert.Contains("label: Projekte", app.Output);
            Assert.Contains("label: Zeiterfassung", app.Output);
            Assert.Contains("label: Materialbuchung", app.Output);
        }

        [Fact]
        public void ProjectsAreListedAndFound()
        {
            using var app = new TestApp();
            app.License("PrjAcc");
            app.Do("menu", "tap Projekte");
            Assert.Contains("list lstProjects: 4 items", app.Output);
            Assert.Contains("PR-00004 | UMBAU-SAN-AUG | WAGNER-SAN | Markus Müller", app.Output);
            app.Do("type txtSearch SANIER", "enter txtSearch");
            Assert.Contains("list lstProjects: 1 items", app.Output);
            Assert.Contains("[0] PR-00002 | SANIERUNG-SWRO", app.Output);
        }

        [Fact]
        public void TakingAProjectOverMakesTheUserItsManager()
        {
            // Row 1 is project ID 2, whose manager initials become DEMO after confirming.
            using var app = OpenProject(row: 1);
            app.Do("toolbar Optionen", "tap Projekt übernehmen");
            Assert.Contains("Möchten Sie dieses Projekt übernehmen?", app.Output);
            app.Do("tap Ja");
            Assert.Equal("DEMO", app.Server.Data["Projects"].Find(2).S("ProjectManagerInitials"));
        }

        [Fact]
        public void BaseDataNavigatesShowsDocumentsAndStoresTheMemo()
        {
            using var app = OpenProject();
            Assert.Contains("label: NEUBAU-FREISING", app.Output);
            Assert.Contains("editor MemoEditor: Neubau Bürogebäude: Heizung, Sanitär und Elektro in drei Geschossen.", app.Output);
            // The assertion checks the string Do returns for just this step, the map launch with
            // the project number and match code.
            Assert.Contains("map 48.4002,11.7587 PR-00001 - NEUBAU-FREISING", app.Do("tap cmdProjectLocation"));
            Assert.Contains("Lageplan Baustelle", app.Do("tap cmdDocuments"));
            // The memo editor shows a stored memo different from the base-data text asserted
            // above.
            app.Do("back", "tap cmdMemo");
            Assert.Contains("editor MemoEditor: Baustellenzugang über Nordtor.", app.Output);
            app.Do("type MemoEditor Zufahrt gesperrt", "tap Speichern");
            Assert.Contains("(ProjectBaseData)", app.Output);
            Assert.Equal("Zufahrt gesperrt", app.Server.Data["Projects"].Find(1).S("MemoText"));
        }

        [Fact]
        public void PhotoLabelAndTaskOfAProject()
        {
            using var app = OpenProject(modules: "PrjAcc;Label");
            // The photo's name starts with entity and ID, Projects_1_.
            Assert.Contains("Projects_1_", app.Do("toolbar Foto"));
            app.Do("tap OK", "toolbar Optionen", "tap Etikett drucken", "tap OK");
            Assert.Contains("Der Druckauftrag wurde gesendet.", app.Output);
            Assert.Contains(app.Server.Data.Outbox, job => job.Contains("Projektetikett PR-00001"));
            app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("entry txtTaskDesc: Aufgabe zu PR-00001 NEUBAU-FREISING", app.Output);
            // Counted before the sync, so the last assertion proves exactly one document row was
            // added for the photo.
            var documents = app.Server.Data["EntityDocuments"].Rows.Count;
            app.Do("back", "back", "toolbar Synchronisieren");
            Assert.Contains("Die Fotos wurden erfolgreich synchronisiert.", app.Output);
            Assert.Equal(documents + 1, app.Server.Data["EntityDocuments"].Rows.Count);
        }

        [Fact]
        public void ActivitiesTabListsAndFindsTheProjectsActivities()
        {
            using var app = OpenProject(tab: "ProjectActivitiesPage");
            Assert.Contains("list lstProjectActivities: 4 items", app.Output);
            Assert.Contains("[1] 20 | Sabine Schmidt | 40,00 | 12,00 | Std | Montage | Montage Verteilung EG", app.Output);
            Assert.DoesNotContain("Demontage Altanlage", app.Output);
            // cmdSupport appears only with the Support module, which the default modules lack.
            Assert.DoesNotContain("cmdSupport", app.Output);
            // After filtering to the one activity matching Bauherr, confirm is shown disabled
            // although row 1 was selected before.
            app.Do("select lstProjectActivities 1", "type txtSearch Bauherr", "enter txtSearch");
            Assert.Contains("list lstProjectActivities: 1 items", app.Output);
            Assert.Contains("button cmdConfirm: Übernehmen (disabled)", app.Output);
        }

        [Fact]
        public void TimeOnAnActivityStartsAndStops()
        {
            using var app = OpenProject(tab: "ProjectActivitiesPage");
            app.Do("select lstProjectActivities 1", "tap cmdStart");
            Assert.Contains("button cmdStart: Ende", app.Output);
            // Single fails unless exactly one running time exists for activity 2; that time is
            // booked on entity Projects.
            var time = app.Server.Data["EmployeeTime"].Rows.Single(t => t.S("ReferenceEntityName") == "esbProjectActivities" && t.I("ReferenceEntityDataID") == 2 && t.B("StopWatchActive"));
            Assert.Equal("Projects", time.S("EntityName"));
            app.Do("tap cmdStart");
            Assert.Contains("button cmdStart: Start", app.Output);
            // time is the row fetched while running; stopping clears its StopWatchActive in place.
            Assert.False(time.B("StopWatchActive"));
        }

        [Fact]
        public void ActivityIsCompletedAndReopened()
        {
            using var app = OpenProject(tab: "ProjectActivitiesPage");
            // Row 1 is activity ID 2; confirm toggles Completed, and a completed activity disables
            // starting time.
            var activity = app.Server.Data["ProjectActivities"].Find(2);
            app.Do("select lstProjectActivities 1", "tap cmdConfirm");
            Assert.True(activity.B("Completed"));
            Assert.Contains("button cmdStart: Start (disabled)", app.Output);
            app.Do("tap cmdConfirm");
            Assert.False(activity.B("Completed"));
            // Appending NewLine keeps Start (disabled) from matching, so this proves the button is
            // enabled again.
            Assert.Contains("button cmdStart: Start" + System.Environment.NewLine, app.Output);
        }

        [Fact]
        public void ActivityWithARunningTimeIsNotCompleted()
        {
            using var app = OpenProject(tab: "ProjectActivitiesPage");
            // The running stopwatch blocks completion, and the message names the activity.
            app.Do("select lstProjectActivities 1", "tap cmdStart", "tap cmdConfirm");
            Assert.Contains("Stop the running time of 'Montage Verteilung EG' first.", app.Output);
            Assert.False(app.Server.Data["ProjectActivities"].Find(2).B("Completed"));
        }

        [Fact]
        public void ActivityMemoIsStored()
        {
            using var app = OpenProject(tab: "ProjectActivitiesPage");
            // Row 3 is activity 4; after saving the app returns to the activities tab.
            app.Do("select lstProjectActivities 3", "tap cmdMemo", "type MemoEditor Bauherr bringt Pläne mit", "tap Speichern");
            Assert.Contains("(ProjectActivitiesPage)", app.Output);
            Assert.Equal("Bauherr bringt Pläne mit", app.Server.Data["ProjectActivities"].Find(4).S("MemoText"));
        }

        [Fact]
        public void SupportOpensTheActivitysCaseOrCreatesOne()
        {
            using var app = OpenProject(tab: "ProjectActivitiesPage", modules: "PrjAcc;Support");
            // Row 2 already has case SC-00001, so support offers to open it; row 1 has none, so it
            // offers to create one.
            app.Do("select lstProjectActivities 2", "tap cmdSupport");
            Assert.Contains("Möchten Sie den Servicefall SC-00001 öffnen?", app.Output);
            app.Do("tap Ja");
            Assert.Contains("label: SC-00001", app.Output);

            app.Do("back", "select lstProjectActivities 1", "tap cmdSupport");
            Assert.Contains("Möchten Sie für diese Aktivität einen neuen Servicefall anlegen?", app.Output);
            app.Do("tap Ja");
            var activity = app.Server.Data["ProjectActivities"].Find(2);
            // The new case is found through activity 2's CaseID; it belongs to project 1 and its
            // description starts with the project number.
            var created = app.Server.Data["SupportCases"].Find(activity.I("CaseID"));
            Assert.Equal(1, created.I("ProjectID"));
            Assert.Contains("label: " + created.S("CaseNumber"), app.Output);
            Assert.Contains("entry txtCaseDesc: PR-00001: Montage Verteilung EG", app.Output);
        }
    }
}
