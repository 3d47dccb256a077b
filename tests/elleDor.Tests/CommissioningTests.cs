/*
 * Drives the warehouse screens of the app through a scripted TestApp. Each step passed to Do acts
 * like a user. Assertions then check either the rendered Output text or the rows held in the
 * in-memory server tables. Most tests start from Warehouse, which licenses the modules and edition
 * before opening the Lager menu entry, because the menu and tabs are built from the licence at the
 * moment they open. Row re-reads a table row by id, so each assertion sees what a step actually
 * stored. The tests depend on the fixed seed data: list indexes, order numbers and position ids
 * all come from it.
 */
using System.Linq;
using System.Xml.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Warehouse: commissioning orders and QA orders.
    /// </summary>
    public class CommissioningTests
    {
        /// <summary>
        /// The app with the warehouse licensed, on the Warehouse entry (commissioning tab).
        /// </summary>
        private static TestApp Warehouse(string modules = "Dispo;QA")
        {
            // The licence has to be set before the menu is opened. The first test shows that the
            // Lager entry only appears once Dispo is licensed.
            var app = new TestApp();
            // The second argument is the edition. Without WWS8 the target stock actions are
            // missing from the Aktion menu, as TargetStockOrdersNeedTheEditionWWS8 checks.
            app.License(modules, "WWS8");
            app.Do("menu", "tap Lager");
            return app;
        }

        /// <summary>
        /// Find looks the row up by its numeric id. Calling this again after a step returns the
        /// stored state rather than a value captured earlier.
        /// </summary>
        private static XElement Row(TestApp app, string table, int id) => app.Server.Data[table].Find(id);

        [Fact]
        public void TheWarehouseNeedsDispoAndItsQATabNeedsQA()
        {
            using var app = new TestApp();
            // With no licence at all, the menu has no Lager entry.
            Assert.DoesNotContain("label: Lager", app.Do("menu"));
            app.License("Dispo");
            app.Do("menu", "tap Lager");
            // The asterisk marks the selected tab. The appended NewLine makes the match end right
            // after StockSessionsPage, which proves there is no QA tab while only Dispo is
            // licensed.
            Assert.Contains("tabs: *CommissioningOrdersPage | InventoriesPage | StockSessionsPage" + System.Environment.NewLine, app.Output);
            // Licensing again and reopening the entry rebuilds the page, which now has the QA tab
            // appended.
            app.License("Dispo;QA");
            app.Do("menu", "tap Lager");
            Assert.Contains("tabs: *CommissioningOrdersPage | InventoriesPage | StockSessionsPage | QAOrdersPage", app.Output);
        }

        [Fact]
        public void ScanningAPositionsCodeOpensItsOrderAtThatPosition()
        {
            using var app = Warehouse();
            Assert.Contains("list lstCommissioningOrders: 5 items", app.Output);
            Assert.Contains("[1] KO-00002 | BECKER-MW BE-00001 | Einkauf BE-00001", app.Output);
            // The scanned code belongs to a position of KO-00002, the order at list index 1.
            app.Do("toolbar Barcode", "scan 4006380080056");
            // The page type CommissioningOrderPosPage shows the scan jumped straight to the
            // position, not just to its order page.
            Assert.Contains("== KO-00002 - Wareneingang Einkauf (CommissioningOrderPosPage)", app.Output);
            Assert.Contains("label: Wärmeleitpaste", app.Output);
        }

        [Fact]
        public void NewAndTargetStockOrdersAreCreatedAndOpened()
        {
            using var app = Warehouse();
            app.Do("toolbar Aktion", "tap Neuer Kommissionierauftrag");
            // The new order gets number KO-00007, which matches row id 7 used by the Row lookup
            // below.
            Assert.Contains("== KO-00007 - Wareneingang Einkauf (CommissioningOrderPage)", app.Output);
            Assert.Equal("Neuer Kommissionierauftrag", Row(app, "CommissioningOrders", 7).S("Description"));
            // On an open incoming order, the Aktion toolbar lists products. Index 2 is the ball
            // valve, product id 3, and Assert.Single requires that exactly one position for it was
            // added.
            app.Do("toolbar Aktion", "select lstProducts 2");
            Assert.Contains("label: Kugelhahn DN20", app.Output);
            Assert.Single(app.Server.Data["CommissioningOrderPos"].Where("CommissioningOrderID", 7), p => p.I("ProductID") == 3);

            // The two backs leave the position page and the order page. The order is then created
            // by product from list index 1, and show renders the page that results.
            app.Do("back", "back", "toolbar Aktion", "tap Sollbestand nach Artikel", "select lstProducts 1", "show");
            Assert.Contains("== KO-00008 - Sollbestand auffüllen (CommissioningOrderPage)", app.Output);
            Assert.Contains("label: Sollbestände 1002 PF-BOGEN-15", app.Output);
            // The target stock order gets one position per destination warehouse with a target
            // stock for this product, two in the seed data.
            Assert.Contains("list lstCommissioningOrderPos: 2 items", app.Output);
            var targets = app.Server.Data["CommissioningOrderPos"].Where("CommissioningOrderID", 8).Select(p => p.I("DestinationWarehouseID"));
            // Assert.Equal compares the sequences in order, so the positions must be stored for
            // warehouse 5 before warehouse 6.
            Assert.Equal(new[] { 5, 6 }, targets);

            // The variant by warehouse first offers the three warehouses to choose from.
            app.Do("back", "toolbar Aktion", "tap Sollbestand nach Lager");
            Assert.Contains("list lstWarehouses: 3 items", app.Output);
        }

        [Fact]
        public void TargetStockOrdersNeedTheEditionWWS8()
        {
            using var app = new TestApp();
            app.License("Dispo");
            app.Do("menu", "tap Lager", "toolbar Aktion");
            Assert.Contains("button: Neuer Kommissionierauftrag", app.Output);
            // Dispo alone, without the WWS8 edition, offers only a plain new order and no target
            // stock entry.
            Assert.DoesNotContain("Sollbestand", app.Output);
        }

        [Fact]
        public void AnOrderShowsItsPositionsAndOnlyIncomingOrdersTakeNewProducts()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0");
            Assert.Contains("== KO-00001 - Warenausgang Verkauf (CommissioningOrderPage)", app.Output);
            // KO-00001 is an outgoing sales order. Its toolbar has no Aktion, so no products can
            // be added to it.
            Assert.Contains("toolbar: Barcode | Optionen", app.Output);
            Assert.Contains("list lstCommissioningOrderPos: 5 items", app.Output);
            // The decimal comma in 9,75 shows the values are formatted with a German culture, so
            // the expected text depends on that formatting.
            Assert.Contains("[2] Kupferrohr 15 x 1 mm | 1001 | 25 | m | 9,75 | kg | Entnahme | Hauptlager", app.Output);
            app.Do("back", "select lstCommissioningOrders 1");
            // Index 1 is the incoming purchase order, and it does get the Aktion toolbar.
            Assert.Contains("toolbar: Aktion | Barcode | Optionen", app.Output);
        }

        [Fact]
        public void AProductAddedToAnIncomingOrderOpensAsNewPosition()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 1", "toolbar Aktion", "select lstProducts 2");
            Assert.Contains("== KO-00002 - Wareneingang Einkauf (CommissioningOrderPosPage)", app.Output);
            Assert.Contains("label: Kugelhahn DN20", app.Output);
            // The new position opens with Hauptlager already filled in as its target warehouse.
            Assert.Contains("entry txtTargetWarehouse: Hauptlager", app.Output);
            Assert.Single(app.Server.Data["CommissioningOrderPos"].Where("CommissioningOrderID", 2), p => p.I("ProductID") == 3);
        }

        [Fact]
        public void PriorityIsChangedAndTheOrderClosed()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 1", "toolbar Optionen", "tap Priorität ändern", "pick PriorityPicker Dringend", "tap OK");
            // Picking Dringend stores priority value 2 on order id 2.
            Assert.Equal(2, Row(app, "CommissioningOrders", 2).I("Priority"));
            app.Do("toolbar Optionen", "tap Abschließen");
            // Closing asks for confirmation first, so IsClosed is only set after Ja.
            Assert.Contains("label: Möchten Sie den Kommissionierauftrag abschließen?", app.Output);
            app.Do("tap Ja");
            Assert.Contains("(CommissioningOrdersPage)", app.Output);
            Assert.True(Row(app, "CommissioningOrders", 2).B("IsClosed"));
        }

        [Fact]
        public void TheOrderAndItsReferenceDocumentArePrinted()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0", "tap cmdPrint", "tap cmdPrintReference");
            // Print jobs land in the server Outbox. Each one is recognised by its title together
            // with the order number.
            Assert.Contains(app.Server.Data.Outbox, j => j.Contains("Kommissionierauftrag KO-00001"));
            Assert.Contains(app.Server.Data.Outbox, j => j.Contains("Referenzbeleg KO-00001"));
        }

        [Fact]
        public void TheOrderMemoIsSaved()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0", "tap cmdMemo");
            // The memo editor opens preloaded with the stored memo text.
            Assert.Contains("editor MemoEditor: Anlieferung Tor 2", app.Output);
            app.Do("type MemoEditor Tor 3", "tap Speichern");
            Assert.Contains("(CommissioningOrderPage)", app.Output);
            // The equality check proves that saving replaces the memo instead of appending to it.
            Assert.Equal("Tor 3", Row(app, "CommissioningOrders", 1).S("MemoText"));
        }

        [Fact]
        public void TimeIsStartedAndStoppedOnTheOrder()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0", "tap cmdStart");
            // Last picks the newest time row that is recorded under this entity name for order id
            // 1.
            var time = app.Server.Data["EmployeeTime"].Where("EntityName", "esbCommissioningOrders").Last(t => t.I("EntityDataID") == 1);
            Assert.True(time.B("StopWatchActive"));
            // Starting the time reloads the order page, and it still shows all five positions.
            Assert.Contains("list lstCommissioningOrderPos: 5 items", app.Output);
            app.Do("tap cmdStop");
            // The same row object is checked after stopping. That proves stop updates the running
            // row rather than adding a new one.
            Assert.False(time.B("StopWatchActive"));
            Assert.Contains("list lstCommissioningOrderPos: 5 items", app.Output);
        }

        [Fact]
        public void TheOrderGetsALabelAndATask()
        {
            // The Label module replaces QA here, so that Etikett drucken is offered.
            using var app = Warehouse("Dispo;Label");
            app.Do("select lstCommissioningOrders 0", "toolbar Optionen", "tap Etikett drucken", "tap OK");
            // Label jobs are told apart from other print jobs by the leading "label".
            Assert.Contains(app.Server.Data.Outbox, j => j.StartsWith("label") && j.Contains("KO-00001"));
            // The first OK dismisses the label dialog before the options menu is opened again.
            app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("entry txtTaskDesc: Aufgabe zu KO-00001 Verkauf AB-00003", app.Output);
            // TaskCommand has the form entity;id. The count of two includes the task created here.
            Assert.Equal(2, app.Server.Data["Tasks"].Rows.Count(t => t.S("TaskCommand") == "esbCommissioningOrders;1"));
        }

        [Fact]
        public void APositionManagedByChargeIsBookedOnceItsChargesArePicked()
        {
            using var app = Warehouse();
            // Position index 4 is managed by charge, so starting it first asks for charges instead
            // of booking.
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 4", "tap cmdStart");
            Assert.Contains("label: 3001 DICHT-55 is managed by charge: select the charges.", app.Output);
            // Choosing charge 0 in the details and confirming lets the second start go ahead.
            app.Do("tap OK", "tap cmdInfo", "select lstCharges 0", "tap cmdConfirm", "tap cmdStart");
            Assert.Contains("(CommissioningOrderPage)", app.Output);
            var pos = Row(app, "CommissioningOrderPos", 5);
            Assert.True(pos.B("Commissioned"));
            // A regular booking sets Commissioned and leaves Cancelled false. Compare
            // APositionIsCancelled, where both are set.
            Assert.False(pos.B("Cancelled"));
        }

        [Fact]
        public void BookingAnIncomingPositionAsksFirstWithTheTypedQuantity()
        {
            using var app = Warehouse();
            // Position index 1 of order 2 is row id 7. The typed quantity 100 is shown in the
            // question that follows.
            app.Do("select lstCommissioningOrders 1", "select lstCommissioningOrderPos 1", "type txtQuantity 100", "tap cmdStart");
            Assert.Contains("100 Stk", app.Output);
            // Nothing is stored until the question is answered.
            Assert.False(Row(app, "CommissioningOrderPos", 7).B("Commissioned"));
            app.Do("tap Einlagern");
            var pos = Row(app, "CommissioningOrderPos", 7);
            Assert.True(pos.B("Commissioned"));
            // After Einlagern the typed 100 becomes the stored quantity.
            Assert.Equal(100m, pos.D("Quantity"));
        }

        [Fact]
        public void APositionIsCancelled()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 2", "toolbar Optionen", "tap Position stornieren");
            Assert.Contains("(CommissioningOrderPage)", app.Output);
            var pos = Row(app, "CommissioningOrderPos", 3);
            Assert.True(pos.B("Commissioned"));
            // Cancelling also sets Commissioned, so a cancelled position counts as done.
            Assert.True(pos.B("Cancelled"));
        }

        [Fact]
        public void APositionsSourceWarehouseIsLookedUpAndSaved()
        {
            using var app = Warehouse();
            // Typing part of a name and pressing enter searches the warehouses by that text.
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 2", "type txtSourceWarehouse Nord", "enter txtSourceWarehouse");
            Assert.Contains("[0] Außenlager Nord | AL-N | Lager", app.Output);
            app.Do("select lstWarehouses 0");
            Assert.Contains("entry txtSourceWarehouse: Außenlager Nord", app.Output);
            // Selecting the match stores warehouse id 2 as the source of position 3.
            Assert.Equal(2, Row(app, "CommissioningOrderPos", 3).I("SourceWarehouseID"));

            // Incoming positions have a device field for their target. The search for the vehicle
            // yields a single match.
            app.Do("back", "back", "select lstCommissioningOrders 1", "select lstCommissioningOrderPos 1", "type txtTargetWarehouseDevice Servicefahrzeug", "enter txtTargetWarehouseDevice");
            Assert.Contains("list lstWarehouses: 1 items", app.Output);
            app.Do("select lstWarehouses 0");
            Assert.Contains("entry txtTargetWarehouseDevice: Servicefahrzeug M-SV 103", app.Output);
            // The chosen device is stored by id, 12, in DestinationWarehouseDeviceID.
            Assert.Equal(12, Row(app, "CommissioningOrderPos", 7).I("DestinationWarehouseDeviceID"));
        }

        [Fact]
        public void AStockPickedInTheDetailsBecomesTheSourceAndLowersTheQuantity()
        {
            using var app = Warehouse();
            // Sums every stock row of product 1 in the given warehouse, so it works whether no
            // row, one row or several rows match. With none it returns 0.
            decimal Stock(int warehouse) => app.Server.Data["ProductStock"].Rows.Where(r => r.I("ProductID") == 1 && r.I("WarehouseID") == warehouse).Sum(r => r.D("Quantity"));
            // Picking stock row 1 in the details makes its warehouse the position's source.
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 2", "tap cmdInfo", "select lstProductStock 1");
            Assert.Contains("entry txtSourceWarehouse: Außenlager Nord", app.Output);
            app.Do("tap cmdStart");
            // The tuple compares both warehouses at once, so booking against the wrong warehouse
            // fails the test.
            Assert.Equal((185.5m, 35m), (Stock(1), Stock(2)));

            // The details open on another tab here, so "tab stock" switches back to the stock
            // list.
            app.Do("back", "select lstCommissioningOrderPos 1", "tap cmdInfo", "tab stock", "select lstProductStock 1");
            Assert.Contains("entry txtSourceWarehouse: Servicefahrzeug M-SV 101", app.Output);
            // With a vehicle stock as source, the quantity is fixed at 1 and its entry is
            // disabled.
            Assert.Contains("entry txtQuantity: 1 (disabled)", app.Output);
        }

        [Fact]
        public void APositionsUnitIsChanged()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 2", "tap cmdChangeUnit", "pick cboProductUnits Stg", "tap Ändern");
            // The numeric quantity stays at 25, and only the unit label changes to Stg.
            Assert.Contains("label lblQuantity: 25,00 Stg", app.Output);
            Assert.Equal("Stg", Row(app, "CommissioningOrderPos", 3).S("Unit"));
        }

        [Fact]
        public void APositionIsSplitAndTheSplitOffPartDeleted()
        {
            using var app = Warehouse();
            // Position index 3 is split, moving 10 units into a new position.
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 3", "toolbar Optionen", "tap Position aufteilen", "type InfoViewEntry 10", "tap OK");
            Assert.Contains("[3] Pressfitting Bogen 90° 15 mm | 1002 | 30 | Stk", app.Output);
            // The rest, 30, stays on the old row. The split-off 10 appears as a new position at
            // index 5, so the two add up to the quantity before the split.
            Assert.Contains("[5] Pressfitting Bogen 90° 15 mm | 1002 | 10 | Stk", app.Output);
            // Deleting goes through cmdStop and then Löschen on the split-off position.
            app.Do("select lstCommissioningOrderPos 5", "tap cmdStop", "tap Löschen");
            Assert.Contains("list lstCommissioningOrderPos: 5 items", app.Output);
            // Deleting does not merge the 10 back, so row 4 keeps 30.
            Assert.Equal(30m, Row(app, "CommissioningOrderPos", 4).D("Quantity"));
            Assert.Equal(5, app.Server.Data["CommissioningOrderPos"].Where("CommissioningOrderID", 1).Count());
        }

        [Fact]
        public void SplittingWithoutAQuantityIsRefused()
        {
            using var app = Warehouse();
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 3", "toolbar Optionen", "tap Position aufteilen", "type InfoViewEntry 0", "tap OK");
            // A split quantity of 0 is refused with a message.
            Assert.Contains("label: Bitte geben Sie eine Menge ein.", app.Output);
            // No position is added, so order 1 keeps its five positions.
            Assert.Equal(5, app.Server.Data["CommissioningOrderPos"].Where("CommissioningOrderID", 1).Count());
        }

        [Fact]
        public void APositionGetsMemoPhotoLabelAndShowsItsDetails()
        {
            using var app = Warehouse("Dispo;Label");
            app.Do("select lstCommissioningOrders 0", "select lstCommissioningOrderPos 2", "tap cmdMemo", "type MemoEditor Rohr abgelängt", "tap Speichern");
            Assert.Equal("Rohr abgelängt", Row(app, "CommissioningOrderPos", 3).S("MemoText"));
            app.Do("toolbar Optionen", "tap Etikett drucken", "tap OK");
            // The label job for a position carries the product number and name.
            Assert.Contains(app.Server.Data.Outbox, j => j.StartsWith("label") && j.Contains("1001 Kupferrohr"));
            app.Do("tap OK", "tap cmdInfo");
            Assert.Contains("list lstProductStock: 3 items", app.Output);
            // The details open on the ProductStock tab with three stock rows.
            Assert.Contains("tabs: *ProductStock | ", app.Output);
            // The two backs return to the list page, where Synchronisieren uploads the photo just
            // taken.
            app.Do("back", "toolbar Foto", "back", "back", "toolbar Synchronisieren");
            Assert.Contains("label: Die Fotos wurden erfolgreich synchronisiert.", app.Output);
            // The uploaded photo is stored once under the position entity, with ReferenceID 3.
            Assert.Single(app.Server.Data["EntityDocuments"].Where("EntityName", "esbCommissioningOrderPos"), d => d.I("ReferenceID") == 3);
        }

        [Fact]
        public void QAOrdersAreListedAndSearched()
        {
            using var app = Warehouse();
            // The QA tab is opened by tapping its image.
            app.Do("tap stockcheck.png");
            Assert.Contains("list lstQAOrders: 3 items", app.Output);
            Assert.Contains("[0] QS-00001 | Fertigmeldung Produktion", app.Output);
            app.Do("type txtSearch 3002", "tap cmdListViewSearch");
            // The search narrows the three QA orders down to the single match QS-00002.
            Assert.Contains("list lstQAOrders: 1 items", app.Output);
            Assert.Contains("[0] QS-00002", app.Output);
        }

        [Fact]
        public void AQAOrderOpensItsChecklist()
        {
            using var app = Warehouse();
            app.Do("tap stockcheck.png", "select lstQAOrders 0");
            Assert.Contains("(CheckListPage)", app.Output);
            // Opening a QA order shows its checklist, with checked items marked [x].
            Assert.Contains("[0] [x] | Verpackung unbeschädigt", app.Output);
        }
    }
}
