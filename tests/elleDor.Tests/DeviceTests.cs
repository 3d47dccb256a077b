/*
 * Exercises the device module. It covers listing and searching devices, contact actions, memo,
 * photo and task, and device services, including saving a service together with a support case.
 * The app is usually licensed and opened on the first device by OpenFirstDevice, and the licence
 * is set before the menu is tapped. Assertions check either the text a Do call returns or the
 * server tables, which some tests also edit directly before reopening a page. Ids and counts come
 * from the fixed seed data.
 */
using System.IO;
using System.Linq;
using elleDor.Classes.Tools;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Devices and their services (module DevManag).
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// The app with devices and support licensed, showing the first device (GER-1001).
        /// </summary>
        private static TestApp OpenFirstDevice()
        {
            // The licence is set before the menu is opened, so that the Geräte entry exists.
            var app = new TestApp();
            app.License("DevManag;Support");
            app.Do("menu", "tap Geräte", "select lstDevices 0");
            return app;
        }

        [Fact]
        public void DevicesAreListedFoundAndShownOnTheAddress()
        {
            using var app = new TestApp();
            app.License("DevManag;Support;Dispo");
            app.Do("menu", "tap Geräte");
            // Seven devices are listed in all. The search for Pumpe keeps six and drops the office
            // radiator.
            Assert.Contains("list lstDevices: 7 items", app.Output);
            app.Do("type txtSearch Pumpe", "enter txtSearch");
            Assert.Contains("list lstDevices: 6 items", app.Output);
            Assert.DoesNotContain("Heizkörper Büro EG", app.Output);

            // The address page shows its devices as a tab (module Dispo, as the page checks).
            app.Do("menu", "tap Adressen", "select lstAddresses 0", "tab 1");
            // The first address owns one device, which is shown in its devices tab.
            Assert.Contains("list lstDevices: 1 items", app.Output);
            Assert.Contains("GER-1005 | Wärmepumpe Ausstellung", app.Output);
        }

        [Fact]
        public void CustomerIsCalledMailedAndTheDeviceNavigatedTo()
        {
            using var app = OpenFirstDevice();
            // The assertion runs on the text Do returns for this tap.
            Assert.Contains("launch tel:0911 6581200", app.Do("tap cmdPhoneCall"));
            // The subject is URL-encoded: the colon and space become %3A%20, and ä becomes its
            // UTF-8 bytes %C3%A4.
            Assert.Contains("launch mailto:info@hoffmann.example.de?subject=GER-1001%3A%20W%C3%A4rmepumpe%20Halle%203", app.Do("tap cmdMail"));
            Assert.Contains("map 49.4472,11.0361 GER-1001 - Wärmepumpe Halle 3", app.Do("tap cmdDeviceLocation"));

            // Coordinates with a negative sum, west of Greenwich, are navigated to as well.
            app.Server.Data["Devices"].Find(1).SetElementValue("AddressMapLat", "40.7128");
            app.Server.Data["Devices"].Find(1).SetElementValue("AddressMapLng", "-74.006");
            app.Do("back", "select lstDevices 0");
            // Latitude 40.7128 plus longitude -74.006 sums to -33.2932, and the device is still
            // navigated to.
            Assert.Contains("map 40.7128,-74.006 GER-1001 - Wärmepumpe Halle 3", app.Do("tap cmdDeviceLocation"));
        }

        [Fact]
        public void DocumentsAreShownAndTheMemoIsStored()
        {
            using var app = OpenFirstDevice();
            app.Do("tap cmdDocuments");
            Assert.Contains("Wartungsvertrag", app.Output);
            app.Do("back", "tap cmdMemo");
            Assert.Contains("editor MemoEditor: Außeneinheit auf dem Flachdach", app.Output);
            app.Do("type MemoEditor Zugang nur mit Hausmeister", "tap Speichern");
            Assert.Contains("(DeviceBaseData)", app.Output);
            Assert.Equal("Zugang nur mit Hausmeister", app.Server.Data["Devices"].Find(1).S("MemoText"));
        }

        [Fact]
        public void PhotoIsTakenAndATaskCreatedForTheDevice()
        {
            using var app = OpenFirstDevice();
            app.Do("toolbar Foto");
            // The photo name starts with the entity and the device id.
            Assert.Contains("esbDevices_1_", app.Output);
            app.Do("tap OK", "toolbar Optionen");
            // Without the Label module, no label print option is offered.
            Assert.DoesNotContain("button: Etikett drucken", app.Output);
            app.Do("tap Neue Aufgabe");
            Assert.Contains("entry txtTaskDesc: Aufgabe zu GER-1001 Wärmepumpe Halle 3", app.Output);
            // The task is tied to the device through the TaskCommand value esbDevices;1.
            Assert.Contains(app.Server.Data["Tasks"].Rows, t => t.S("TaskCommand") == "esbDevices;1");
        }

        [Fact]
        public void ServicesOfTheDeviceAreListed()
        {
            using var app = OpenFirstDevice();
            app.Do("tab 2");
            // Only the two services of this device are listed. The inspection belongs to another
            // device.
            Assert.Contains("list lstDeviceServices: 2 items", app.Output);
            Assert.Contains("Wartung | Jahreswartung 1 |", app.Output);
            Assert.DoesNotContain("Inspektion nach Störmeldung", app.Output);
        }

        [Fact]
        public void NewServiceIsSavedAndAServiceEdited()
        {
            using var app = OpenFirstDevice();
            app.Do("tab 2", "toolbar Neu");
            // A new service starts with Wartung selected out of four service types.
            Assert.Contains("picker cboServiceType: Wartung [Wartung; Inspektion; Reparatur; Inbetriebnahme]", app.Output);
            app.Do("type txtDescription Filter getauscht", "pick cboServiceType Inspektion", "pick cboServiceInterval vierteljährlich",
                "pick txtServiceDate 2026-12-01", "tap cmdSave");
            Assert.Contains("list lstDeviceServices: 3 items", app.Output);
            // The next due date lies 90 days after the chosen date, and "nein" means not
            // completed.
            Assert.Contains("Inspektion | Filter getauscht | 01.12.2026 | vierteljährlich | 01.03.2027 | nein", app.Output);
            var saved = app.Server.Data["DeviceService"].Rows.Last();
            // Inspektion is stored as type id 2, and vierteljährlich as an interval of 90 days.
            Assert.Equal((1, 2, 90), (saved.I("DeviceID"), saved.I("ServiceTypeID"), saved.I("ServiceIntervalDays")));

            // List index 1 is service id 2.
            app.Do("select lstDeviceServices 1", "type txtDescription Jahreswartung mit Filter", "toggle chkCompleted", "tap cmdSave");
            Assert.Contains("Jahreswartung mit Filter", app.Output);
            var edited = app.Server.Data["DeviceService"].Find(2);
            Assert.Equal("Jahreswartung mit Filter", edited.S("Description"));
            // Toggling a service that was completed turns Completed off.
            Assert.False(edited.B("Completed"));
        }

        [Fact]
        public void ServiceWithoutDescriptionIsRefusedForAUserWhoNeedsOne()
        {
            using var app = new TestApp();
            // Sabine Schmidt may not save a service without a description.
            var settings = app.Host.App.Settings;
            // Only this user's permissions require a description for services.
            settings.UserName = "sschmidt";
            // The stored password is encoded with gsEncode, while the server call below takes the
            // plain text.
            settings.Password = StringFunctions.gsEncode("Service!7");
            // The permissions are taken from the Permissions element of the CheckConnection reply,
            // the same way a real login would fill them.
            settings.PermissionsString = (string)app.Server.Execute("gsGetServiceResponse2", "CheckConnection", userName: "sschmidt", password: "Service!7")
                .Element("ServiceMessage").Element("Settings").Element("Setting").Element("Permissions");
            app.License("DevManag");
            app.Do("menu", "tap Geräte", "select lstDevices 0", "tab 2", "toolbar Neu", "tap cmdSave");
            Assert.Contains("Bitte geben Sie eine Beschreibung ein.", app.Output);
            Assert.Contains("(DeviceServicePage)", app.Output);
            // The service table keeps its eight seed rows, because nothing was saved.
            Assert.Equal(8, app.Server.Data["DeviceService"].Rows.Count);
        }

        [Fact]
        public void ServiceSavedWithSupportCreatesItsCaseAndOpensTheDevicesCases()
        {
            using var app = OpenFirstDevice();
            app.Do("tab 2", "select lstDeviceServices 0", "tap cmdSaveWithSupport");
            // Saving with support asks a yes/no question first.
            Assert.Contains("button: Ja", app.Output);
            app.Do("tap Ja");
            Assert.Contains("(SupportCasesPage)", app.Output);
            // The new case SC-00009 is listed together with the device's older case SC-00003.
            Assert.Contains("SC-00009 | Inbetriebnahme Inbetriebnahme mit Kunde", app.Output);
            Assert.Contains("SC-00003 | Jahreswartung Wärmepumpe Halle 3", app.Output);
            Assert.Equal(9, app.Server.Data["DeviceService"].Find(1).I("SupportCaseID"));
            // The link is stored in both directions: the service points to case 9, and the case
            // points to device 1.
            Assert.Equal(1, app.Server.Data["SupportCases"].Find(9).I("DeviceID"));
        }

        [Fact]
        public void ServiceMemoIsKeptWithTheService()
        {
            using var app = OpenFirstDevice();
            app.Do("tab 2", "select lstDeviceServices 0", "tap cmdMemo", "type MemoEditor Dichtung prüfen", "tap Speichern");
            // The page loads its pickers again on appearing, without doubling them.
            Assert.Contains("picker cboServiceType: Inbetriebnahme [Wartung; Inspektion; Reparatur; Inbetriebnahme]", app.Output);
            app.Do("tap cmdSave");
            Assert.Contains("(DeviceServicesPage)", app.Output);
            // The memo saved before the service is kept when the service is saved.
            Assert.Equal("Dichtung prüfen", app.Server.Data["DeviceService"].Find(1).S("MemoText"));
        }

        [Fact]
        public void DeviceTabOfASupportCaseShowsItsServiceAndProducts()
        {
            using var app = new TestApp();
            app.License("DevManag;Support");
            app.Do("menu", "tap Service", "select lstSupportCases 1", "tab 1");
            // The device tab of support case index 1 shows the device, its service and the service
            // interval.
            Assert.Contains("label: GER-1002 / 2002", app.Output);
            Assert.Contains("label: Inspektion nach Störmeldung", app.Output);
            Assert.Contains("label: halbjährlich", app.Output);
            Assert.Contains("list lstDeviceServiceProducts: 2 items", app.Output);
            // The service's products are listed with their quantity and unit.
            Assert.Contains("9001 | SERV-STD aktiv | 0,5 | h | Servicestunde Techniker", app.Output);
        }
    }
}
