/*
 * Drives the address screens end to end through a fresh TestApp per test, which each test
 * disposes. app.Do takes text commands such as menu, tap, select, type, enter, scroll, toolbar and
 * answer, and returns what its steps printed; the asserts read that text or app.Output. Results
 * are checked both on screen and in the server's tables under app.Server.Data, reached by row ID
 * with Find. License switches modules on, and the address is then opened again to see the effect.
 * In the unfiltered list, row n is the address with ID n+1: row 10 is ID 11.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using elleDor.UX.Tools.Addresses;
using ErpServer;
using Xamarin.Forms;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Addresses, their contacts, documents and memos.
    /// </summary>
    public class AddressTests
    {
        /// <summary>
        /// Opens the address in the given row of the unfiltered list.
        /// </summary>
        private static string OpenAddress(TestApp app, int row)
        {
            // Goes through the menu each time, so a later call also shows data changed on the
            // server in the meantime, as in the western longitude case.
            return app.Do("menu", "tap Adressen", "select lstAddresses " + row);
        }

        [Fact]
        public void FindAddressesBySearchPagingSortAndFilter()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Adressen");
            // The list first holds 50 rows, and the scroll loads the rest: 64 in all, the last at
            // index 63.
            Assert.Contains("list lstAddresses: 50 items", app.Output);
            app.Do("scroll lstAddresses");
            Assert.Contains("list lstAddresses: 64 items", app.Output);
            Assert.Contains("[63] K10064 | BOEHM-SANI", app.Output);

            // Hamburg matches six addresses. Sorting by Matchcode then puts K10038 first instead
            // of K10002, and the server must hold exactly one sort setting, MatchCode.
            app.Do("type txtSearch Hamburg", "enter txtSearch");
            Assert.Contains("list lstAddresses: 6 items", app.Output);
            Assert.Contains("[0] K10002 | SCHNEIDER-BAU", app.Output);
            app.Do("tap cmdListViewSort", "tap Matchcode");
            Assert.Contains("[0] K10038 | KAISER-ELEK", app.Output);
            Assert.Equal("MatchCode", app.Server.Data.Sorts.Values.Single());

            // The Kunden filter works on top of the search: five of the six rows stay, and L70026
            // must be gone.
            app.Do("tap cmdListViewFilter", "tap Kunden");
            Assert.Contains("list lstAddresses: 5 items", app.Output);
            Assert.DoesNotContain("L70026", app.Output);
        }

        [Fact]
        public void ASingleHitOpensTheAddressAndNoHitLeavesTheListEmpty()
        {
            using var app = new TestApp();
            // A search with no hit leaves an empty list rather than opening anything.
            app.Do("menu", "tap Adressen", "type txtSearch xyzzy", "enter txtSearch");
            Assert.Contains("list lstAddresses: 0 items", app.Output);

            // With exactly one hit, the search button skips the list and opens that address's base
            // data page.
            app.Do("type txtSearch KELLER-ANLA", "tap cmdListViewSearch");
            Assert.Contains("(AddressBaseDataPage)", app.Output);
            Assert.Contains("label: K10050", app.Output);
        }

        [Fact]
        public void OpeningAnAddressShowsItsDataContactsAndTheLicensedTabs()
        {
            using var app = new TestApp();
            OpenAddress(app, 0);
            Assert.Contains("label: Müller Haustechnik GmbH Heizung - Sanitär - Klima", app.Output);
            Assert.Contains("label: 089 3821940", app.Output);
            Assert.Contains("[0] K10001-01 | Herr Herr BRANDL | Technik | stefan.brandl@mueller.example.de | 089 3821941 0160 9004711", app.Output);
            Assert.Contains("[1] K10001-02 | Frau Frau SEIDL", app.Output);
            // Without a license the address page has a single tab.
            Assert.Single(app.Host.VisiblePages().OfType<AddressPage>().Single().Children);

            // After License the address is opened again. Its tabs must then follow in this order,
            // one more per module.
            app.License("Dispo;Support;FastSale;FastPurch");
            OpenAddress(app, 0);
            var tabs = app.Host.VisiblePages().OfType<AddressPage>().Single().Children.Select(p => p.GetType().Name);
            Assert.Equal(new[] { "AddressBaseDataPage", "DevicesPage", "SupportCasesPage", "SalesOrdersPage", "PurchaseOrdersPage" }, tabs);
        }

        [Fact]
        public void CallOffersTheNumbersOfTheAddressOrTheChosenContact()
        {
            using var app = new TestApp();
            OpenAddress(app, 0);
            // With no contact chosen, the dialog names the address and offers all its numbers,
            // mobile included. Tapping one launches a tel: URI with the number as shown, spaces
            // kept.
            app.Do("tap cmdPhoneCall");
            Assert.Contains("label: Adresse: MUELLER-HT", app.Output);
            Assert.Contains("button: 0171 5500731", app.Output);
            Assert.Contains("launch tel:089 3821940", app.Do("tap 089 3821940"));

            // Choosing contact 1 switches the dialog to that contact, and the address's own
            // numbers must no longer be offered.
            app.Do("select lstContacts 1", "tap cmdPhoneCall");
            Assert.Contains("label: Ansprechpartner: SEIDL", app.Output);
            Assert.DoesNotContain("button: 089 3821940", app.Output);
            Assert.Contains("launch tel:0160 9009422", app.Do("tap 0160 9009422"));
        }

        [Fact]
        public void MailGoesToTheAddressOrTheChosenContactWithASubject()
        {
            using var app = new TestApp();
            OpenAddress(app, 0);
            // The subject is the address's number and match code, or, for a chosen contact, the
            // contact's number and name.
            Assert.Contains("launch mailto:info@mueller.example.de?subject=K10001: MUELLER-HT", app.Do("tap cmdMail"));
            app.Do("select lstContacts 0");
            Assert.Contains("launch mailto:stefan.brandl@mueller.example.de?subject=K10001-01: BRANDL", app.Do("tap cmdMail"));
        }

        [Fact]
        public void NavigateOpensTheMapAtTheAddressOnlyWhileNoContactIsChosen()
        {
            using var app = new TestApp();
            OpenAddress(app, 0);
            // The place prints with a dot separator and the label number - match code. Once a
            // contact is chosen, the navigate button is not shown at all.
            Assert.Contains("map 48.1632,11.5862 K10001 - MUELLER-HT", app.Do("tap cmdAddressLocation"));
            app.Do("select lstContacts 0");
            Assert.DoesNotContain("cmdAddressLocation", app.Output);

            // A western longitude keeps its sign.
            app.Server.Data["Addresses"].Find(1).SetElementValue("MapLng", "-11.5862");
            // Opening the address again reloads it from the server, so the changed MapLng of ID 1
            // reaches the page.
            OpenAddress(app, 0);
            Assert.Contains("map 48.1632,-11.5862 K10001 - MUELLER-HT", app.Do("tap cmdAddressLocation"));
        }

        [Fact]
        public void DocumentsOfTheAddressAndOfAContactListSearchAndOpen()
        {
            using var app = new TestApp();
            // Row 10 has two documents, and the search narrows them to the one matching Wartung.
            OpenAddress(app, 10);
            app.Do("tap cmdDocuments");
            Assert.Contains("list lstDocuments: 2 items", app.Output);
            Assert.Contains("[0] Anfahrtsskizze | Demo Benutzer", app.Output);
            app.Do("type txtSearch Wartung", "enter txtSearch");
            Assert.Contains("list lstDocuments: 1 items", app.Output);
            Assert.Contains("[0] Wartungsprotokoll | Sabine Schmidt", app.Output);

            // Selecting a document prints the path of a local file. That path is cut from the
            // text, and the file must hold the document's content.
            var path = Regex.Match(app.Do("select lstDocuments 0"), @"file (.*Wartungsprotokoll Halle 2\.txt)").Groups[1].Value;
            Assert.StartsWith("Wartung Waermepumpe Halle 2", File.ReadAllText(path));

            // A chosen contact lists only its own documents, here one.
            OpenAddress(app, 0);
            app.Do("select lstContacts 0", "tap cmdDocuments");
            Assert.Contains("list lstDocuments: 1 items", app.Output);
            Assert.Contains("[0] Visitenkarte", app.Output);
        }

        [Fact]
        public void AnAttachedFileIsStoredAndListedOnce()
        {
            using var app = new TestApp();
            // A real file is written so the file picker can open it when the test answers with its
            // path.
            var file = Path.Combine(Path.GetTempPath(), "elleDor-tests", "Aufmass.txt");
            File.WriteAllText(file, "Aufmaß Halle 2");
            OpenAddress(app, 10);
            // answer completes the open file pick with that path. The list then holds the two
            // earlier documents plus the new one.
            app.Do("tap cmdDocuments", "toolbar Hinzufügen", "answer " + file);
            Assert.Contains("list lstDocuments: 3 items", app.Output);
            // Each earlier document must still appear once after the upload.
            Assert.Single(Regex.Matches(app.Output, "Anfahrtsskizze"));
            Assert.Contains("[2] Aufmass | Demo Benutzer", app.Output);

            // The new row points at address ID 11 and keeps only the file name, while the list
            // shows the name without its extension.
            var doc = app.Server.Data["EntityDocuments"].Rows.Last();
            Assert.Equal(("Addresses", 11, "Aufmass.txt"), (doc.S("EntityName"), doc.I("ReferenceID"), doc.S("DocumentPath")));
        }

        [Fact]
        public void MemoOfTheAddressAndOfAContactIsStoredAndShownAfterReload()
        {
            using var app = new TestApp();
            OpenAddress(app, 1);
            app.Do("tap cmdMemo");
            // An empty memo shows as ().
            Assert.Contains("editor MemoEditor: ()", app.Output);
            app.Do("type MemoEditor Nur mit Termin.", "tap Speichern");
            Assert.Equal("Nur mit Termin.", app.Server.Data["Addresses"].Find(2).S("MemoText"));

            // Cancel leaves contact 4's stored memo as it was; only Speichern writes it.
            app.Do("select lstContacts 1", "tap cmdMemo", "type MemoEditor Verworfen", "tap Abbrechen");
            Assert.Equal("Bevorzugt Kontakt per E-Mail.", app.Server.Data["AddressContacts"].Find(4).S("MemoText"));
            app.Do("tap cmdMemo", "type MemoEditor Kontakt-Memo", "tap Speichern");
            Assert.Equal("Kontakt-Memo", app.Server.Data["AddressContacts"].Find(4).S("MemoText"));

            // Going back and searching again reload both memos from the server before they are
            // shown.
            app.Do("back", "tap cmdListViewSearch", "select lstAddresses 1", "tap cmdMemo");
            Assert.Contains("editor MemoEditor: Nur mit Termin.", app.Output);
            app.Do("tap Abbrechen", "select lstContacts 1", "tap cmdMemo");
            Assert.Contains("editor MemoEditor: Kontakt-Memo", app.Output);
        }

        [Fact]
        public void AReloadOfTheContactsForgetsTheChosenContact()
        {
            using var app = new TestApp();
            // The search has one hit and opens SW-ROSENHEIM. Contact 1 is chosen, then the pull
            // reloads the contacts. The memo shown is the address's own, so no contact is chosen
            // any more.
            app.Do("menu", "tap Adressen", "type txtSearch SW-ROSENHEIM", "enter txtSearch", "select lstContacts 1", "pull lstContacts", "tap cmdMemo");
            Assert.Contains("editor MemoEditor: Zufahrt über Tor 3.", app.Output);
            // Choosing contact 1 again brings back its own memo.
            app.Do("tap Abbrechen", "select lstContacts 1", "tap cmdMemo");
            Assert.Contains("editor MemoEditor: Bevorzugt Kontakt per E-Mail.", app.Output);
        }

        [Fact]
        public void PhotoIsTakenForTheAddress()
        {
            using var app = new TestApp();
            OpenAddress(app, 1);
            // The saved path is cut from the message. The file name starts with entity and ID,
            // Addresses_2_, and the camera stub has written the file at that path.
            var path = Regex.Match(app.Do("toolbar Foto"), @"unter (\S*) gespeichert").Groups[1].Value;
            Assert.StartsWith("Addresses_2_", Path.GetFileName(path));
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void LabelPrintIsOfferedOnlyWithTheLabelModule()
        {
            using var app = new TestApp();
            OpenAddress(app, 1);
            // Without the Label module the options offer no label print, though others such as a
            // new task are there.
            app.Do("toolbar Optionen");
            Assert.DoesNotContain("Etikett drucken", app.Output);
            Assert.Contains("button: Neue Aufgabe", app.Output);

            // With it, row 1 (K10002) can be printed. The 3 typed in InfoViewEntry becomes the 3x
            // count, and the single outbox entry ends with count, form, number and match code.
            app.License("Label");
            OpenAddress(app, 1);
            app.Do("toolbar Optionen", "tap Etikett drucken");
            Assert.Contains("picker AddressesLabelForms: Adressetikett 89 x 36", app.Output);
            app.Do("type InfoViewEntry 3", "tap OK");
            Assert.Contains("Der Druckauftrag wurde gesendet.", app.Output);
            Assert.EndsWith("3x Adressetikett 89 x 36 K10002 SCHNEIDER-BAU", app.Server.Data.Outbox.Single());
        }
    }
}
