/*
 * Tests employee times and material bookings, both from their menu pages and as tabs of a project.
 * OpenMenu or OpenProjectTab licenses all three modules before navigating. After each step on
 * screen, the tests check the displayed text and the rows in the server's EmployeeTime,
 * MaterialBooking and ProductStock tables. Quantities are typed and shown with decimal commas,
 * such as 2,5 and 8,00, and are stored as decimals. Row numbers refer to the seeded server data,
 * so projects row 0 is project 1, PR-00001.
 */
using System.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Employee times (module EmpTimes) and material bookings (module
    /// MatBook), from the menu and as tabs of a project. Numbers are typed the German way, as
    /// the app reads them in its language.
    /// </summary>
    public class TimeBookingTests
    {
        /// <summary>
        /// The app with the modules licensed, on a tab of a project (PR-00001 by default).
        /// </summary>
        private static TestApp OpenProjectTab(string tab, int row = 0)
        {
            // The app is returned undisposed; the calling test's using statement releases the
            // server.
            var app = new TestApp();
            // License also rebuilds the main page, so the menu then lists Projekte, Zeiterfassung
            // and Materialbuchung.
            app.License("PrjAcc;EmpTimes;MatBook");
            // tab takes a page class name and switches the project's tabs to that page.
            app.Do("menu", "tap Projekte", "select lstProjects " + row, "tab " + tab);
            return app;
        }

        /// <summary>
        /// The app with the modules licensed, on a page of the menu.
        /// </summary>
        private static TestApp OpenMenu(string entry)
        {
            var app = new TestApp();
            app.License("PrjAcc;EmpTimes;MatBook");
            app.Do("menu", "tap " + entry);
            return app;
        }

        [Fact]
        public void TimesAreListedFromTheMenuAndAsAProjectTab()
        {
            // From the menu, four times are listed, none of them by Sabine Schmidt, and no add
            // button is offered.
            using var app = OpenMenu("Zeiterfassung");
            Assert.Contains("== Zeiten (EmployeeTimesPage)", app.Output);
            Assert.Contains("list lstEmployeeTimes: 4 items", app.Output);
            Assert.DoesNotContain("Sabine Schmidt", app.Output);
            Assert.DoesNotContain("cmdAdd", app.Output);

            // The project tab lists the project's three times, including one by Sabine Schmidt,
            // and offers cmdAdd.
            app.Do("menu", "tap Projekte", "select lstProjects 0", "tab EmployeeTimesPage");
            Assert.Contains("list lstEmployeeTimes: 3 items", app.Output);
            Assert.Contains("Sabine Schmidt | 8,00 | Std | PR-00001 Montage Verteilung EG | Montage", app.Output);
            Assert.Contains("button cmdAdd: Neu", app.Output);
        }

        [Fact]
        public void StopwatchStartsForTheProjectAndStopsOnTheSelectedTime()
        {
            using var app = OpenProjectTab("EmployeeTimesPage");
            // Start adds a running time bound to project 1, so the tab grows to four entries.
            app.Do("tap cmdStart");
            Assert.Contains("list lstEmployeeTimes: 4 items", app.Output);
            var time = app.Server.Data["EmployeeTime"].Rows.Single(t => t.B("StopWatchActive") && t.S("EntityName") == "Projects");
            Assert.Equal(1, time.I("EntityDataID"));
            // Selecting that running time in row 3 disables Start.
            app.Do("select lstEmployeeTimes 3");
            Assert.Contains("button cmdStart: Start (disabled)", app.Output);

            // Each button stays as the page sets it; a tap on the disabled one changes nothing.
            app.Do("tap cmdStop", "tap cmdStop");
            Assert.False(time.B("StopWatchActive"));
            // The NewLine after "Start" proves that the button carries no "(disabled)" suffix.
            Assert.Contains("button cmdStart: Start" + System.Environment.NewLine, app.Output);
            Assert.Contains("button cmdStop: Ende (disabled)", app.Output);
            // A second Start runs again on the very row found above, so StopWatchActive is set on
            // it once more.
            app.Do("tap cmdStart", "tap cmdStart");
            Assert.True(time.B("StopWatchActive"));
            Assert.Contains("button cmdStart: Start (disabled)", app.Output);
            Assert.Contains("button cmdStop: Ende" + System.Environment.NewLine, app.Output);
        }

        [Fact]
        public void TimeEntryIsAddedToTheProjectWithTheChosenActivityAndWageType()
        {
            using var app = OpenProjectTab("EmployeeTimesPage");
            app.Do("tap cmdAdd");
            Assert.Contains("(EmployeeTimePage)", app.Output);
            // Montage is stored as ActivityID 1 and Überstunde 25 % as WageTypeID 2, both bound to
            // project 1.
            app.Do("pick cboActivity Montage", "pick cboWageType Überstunde 25 %", "pick txtTimeFrom 07:30", "pick txtTimeTo 10:00", "type txtDescription Leitungen verlegt", "tap cmdSave");
            Assert.Contains("list lstEmployeeTimes: 4 items", app.Output);
            Assert.Contains("Leitungen verlegt | Montage", app.Output);
            var time = app.Server.Data["EmployeeTime"].Rows.Single(t => t.S("Description") == "Leitungen verlegt");
            Assert.Equal(("Projects", 1, 1, 2), (time.S("EntityName"), time.I("EntityDataID"), time.I("ActivityID"), time.I("WageTypeID")));
            // Only the first five characters of the stored times, the hours and minutes, are
            // compared.
            Assert.Equal(("07:30", "10:00"), (time.S("TimeFrom")[..5], time.S("TimeTo")[..5]));
        }

        [Fact]
        public void TimeEntryWithoutActivityIsNotSaved()
        {
            using var app = OpenProjectTab("EmployeeTimesPage");
            // Without an activity, the page shows its message and stays open, and no row with this
            // description reaches the server.
            app.Do("tap cmdAdd", "type txtDescription Ohne Tätigkeit", "tap cmdSave");
            Assert.Contains("Bitte wählen Sie eine Tätigkeit aus.", app.Output);
            Assert.Contains("(EmployeeTimePage)", app.Output);
            Assert.DoesNotContain(app.Server.Data["EmployeeTime"].Rows, t => t.S("Description") == "Ohne Tätigkeit");
        }

        [Fact]
        public void EditedTimeEntrySendsTheChosenActivityAndWageType()
        {
            using var app = OpenProjectTab("EmployeeTimesPage");
            // Row 1 is time 6; its quantity 4,00 is shown with a decimal comma.
            app.Do("select lstEmployeeTimes 1", "tap cmdEdit");
            Assert.Contains("picker cboActivity: Montage [", app.Output);
            Assert.Contains("entry txtQuantity: 4,00", app.Output);
            // The typed 2,5 is read with a decimal comma, shown as 2,50 and stored as 2.5. Prüfung
            // becomes ActivityID 6 and Nachtzuschlag 50 % becomes WageTypeID 3.
            app.Do("pick cboActivity Prüfung", "pick cboWageType Nachtzuschlag 50 %", "type txtQuantity 2,5", "tap cmdSave");
            Assert.Contains("(EmployeeTimesPage)", app.Output);
            Assert.Contains("| 2,50 | Std | PR-00001 Montage Verteilung EG | Prüfung", app.Output);
            var time = app.Server.Data["EmployeeTime"].Find(6);
            Assert.Equal((6, 3, 2.5m), (time.I("ActivityID"), time.I("WageTypeID"), time.D("Quantity")));
        }

        [Fact]
        public void TimeEntryIsDeletedButAProcessedOneCannotBe()
        {
            using var app = OpenProjectTab("EmployeeTimesPage");
            // Row 2 holds a processed time, so its delete button is disabled.
            app.Do("select lstEmployeeTimes 2");
            Assert.Contains("button cmdDelete: Abbrechen (disabled)", app.Output);
            // Row 0 is time 5. After the confirmation, the list drops from three entries to two
            // and the server row is gone.
            app.Do("select lstEmployeeTimes 0", "tap cmdDelete");
            Assert.Contains("Möchten Sie diese Zeitbuchung wirklich löschen?", app.Output);
            app.Do("tap Löschen");
            Assert.Contains("list lstEmployeeTimes: 2 items", app.Output);
            Assert.Null(app.Server.Data["EmployeeTime"].Find(5));
        }

        [Fact]
        public void BookingsAreListedFromTheMenuAndAsAProjectTab()
        {
            // The menu page lists all seven bookings and has no add button; the project tab shows
            // only the project's two.
            using var app = OpenMenu("Materialbuchung");
            Assert.Contains("== Material (MaterialBookingsPage)", app.Output);
            Assert.Contains("list lstMaterialBookings: 7 items", app.Output);
            Assert.DoesNotContain("cmdAdd", app.Output);

            app.Do("menu", "tap Projekte", "select lstProjects 0", "tab MaterialBookingsPage");
            Assert.Contains("list lstMaterialBookings: 2 items", app.Output);
            Assert.Contains("1001 | CU-ROHR-15 aktiv | 24,00 | m |", app.Output);
            Assert.Contains("button cmdAdd: Neu", app.Output);
        }

        [Fact]
        public void AddingMaterialPicksAProductAndPrefillsTheBooking()
        {
            using var app = OpenProjectTab("MaterialBookingsPage");
            // Adding starts with a product choice. Picking product 0 opens the booking page
            // prefilled from that product.
            app.Do("tap cmdAdd");
            Assert.Contains("(ProductsPage)", app.Output);
            app.Do("select lstProducts 0");
            Assert.Contains("== CU-ROHR-15 (MaterialBookingPage)", app.Output);
            Assert.Contains("editor txtDescription: Kupferrohr 15 x 1 mm", app.Output);
            Assert.Contains("picker cboProductUnits: Meter [Meter; Stange 5 m]", app.Output);
            Assert.Contains("entry txtSourceWarehouse: Hauptlager", app.Output);
            // The booking row already exists on the server before any save, tied to project 1 and
            // product 1.
            var booking = app.Server.Data["MaterialBooking"].Rows.Last();
            Assert.Equal(("Projects", 1, 1), (booking.S("EntityName"), booking.I("EntityDataID"), booking.I("ProductID")));
        }

        [Fact]
        public void BookingIsSavedWithTheChosenWarehouseUnitAndText()
        {
            using var app = OpenProjectTab("MaterialBookingsPage");
            // cmdSelectSource picks the source warehouse from a list; row 1 there is Außenlager
            // Nord.
            app.Do("tap cmdAdd", "select lstProducts 0", "tap cmdSelectSource");
            Assert.Contains("(WarehousesPage)", app.Output);
            app.Do("select lstWarehouses 1");
            Assert.Contains("entry txtSourceWarehouse: Außenlager Nord", app.Output);
            app.Do("pick cboProductUnits Stange 5 m", "type txtQuantity 2", "type txtDescription Steigleitung", "tap cmdSave");
            Assert.Contains("list lstMaterialBookings: 3 items", app.Output);
            Assert.Contains("| Steigleitung | Außenlager Nord", app.Output);
            var booking = app.Server.Data["MaterialBooking"].Rows.Last();
            // The unit Stange 5 m is stored under its short name Stg, and the booking stays
            // unprocessed until it is booked.
            Assert.Equal(("Stg", 2m, "Außenlager Nord", false), (booking.S("StockUnit"), booking.D("Quantity"), booking.S("SourceWarehouseDesc"), booking.B("Processed")));
            // The new booking is row 2. Booking it takes 2 rods of 5 m, which is 10, from
            // warehouse 2's 60, leaving 50.
            app.Do("select lstMaterialBookings 2", "tap cmdEdit", "tap cmdBook");
            Assert.Equal(60m - 2 * 5m, app.Server.Data["ProductStock"].Rows.Single(r => r.I("ProductID") == 1 && r.I("WarehouseID") == 2).D("Quantity"));
        }

        [Fact]
        public void BookingIsBookedOnlyWhenTheStockSuffices()
        {
            // Project row 1 has a single booking, number 7.
            using var app = OpenProjectTab("MaterialBookingsPage", row: 1);
            var booking = app.Server.Data["MaterialBooking"].Find(7);
            // 1000 exceeds the stock in Hauptlager, so the server's message is shown and the
            // booking stays unprocessed.
            app.Do("select lstMaterialBookings 0", "tap cmdEdit", "type txtQuantity 1000", "tap cmdBook");
            Assert.Contains("Not enough stock of 5103 LS-B16 in Hauptlager", app.Output);
            Assert.False(booking.B("Processed"));
            // After OK the booking page is still open. A quantity of 3 fits, so the booking is
            // saved, marked processed and linked to a stock session position.
            app.Do("tap OK", "type txtQuantity 3", "tap cmdBook");
            Assert.Contains("(MaterialBookingsPage)", app.Output);
            Assert.True(booking.B("Processed"));
            Assert.Equal(3m, booking.D("Quantity"));
            Assert.True(booking.I("StockSessionPosID") > 0);
        }

        [Fact]
        public void BookingIsOpenedAndDeleted()
        {
            using var app = OpenProjectTab("MaterialBookingsPage", row: 1);
            app.Do("select lstMaterialBookings 0", "tap cmdEdit");
            Assert.Contains("== LS-B16 (MaterialBookingPage)", app.Output);
            // Back returns to the list with the booking still selected, and cmdDelete asks for
            // confirmation first.
            app.Do("back", "tap cmdDelete");
            Assert.Contains("Möchten Sie diese Materialbuchung wirklich löschen?", app.Output);
            app.Do("tap Löschen");
            // After Löschen, the project's list is empty and booking 7 is gone from the server.
            Assert.Contains("list lstMaterialBookings: 0 items", app.Output);
            Assert.Null(app.Server.Data["MaterialBooking"].Find(7));
        }

        [Fact]
        public void BookedBookingIsNotDeleted()
        {
            using var app = OpenProjectTab("MaterialBookingsPage");
            // Booking 5 is already booked, so the server refuses even after confirmation and keeps
            // the row.
            app.Do("select lstMaterialBookings 0", "tap cmdDelete", "tap Löschen");
            Assert.Contains("Material booking 5 is already booked and cannot be deleted.", app.Output);
            Assert.NotNull(app.Server.Data["MaterialBooking"].Find(5));
        }

        [Fact]
        public void BookingOpensStockPlanningAndDocumentsOfItsProduct()
        {
            using var app = OpenProjectTab("MaterialBookingsPage");
            // Row 1 is PF-BOGEN-15; cmdStock lists its stock per warehouse, with 420 Stk in
            // Hauptlager.
            app.Do("select lstMaterialBookings 1", "tap cmdEdit", "tap cmdStock");
            Assert.Contains("[0] Hauptlager | 420 | Stk", app.Output);
            // Each back returns to the booking page, so cmdDispo and cmdDocuments are tapped from
            // there in turn, and the final back shows that page again.
            app.Do("back", "tap cmdDispo");
            Assert.Contains("list lstProductPlanning: 1 items", app.Output);
            app.Do("back", "tap cmdDocuments");
            Assert.Contains("(EntityDocuments)", app.Output);
            Assert.Contains("== PF-BOGEN-15 (MaterialBookingPage)", app.Do("back"));
        }
    }
}
