/*
 * Drives the purchase-order screens of the FastPurch module through scripted UI commands. It
 * checks the page text, the server's rows, the Outbox of print and label jobs, and the stored list
 * filters. OpenOrder licenses the modules before it opens the menu, so the license is in place
 * when the purchase entry is tapped. List index and stored id differ: index 0 is order 1, index 1
 * is order 2 and index 2 is order 3.
 */
using System.Collections.Generic;
using System.Linq;
using ErpServer;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Purchase orders, licensed by the add-in module FastPurch.
    /// </summary>
    public class PurchaseTests
    {
        /// <summary>
        /// Grants the modules and opens the order in the given row of the menu's purchase list
        /// (0 BE-00001 processed, 1 BE-00002, 2 WE-00003).
        /// </summary>
        private static string OpenOrder(TestApp app, int row, string modules = "FastPurch")
        {
            app.License(modules);
            // Returns the output of this command sequence, which is the order page as shown once
            // it opens.
            return app.Do("menu", "tap Einkauf", "select lstPurchaseOrders " + row);
        }

        /// <summary>
        /// Reads one field of a PurchaseOrders row as text, so states and types are compared as
        /// strings such as "1" or "12".
        /// </summary>
        private static string Order(TestApp app, int id, string field) => app.Server.Data["PurchaseOrders"].Find(id).S(field);

        [Fact]
        public void MenuAndAddressTabListTheOrders()
        {
            using var app = new TestApp();
            app.License("FastPurch");
            var output = app.Do("menu", "tap Einkauf");
            Assert.Contains("list lstPurchaseOrders: 5 items", output);
            Assert.Contains("BE-00002 | WOLF-IND", output);

            // The supplier's address page lists only its orders.
            output = app.Do("menu", "tap Adressen", "select lstAddresses 4", "tab PurchaseOrdersPage");
            Assert.Contains("list lstPurchaseOrders: 2 items", output);
            Assert.Contains("BE-00001 | BECKER-MW", output);
            Assert.Contains("AF-00005 | BECKER-MW", output);
        }

        [Fact]
        public void AnOrderOpensWithItsPositions()
        {
            using var app = new TestApp();
            var output = OpenOrder(app, 1);
            Assert.Contains("== BE-00002 (PurchaseOrderPage)", output);
            Assert.Contains("list lstPurchaseOrderPos: 3 items", output);
            // Columns read position, product number, quantity, unit, unit price, line total and
            // name, and 500 × 2,04 = 1.020,00.
            Assert.Contains("2 | 1002 | 500 | Stk | 2,04 | 1.020,00 | Pressfitting Bogen 90° 15 mm", output);
        }

        [Fact]
        public void ChangedQuantityIsBookedAndTheOrderReloads()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            // Two steps down and one step up take 500 to 499.
            var output = app.Do("select lstPurchaseOrderPos 1", "tap cmdDecQuantity", "tap cmdDecQuantity", "tap cmdIncQuantity");
            Assert.Contains("entry txtQuantity: 499", output);
            output = app.Do("tap cmdConfirm");
            // The line total is recomputed as 499 × 2,04 = 1.017,96, and the order total drops by
            // the same 2,04 to 1.916,76.
            Assert.Contains("2 | 1002 | 499 | Stk | 2,04 | 1.017,96", output);
            Assert.Contains("label: 1.916,76", output);
            var pos = app.Server.Data["PurchaseOrderPos"].Find(4);
            Assert.Equal(499m, pos.D("Quantity"));
            // Confirming stores the quantity and also marks the position completed.
            Assert.True(pos.B("PosCompleted"));
        }

        [Fact]
        public void DeletingAPositionAsksFirst()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            // Index 2 is row 5, with product 6001. Delete asks the question before anything is
            // removed.
            app.Do("select lstPurchaseOrderPos 2", "tap cmdDelete");
            Assert.Contains("Möchten Sie diese Position wirklich löschen?", app.Output);
            var output = app.Do("tap Löschen");
            Assert.Contains("list lstPurchaseOrderPos: 2 items", output);
            Assert.DoesNotContain("6001", output);
            Assert.Null(app.Server.Data["PurchaseOrderPos"].Find(5));
        }

        [Fact]
        public void ProcessingBooksTheOrderAndOpensItsCommissioningOrder()
        {
            using var app = new TestApp();
            // Dispo is licensed as well, and the test expects a commissioning order after booking.
            OpenOrder(app, 2, "FastPurch;Dispo");
            Assert.Contains("Möchten Sie den Beleg jetzt buchen?", app.Do("toolbar Optionen", "tap Buchen"));
            app.Do("tap Ja");
            Assert.Contains("Zu diesem Beleg gibt es einen Kommissionierauftrag. Möchten Sie ihn öffnen?", app.Output);
            Assert.Equal("1", Order(app, 3, "OrderState"));
            // Booking sets OrderState "1" and links a commissioning order whose reference number
            // is the order's own number, WE-00003.
            var commissioning = app.Server.Data["CommissioningOrders"].Find(int.Parse(Order(app, 3, "CommissioningOrderID")));
            Assert.Equal("WE-00003", commissioning.S("ReferenceOrderNumber"));

            // The second Ja answers the open question and shows the commissioning order's page.
            Assert.Contains("Wareneingang Einkauf (CommissioningOrderPage)", app.Do("tap Ja"));
        }

        [Fact]
        public void TransformCreatesTheNewOrderAndShowsIt()
        {
            using var app = new TestApp();
            OpenOrder(app, 0);
            // Transforming into Wareneingang creates order 6 with a new number, stores it with
            // OrderType 12 and copies both positions of BE-00001.
            var output = app.Do("toolbar Optionen", "tap Umwandeln", "pick PurchaseOrderTypes Wareneingang", "tap OK");
            Assert.Contains("== WE-00006 (PurchaseOrderPage)", output);
            Assert.Contains("list lstPurchaseOrderPos: 2 items", output);
            Assert.Equal("12", Order(app, 6, "OrderType"));
            Assert.Equal(2, app.Server.Data["PurchaseOrderPos"].Where("OrderID", 6).Count());
        }

        [Fact]
        public void DetailsSaveTheSuppliersReferences()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            var output = app.Do("toolbar Optionen", "tap Details");
            Assert.Contains("== BE-00002 - WOLF-IND (PurchaseOrderDetails)", output);
            // The reference number is saved when Enter is pressed, and the supplier date when it
            // is picked.
            app.Do("type txtReferenceOrderNumber AB-77", "enter txtReferenceOrderNumber", "pick cboSupplierDate 2026-12-24");
            Assert.Equal("AB-77", Order(app, 2, "ReferenceOrderNumber"));
            Assert.StartsWith("2026-12-24", Order(app, 2, "SupplierDate"));
        }

        [Fact]
        public void DownloadShowsTheFileAndPrintSendsTheJob()
        {
            using var app = new TestApp();
            OpenOrder(app, 0);
            // Download asks first. The output then names a file built from the document title and
            // the order number.
            var output = app.Do("toolbar Optionen", "tap Herunterladen", "tap OK");
            Assert.Matches(@"file .*Bestellung BE-00001\.pdf", output);
            // The first OK dismisses the download message. Printing then puts a print job for the
            // same document into the server's Outbox.
            app.Do("tap OK", "toolbar Optionen", "tap Drucken", "tap OK");
            Assert.Contains(app.Server.Data.Outbox, job => job.StartsWith("print ") && job.Contains("Bestellung BE-00001"));
        }

        [Fact]
        public void DocumentsLabelTaskAndPhotoOfAnOrder()
        {
            using var app = new TestApp();
            // Label is licensed alongside FastPurch, so label printing is offered.
            OpenOrder(app, 1, "FastPurch;Label");
            Assert.Contains("(EntityDocuments)", app.Do("toolbar Optionen", "tap Dokumente"));
            app.Do("back", "toolbar Optionen", "tap Etikett drucken", "tap OK");
            Assert.Contains(app.Server.Data.Outbox, job => job.StartsWith("label ") && job.Contains("BE-00002"));
            Assert.Contains("(TaskBaseData)", app.Do("tap OK", "toolbar Optionen", "tap Neue Aufgabe"));
            Assert.Contains(app.Server.Data["Tasks"].Rows, t => t.S("TaskCommand") == "PurchaseOrders;2");
            // The photo is stored under a name that starts with the table and the id and ends in
            // .jpg.
            Assert.Matches(@"Das Foto wurde unter .*PurchaseOrders_2_.*\.jpg gespeichert", app.Do("back", "tap cmdPhoto"));
        }

        [Fact]
        public void LeavingTheOrderReleasesItsLockOnce()
        {
            using var app = new TestApp();
            var requests = new List<string>();
            // Every request line is recorded, so the test can count the ReleaseLocks calls.
            app.Server.RequestLogged += requests.Add;
            OpenOrder(app, 1);
            // Confirming a position locks the order for the current user.
            app.Do("select lstPurchaseOrderPos 0", "tap cmdConfirm");
            Assert.Equal("demouser", Order(app, 2, "LockedBy"));
            Assert.Contains("== Einkauf (PurchaseOrdersPage)", app.Do("back"));
            Assert.Equal("", Order(app, 2, "LockedBy"));
            // Going back clears LockedBy to an empty string, and the recorded requests hold
            // exactly one ReleaseLocks call.
            Assert.Single(requests, r => r.Contains("ReleaseLocks"));
        }

        [Fact]
        public void TheOpenPositionsFilterHidesConfirmedPositions()
        {
            using var app = new TestApp();
            OpenOrder(app, 1);
            // Position 0 is confirmed first, so the OpenPositions filter hides it and two
            // positions remain.
            app.Do("select lstPurchaseOrderPos 0", "tap cmdConfirm", "tap cmdListViewFilter");
            var output = app.Do("tap Offene Positionen");
            Assert.Contains("list lstPurchaseOrderPos: 2 items", output);
            Assert.DoesNotContain("Kupferrohr", output);
            // The chosen filter is stored under a key of user and table.
            Assert.Equal("OpenPositions", app.Server.Data.Filters[("demouser", "PurchaseOrderPos")]);
        }

        [Fact]
        public void TransformWithoutAChosenTypeAsksForOne()
        {
            using var app = new TestApp();
            OpenOrder(app, 0);
            // OK with no order type picked shows the message, and no order is added, so the table
            // stays at five.
            var output = app.Do("toolbar Optionen", "tap Umwandeln", "tap OK");
            Assert.Contains("label: Bitte wählen Sie eine Belegart aus.", output);
            Assert.Equal(5, app.Server.Data["PurchaseOrders"].Rows.Count);
        }
    }
}
