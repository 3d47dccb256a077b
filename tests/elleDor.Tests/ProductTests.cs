/*
 * Drives the app through scripted steps and checks both the text in app.Output and the rows of
 * app.Server.Data. OpenProduct licenses modules when given and walks from the menu to a row of the
 * product list. Book builds on it to post a stock movement into a session described as
 * Tagesbuchung. Last fetches the newest row of a table so a test can inspect what its last step
 * created. Every test makes its own TestApp and disposes it with using var.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Products: list, product page and its tabs, options, and the pickers other pages open
    /// (stock, charges, serial numbers, variants, warehouses).
    /// </summary>
    public class ProductTests
    {
        // Rows of the product list: 0 = 1001 CU-ROHR-15, 4 = 2001 UWP-25-60 (serial numbers),
        // 6 = 3001 DICHT-55 (charges), 8 = 4001 HANDSCH-NIT (variants), 10 = 5001 SK-100 (resource list).
        private static string OpenProduct(TestApp app, int row, string modules = null)
        {
            // With modules null the licence is left as it stands, so a test can reopen products on
            // one app under changing licences, as OptionsFollowTheLicences does.
            if (modules != null)
                app.License(modules);
            // Starting with "menu" lets this run from whatever page the app is on; callers mostly
            // ignore the returned string and assert on app.Output.
            return app.Do("menu", "tap Artikel", "select lstProducts " + row);
        }

        /// <summary>
        /// Books the product of the row through the options into the user's stock session of the
        /// day (module Dispo); the stock session page then shows the new position.
        /// </summary>
        private static string Book(TestApp app, int row, string movement)
        {
            OpenProduct(app, row, "Dispo");
            // The movement is the option's button text, such as Lagerzugang or Lagerabgang; the
            // typed Tagesbuchung becomes the description of the day's stock session, which a later
            // booking finds again.
            return app.Do("toolbar Optionen", "tap " + movement, "type InfoViewEntry Tagesbuchung", "tap OK");
        }

        /// <summary>
        /// Rows.Last() throws InvalidOperationException on an empty table; tests call this right
        /// after a step that added a row, so they get that row.
        /// </summary>
        private static XElement Last(TestApp app, string table) => app.Server.Data[table].Rows.Last();

        [Fact]
        public void SearchListsTheHitsAndAScannedCodeOpensItsProduct()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Artikel");
            // Unfiltered the list holds 20 products; the search Kupfer narrows it to 2, and a
            // scanned barcode then opens a product's base page directly.
            Assert.Contains("list lstProducts: 20 items", app.Output);
            app.Do("type txtSearch Kupfer", "enter txtSearch");
            Assert.Contains("list lstProducts: 2 items", app.Output);
            Assert.Contains("1002 | PF-BOGEN-15 | 463 | Stk", app.Output);
            app.Do("toolbar Barcode", "scan 4006380030021");
            Assert.Contains("== ProductBaseData", app.Output);
            Assert.Contains("label: KH-DN20", app.Output);
        }

        [Fact]
        public void SearchWithoutHitShowsAnEmptyList()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Artikel", "type txtSearch xyz", "enter txtSearch");
            Assert.Contains("list lstProducts: 0 items", app.Output);
            // A search with no hit must give an empty list rather than an error, hence the check
            // that Fehler is absent.
            Assert.DoesNotContain("Fehler", app.Output);
        }

        [Fact]
        public void ProductOpensWithItsDataTabsAndMainPicture()
        {
            using var app = new TestApp();
            OpenProduct(app, 0);
            Assert.Contains("label: Kupferrohr 15 x 1 mm", app.Output);
            Assert.Contains("label: 258,00", app.Output);
            Assert.Contains("tabs: *ProductBaseData | ProductStock | ProductPlanning | EntityDocuments", app.Output);
            // Casting the found view to Image and checking Source shows the main picture was
            // loaded, not only that the view exists.
            Assert.NotNull(((Image)app.Host.Find("imgMainPicture")).Source);
        }

        [Fact]
        public void MemoIsStoredOnTheServer()
        {
            using var app = new TestApp();
            OpenProduct(app, 0);
            app.Do("tap cmdMemo", "type MemoEditor Nur in Stangen liefern", "tap Speichern");
            Assert.Contains("== ProductBaseData", app.Output);
            // Row 0 of the list is the product with ProductID 1, so the memo must land on that
            // server row.
            Assert.Equal("Nur in Stangen liefern", app.Server.Data["Products"].Rows.First(r => r.I("ProductID") == 1).S("MemoText"));
        }

        [Fact]
        public void PhotoIsKeptAndSentWithTheSync()
        {
            using var app = new TestApp();
            OpenProduct(app, 1);
            app.Do("toolbar Foto");
            Assert.Contains("Das Foto wurde unter", app.Output);
            // The photo stays on the device until the Synchronisieren toolbar action sends it,
            // which creates the EntityDocuments row checked below.
            app.Do("tap OK", "back", "toolbar Synchronisieren");
            Assert.Contains("Die Fotos wurden erfolgreich synchronisiert.", app.Output);
            var document = Last(app, "EntityDocuments");
            Assert.Equal("Products", document.S("EntityName"));
            // Row 1 is product ID 2, so the document links entity Products with reference 2.
            Assert.Equal(2, document.I("ReferenceID"));
        }

        [Fact]
        public void StockBookingsGoIntoTheStockSessionOfTheDay()
        {
            using var app = new TestApp();
            Book(app, 0, "Lagerzugang");
            Assert.Contains("== Tagesbuchung (StockSessionPage)", app.Output);
            Assert.Contains("[0] 1001 | 1,00 | m | 6,85 | Zugang | CU-ROHR-15", app.Output);
            var session = Last(app, "StockSessions");
            Assert.Equal("Tagesbuchung", session.S("SessionDesc"));

            // The second booking finds the session of the day and adds to it.
            app.Do("back", "toolbar Optionen", "tap Lagerabgang");
            // The entry comes prefilled with the day's session in parentheses, so OK is tapped
            // without typing.
            Assert.Contains("entry InfoViewEntry: (Tagesbuchung)", app.Output);
            app.Do("tap OK");
            Assert.Contains("[1] 1001 | 1,00 | m | 6,85 | Hauptlager | Abgang | CU-ROHR-15", app.Output);
            var positions = app.Server.Data["StockSessionPos"].Rows.Where(r => r.I("SessionID") == session.I("SessionID")).ToList();
            // Both positions share the first session's ID, proving the second booking reused it;
            // in row order the receipt booked first carries movement type 3 and the issue type 1.
            Assert.Equal(new[] { 3, 1 }, positions.Select(r => r.I("MovementType")));
        }

        [Fact]
        public void StockSessionWithoutDescriptionIsRefused()
        {
            using var app = new TestApp();
            // Counting before the attempt lets the last assertion prove the refused booking added
            // no session row.
            var sessions = app.Server.Data["StockSessions"].Rows.Count;
            OpenProduct(app, 0, "Dispo");
            // OK without a description triggers the refusal and leaves the product page open.
            app.Do("toolbar Optionen", "tap Umbuchung", "tap OK");
            Assert.Contains("The stock session needs a description.", app.Output);
            Assert.Contains("== ProductBaseData", app.Output);
            Assert.Equal(sessions, app.Server.Data["StockSessions"].Rows.Count);
        }

        [Fact]
        public void OptionsFollowTheLicences()
        {
            using var app = new TestApp();
            OpenProduct(app, 10);
            // With no licence set in this test, row 10 shows no Optionen item at all.
            Assert.DoesNotContain("Optionen", app.Output);
            OpenProduct(app, 10, "Dispo");
            app.Do("toolbar Optionen");
            Assert.DoesNotContain("button: Empty", app.Output);
            Assert.DoesNotContain("Etikett drucken", app.Output);
            Assert.DoesNotContain("Produktionsauftrag anlegen", app.Output);
            // Label brings the print option, while AddPPS still gives row 0 no production-order
            // option, though row 10 gets one under that module in
            // ProductionOrderIsCreatedAndOpened.
            OpenProduct(app, 0, "Dispo;AddPPS;Label");
            app.Do("toolbar Optionen");
            Assert.Contains("button: Etikett drucken", app.Output);
            Assert.DoesNotContain("Produktionsauftrag anlegen", app.Output);
        }

        [Fact]
        public void QuickInventoryOpensTheNewInventory()
        {
            using var app = new TestApp();
            OpenProduct(app, 0, "Dispo");
            app.Do("toolbar Optionen", "tap Schnellinventur");
            // The new inventory is named after product number and match code and opens with 3
            // positions.
            Assert.Contains("== Schnellinventur 1001 CU-ROHR-15 (InventoryPage)", app.Output);
            Assert.Contains("list lstInventoryPositions: 3 items", app.Output);
            Assert.Equal("Schnellinventur 1001 CU-ROHR-15", Last(app, "Inventories").S("InventoryDesc"));
        }

        [Fact]
        public void ProductionOrderIsCreatedAndOpened()
        {
            using var app = new TestApp();
            OpenProduct(app, 10, "Dispo;AddPPS");
            // 2,5 uses the decimal comma and is stored as the decimal 2.5 on the order of
            // ProductID 11.
            app.Do("toolbar Optionen", "tap Produktionsauftrag anlegen", "type InfoViewEntry 2,5", "tap OK");
            Assert.Contains("== PPSOrderPage", app.Output);
            Assert.Contains("[0] Gehäuse vorbereiten", app.Output);
            var order = Last(app, "PPSOrders");
            Assert.Equal(11, order.I("ProductID"));
            Assert.Equal(2.5m, order.D("OrderQuantity"));
        }

        [Fact]
        public void LabelIsPrintedAndTaskCreated()
        {
            using var app = new TestApp();
            OpenProduct(app, 0, "Dispo;Label");
            app.Do("toolbar Optionen", "tap Etikett drucken");
            Assert.Contains("picker ProductsLabelForms: Produktetikett 50 x 30", app.Output);
            app.Do("tap OK");
            // Outbox holds the jobs the server sent; the print job's text carries copies, form,
            // product number and match code.
            Assert.Contains(app.Server.Data.Outbox, job => job.Contains("1x Produktetikett 50 x 30 1001 CU-ROHR-15"));
            app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe");
            Assert.Contains("entry txtTaskDesc: Aufgabe zu 1001 CU-ROHR-15", app.Output);
            // TaskCommand joins table name and product ID with a semicolon, the same shape as
            // SupportCases;2 in SupportTests.
            Assert.Equal("Products;1", Last(app, "Tasks").S("TaskCommand"));
        }

        [Fact]
        public void StockTabShowsTheStockPerWarehouse()
        {
            using var app = new TestApp();
            OpenProduct(app, 0);
            app.Do("tab stock");
            Assert.Contains("list lstProductStock: 3 items", app.Output);
            Assert.Contains("[0] Hauptlager | 185,50 | m", app.Output);
            Assert.Contains("[2] Servicefahrzeug M-SV 101 | 12,50 | m", app.Output);
        }

        [Fact]
        public void StockPickedInAProductionPositionIsTheSourceOfItsBooking()
        {
            using var app = new TestApp();
            app.License("AddPPS");
            // The stock picker is reached through position 1 of production order 0, which needs
            // only AddPPS.
            app.Do("menu", "tap Produktion", "select lstPPSOrders 0", "select lstPPSOrderPos 1", "tap cmdInfo");
            Assert.Contains("[0] Hauptlager | 6 | Stk", app.Output);
            // Picking stock row 0 and going back makes that warehouse the source; confirming with
            // a user books the movement checked below.
            app.Do("select lstProductStock 0", "back", "tap cmdConfirm", "tap Demo Benutzer");
            var movement = Last(app, "ProductStockSessionPos");
            Assert.Equal("GEH-400", movement.S("MatchCode"));
            Assert.Equal(1, movement.I("SourceWarehouseID"));
        }

        [Fact]
        public void PlanningShowsTheSumsAndARowOpensItsOrder()
        {
            using var app = new TestApp();
            OpenProduct(app, 10, "AddPPS");
            app.Do("tab dispo");
            Assert.Contains("[0] 7 | 0 | 6 | Stk", app.Output);
            app.Do("tab production");
            Assert.Contains("list lstProductPlanningDetails: 2 items", app.Output);
            Assert.Contains("| FA-00003 | 2 | Stk", app.Output);
            // A planning detail row opens the production order behind it.
            app.Do("select lstProductPlanningDetails 0");
            Assert.Contains("== PPSOrderPage", app.Output);
            Assert.Contains("[1] Gehäuse Stahlblech 400 x 300", app.Output);
        }

        [Fact]
        public void PickedChargesGoBackToTheStockPosition()
        {
            using var app = new TestApp();
            Book(app, 6, "Lagerabgang");
            app.Do("tap cmdVariants");
            Assert.Contains("list lstCharges: 3 items", app.Output);
            // Two picked charges give quantity 2 back on the stock position.
            app.Do("select lstCharges 0", "select lstCharges 1", "tap cmdConfirm");
            Assert.Contains("== Tagesbuchung (StockSessionPage)", app.Output);
            Assert.Contains("entry txtQuantity: 2", app.Output);
            app.Do("tap cmdSavePos");
            // SelectedVariants is written on cmdSavePos and holds one semicolon-separated entry
            // per picked item, here two.
            Assert.Equal("0##0##0##1##1;0##0##0##2##1", Last(app, "StockSessionPos").S("SelectedVariants"));
        }

        [Fact]
        public void ALoneChargeComesCheckedAndStaysCheckedWhenThePageIsBack()
        {
            using var app = new TestApp();
            // Row 11 is not in the list above OpenProduct; this test relies on it having exactly
            // one charge.
            Book(app, 11, "Lagerabgang");
            // Opening the new-charge page and leaving it with back must not drop the automatic
            // check of the lone charge.
            app.Do("tap cmdVariants", "tap cmdEditCharge", "tap Neue Charge", "back");
            Assert.Contains("[0] [x] | FA-00004-1", app.Output);
            app.Do("tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 1", app.Output);
        }

        [Fact]
        public void ChargesTheServerMarkedComeCheckedAndCounted()
        {
            using var app = new TestApp();
            // Marking charges 1 and 3 on the server before booking makes them arrive checked, so
            // confirming without picking yields 2.
            app.Server.Data["ProductCharges"].Find(1).Set("IsChecked", true);
            app.Server.Data["ProductCharges"].Find(3).Set("IsChecked", true);
            Book(app, 6, "Lagerabgang");
            app.Do("tap cmdVariants", "tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 2", app.Output);
        }

        [Fact]
        public void ChargeIsCreatedAndEdited()
        {
            using var app = new TestApp();
            Book(app, 6, "Lagerzugang");
            var charges = app.Server.Data["ProductCharges"].Rows.Count;
            // Saving without a charge number must warn and write nothing, which the unchanged
            // count confirms.
            app.Do("tap cmdVariants", "tap cmdEditCharge", "tap Neue Charge", "tap cmdSave");
            Assert.Contains("Bitte geben Sie eine Chargennummer ein.", app.Output);
            Assert.Equal(charges, app.Server.Data["ProductCharges"].Rows.Count);
            app.Do("tap OK", "type txtChargeNumber CH-2025-001", "type txtChargeName Lieferung Januar", "pick txtExpirationDate 2030-01-31", "tap cmdSave");
            Assert.Contains("[5] [ ] | CH-2025-001 | Lieferung Januar | 0 | Rolle", app.Output);
            var charge = Last(app, "ProductCharges");
            Assert.Equal(7, charge.I("ProductID"));
            Assert.StartsWith("2030-01-31", charge.S("ExpirationDate"));

            app.Do("select lstCharges 5", "tap cmdEditCharge", "tap Charge bearbeiten");
            Assert.Contains("== Lieferung Januar (ProductChargePage)", app.Output);
            app.Do("type txtChargeName Lieferung Januar (Rest)", "tap cmdSave");
            Assert.Contains("CH-2025-001 | Lieferung Januar (Rest)", app.Output);
            // charge was fetched before the edit; its new name and a count of only one more row
            // show the edit changed that row in place.
            Assert.Equal("Lieferung Januar (Rest)", charge.S("ChargeName"));
            Assert.Equal(charges + 1, app.Server.Data["ProductCharges"].Rows.Count);
        }

        [Fact]
        public void PickedSerialNumbersGoBackAndComeCheckedAgain()
        {
            using var app = new TestApp();
            Book(app, 4, "Lagerabgang");
            app.Do("tap cmdVariants", "select lstProductSerialNumbers 0", "select lstProductSerialNumbers 2", "tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 2", app.Output);
            // Reopening the picker must show exactly the earlier picks checked, without an error.
            app.Do("tap cmdVariants");
            Assert.Contains("[0] [x] | UWP2560-0101", app.Output);
            Assert.Contains("[1] [ ] | UWP2560-0102", app.Output);
            Assert.Contains("[2] [x] | UWP2560-0103", app.Output);
            Assert.DoesNotContain("Fehler", app.Output);
            // Picking row 1 raises the quantity to 3, and the saved position holds three entries,
            // one per serial number.
            app.Do("select lstProductSerialNumbers 1", "tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 3", app.Output);
            app.Do("tap cmdSavePos");
            Assert.Equal("0##1##1##0##1;0##3##1##0##1;0##2##1##0##1", Last(app, "StockSessionPos").S("SelectedVariants"));
        }

        [Fact]
        public void CreatedSerialNumbersComeBackChecked()
        {
            using var app = new TestApp();
            Book(app, 4, "Lagerzugang");
            app.Do("tap cmdVariants", "tap cmdEditSerial", "tap Neue Seriennummer", "tap cmdSave");
            Assert.Contains("Bitte geben Sie eine Seriennummer ein.", app.Output);
            app.Do("tap OK", "type txtSerialNumber UWP2560-0200", "tap cmdSave");
            // After the empty-number warning the form is filled and saved, and the new number
            // comes back checked at index 8.
            Assert.Contains("[8] [x] | UWP2560-0200", app.Output);

            // cmdSaveMultiple with count 3 creates numbers counting on from the typed one, 0300 to
            // 0302 at indices 9 to 11, all checked.
            app.Do("tap cmdEditSerial", "tap Neue Seriennummer", "type txtSerialNumber UWP2560-0300", "tap cmdSaveMultiple", "type InfoViewEntry 3", "tap OK");
            Assert.Contains("[9] [x] | UWP2560-0300", app.Output);
            Assert.Contains("[11] [x] | UWP2560-0302", app.Output);
            var created = app.Server.Data["ProductSerialNumbers"].Rows.Where(r => r.S("SerialNumber").StartsWith("UWP2560-030")).ToList();
            Assert.Equal(3, created.Count);
            // The three created rows share one IdentGroup, which Distinct reduces to a single
            // value.
            Assert.Single(created.Select(r => r.I("IdentGroup")).Distinct());
            app.Do("tap cmdConfirm");
            Assert.Contains("entry txtQuantity: 3", app.Output);
        }

        [Fact]
        public void PickedVariantsGoBackToTheStockPosition()
        {
            using var app = new TestApp();
            Book(app, 8, "Lagerabgang");
            app.Do("tap cmdVariants");
            Assert.Contains("[0] [ ] | Größe M", app.Output);
            app.Do("select lstProductVariants 0", "select lstProductVariants 2", "tap cmdConfirm", "tap cmdSavePos");
            Assert.Contains("== Tagesbuchung (StockSessionPage)", app.Output);
            // Two picked variants become two semicolon-separated entries on the saved position.
            Assert.Equal("1##0##0##0##40;3##0##0##0##25", Last(app, "StockSessionPos").S("SelectedVariants"));
        }

        [Fact]
        public void StockMovementsOfAProductionPosition()
        {
            using var app = new TestApp();
            app.License("AddPPS");
            app.Do("menu", "tap Produktion", "select lstPPSOrders 0", "select lstPPSOrderPos 1", "tap cmdInfo", "tab material");
            Assert.Contains("list lstProducts: 1 items", app.Output);
            // The material tab of a production position lists its stock movements, here one with
            // its warehouse.
            Assert.Contains("[0] 5101 | GEH-400 | 3 | Stk | Produktionslager Halle 2", app.Output);
        }

        [Fact]
        public void PickedWarehouseBecomesTheSourceOfTheStockPosition()
        {
            using var app = new TestApp();
            Book(app, 0, "Lagerabgang");
            app.Do("tap cmdSelectSource");
            Assert.Contains("list lstWarehouses: 3 items", app.Output);
            // Picking warehouse row 1 fills the source entry, and saving stores it as
            // SourceWarehouseID 2.
            app.Do("select lstWarehouses 1");
            Assert.Contains("entry txtSourceWarehouse: Außenlager Nord", app.Output);
            app.Do("tap cmdSavePos");
            Assert.Equal(2, Last(app, "StockSessionPos").I("SourceWarehouseID"));
        }
    }
}
