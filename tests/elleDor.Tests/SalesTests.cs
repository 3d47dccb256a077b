/*
 * Drives the sales-order screens of the FastSale module through scripted UI commands. It checks
 * the page text, the SalesOrders rows and their positions, the Outbox jobs, documents and tasks.
 * OpenOrder licenses the modules before it opens the menu. A list index maps to an id one higher:
 * index 1 is order 2, index 3 is order 4 and index 5 is order 6. Besides the flows shared with
 * purchasing, it covers signatures, a lock held by another user, and a print blocked until the
 * order is booked.
 */
using System.Collections.Generic;
using System.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Sales orders, licensed by the add-in module FastSale.
    /// </summary>
    public class SalesTests
    {
        /// <summary>
        /// Grants the modules and opens the order in the given row of the menu's sales list
        /// (0 AN-00001, 1 AB-00002, 2 AB-00003 processed, 3 LS-00004, 5 AB-00006 held by another user).
        /// </summary>
        private static string OpenOrder(TestApp app, int row, string modules = "FastSale")
        {
            // The license must be granted before the menu is opened, or the sales entry is not
            // offered.
            app.License(modules);
            return app.Do("menu", "tap Verkauf", "select lstSalesOrders " + row);
        }

        /// <summary>
        /// Reads one field of a SalesOrders row as text, so numbers come back as stored strings
        /// such as "8119.2".
        /// </summary>
        private static string Order(TestApp app, int id, string field) => app.Server.Data["SalesOrders"].Find(id).S(field);

        [Fact]
        public void MenuAndAddressTabListTheOrders()
        {
            using var app = new TestApp();
            app.License("FastSale");
            var output = app.Do("menu", "tap Verkauf");
            Assert.Contains("list lstSalesOrders: 8 items", output);
            // Columns read number, match code, order sum, currency, order type and customer
            // number.
            Assert.Contains("AB-00002 | MUELLER-HT | 6.829,20 | EUR | Auftragsbestätigung | K10001", output);

            // The address page's sales tab shows only the orders of that address.
            output = app.Do("menu", "tap Adressen", "select lstAddresses 0", "tab SalesOrdersPage");
            Assert.Contains("list lstSalesOrders: 1 items", output);
            Assert.Contains("AB-00002 | MUELLER-HT", output);
        }

        [Fact]
        public void AnOrderOpensWithItsPositions()
        {
            using var app = new TestApp();
            var output = OpenOrder(app, 1);
            Assert.Contains("== AB-00002 (SalesOrderPage)", output);
            Assert.Contains("list lstSalesOrderPos: 3 items", output);
            // The line total is 5 × 1290 = 6450, and prices in this list show without decimals.
            Assert.Contains("5001 | 5 | Stk | 1290 | 6450 | Schaltschrank SK-100", output);
            // Before any position is selected, the confirm button is shown disabled.
            Assert.Contains("button cmdConfirm: Übernehmen (disabled)", output);
        }

        [Fact]
        public void ChangedQuantityIsBookedAndTheOrderReloads()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            // One step up takes quantity 5 to 6, which gives a line total of 6 × 1290 = 7740.
            var output = app.Do("select lstSalesOrderPos 0", "tap cmdIncQuantity", "tap cmdConfirm");
            Assert.Contains("E147 | 5001 | 6 | Stk | 1290 | 7740", output);
            // The order sum grows by one unit price: 6.829,20 + 1.290 = 8.119,20.
            Assert.Contains("label: 8.119,20", output);
            var pos = app.Server.Data["SalesOrderPos"].Find(4);
            Assert.Equal(6m, pos.D("Quantity"));
            Assert.True(pos.B("PosCompleted"));
            // The server stores the sum with a dot and no trailing zero.
            Assert.Equal("8119.2", Order(app, 2, "OrderSum"));
        }

        [Fact]
        public void DeletingAPositionAsksFirst()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            app.Do("select lstSalesOrderPos 1", "tap cmdDelete");
            Assert.Contains("Möchten Sie diese Position wirklich löschen?", app.Output);
            // Nein keeps row 5. The same delete is then repeated and confirmed with Löschen.
            app.Do("tap Nein");
            Assert.NotNull(app.Server.Data["SalesOrderPos"].Find(5));

            var output = app.Do("tap cmdDelete", "tap Löschen");
            Assert.Contains("list lstSalesOrderPos: 2 items", output);
            Assert.DoesNotContain("5103", output);
            // With no position selected after the deletion, cmdDelete reads Abbrechen and is
            // disabled.
            Assert.Contains("button cmdDelete: Abbrechen (disabled)", output);
            Assert.Null(app.Server.Data["SalesOrderPos"].Find(5));
        }

        [Fact]
        public void ProcessingBooksTheOrderAndOpensItsCommissioningOrder()
        {
            using var app = new TestApp();
            // Index 3 is order 4, a delivery note. Dispo is licensed as well, so booking leads on
            // to a commissioning order.
            OpenOrder(app, 3, "FastSale;Dispo");
            Assert.Contains("Möchten Sie den Beleg jetzt buchen?", app.Do("toolbar Optionen", "tap Buchen"));
            app.Do("tap Ja");
            Assert.Contains("Zu diesem Beleg gibt es einen Kommissionierauftrag. Möchten Sie ihn öffnen?", app.Output);
            Assert.Equal("1", Order(app, 4, "OrderState"));
            var commissioning = app.Server.Data["CommissioningOrders"].Find(int.Parse(Order(app, 4, "CommissioningOrderID")));
            Assert.Equal("LS-00004", commissioning.S("ReferenceOrderNumber"));

            Assert.Contains("(CommissioningOrderPage)", app.Do("tap Ja"));
        }

        [Fact]
        public void TransformCreatesTheNewOrderAndShowsIt()
        {
            using var app = new TestApp();
            OpenOrder(app, 2);
            var output = app.Do("toolbar Optionen", "tap Umwandeln");
            // For order 3 the picker offers three target types.
            Assert.Contains("picker SalesOrderTypes:  [Angebot; Lieferschein; Rechnung]", output);
            output = app.Do("pick SalesOrderTypes Lieferschein", "tap OK");
            // Choosing Lieferschein creates order 9 with OrderType "3" and copies all four
            // positions.
            Assert.Contains("== LS-00009 (SalesOrderPage)", output);
            Assert.Contains("list lstSalesOrderPos: 4 items", output);
            Assert.Equal("3", Order(app, 9, "OrderType"));
            Assert.Equal(4, app.Server.Data["SalesOrderPos"].Where("OrderID", 9).Count());
            // The source order 3 gets OrderCompleted "-1" once it is transformed.
            Assert.Equal("-1", Order(app, 3, "OrderCompleted"));
        }

        [Fact]
        public void DetailsSaveTheReferences()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            var output = app.Do("toolbar Optionen", "tap Details");
            Assert.Contains("== AB-00002 - MUELLER-HT (SalesOrderDetails)", output);
            // The reference sign is saved when Enter is pressed, and the reference date when it is
            // picked.
            app.Do("type txtReferenceSign Bestellung Meier", "enter txtReferenceSign", "pick cboReferenceDate 2026-11-30");
            Assert.Equal("Bestellung Meier", Order(app, 2, "ReferenceSign"));
            Assert.StartsWith("2026-11-30", Order(app, 2, "ReferenceDate"));
        }

        [Fact]
        public void TheCustomersSignatureIsSentWithProcessing()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            // The signature dialog asks for the signer's name, which becomes the SignaturePage
            // title.
            var output = app.Do("toolbar Optionen", "tap Unterschrift", "type InfoViewEntry Hans Müller", "tap OK");
            Assert.Contains("== Hans Müller (SignaturePage)", output);
            // Three points are drawn and saved before the order is booked. Booking then writes the
            // name into esbSignatureName and files the image as an entity document named after the
            // order number.
            app.Do("draw 10,10 50,50 90,20", "toolbar Speichern", "toolbar Optionen", "tap Buchen", "tap Ja");
            Assert.Equal("Hans Müller", Order(app, 2, "esbSignatureName"));
            Assert.Equal("1", Order(app, 2, "OrderState"));
            Assert.Contains(app.Server.Data["EntityDocuments"].Rows, d => d.S("DocumentPath") == "Unterschrift AB-00002.png" && d.S("EntityName") == "SalesOrders");
        }

        [Fact]
        public void DownloadShowsTheFileAndPrintSendsTheJob()
        {
            using var app = new TestApp();
            OpenOrder(app, 2);
            // Download asks first. The output then names a file built from the document title and
            // the order number.
            var output = app.Do("toolbar Optionen", "tap Herunterladen", "tap OK");
            Assert.Matches(@"file .*Auftragsbestätigung AB-00003\.pdf", output);
            // The first OK dismisses the download message. Printing then puts a print job for the
            // same document into the Outbox.
            app.Do("tap OK", "toolbar Optionen", "tap Drucken", "tap OK");
            Assert.Contains(app.Server.Data.Outbox, job => job.StartsWith("print ") && job.Contains("Auftragsbestätigung AB-00003"));
        }

        [Fact]
        public void DocumentsLabelTaskAndPhotoOfAnOrder()
        {
            using var app = new TestApp();
            // Label is licensed alongside FastSale, so label printing is offered.
            OpenOrder(app, 1, "FastSale;Label");
            Assert.Contains("(EntityDocuments)", app.Do("toolbar Optionen", "tap Dokumente"));
            app.Do("back", "toolbar Optionen", "tap Etikett drucken", "tap OK");
            Assert.Contains(app.Server.Data.Outbox, job => job.StartsWith("label ") && job.Contains("AB-00002"));
            Assert.Contains("(TaskBaseData)", app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe"));
            Assert.Contains(app.Server.Data["Tasks"].Rows, t => t.S("TaskCommand") == "SalesOrders;2");
            // The photo is stored under a name that starts with the table and the id and ends in
            // .jpg.
            Assert.Matches(@"Das Foto wurde unter .*SalesOrders_2_.*\.jpg gespeichert", app.Do("back", "tap cmdPhoto"));
        }

        [Fact]
        public void LeavingTheOrderReleasesItsLockOnce()
        {
            using var app = new TestApp();
            var requests = new List<string>();
            // Every request line is recorded, so the test can count the ReleaseLocks calls.
            app.Server.RequestLogged += requests.Add;
            OpenOrder(app, 1);
            app.Do("select lstSalesOrderPos 0", "tap cmdConfirm");
            Assert.Equal("demouser", Order(app, 2, "LockedBy"));
            Assert.Contains("== Verkauf (SalesOrdersPage)", app.Do("back"));
            // Going back clears LockedBy to an empty string, and the recorded requests hold
            // exactly one ReleaseLocks call.
            Assert.Equal("", Order(app, 2, "LockedBy"));
            Assert.Single(requests, r => r.Contains("ReleaseLocks"));
        }

        [Fact]
        public void AnOrderAnotherUserEditsOpensReadOnly()
        {
            using var app = new TestApp();
            var output = OpenOrder(app, 5);
            // Index 5 is locked by another user, so a message names that user and the order opens
            // read-only.
            Assert.Contains("label: Beleg wird von Markus Müller bearbeitet.", output);
            output = app.Do("tap OK", "select lstSalesOrderPos 0");
            // Even with a position selected, the confirm button stays disabled on a read-only
            // order.
            Assert.Contains("button cmdConfirm: Übernehmen (disabled)", output);
            app.Do("back");
            // Leaving the order keeps the other user's lock, so LockedBy still holds their login.
            Assert.Equal("mmueller", Order(app, 6, "LockedBy"));
        }

        [Fact]
        public void PrintingAnUnprocessedOrderAsksToProcessItFirst()
        {
            using var app = new TestApp();
            OpenOrder(app, 0);
            // Printing an order that has not been booked shows a message and sends nothing to the
            // Outbox.
            var output = app.Do("toolbar Optionen", "tap Drucken");
            Assert.Contains("label: Bitte buchen Sie den Beleg zuerst.", output);
            Assert.Empty(app.Server.Data.Outbox);
        }
    }
}
