using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Tasks: list, create, edit, open the referred record, photo, new task from a record.
    /// </summary>
    public class TaskTests
    {
        [Fact]
        public void FindTasksBySearchPagingSortAndFilter()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Aufgaben");
            // The list loads 50 tasks at first; scrolling fetches the remaining five of the 55.
            Assert.Contains("list lstTasks: 50 items", app.Output);
            app.Do("scroll lstTasks");
            Assert.Contains("list lstTasks: 55 items", app.Output);

            // Enter in the search field and the search button both run the search.
            app.Do("type txtSearch Becker", "enter txtSearch");
            Assert.Contains("list lstTasks: 1 items", app.Output);
            Assert.Contains("| Lieferantenbewertung Becker", app.Output);
            app.Do("type txtSearch xyzzy", "tap cmdListViewSearch");
            Assert.Contains("list lstTasks: 0 items", app.Output);

            // Typing with no text clears the search before the filter "Meine Aufgaben" is chosen,
            // which leaves four tasks.
            app.Do("type txtSearch", "tap cmdListViewFilter", "tap Meine Aufgaben");
            Assert.Contains("list lstTasks: 4 items", app.Output);
            app.Do("tap cmdListViewSort", "tap Fällig am");
            // Sorted by due date, the Becker task comes first and the Freising task fourth. The
            // pattern [\d.]+ matches the date shown before the bar.
            Assert.Matches(@"\[0\] [\d.]+ \| Lieferantenbewertung Becker", app.Output);
            Assert.Matches(@"\[3\] [\d.]+ \| Projektbesprechung Freising vorbereiten", app.Output);
        }

        [Fact]
        public void NewTaskIsStoredAndListed()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Aufgaben", "toolbar Neue Aufgabe");
            Assert.Contains("(TaskBaseData)", app.Output);
            // A new task has no reference, so the Details button is missing.
            Assert.DoesNotContain("cmdOpenEntity", app.Output);
            app.Do("type txtTaskDesc Leiter prüfen", "pick cboTaskAssignedTo Sabine Schmidt", "pick cboTaskPriority Hoch",
                "type MemoEditor Prüfprotokoll ablegen", "tap cmdSave");
            // After saving, the list is loaded again from its first page of 50.
            Assert.Contains("list lstTasks: 50 items", app.Output);
            app.Do("type txtSearch Leiter", "enter txtSearch");
            Assert.Contains("| Leiter prüfen", app.Output);

            // The newest server row holds the task. Sabine Schmidt is stored as SS, the creator as
            // DEMO, and priority Hoch as Importance 2.
            var task = app.Server.Data["Tasks"].Rows.Last();
            Assert.Equal(("Leiter prüfen", "SS", "DEMO", 2, "Prüfprotokoll ablegen"),
                (task.S("TaskDesc"), task.S("UserName"), task.S("CreatorName"), task.I("Importance"), task.S("TaskText")));
        }

        [Fact]
        public void ATaskWithoutDescriptionIsNotSaved()
        {
            using var app = new TestApp();
            // Comparing with the count taken before the attempt proves that no row was added.
            var count = app.Server.Data["Tasks"].Rows.Count;
            app.Do("menu", "tap Aufgaben", "toolbar Neue Aufgabe", "tap cmdSave");
            Assert.Contains("label: Bitte geben Sie eine Bezeichnung an!", app.Output);
            Assert.Contains("(TaskBaseData)", app.Output);
            Assert.Equal(count, app.Server.Data["Tasks"].Rows.Count);
        }

        [Fact]
        public void EditedTaskIsStoredAndShownAgain()
        {
            using var app = new TestApp();
            // Row 1 of the list is task 2 on the server, which Find(2) reads below.
            app.Do("menu", "tap Aufgaben", "select lstTasks 1");
            Assert.Contains("entry txtTaskDesc: Wartungstermin Musterbüro vereinbaren", app.Output);
            Assert.Contains("picker cboTaskAssignedTo: Sabine Schmidt", app.Output);
            app.Do("pick cboTaskStatus Erledigt", "pick cboTaskAssignedTo Jonas Weber", "pick cboTaskRemind 1 Stunde", "toggle chkTaskPrivate", "tap cmdSave");
            Assert.Contains("(TasksPage)", app.Output);

            var task = app.Server.Data["Tasks"].Find(2);
            // Erledigt is stored as TaskState 2, Jonas Weber as JW, and 1 Stunde as Remind 60.
            Assert.Equal((2, "JW", 60, true), (task.I("TaskState"), task.S("UserName"), task.I("Remind"), task.B("IsPrivate")));
            // Reopening the task shows each changed value again.
            app.Do("select lstTasks 1");
            Assert.Contains("picker cboTaskStatus: Erledigt", app.Output);
            Assert.Contains("picker cboTaskAssignedTo: Jonas Weber", app.Output);
            Assert.Contains("picker cboTaskRemind: 1 Stunde", app.Output);
            Assert.Contains("check chkTaskPrivate: [x]", app.Output);
        }

        [Fact]
        public void DetailsOpenTheRecordTheTaskRefersTo()
        {
            using var app = new TestApp();
            // The licences make the referred pages reachable. Each entry of pages is the page
            // expected for one of the first twelve rows, or null where no page opens.
            app.License("FastSale;FastPurch;AddPPS;Dispo;DevManag;Support;PrjAcc");
            app.Do("menu", "tap Aufgaben");
            var pages = new[] { "SalesOrderPage", "DevicePage", "ProductPage", "SupportCasePage", "PPSOrderPage", "InventoryPage", null,
                "ProjectPage", "CommissioningOrderPage", null, "PurchaseOrderPage", "StockSessionPage" };
            for (int row = 0; row < pages.Length; row++)
            {
                app.Do("select lstTasks " + row);
                if (pages[row] == null)
                {
                    // "Addresses;12" names no page to open; a task without reference hides Details.
                    Assert.Equal(row == 6, app.Output.Contains("button cmdOpenEntity"));
                    // Row 6 shows the button, but tapping it leaves the task page open, so a
                    // single back returns to the list.
                    if (row == 6)
                        Assert.Contains("(TaskBaseData)", app.Do("tap cmdOpenEntity"));
                    app.Do("back");
                    continue;
                }
                // The opened page is looked up among the visible pages by class name. Two backs
                // then return past it and past the task page to the list.
                app.Do("tap cmdOpenEntity");
                Assert.Contains(pages[row], app.Host.VisiblePages().Select(p => p.GetType().Name));
                app.Do("back", "back");
            }
        }

        [Fact]
        public void PhotoForATaskIsTakenAndSyncUploadsIt()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Aufgaben", "select lstTasks 1");
            // The path is taken from the confirmation text; the file name begins with the entity
            // name and the task ID.
            var path = Regex.Match(app.Do("toolbar Foto"), @"unter (\S*) gespeichert").Groups[1].Value;
            Assert.StartsWith("Tasks_2_", Path.GetFileName(path));
            Assert.True(File.Exists(path));

            // After OK and back, syncing uploads the photo, deletes the local file and adds a
            // document row with the entity, task ID and file name.
            app.Do("tap OK", "back", "toolbar Synchronisieren");
            Assert.Contains("Die Fotos wurden erfolgreich synchronisiert.", app.Output);
            Assert.False(File.Exists(path));
            var doc = app.Server.Data["EntityDocuments"].Rows.Last();
            Assert.Equal(("Tasks", 2, Path.GetFileName(path)), (doc.S("EntityName"), doc.I("ReferenceID"), doc.S("DocumentPath")));
        }

        [Fact]
        public void NewTaskFromAnAddressOpensWithTheReference()
        {
            using var app = new TestApp();
            // Row 1 is address 2, K10002. The option creates the task on the server at once,
            // before any save, with "Addresses;2" in TaskCommand.
            app.Do("menu", "tap Adressen", "select lstAddresses 1", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("(TaskBaseData)", app.Output);
            // The description is built from the address number and name, and Details is offered
            // for the reference.
            Assert.Contains("entry txtTaskDesc: Aufgabe zu K10002 SCHNEIDER-BAU", app.Output);
            Assert.Contains("button cmdOpenEntity: Details", app.Output);
            var task = app.Server.Data["Tasks"].Rows.Last();
            Assert.Equal(("Addresses;2", 2, "DEMO"), (task.S("TaskCommand"), task.I("AddressID"), task.S("UserName")));
        }
    }
}
