/*
 * Drives the warehouse screens through scripted UI commands and checks two things: the page text
 * collected in app.Output, and the rows the test server holds afterwards. Every test builds its
 * own TestApp through Warehouse and disposes it with using var, so no state carries from one test
 * to the next. Inventory tests start on the warehouse.png tab and stock-session tests on the
 * stock.png tab. The expected counts, list indexes and row ids all come from the server's seed
 * data, and new rows get the next free id, such as inventory 4 or session 9.
 */
using System.Linq;
using System.Xml.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Warehouse: inventories and stock sessions.
    /// </summary>
    public class InventoryStockTests
    {
        /// <summary>
        /// The app with the warehouse licensed, on the given tab of the Warehouse entry
        /// ("warehouse.png" inventories, "stock.png" stock sessions).
        /// </summary>
        private static TestApp Warehouse(string tab, string modules = "Dispo;QA")
        {
            var app = new TestApp();
            // License receives the module list as one ';'-separated string and passes the second
            // argument through unchanged. The default grants Dispo and QA; label tests pass
            // Dispo;Label instead.
            app.License(modules, "WWS8");
            // The three commands run in this order: open the menu, tap the Lager entry, then tap
            // the tab whose name is given.
            app.Do("menu", "tap Lager", "tap " + tab);
            return app;
        }

        /// <summary>
        /// Finds a row of the named server table by id. Tests assert a null result to prove that a
        /// row was deleted, as after cancelling an inventory or deleting a session.
        /// </summary>
        private static XElement Row(TestApp app, string table, int id) => app.Server.Data[table].Find(id);

        [Fact]
        public void InventoriesAreListed()
        {
            using var app = Warehouse("warehouse.png");
            Assert.Contains("== InventoriesPage (InventoriesPage)", app.Output);
            // The seed data holds three inventories. Index 2, the main warehouse's annual count,
            // is the one most later tests open.
            Assert.Contains("list lstInventories: 3 items", app.Output);
            Assert.Contains("[2] Jahresinventur Hauptlager", app.Output);
        }

        [Fact]
        public void ProductAndWarehouseInventoriesAreStarted()
        {
            using var app = Warehouse("warehouse.png");
            // Schnellinventur opens a product picker. Product index 2 starts a quick count whose
            // title carries the product's number and short code, and the count is stored as
            // inventory 4.
            app.Do("toolbar Aktion", "tap Schnellinventur", "select lstProducts 2", "show");
            Assert.Contains("== Schnellinventur 1003 KH-DN20 (InventoryPage)", app.Output);
            Assert.Contains("list lstInventoryPositions: 3 items", app.Output);
            Assert.True(Row(app, "Inventories", 4).B("IsFastCounted"));

            // back returns to the list before the second start. The warehouse inventory for
            // warehouse list index 1 lists six positions and is stored as inventory 5 with
            // WarehouseID 2, so here the list index and the id differ by one.
            app.Do("back", "toolbar Aktion", "tap Lagerinventur", "select lstWarehouses 1", "show");
            Assert.Contains("list lstInventoryPositions: 6 items", app.Output);
            Assert.Equal(2, Row(app, "Inventories", 5).I("WarehouseID"));
        }

        [Fact]
        public void AnInventoryShowsItsPositionsAndOnlyAppInventoriesAreClosedHere()
        {
            using var app = Warehouse("warehouse.png");
            // List index 2 opens the inventory stored as id 3, which is why later queries filter
            // on InventoryID 3.
            app.Do("select lstInventories 2");
            Assert.Contains("== Jahresinventur Hauptlager (InventoryPage)", app.Output);
            Assert.Contains("list lstInventoryPositions: 10 items", app.Output);
            Assert.Contains("[0] 1001 | 0 | 185,5 | m | Hauptlager | Kupferrohr 15 x 1 mm", app.Output);
            app.Do("toolbar Optionen");
            Assert.Contains("button: Buchbestand übernehmen", app.Output);
            // Only inventories started in the app offer closing here, so for this seed inventory
            // the close option must be missing from the options menu.
            Assert.DoesNotContain("Inventur abschließen", app.Output);
        }

        [Fact]
        public void APositionIsCountedSteppedAndReset()
        {
            using var app = Warehouse("warehouse.png");
            app.Do("select lstInventories 2", "select lstInventoryPositions 0");
            // The entry shows German number format with two decimals, so zero reads 0,00.
            Assert.Contains("entry txtQuantity: 0,00", app.Output);
            // Typing 180,5 and tapping cmdIncQuantity once gives 180,51, so for this metre-based
            // position one step adds 0.01.
            app.Do("type txtQuantity 180,5", "tap cmdIncQuantity");
            Assert.Contains("entry txtQuantity: 180,51", app.Output);
            app.Do("tap cmdConfirm");
            Assert.Contains("[0] 1001 | 180,51 | 185,5 | m", app.Output);
            // InventoryPos 10 is the row behind list index 0. Confirming writes the typed count
            // into it and sets IsCounted.
            var pos = Row(app, "InventoryPos", 10);
            Assert.Equal(180.51m, pos.D("BalanceCount"));
            Assert.True(pos.B("IsCounted"));

            // cmdResetConfirm undoes the count: the list shows 0 again and the IsCounted flag is
            // cleared on the same row.
            app.Do("select lstInventoryPositions 0", "tap cmdResetConfirm");
            Assert.Contains("[0] 1001 | 0 | 185,5 | m", app.Output);
            Assert.False(Row(app, "InventoryPos", 10).B("IsCounted"));
        }

        [Fact]
        public void AProductIsAddedToTheInventory()
        {
            using var app = Warehouse("warehouse.png");
            // Artikel hinzufügen goes through the search field. Pressing Enter looks up UWP-25 and
            // appends it as the eleventh position, at list index 10, with count 0.
            app.Do("select lstInventories 2", "toolbar Optionen", "tap Artikel hinzufügen", "type txtSearch UWP-25", "enter txtSearch");
            Assert.Contains("list lstInventoryPositions: 11 items", app.Output);
            Assert.Contains("[10] 2001 | 0 | ", app.Output);
            // Single proves product 5 was added to inventory 3 exactly once, with no duplicate
            // row.
            Assert.Single(app.Server.Data["InventoryPos"].Where("InventoryID", 3), p => p.I("ProductID") == 5);
        }

        [Fact]
        public void BookedStockBecomesTheCountOfUncountedPositions()
        {
            using var app = Warehouse("warehouse.png");
            // Position 0 is counted by hand with 100 first, so the test can show that a counted
            // position keeps its own value through the takeover.
            app.Do("select lstInventories 2", "select lstInventoryPositions 0", "type txtQuantity 100", "tap cmdConfirm");
            // Buchbestand übernehmen asks for confirmation, which the test answers with Ja.
            app.Do("toolbar Optionen", "tap Buchbestand übernehmen", "tap Ja");
            Assert.Contains("list lstInventoryPositions: 10 items", app.Output);
            // Uncounted position 2 now shows its booked 34 as its count too. The list still holds
            // the same 10 positions.
            Assert.Contains("[2] 1003 | 34 | 34 | Stk", app.Output);
            Assert.Equal(100m, Row(app, "InventoryPos", 10).D("BalanceCount"));
            // After the takeover every position of inventory 3 is counted, whether it was counted
            // by hand or filled from booked stock.
            Assert.All(app.Server.Data["InventoryPos"].Where("InventoryID", 3), p => Assert.True(p.B("IsCounted")));
        }

        [Fact]
        public void ZeroBecomesTheCountOfUncountedPositions()
        {
            using var app = Warehouse("warehouse.png");
            // Auf null setzen also asks first, then gives every uncounted position the count 0.
            app.Do("select lstInventories 2", "toolbar Optionen", "tap Auf null setzen", "tap Ja");
            Assert.Contains("[1] 1002 | 420 | 420 | Stk", app.Output);
            Assert.True(Row(app, "InventoryPos", 12).B("IsCounted"));
            Assert.Equal(0m, Row(app, "InventoryPos", 12).D("BalanceCount"));
            // Row 12 was uncounted and now holds 0. Row 11 keeps 420 as its count, so the zeroing
            // left that position alone.
            Assert.Equal(420m, Row(app, "InventoryPos", 11).D("BalanceCount"));
        }

        [Fact]
        public void AnAppInventoryIsClosedAndAnotherCancelled()
        {
            using var app = Warehouse("warehouse.png");
            // Index 0 is an inventory started in the app, so closing is offered for it. One
            // position is counted before the close is confirmed.
            app.Do("select lstInventories 0", "select lstInventoryPositions 0", "type txtQuantity 58", "tap cmdConfirm",
                "toolbar Optionen", "tap Inventur abschließen", "tap Ja");
            Assert.Contains("== InventoriesPage (InventoriesPage)", app.Output);
            // Closing returns to the inventories list and sets IsClosed on inventory 1.
            Assert.True(Row(app, "Inventories", 1).B("IsClosed"));

            // A new quick count, stored as id 4, is cancelled before anything is counted.
            // Cancelling asks first, as the Ja button shows.
            app.Do("toolbar Aktion", "tap Schnellinventur", "select lstProducts 2", "toolbar Optionen", "tap Inventur abbrechen");
            Assert.Contains("button: Ja", app.Output);
            app.Do("tap Ja");
            Assert.Contains("== InventoriesPage (InventoriesPage)", app.Output);
            // Cancelling deletes the inventory row itself rather than flagging it, so Row returns
            // null.
            Assert.Null(Row(app, "Inventories", 4));
        }

        [Fact]
        public void ChargesPickedForAPositionMakeItsCount()
        {
            using var app = Warehouse("warehouse.png");
            // cmdVariants on position index 4 opens the charge picker for that position's product.
            app.Do("select lstInventories 2", "select lstInventoryPositions 4", "tap cmdVariants");
            Assert.Contains("(ProductChargesPage)", app.Output);
            // Charge 0 gets 10 typed in. Charge 1 is only selected, and the total 18 means it adds
            // 8, which is 18 minus 10.
            app.Do("select lstCharges 0", "type txtQuantity 10", "select lstCharges 1", "tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 18", app.Output);
            app.Do("tap cmdConfirm");
            var pos = Row(app, "InventoryPos", 14);
            Assert.Equal(18m, pos.D("BalanceCount"));
            // The two picked charges are stored as two ';'-separated entries, and the text is
            // compared exactly as it is stored.
            Assert.Equal("0##0##0##1##10;0##0##0##2##8", pos.S("SelectedVariants"));
        }

        [Fact]
        public void APositionGetsALabelAndTheInventoryATask()
        {
            // Label is licensed in place of QA, so label printing and its dialogs are offered.
            using var app = Warehouse("warehouse.png", "Dispo;Label");
            app.Do("select lstInventories 2", "select lstInventoryPositions 4", "tap cmdLabelPrint", "tap OK");
            // The label job lands in the server's Outbox and names the product and InventoryPos
            // 14, the row behind list index 4.
            Assert.Contains(app.Server.Data.Outbox, j => j.StartsWith("label") && j.Contains("3001 DICHT-55 (InventoryPos 14)"));
            // The first OK dismisses the print message. The new task then links to the inventory
            // through the TaskCommand value Inventories;3.
            app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("(TaskBaseData)", app.Output);
            Assert.Single(app.Server.Data["Tasks"].Rows, t => t.S("TaskCommand") == "Inventories;3");
        }

        [Fact]
        public void ALabelNeedsAMarkedPosition()
        {
            using var app = Warehouse("warehouse.png", "Dispo;Label");
            // Without a marked position, Etikett drucken only shows a message, and no label job
            // reaches the Outbox.
            app.Do("select lstInventories 2", "toolbar Optionen", "tap Etikett drucken");
            Assert.Contains("label: Bitte markieren Sie zuerst eine Position.", app.Output);
            Assert.DoesNotContain(app.Server.Data.Outbox, j => j.StartsWith("label"));
        }

        [Fact]
        public void StockSessionsAreListed()
        {
            using var app = Warehouse("stock.png");
            Assert.Contains("== StockSessionsPage (StockSessionsPage)", app.Output);
            // The stock tab lists eight seed sessions. Index 1 is stored as session 2 and is used
            // by most of the tests below.
            Assert.Contains("list lstStockSessions: 8 items", app.Output);
            Assert.Contains("[1] Korrekturen Kleinteile", app.Output);
        }

        [Fact]
        public void NewAndTargetStockSessionsAreCreated()
        {
            using var app = Warehouse("stock.png");
            // A new session takes its description from the dialog's entry and is stored as session
            // 9, after the eight seed rows.
            app.Do("toolbar Aktion", "tap Neue Lagerbuchung", "type InfoViewEntry Inventurkorrektur", "tap OK");
            Assert.Contains("== Inventurkorrektur (StockSessionPage)", app.Output);
            Assert.Equal("Inventurkorrektur", Row(app, "StockSessions", 9).S("SessionDesc"));

            // Filling up to target stock picks the target warehouse before naming the session. The
            // new session 10 gets three positions, all pointing at the picked warehouse, id 6.
            app.Do("back", "toolbar Aktion", "tap Sollbestand auffüllen", "pick TargetWarehouse Servicefahrzeug M-SV 102", "type InfoViewEntry Auffüllen 102", "tap OK");
            Assert.Contains("== Auffüllen 102 (StockSessionPage)", app.Output);
            Assert.Contains("list lstStockSessionPositions: 3 items", app.Output);
            Assert.All(app.Server.Data["StockSessionPos"].Where("SessionID", 10), p => Assert.Equal(6, p.I("TargetWarehouseID")));
        }

        [Fact]
        public void AStockSessionNeedsADescription()
        {
            using var app = Warehouse("stock.png");
            // Tapping OK with no description shows the message and adds no row, so the table stays
            // at eight sessions.
            app.Do("toolbar Aktion", "tap Neue Lagerbuchung", "tap OK");
            Assert.Contains("label: The stock session needs a description.", app.Output);
            Assert.Equal(8, app.Server.Data["StockSessions"].Rows.Count);
        }

        [Fact]
        public void AStockSessionShowsItsPositions()
        {
            using var app = Warehouse("stock.png");
            app.Do("select lstStockSessions 1");
            Assert.Contains("== Korrekturen Kleinteile (StockSessionPage)", app.Output);
            Assert.Contains("list lstStockSessionPositions: 3 items", app.Output);
            // Columns include product number, quantity, unit, warehouse and the kind of movement,
            // such as Abgang, before the short code.
            Assert.Contains("[1] 6001 | 40 | VPE | 6,40 | Außenlager Nord | Abgang | SCHR-M6-20", app.Output);
        }

        [Fact]
        public void AProductIsAddedAsTransferToAnotherWarehouse()
        {
            using var app = Warehouse("stock.png");
            // Umbuchung adds product index 2 as a transfer. It is appended at list index 3 with
            // quantity 1 from the main warehouse.
            app.Do("select lstStockSessions 1", "toolbar Artikel hinzufügen", "tap Umbuchung", "select lstProducts 2");
            Assert.Contains("[3] 1003 | 1 | Stk | 14,90 | Hauptlager | Umbuchung | KH-DN20", app.Output);
            // The target warehouse is found by searching for Nord and taking the first hit. One
            // step up then makes the quantity 2 before cmdSavePos stores it.
            app.Do("type txtTargetWarehouse Nord", "enter txtTargetWarehouse", "select lstWarehouses 0", "tap cmdIncQuantity", "tap cmdSavePos");
            Assert.Contains("[3] 1003 | 2 | Stk", app.Output);
            var pos = app.Server.Data["StockSessionPos"].Where("SessionID", 2).Single(p => p.I("ProductID") == 3);
            // A transfer is stored as MovementType 4, while the removal booked from a product in
            // the last test is stored as 1.
            Assert.Equal(4, pos.I("MovementType"));
            Assert.Equal(2, pos.I("TargetWarehouseID"));
            Assert.Equal(2m, pos.D("Quantity"));
        }

        [Fact]
        public void APositionsQuantityAndUnitAreSavedAndAnotherDeleted()
        {
            using var app = Warehouse("stock.png");
            // Position index 1 is row 5. Saving quantity 10 also leaves its IsError flag cleared.
            app.Do("select lstStockSessions 1", "select lstStockSessionPositions 1", "type txtQuantity 10", "tap cmdSavePos");
            Assert.Contains("[1] 6001 | 10 | VPE", app.Output);
            Assert.False(Row(app, "StockSessionPos", 5).B("IsError"));
            // cmdChangeUnit opens a unit picker. Ändern confirms the choice and writes Stk to row
            // 4, the row behind index 0.
            app.Do("select lstStockSessionPositions 0", "tap cmdChangeUnit", "pick cboProductUnits Stk", "tap Ändern");
            Assert.Equal("Stk", Row(app, "StockSessionPos", 4).S("Unit"));
            // Deleting asks first and is confirmed with Löschen. Row 6 is removed and the list
            // drops to two positions.
            app.Do("select lstStockSessionPositions 2", "tap cmdDeletePos", "tap Löschen");
            Assert.Contains("list lstStockSessionPositions: 2 items", app.Output);
            Assert.Null(Row(app, "StockSessionPos", 6));
            // 10 Stk of KB-200 are a tenth of its stock unit VPE 100.
            app.Do("toolbar Optionen", "tap Lagerbuchung verbuchen", "tap Ja");
            // The stock row is matched on both product and warehouse, and Single throws unless
            // exactly one such row exists.
            Assert.Equal(130.1m, app.Server.Data["ProductStock"].Rows.Single(r => r.I("ProductID") == 20 && r.I("WarehouseID") == 1).D("Quantity"));
        }

        [Fact]
        public void AWarehousePickedForAPositionIsWrittenIntoItAlone()
        {
            using var app = Warehouse("stock.png");
            // cmdSelectSource sets warehouse index 2, id 5, as the source of position index 1
            // only.
            app.Do("select lstStockSessions 1", "select lstStockSessionPositions 1", "tap cmdSelectSource", "select lstWarehouses 2", "type txtQuantity 2", "tap cmdSavePos");
            Assert.Contains("[1] 6001 | 2 | VPE | 6,40 | Servicefahrzeug M-SV 101", app.Output);
            // Opening the info page and coming back reloads position 2, which still shows the main
            // warehouse as its source.
            app.Do("select lstStockSessionPositions 2", "tap cmdInfo", "back");
            Assert.Contains("entry txtSourceWarehouse: Hauptlager", app.Output);
            app.Do("tap cmdSavePos");
            // Both rows are compared at once as a tuple. Row 6 keeps source 1 and row 5 now holds
            // 5, so picking a warehouse for one position changed no other position.
            Assert.Equal((1, 5), (Row(app, "StockSessionPos", 6).I("SourceWarehouseID"), Row(app, "StockSessionPos", 5).I("SourceWarehouseID")));
        }

        [Fact]
        public void ChargesPickedForAPositionAreSavedWithIt()
        {
            using var app = Warehouse("stock.png");
            // Abgang adds a removal. The product is found by its number, and one charge gets
            // quantity 3, which becomes the position's quantity.
            app.Do("select lstStockSessions 1", "toolbar Artikel hinzufügen", "tap Abgang", "type txtSearch 3001", "enter txtSearch",
                "tap cmdVariants", "select lstCharges 0", "type txtQuantity 3", "tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 3", app.Output);
            app.Do("tap cmdSavePos");
            var pos = app.Server.Data["StockSessionPos"].Where("SessionID", 2).Single(p => p.I("ProductID") == 7);
            Assert.Equal(3m, pos.D("Quantity"));
            // A single picked charge gives one entry, with no ';' separator.
            Assert.Equal("0##0##0##1##3", pos.S("SelectedVariants"));
        }

        [Fact]
        public void ASessionIsBookedAndAnotherDeleted()
        {
            using var app = Warehouse("stock.png");
            // Session index 2 is stored as 3. Booking it sets ReadOnly on the session and PosState
            // 1 on each of its positions.
            app.Do("select lstStockSessions 2", "toolbar Optionen", "tap Lagerbuchung verbuchen", "tap Ja");
            Assert.True(Row(app, "StockSessions", 3).B("ReadOnly"));
            Assert.All(app.Server.Data["StockSessionPos"].Where("SessionID", 3), p => Assert.Equal(1, p.I("PosState")));

            // Session index 7 is stored as 8. Deleting it goes back to the list and removes its
            // positions too, so the position query comes back empty.
            app.Do("back", "select lstStockSessions 7", "toolbar Optionen", "tap Lagerbuchung löschen", "tap Löschen");
            Assert.Contains("== StockSessionsPage (StockSessionsPage)", app.Output);
            Assert.Null(Row(app, "StockSessions", 8));
            Assert.Empty(app.Server.Data["StockSessionPos"].Where("SessionID", 8));
        }

        [Fact]
        public void APositionGetsALabelAndTheSessionATask()
        {
            using var app = Warehouse("stock.png", "Dispo;Label");
            // With no position marked, the label option only shows the message, and OK dismisses
            // it before a position is marked.
            app.Do("select lstStockSessions 1", "toolbar Optionen", "tap Etikett drucken");
            Assert.Contains("label: Bitte markieren Sie zuerst eine Position.", app.Output);
            app.Do("tap OK", "select lstStockSessionPositions 1", "toolbar Optionen", "tap Etikett drucken", "tap OK");
            Assert.Contains(app.Server.Data.Outbox, j => j.StartsWith("label") && j.Contains("6001 SCHR-M6-20"));
            app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("(TaskBaseData)", app.Output);
            Assert.Equal(2, app.Server.Data["Tasks"].Rows.Count(t => t.S("TaskCommand") == "StockSessions;2"));
        }

        [Fact]
        public void BookingFromAProductOpensASessionWithIt()
        {
            // This test starts from the product list instead of the warehouse tabs and licenses
            // only Dispo.
            using var app = new TestApp();
            app.License("Dispo", "WWS8");
            // Lagerabgang on product index 2 opens a new, named session that already holds that
            // product.
            app.Do("menu", "tap Artikel", "select lstProducts 2", "toolbar Optionen", "tap Lagerabgang", "type InfoViewEntry Entnahme Baustelle", "tap OK");
            Assert.Contains("== Entnahme Baustelle (StockSessionPage)", app.Output);
            Assert.Contains("[0] 1003 | 1 | Stk | 14,90 | Hauptlager | Abgang | KH-DN20", app.Output);
            // Single checks that the new session 9 holds exactly one position: product 3, as a
            // removal with MovementType 1.
            var pos = app.Server.Data["StockSessionPos"].Where("SessionID", 9).Single();
            Assert.Equal(1, pos.I("MovementType"));
            Assert.Equal(3, pos.I("ProductID"));
        }
    }
}
