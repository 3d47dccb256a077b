/*
 * Drives the checklist of a production order through TestApp with the AddPPS module on. Each test
 * checks both the printed screen and the rows of the CheckLists, CheckListStepPos, EmployeeTime
 * and Tasks tables. The CheckList helper opens the page and hands the TestApp to the test, which
 * disposes it with using. Positions are picked by list row on screen and found by ID on the
 * server. In the first step of FA-00001, rows 1 and 2 are IDs 44 and 45; in Funktionsprüfung, rows
 * 0 and 1 are IDs 59 and 60.
 */
using System.Linq;
using System.Xml.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Checklists, reached as the checklist of a production order (module AddPPS).
    /// </summary>
    public class CheckListTests
    {
        /// <summary>
        /// The checklist page of production order FA-00001 (checklist CL-00008), or of FA-00002,
        /// which has none.
        /// </summary>
        private static TestApp CheckList(int order = 0)
        {
            // Not disposed here: the caller owns the app. The license is set before the menu is
            // opened.
            var app = new TestApp();
            app.License("AddPPS");
            // order is the row in the production list: 0 is FA-00001, 1 is FA-00002.
            app.Do("menu", "tap Produktion", "select lstPPSOrders " + order, "toolbar Optionen", "tap Checkliste");
            return app;
        }

        /// <summary>
        /// Gives null when the row is gone, as after a delete.
        /// </summary>
        private static XElement Row(TestApp app, string table, int id) => app.Server.Data[table].Find(id);

        [Fact]
        public void ViewChecklistStepsAndPositions()
        {
            using var app = CheckList();
            // A picker prints its chosen item followed by all its items in brackets. The first
            // step, Prüfung, is chosen at the start.
            Assert.Contains("picker cboCheckLists: Endprüfung Schaltschrank [Endprüfung Schaltschrank]", app.Output);
            Assert.Contains("picker cboCheckListSteps: Prüfung [Prüfung; Funktionsprüfung]", app.Output);
            Assert.Contains("[2] [ ] | Anzahl Klemmen", app.Output);
            // Start stays disabled until a position is selected. After that the button prints
            // without the (disabled) suffix.
            Assert.Contains("button cmdStart: Start (disabled)", app.Output);

            app.Do("pick cboCheckListSteps Funktionsprüfung");
            Assert.Contains("list lstCheckListStepPos: 4 items", app.Output);
            app.Do("select lstCheckListStepPos 0");
            // Position 0 of Funktionsprüfung has a second value field, whose placeholder asks for
            // a number.
            Assert.Contains("entry txtStepPosValue2: (Bitte numerischen Wert eingeben)", app.Output);
            Assert.Contains("button cmdStart: Start" + System.Environment.NewLine, app.Output);
        }

        [Fact]
        public void EnterAValueOfEachType()
        {
            using var app = CheckList();
            // Row 2 is a number position, and enter stores 12 as text on ID 45. Row 1 is a check
            // position that starts checked, so the toggle clears it.
            app.Do("select lstCheckListStepPos 2", "type txtStepPosValue 12", "enter txtStepPosValue");
            app.Do("select lstCheckListStepPos 1", "toggle chkStepPosValue");
            Assert.Equal("12", Row(app, "CheckListStepPos", 45).S("StepPosValue"));
            Assert.False(Row(app, "CheckListStepPos", 44).B("StepPosChecked"));
            Assert.Contains("[1] [ ] | Schutzleiterprüfung bestanden", app.Output);

            // A comma decimal is stored as typed, 235,5. A picker value is stored as its text.
            app.Do("pick cboCheckListSteps Funktionsprüfung", "select lstCheckListStepPos 0", "type txtStepPosValue 225", "enter txtStepPosValue",
                "type txtStepPosValue2 235,5", "enter txtStepPosValue2");
            app.Do("select lstCheckListStepPos 1", "pick cboStepPosValue n.i.O.");
            // A date typed as 2026-12-01 is shown back as 01.12.2026.
            app.Do("select lstCheckListStepPos 3", "type txtStepPosValue 2026-12-01", "enter txtStepPosValue");
            Assert.Contains("entry txtStepPosValue: 01.12.2026", app.Output);
            Assert.Equal("225", Row(app, "CheckListStepPos", 59).S("StepPosValue"));
            Assert.Equal("235,5", Row(app, "CheckListStepPos", 59).S("StepPosValue2"));
            Assert.Equal("n.i.O.", Row(app, "CheckListStepPos", 60).S("StepPosValue"));
            // Once its values are filled, position 59 shows as done.
            Assert.Contains("[0] [x] | Prüfspannung V", app.Output);

            // Selecting the rows again shows their stored values; row 2 prints its list-input
            // label.
            app.Do("select lstCheckListStepPos 2");
            Assert.Contains("Eingabe Liste >>> Mängel", app.Output);
            app.Do("select lstCheckListStepPos 0");
            Assert.Contains("entry txtStepPosValue2: 235,5", app.Output);
            app.Do("select lstCheckListStepPos 1");
            Assert.Contains("picker cboStepPosValue: n.i.O.", app.Output);
        }

        [Fact]
        public void AddAChecklistFromATemplate()
        {
            // FA-00002 has no checklist, so the list starts empty.
            using var app = CheckList(1);
            Assert.Contains("list lstCheckListStepPos: 0 items", app.Output);

            // Adding from the template creates a CheckLists row for PPSOrders 2 with seven
            // positions.
            app.Do("toolbar Aktion", "pick CheckListTemplates Endprüfung Schaltschrank", "tap OK");
            Assert.Contains("picker cboCheckLists: Endprüfung Schaltschrank", app.Output);
            Assert.Contains("[2] [ ] | Anzahl Klemmen", app.Output);
            var list = app.Server.Data["CheckLists"].Rows.Single(r => r.S("EntityName") == "PPSOrders" && r.I("EntityDataID") == 2);
            Assert.Equal(7, app.Server.Data["CheckListStepPos"].Rows.Count(p => p.I("CheckListID") == list.I("CheckListID")));
        }

        [Fact]
        public void CloseReopenAndDeleteAChecklist()
        {
            using var app = CheckList();
            // Closing needs a Ja and sets IsCompleted. A closed list keeps Start disabled even
            // with a position selected.
            app.Do("toolbar Optionen", "tap Checkliste abschließen", "tap Ja");
            Assert.True(Row(app, "CheckLists", 8).B("IsCompleted"));
            app.Do("select lstCheckListStepPos 2");
            Assert.Contains("button cmdStart: Start (disabled)", app.Output);

            // Reopening needs no confirmation.
            app.Do("toolbar Optionen", "tap Checkliste wieder öffnen");
            Assert.False(Row(app, "CheckLists", 8).B("IsCompleted"));

            // Deleting asks first. Confirming removes the CheckLists row and empties the positions
            // list.
            app.Do("toolbar Optionen", "tap Löschen");
            Assert.Contains("Möchten Sie die Checkliste wirklich löschen?", app.Output);
            app.Do("tap Löschen");
            Assert.Null(Row(app, "CheckLists", 8));
            Assert.Contains("list lstCheckListStepPos: 0 items", app.Output);
        }

        [Fact]
        public void HeaderAndFooterText()
        {
            using var app = CheckList();
            // Vortext edits HeaderText and Nachtext edits FooterText, both in the same memo
            // editor.
            app.Do("toolbar Optionen", "tap Vortext");
            Assert.Contains("editor MemoEditor: Prüfung durchgeführt gemäß Vorgabe.", app.Output);
            app.Do("type MemoEditor Geprüft nach DIN EN 61439-2.", "tap Speichern");
            app.Do("toolbar Optionen", "tap Nachtext", "type MemoEditor Prüfer: J. Weber", "tap Speichern");
            Assert.Equal("Geprüft nach DIN EN 61439-2.", Row(app, "CheckLists", 8).S("HeaderText"));
            Assert.Equal("Prüfer: J. Weber", Row(app, "CheckLists", 8).S("FooterText"));
        }

        [Fact]
        public void TaskForTheChecklist()
        {
            using var app = CheckList();
            // The task description is built from Aufgabe zu, the checklist number and its name,
            // and is saved as a Tasks row.
            app.Do("toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("entry txtTaskDesc: Aufgabe zu CL-00008 Endprüfung Schaltschrank", app.Output);
            Assert.Contains(app.Server.Data["Tasks"].Rows, r => r.S("TaskDesc") == "Aufgabe zu CL-00008 Endprüfung Schaltschrank");
        }

        [Fact]
        public void PositionTimeInfoMemoAndPhoto()
        {
            using var app = CheckList();
            // Start creates a running EmployeeTime row for position 45, with EntityDataID stored
            // as text and the production order as reference. The button then turns into Ende.
            app.Do("select lstCheckListStepPos 2", "tap cmdStart");
            var time = app.Server.Data["EmployeeTime"].Rows.Single(r => r.S("EntityName") == "esbCheckListStepPos" && r.S("EntityDataID") == "45");
            Assert.True(time.B("StopWatchActive"));
            Assert.Equal("PPSOrders", time.S("ReferenceEntityName"));
            Assert.Contains("button cmdStart: Ende", app.Output);
            // The second tap stops that same row. time is the row the server holds, so the change
            // shows without a new lookup.
            app.Do("tap cmdStart");
            Assert.False(time.B("StopWatchActive"));

            app.Do("tap cmdInfo");
            // Info shows the position's set values, here Minimalwert 10.
            Assert.Contains("Minimalwert: 10", app.Output);

            app.Do("tap OK", "tap cmdMemo", "type MemoEditor Zwei Klemmen nachbestellt", "tap Speichern");
            // A position's memo is kept in StepPosValueMemo.
            Assert.Equal("Zwei Klemmen nachbestellt", Row(app, "CheckListStepPos", 45).S("StepPosValueMemo"));

            app.Do("tap cmdPhoto");
            // The photo name joins entity, position ID, reference entity and order ID.
            Assert.Contains("esbCheckListStepPos_45_PPSOrders_1_", app.Output);
        }

        [Fact]
        public void ATextInANumberPositionIsRefused()
        {
            using var app = CheckList();
            // A text in a number position is refused with a message, and StepPosValue stays empty.
            app.Do("select lstCheckListStepPos 2", "type txtStepPosValue zwölf", "enter txtStepPosValue");
            Assert.Contains("label: Wert speichern", app.Output);
            Assert.Contains("'zwölf' is not a number.", app.Output);
            Assert.Equal("", Row(app, "CheckListStepPos", 45).S("StepPosValue"));
        }
    }
}
