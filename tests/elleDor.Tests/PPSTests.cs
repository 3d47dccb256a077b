using System.Linq;
using System.Xml.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Production orders (module AddPPS): list, positions and their bookings by a
    /// terminal user, the order's finishing, commissioning, options and details.
    /// </summary>
    public class PPSTests
    {
        /// <summary>
        /// The app with AddPPS and Dispo granted, on the production order list.
        /// </summary>
        private static TestApp Production(string modules = "AddPPS;Dispo")
        {
            // Production does not dispose the app it returns; each caller owns it and wraps it in
            // using.
            var app = new TestApp();
            app.License(modules);
            // The menu entry only appears once AddPPS is licensed (see
            // ProductionNeedsTheAddPPSModule), so the license must be set before this tap.
            app.Do("menu", "tap Produktion");
            return app;
        }

        /// <summary>
        /// Table.Find returns the element held in Rows, not a copy, so a variable from Row reflects
        /// later changes the server makes to that row. It returns null when no row has that ID.
        /// </summary>
        private static XElement Row(TestApp app, string table, int id) => app.Server.Data[table].Find(id);

        /// <summary>
        /// Sums Quantity over every matching ProductStock row, so several rows for one product and
        /// warehouse add up, and no row at all gives 0. For example, Stock(app, 14, 4) is expected
        /// to fall by exactly the booked 1.19.
        /// </summary>
        private static decimal Stock(TestApp app, int product, int warehouse) =>
            app.Server.Data["ProductStock"].Rows.Where(r => r.I("ProductID") == product && r.I("WarehouseID") == warehouse).Sum(r => r.D("Quantity"));

        [Fact]
        public void ProductionNeedsTheAddPPSModule()
        {
            using var app = new TestApp();
            app.Do("menu");
            Assert.DoesNotContain("label: Produktion", app.Output);
            // The license takes effect on the next menu build, without a new app.
            app.License("AddPPS");
            app.Do("menu");
            Assert.Contains("label: Produktion", app.Output);
        }

        [Fact]
        public void ListAndFindOrders()
        {
            using var app = Production();
            Assert.Contains("list lstPPSOrders: 4 items", app.Output);
            Assert.Contains("[0] FA-00001 FA-00001 | Schaltschrank SK-100 | 5 | Stk | 5001", app.Output);

            // Both enter on txtSearch and tapping cmdListViewSearch run the search. "SP-2" narrows
            // the four orders to two.
            app.Do("type txtSearch SP-2", "enter txtSearch");
            Assert.Contains("list lstPPSOrders: 2 items", app.Output);
            Assert.Contains("FA-00004", app.Output);

            app.Do("type txtSearch gibtesnicht", "tap cmdListViewSearch");
            Assert.Contains("list lstPPSOrders: 0 items", app.Output);
        }

        [Fact]
        public void CleanUpAProductionWarehouseOpensTheNewCommissioningOrder()
        {
            using var app = Production();
            // The cleanup lists the warehouses to choose from. Choosing one both creates a
            // CommissioningOrders row and opens its page, which the two asserts below check
            // separately.
            app.Do("toolbar Optionen", "tap Kommissionierungen bereinigen");
            Assert.Contains("list lstWarehouses: 2 items", app.Output);

            app.Do("select lstWarehouses 0");
            Assert.Contains("(CommissioningOrderPage)", app.Output);
            Assert.Contains("Räumen Produktionslager Halle 2", app.Output);
            Assert.Contains(app.Server.Data["CommissioningOrders"].Rows, r => r.S("Description") == "Räumen Produktionslager Halle 2");
        }

        [Fact]
        public void OpenAnOrderAndAPosition()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 0");
            Assert.Contains("list lstPPSOrderPos: 6 items", app.Output);
            Assert.Contains("[1] Gehäuse Stahlblech 400 x 300 | 20 | 5101 | 5 | 3 | Stk", app.Output);
            Assert.Contains("button cmdConfirm: Übernehmen (disabled)", app.Output);

            app.Do("select lstPPSOrderPos 1");
            Assert.Contains("entry txtSourceWarehouse: Produktionslager Halle 2", app.Output);
            Assert.Contains("entry txtQuantity: 2", app.Output);
            // Appending NewLine makes the match end right after the caption. Without it, the text
            // would also match the "(disabled)" line asserted earlier.
            Assert.Contains("button cmdConfirm: Übernehmen" + System.Environment.NewLine, app.Output);
            // After this search, confirm is disabled again.
            app.Do("type txtSearch Hutschiene", "enter txtSearch");
            Assert.Contains("button cmdConfirm: Übernehmen (disabled)", app.Output);
        }

        [Fact]
        public void BookAPositionQuantityForTheChosenTerminalUser()
        {
            using var app = Production();
            // The decrement yields 1,19 in the entry; the UI shows decimals with a comma.
            app.Do("select lstPPSOrders 0", "select lstPPSOrderPos 2", "tap cmdDecQuantity");
            Assert.Contains("entry txtQuantity: 1,19", app.Output);

            // Confirm does not book at once. It asks which terminal user books, and the booking
            // happens on the tap of a name.
            app.Do("tap cmdConfirm");
            Assert.Contains("button: Markus Müller", app.Output);
            app.Do("tap Markus Müller");
            var pos = Row(app, "PPSOrderPos", 3);
            // After booking 1.19, 0.01 stays open; the list row, the entry and the server row all
            // show that.
            Assert.Equal(0.01m, pos.D("QuantityOpen"));
            Assert.Equal("Markus Müller", pos.S("BookedBy"));
            Assert.Equal(24.5m - 1.19m, Stock(app, 14, 4));
            Assert.Contains("entry txtQuantity: 0,01", app.Output);
            Assert.Contains("[2] Hutschiene 35 mm | 30 | 5102 | 3,00 | 2,99 | m", app.Output);
        }

        [Fact]
        public void StartAndStopWorkingTimeOnAPosition()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 0", "select lstPPSOrderPos 4", "tap cmdStart", "tap Markus Müller");
            Assert.Contains("button: Fertigung", app.Output);

            app.Do("tap Fertigung");
            Assert.Contains("button cmdStart: Ende", app.Output);
            // The time row refers to the position through EntityName and its ID as text; list
            // index 4 is position ID 5. Single also asserts that exactly one such row exists.
            var time = app.Server.Data["EmployeeTime"].Rows.Single(r => r.S("EntityName") == "PPSOrderPositions" && r.S("EntityDataID") == "5");
            Assert.True(time.B("StopWatchActive"));
            Assert.Equal("Markus Müller", time.S("EmployeeName"));
            Assert.Equal("Fertigung", time.S("ActivityName"));

            // A second start/stop by the same user ends the running time on that same row, which
            // time still points to.
            app.Do("tap cmdStart", "tap Markus Müller");
            Assert.Contains("button cmdStart: Start", app.Output);
            Assert.False(time.B("StopWatchActive"));
        }

        [Fact]
        public void StartAndStopThePositionProtocol()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 0", "select lstPPSOrderPos 4", "tap cmdStartProtocol", "tap Jonas Weber");
            var pos = Row(app, "PPSOrderPos", 5);
            Assert.True(pos.B("PosProtocolActive"));
            Assert.Equal("Jonas Weber", pos.S("ProtocolUser"));
            Assert.Contains("button cmdStartProtocol: Ende", app.Output);

            // Ending the protocol does not book the typed 2,5: QuantityOpen stays 5.
            app.Do("type txtQuantity 2,5", "tap cmdStartProtocol", "tap Jonas Weber");
            Assert.False(pos.B("PosProtocolActive"));
            Assert.Equal(5m, pos.D("QuantityOpen"));
            Assert.Contains("button cmdStartProtocol: Zeit", app.Output);
        }

        [Fact]
        public void LockAndUnlockAPosition()
        {
            using var app = Production();
            // Locking a position that still has an open quantity asks for confirmation first;
            // unlocking further down does not.
            app.Do("select lstPPSOrders 0", "select lstPPSOrderPos 3", "tap cmdLock");
            Assert.Contains("Diese Position hat noch eine offene Menge", app.Output);

            app.Do("tap Ja");
            Assert.True(Row(app, "PPSOrderPos", 4).B("esbPosIsClosed"));
            Assert.Contains("entry txtQuantity: 12 (disabled)", app.Output);

            app.Do("tap cmdLock");
            Assert.False(Row(app, "PPSOrderPos", 4).B("esbPosIsClosed"));
            Assert.Contains("button cmdConfirm: Übernehmen" + System.Environment.NewLine, app.Output);
        }

        [Fact]
        public void TheChosenSourceWarehouseIsBookedFrom()
        {
            using var app = Production();
            // Choosing a source warehouse replaces the one shown in txtSourceWarehouse, and the
            // booking afterwards is checked in both warehouses.
            app.Do("select lstPPSOrders 1", "select lstPPSOrderPos 0", "tap cmdSelectSource");
            Assert.Contains("list lstWarehouses: 2 items", app.Output);

            app.Do("select lstWarehouses 0");
            Assert.Contains("entry txtSourceWarehouse: Hauptlager", app.Output);
            app.Do("type txtQuantity 3", "tap cmdConfirm", "tap Petra Lang");
            Assert.Equal(22m, Stock(app, 16, 1));
            Assert.Equal(40m, Stock(app, 16, 11));
            Assert.Equal("Petra Lang", Row(app, "PPSOrderPos", 7).S("BookedBy"));
        }

        [Fact]
        public void PositionDetailsShowChargesAndStock()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 1", "select lstPPSOrderPos 1", "tap cmdInfo");
            Assert.Contains("WLP-24-A17", app.Output);
            // The info page opens on the charges tab; the stock tab is reached through "tab
            // ProductStock".
            Assert.Contains("tabs: *ProductChargesPage | ProductStock |", app.Output);

            app.Do("tab ProductStock");
            Assert.Contains("list lstProductStock: 3 items", app.Output);
            Assert.Contains("Sperrlager Qualitätssicherung", app.Output);
        }

        [Fact]
        public void FinishTheOrderWithTheFinishedQuantity()
        {
            using var app = Production();
            // Finishing asks for the finished quantity with a target-unit picker, then for the
            // user who books it.
            app.Do("select lstPPSOrders 0", "toolbar Fertigmelden");
            Assert.Contains("picker TargetUnit: Stk", app.Output);

            app.Do("type InfoViewEntry 2", "tap OK", "tap Jonas Weber");
            Assert.Contains("Die Buchung war erfolgreich.", app.Output);
            var order = Row(app, "PPSOrders", 1);
            Assert.Equal(3m, order.D("State5"));
            Assert.Equal("Jonas Weber", order.S("FinishedBy"));
            // The finished products are booked into warehouse 1 for product 11.
            Assert.Equal(5m, Stock(app, 11, 1));
        }

        [Fact]
        public void RequestMaterialsOpensTheCommissioningOrder()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 1", "toolbar Material anfordern");
            Assert.Contains("entry InfoViewEntry: FA-00002 - Materialanforderung", app.Output);

            app.Do("pick TargetWarehouse Produktionslager Halle 2", "tap OK");
            Assert.Contains("(CommissioningOrderPage)", app.Output);
            Assert.Contains("Wärmeleitpaste | 3002 | 2 | Tube", app.Output);
            // The request marks the position as commissioned and stores the picked warehouse on
            // the order as ID 4.
            Assert.True(Row(app, "PPSOrderPos", 7).B("IsCommissioned"));
            Assert.Equal(4, Row(app, "PPSOrders", 2).I("CommissionWarehouseID"));

            // The order is a request: a product added to it asks for the quantity, which the position then moves.
            app.Do("toolbar Aktion", "select lstProducts 2", "type InfoViewEntry 5", "tap OK", "back");
            Assert.Contains("Kugelhahn DN20 | 1003 | 5 | Stk", app.Output);
            // Starting the third position moves the requested 5 of product 3 out of warehouse 1.
            app.Do("select lstCommissioningOrderPos 2", "tap cmdStart");
            Assert.Equal(34m - 5m, Stock(app, 3, 1));
        }

        [Fact]
        public void PriorityAndBlockAndNoChangeWhileBlocked()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 1", "toolbar Optionen", "tap Priorität ändern", "pick PriorityPicker Dringend", "tap OK");
            // The picker entry Dringend is stored as priority 2.
            Assert.Equal(2, Row(app, "PPSOrders", 2).I("esbPriority"));

            app.Do("toolbar Optionen", "tap Auftrag sperren", "tap Ja");
            Assert.True(Row(app, "PPSOrders", 2).B("IsBlocked"));
            Assert.Contains("Dieser Produktionsauftrag ist gesperrt.", app.Output);

            // A blocked order refuses further option changes with a message instead of opening the
            // priority dialog.
            app.Do("tap OK", "toolbar Optionen", "tap Priorität ändern");
            Assert.Contains("Diese Aktion ist bei gesperrten oder abgeschlossenen Aufträgen nicht möglich.", app.Output);
        }

        [Fact]
        public void WorkPlan()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 0", "toolbar Optionen", "tap Arbeitsplan");
            Assert.Contains("list lstPPSOrderWorkPlan: 3 items", app.Output);
            // This list shows hours with a dot ("7.5 h"), unlike the comma decimals of the other
            // lists, so each expected string follows its own list's format.
            Assert.Contains("Verdrahtung | 8 | Stunden | 7.5 h | Verdrahtungsplatz", app.Output);
        }

        [Fact]
        public void ChecklistOfTheOrder()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 0", "toolbar Optionen", "tap Checkliste");
            Assert.Contains("picker cboCheckLists: Endprüfung Schaltschrank", app.Output);
            Assert.Contains("[1] [x] | Schutzleiterprüfung bestanden", app.Output);
        }

        [Fact]
        public void OrderDetailsAndItsEmployeeTimes()
        {
            using var app = Production();
            app.Do("select lstPPSOrders 0", "toolbar Details");
            Assert.Contains("label: Fertigprodukte", app.Output);
            Assert.Contains("label: MUELLER-HT", app.Output);

            app.Do("tab EmployeeTimesPage");
            Assert.Contains("Jonas Weber | 0,50 | Std | FA-00001 Rüsten", app.Output);
        }

        [Fact]
        public void LabelTaskPhotoAndItsUpload()
        {
            // This test licenses Label instead of Dispo, so the label print option is available.
            using var app = Production("AddPPS;Label");
            app.Do("select lstPPSOrders 0", "toolbar Optionen", "tap Etikett drucken", "type InfoViewEntry 2", "tap OK");
            Assert.Contains(app.Server.Data.Outbox, job => job.Contains("2x Fertigungsetikett FA-00001"));

            app.Do("select lstPPSOrderPos 1", "toolbar Optionen", "tap Foto");
            // The photo's file name starts with the order and position entity names and IDs, and
            // the upload below is found by that prefix.
            Assert.Contains("PPSOrders_1_PPSOrderPositions_2_", app.Output);

            app.Do("toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("entry txtTaskDesc: Aufgabe zu FA-00001 Schaltschrank SK-100", app.Output);
            Assert.Contains(app.Server.Data["Tasks"].Rows, r => r.S("TaskDesc") == "Aufgabe zu FA-00001 Schaltschrank SK-100");

            // Two backs return to the order list, where Synchronisieren uploads the stored photos
            // as EntityDocuments rows.
            app.Do("back", "back", "toolbar Synchronisieren");
            Assert.Contains("Die Fotos wurden erfolgreich synchronisiert.", app.Output);
            Assert.Contains(app.Server.Data["EntityDocuments"].Rows, r => r.S("DocumentPath").StartsWith("PPSOrders_1_PPSOrderPositions_2_"));
        }

        [Fact]
        public void NoQuantityAndMoreThanOpenAreNotBooked()
        {
            using var app = Production();
            // A quantity of 0 is refused before the user choice appears, so no name button is
            // shown.
            app.Do("select lstPPSOrders 0", "select lstPPSOrderPos 1", "type txtQuantity 0", "tap cmdConfirm");
            Assert.Contains("Bitte geben Sie eine Menge ein.", app.Output);
            Assert.DoesNotContain("button: Markus Müller", app.Output);

            // A quantity above the open 2 gets past the user choice but is then refused, and the
            // open quantity stays at 2.
            app.Do("tap OK", "type txtQuantity 3", "tap cmdConfirm", "tap Markus Müller");
            Assert.Contains("Only 2 Stk of Gehäuse Stahlblech 400 x 300 are open.", app.Output);
            Assert.Equal(2m, Row(app, "PPSOrderPos", 2).D("QuantityOpen"));
        }
    }
}
