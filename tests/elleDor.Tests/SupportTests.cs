/*
 * Exercises support cases with DevManag and Support licensed. OpenCase opens a case by list index;
 * OpenReport builds on it by switching to tab 5, the report positions, and hiding unmarked ones,
 * which also sets the case's ShowOnlyCheckedInvoicePositions flag. StoreSignature writes a
 * signature for case 1 through SignatureManager, so tests that confirm the report need no drawing.
 * Assertions read the output and rows of app.Server.Data, including its Outbox of sent jobs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using elleDor.Common;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Support cases and their service report (module Support).
    /// </summary>
    public class SupportTests
    {
        /// <summary>
        /// The app with support and devices licensed, showing the case with this list index
        /// (0 = SC-00001, 1 = SC-00002 …) and its pickers loaded.
        /// </summary>
        private static TestApp OpenCase(int index)
        {
            // The caller owns the returned app and disposes it with using var.
            var app = new TestApp();
            app.License("DevManag;Support");
            app.Do("menu", "tap Service", "select lstSupportCases " + index, "show");
            return app;
        }

        /// <summary>
        /// The service report of SC-00001 showing only its marked positions (working time Z1,
        /// material M1).
        /// </summary>
        private static TestApp OpenReport()
        {
            var app = OpenCase(0);
            // Tab 5 is SupportCaseBookings in the tab order CaseOpensWithItsTabs checks; hiding
            // leaves the two marked positions.
            app.Do("tab 5", "tap cmdHideUnselected");
            return app;
        }

        /// <summary>
        /// A signature of SC-00001 as the signature pad stores it on the device.
        /// </summary>
        private static void StoreSignature()
        {
            // CreateDirectory does nothing when the folder exists, so any test may call this; the
            // folder comes from the path GetSignatureData gives for case 1.
            Directory.CreateDirectory(Path.GetDirectoryName(SignatureManager.GetSignatureData("SupportCases", 1, false)));
            // The path visits the points 10,10, 50,50 and 90,20, and the four numbers after it
            // equal their smallest and largest x and y.
            SignatureManager.SaveSignatureData("SupportCases", 1, new List<string> { "M10 10L50 50L90 20" }, 10, 10, 90, 50);
        }

        [Fact]
        public void CasesAreListedFoundAndShownOnDeviceAndAddress()
        {
            using var app = new TestApp();
            app.License("DevManag;Support");
            app.Do("menu", "tap Service");
            // Eight cases in all; the search Pumpe keeps six and drops the thermostat case.
            Assert.Contains("list lstSupportCases: 8 items", app.Output);
            app.Do("type txtSearch Pumpe", "enter txtSearch");
            Assert.Contains("list lstSupportCases: 6 items", app.Output);
            Assert.DoesNotContain("Thermostat tauschen", app.Output);

            // The case list also appears on a device's tab 3 and an address's tab 1, filtered to
            // one case each.
            app.Do("menu", "tap Geräte", "select lstDevices 0", "tab 3");
            Assert.Contains("list lstSupportCases: 1 items", app.Output);
            Assert.Contains("SC-00003 | Jahreswartung Wärmepumpe Halle 3", app.Output);

            app.Do("menu", "tap Adressen", "select lstAddresses 0", "tab 1");
            Assert.Contains("list lstSupportCases: 1 items", app.Output);
            Assert.Contains("SC-00004 | Geräusche Außeneinheit", app.Output);
        }

        [Fact]
        public void NewCaseFromTheMenuAsksForTheAddressAndOpens()
        {
            using var app = new TestApp();
            app.License("DevManag;Support");
            // cmdAdd first asks for an address; picking row 1 creates case 9 with AddressID 2, and
            // back shows the list grown to 9.
            app.Do("menu", "tap Service", "tap cmdAdd");
            Assert.Contains("(AddressesPage)", app.Output);
            app.Do("select lstAddresses 1");
            Assert.Contains("label: SC-00009", app.Output);
            Assert.Contains("Schneider Bau AG Niederlassung Nord", app.Output);
            Assert.Equal(2, app.Server.Data["SupportCases"].Find(9).I("AddressID"));
            app.Do("back");
            Assert.Contains("list lstSupportCases: 9 items", app.Output);
        }

        [Fact]
        public void NewCaseFromADeviceBelongsToTheDevice()
        {
            using var app = new TestApp();
            app.License("DevManag;Support");
            app.Do("menu", "tap Geräte", "select lstDevices 1", "tab 3", "tap cmdAdd");
            Assert.Contains("label: SC-00009", app.Output);
            Assert.Contains("| DeviceBaseData |", app.Output);
            var created = app.Server.Data["SupportCases"].Find(9);
            // Created from device row 1, the case gets DeviceID 2 and AddressID 11 and shows the
            // device tab.
            Assert.Equal((2, 11), (created.I("DeviceID"), created.I("AddressID")));
        }

        [Fact]
        public void CaseOpensWithItsTabs()
        {
            using var app = OpenCase(0);
            Assert.Contains("label: SC-00001", app.Output);
            Assert.Contains("picker cboCaseStates: In Bearbeitung", app.Output);
            Assert.Contains("picker cboDepartmentUsers: Demo Benutzer", app.Output);
            Assert.Contains("tabs: *SupportCaseBaseData | DeviceBaseData | CheckListPage | EmployeeTimesPage | MaterialBookingsPage | SupportCaseBookings", app.Output);
            // Tabs go by index: 2 is the checklist, 3 the times, 4 the material bookings.
            Assert.Contains("list lstCheckListStepPos: 3 items", app.Do("tab 2"));
            Assert.Contains("list lstEmployeeTimes: 2 items", app.Do("tab 3"));
            Assert.Contains("list lstMaterialBookings: 2 items", app.Do("tab 4"));

            // A case without a device has no device tab.
            app.Do("back", "select lstSupportCases 5");
            Assert.Contains("label: SC-00006", app.Output);
            Assert.DoesNotContain("DeviceBaseData", app.Output);

            // A completed case shows its times read-only, whichever booking is chosen.
            app.Do("back", "select lstSupportCases 0", "pick cboCaseStates Erledigt", "back", "select lstSupportCases 0", "tab 3", "select lstEmployeeTimes 0");
            Assert.Contains("button cmdDelete: Abbrechen (disabled)", app.Output);
        }

        [Fact]
        public void EditsOfTheCaseAreSaved()
        {
            using var app = OpenCase(3);
            app.Do("type txtCaseDesc Brummen Außeneinheit", "enter txtCaseDesc", "type txtMemoEditor Brummt nachts laut.", "enter txtMemoEditor",
                "pick cboCaseStates In Bearbeitung", "pick cboDepartments Technik");
            // Picking department Technik reloads the user picker with an empty first entry and
            // that department's users.
            Assert.Contains("picker cboDepartmentUsers:  [; Sabine Schmidt; Jonas Weber]", app.Output);
            app.Do("pick cboDepartmentUsers Jonas Weber", "pick cboContacts SEIDL");
            Assert.Contains("picker cboContacts: SEIDL", app.Output);
            var saved = app.Server.Data["SupportCases"].Find(4);
            // Each tuple groups fields one step wrote: description and memo, state ID and text,
            // department with user initials and name.
            Assert.Equal(("Brummen Außeneinheit", "Brummt nachts laut."), (saved.S("CaseDesc"), saved.S("SupportQuestion")));
            Assert.Equal((2, "In Bearbeitung"), (saved.I("CaseStateID"), saved.S("CaseStateDesc")));
            Assert.Equal((2, "JW", "Jonas Weber"), (saved.I("DepartmentID"), saved.S("HandlingUser"), saved.S("UserName")));
            Assert.Equal("SEIDL", saved.S("ContactMatchCode"));
        }

        [Fact]
        public void CaseIsTakenOver()
        {
            using var app = OpenCase(1);
            app.Do("toolbar Optionen", "tap Servicefall übernehmen");
            Assert.Contains("button: Ja", app.Output);
            app.Do("tap Ja");
            // Ja sets HandlingUser to the demo user's initials.
            Assert.Equal("DEMO", app.Server.Data["SupportCases"].Find(2).S("HandlingUser"));
        }

        [Fact]
        public void CustomerIsCalledMailedAndTheCaseDocumentedFromItsBaseData()
        {
            using var app = OpenCase(1);
            app.Do("tap cmdPhoneCall");
            Assert.Contains("button: 0160 9113064", app.Output);
            // Tapping the offered number launches a tel: URI; mail and location launch mailto: and
            // map commands built from the case number.
            Assert.Contains("launch tel:0160 9113064", app.Do("tap 0160 9113064"));
            Assert.Contains("launch mailto:florian.ernst@sw.example.de?subject=SC-00002", app.Do("tap cmdMail"));
            Assert.Contains("map 47.8561,12.1289 SC-00002 - Störung Hochdruck Wärmepumpe", app.Do("tap cmdDeviceLocation"));
            app.Do("tap cmdMemo", "type MemoEditor Schlüssel beim Hausmeister", "tap Speichern");
            Assert.Equal("Schlüssel beim Hausmeister", app.Server.Data["SupportCases"].Find(2).S("MemoText"));
            Assert.Contains("(EntityDocuments)", app.Do("tap cmdDocuments"));
            app.Do("back", "toolbar Foto");
            Assert.Contains("SupportCases_2_", app.Output);
            app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("(TaskBaseData)", app.Output);
            // The task is linked to the case by TaskCommand SupportCases;2.
            Assert.Contains(app.Server.Data["Tasks"].Rows, t => t.S("TaskCommand") == "SupportCases;2");
        }

        [Fact]
        public void ReportPositionsObligingnessAndInvoiceTypeAreSaved()
        {
            using var app = OpenCase(0);
            app.Do("tab 5");
            Assert.Contains("list lstSupportCaseBookings: 4 items", app.Output);
            Assert.Contains("[1] [ ] | Fahrzeit", app.Output);
            // toggle addresses rows by their displayed text; every change here is saved to the
            // case at once.
            app.Do("toggle Fahrzeit Demo Benutzer SC-00001 Anfahrt Fahrzeit", "toggle Gewindedichtfaden 55", "pick cboInvoiceType Kundendienst", "toggle chkSupportCaseObligingness");
            Assert.Contains("[3] [x] | Gewindedichtfaden 55", app.Output);
            var saved = app.Server.Data["SupportCases"].Find(1);
            // IDs are semicolon-separated, Z for working times and M for material; the two toggles
            // add to the initially marked Z1 and M1.
            Assert.Equal("Z1;Z2;M1;M2", saved.S("CheckedInvoicePositions"));
            Assert.Equal(3, saved.I("InvoiceType"));
            Assert.True(saved.B("IsObligingness"));
        }

        [Fact]
        public void APositionIsMarkedOnlyByItsWholeID()
        {
            using var app = new TestApp();
            app.License("DevManag;Support");
            // Moving time 12 onto case 1 and marking only Z12 checks that Z1 does not count as
            // marked merely because Z12 begins with it.
            app.Server.Data["EmployeeTime"].Find(12).Set("EntityName", "SupportCases").Set("EntityDataID", 1);
            app.Server.Data["SupportCases"].Find(1).Set("CheckedInvoicePositions", "Z12");
            app.Do("menu", "tap Service", "select lstSupportCases 0", "tab 5", "tap cmdHideUnselected");
            Assert.Contains("list lstSupportCaseBookings: 1 items", app.Output);
            Assert.Equal("Z12", app.Server.Data["SupportCases"].Find(1).S("CheckedInvoicePositions"));
        }

        [Fact]
        public void UnselectedPositionsAreHiddenAndShownAgain()
        {
            using var app = OpenReport();
            Assert.Contains("list lstSupportCaseBookings: 2 items", app.Output);
            Assert.DoesNotContain("Fahrzeit", app.Output);
            // Hiding is stored on the case, not only in the view.
            Assert.True(app.Server.Data["SupportCases"].Find(1).B("ShowOnlyCheckedInvoicePositions"));

            // A reload after saving replaces the positions.
            app.Do("toggle chkSupportCaseSelectAllBookings");
            Assert.Contains("list lstSupportCaseBookings: 2 items", app.Output);
            app.Do("tap cmdHideUnselected");
            Assert.Contains("list lstSupportCaseBookings: 4 items", app.Output);
            Assert.False(app.Server.Data["SupportCases"].Find(1).B("ShowOnlyCheckedInvoicePositions"));
        }

        [Fact]
        public void HidingWithoutMarkedPositionsWarns()
        {
            using var app = OpenCase(0);
            // Toggling select all twice leaves nothing marked, so hiding warns, keeps all four
            // rows and leaves the flag off.
            app.Do("tab 5", "toggle chkSupportCaseSelectAllBookings", "toggle chkSupportCaseSelectAllBookings", "tap cmdHideUnselected");
            Assert.Contains("Es sind keine Positionen markiert.", app.Output);
            Assert.Contains("list lstSupportCaseBookings: 4 items", app.Output);
            Assert.False(app.Server.Data["SupportCases"].Find(1).B("ShowOnlyCheckedInvoicePositions"));
        }

        [Fact]
        public void CustomerSignsWithName()
        {
            using var app = OpenReport();
            // Confirm stays disabled until the report is signed.
            Assert.Contains("button cmdConfirm: Speichern (disabled)", app.Output);
            app.Do("tap cmdSign");
            Assert.Contains("Wer unterschreibt?", app.Output);
            app.Do("type InfoViewEntry Florian Ernst", "tap OK");
            Assert.Contains("== Florian Ernst (SignaturePage)", app.Output);
            app.Do("draw 10,10 50,50 90,20", "toolbar Speichern");
            Assert.Contains("(SupportCaseBookings)", app.Output);
            // NewLine rules out the disabled text, so confirm is enabled after saving the
            // signature.
            Assert.Contains("button cmdConfirm: Speichern" + System.Environment.NewLine, app.Output);
            // The name is stored on the case at once, while the signature document appears only on
            // confirm, exactly once as Single checks.
            Assert.Equal("Florian Ernst", app.Server.Data["SupportCases"].Find(1).S("esbSignatureName"));
            bool Signature(System.Xml.Linq.XElement d) => d.S("EntityName") == "SupportCases" && d.S("DocumentDesc") == "Unterschrift SC-00001";
            Assert.DoesNotContain(app.Server.Data["EntityDocuments"].Rows, Signature);
            app.Do("tap cmdConfirm");
            Assert.Single(app.Server.Data["EntityDocuments"].Rows, Signature);
        }

        [Fact]
        public void ConfirmingSyncsPhotosCreatesTheOrderAndThenPrintsIt()
        {
            using var app = OpenCase(0);
            // The stored signature lets confirm proceed without signing in the app; the photo
            // taken next stays unsynced.
            StoreSignature();
            app.Do("toolbar Foto", "tap OK", "tab 5", "tap cmdHideUnselected", "tap cmdConfirm");
            // Confirm reports the one unsynced photo; Ja syncs it as a .jpg document of case 1
            // before the order is made.
            Assert.Contains("Es sind noch 1 Fotos nicht synchronisiert.", app.Output);
            app.Do("tap Ja");
            Assert.Contains(app.Server.Data["EntityDocuments"].Rows, d => d.S("EntityName") == "SupportCases" && d.I("ReferenceID") == 1 && d.S("DocumentPath").EndsWith(".jpg"));
            // Exactly one sales order must exist for the report; it gets the two marked positions,
            // and employee time 1 now points to it.
            var order = app.Server.Data["SalesOrders"].Rows.Single(o => o.S("ReferenceText") == "Servicebericht SC-00001");
            Assert.Equal(2, app.Server.Data["SalesOrderPos"].Rows.Count(p => p.I("OrderID") == order.I("OrderID")));
            Assert.Equal(order.I("OrderID"), app.Server.Data["EmployeeTime"].Find(1).I("OrderID"));
            Assert.Contains("button cmdSend: E-Mail" + System.Environment.NewLine, app.Output);

            // A second confirm prints: the form picker appears, and OK yields a file named after
            // the order number.
            app.Do("tap cmdConfirm");
            Assert.Contains("picker SalesOrdersPrintForms: Auftragsbestätigung", app.Output);
            app.Do("tap OK");
            Assert.Contains("file ", app.Output);
            Assert.Contains(order.S("OrderNumber") + ".pdf", app.Output);
        }

        [Fact]
        public void ConfirmationIsMailedToTheContact()
        {
            using var app = OpenReport();
            StoreSignature();
            app.Do("tab 0", "tab 5", "tap cmdConfirm", "tap cmdSend");
            // Confirm creates the order, and cmdSend proposes the contact's mail address in the
            // entry; OK sends the report mail to it.
            Assert.Contains("entry InfoViewEntry: michael.graf@klein.example.de", app.Output);
            app.Do("tap OK");
            Assert.Contains(app.Server.Data.Outbox, m => m.Contains("to michael.graf@klein.example.de: Servicebericht SC-00001"));
        }
    }
}
