/*
 * Checks the app's device functions through the test host: photos, photo sync, scanning,
 * geolocation filtering, signatures and opening files. Photos taken in the app are written as jpg
 * files to an ESB folder under the host Pictures folder. Synchronising uploads them to the
 * server's EntityDocuments table and deletes them locally, so the Photos helper re-reads the
 * folder on each call. Signatures are saved twice, as a PNG image and as an XML file holding the
 * drawn path, and reopening the signature page redraws them onto a canvas.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xunit;

namespace elleDor.Tests
{
    /// <summary>
    /// Camera, photo sync, scanner, position, signature and file viewer.
    /// </summary>
    public class DeviceFunctionTests
    {
        /// <summary>
        /// Photos are written to the ESB subfolder of the host Pictures folder.
        /// </summary>
        private static string PhotoFolder => Path.Combine(HostFolders.Pictures, "ESB");

        /// <summary>
        /// Returns an empty array while the folder does not exist yet, so Assert.Single and
        /// Assert.Empty work before the first photo.
        /// </summary>
        private static string[] Photos() => Directory.Exists(PhotoFolder) ? Directory.GetFiles(PhotoFolder, "*.jpg") : new string[0];

        [Fact]
        public void PhotoOfAnAddressIsStoredUnderTheNamePhotoManagerGives()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Adressen", "select lstAddresses 0", "toolbar Foto");
            // Assert.Single checks there is exactly one photo and also returns it.
            var photo = Assert.Single(Photos());
            // The name is the entity and id, three underscores, today's date as ddMMyyyy and six
            // more digits.
            Assert.Matches("^Addresses_1___" + DateTime.Now.ToString("ddMMyyyy") + @"\d{6}\.jpg$", Path.GetFileName(photo));
            // Decoding succeeds only if the file is a readable image.
            Assert.NotNull(SKBitmap.Decode(photo));
        }

        [Fact]
        public void SyncUploadsTheStoredPhotosAndRemovesThem()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Adressen", "select lstAddresses 0", "toolbar Foto", "back");
            var photo = Assert.Single(Photos());
            // The bytes are read first, because the sync deletes the file.
            var bytes = File.ReadAllBytes(photo);
            app.Do("toolbar Synchronisieren");
            Assert.Contains("Die Fotos wurden erfolgreich synchronisiert.", app.Output);
            Assert.Empty(Photos());
            // The last row is the upload just made.
            var document = app.Server.Data["EntityDocuments"].Rows.Last();
            Assert.Equal(Path.GetFileName(photo), (string)document.Element("DocumentPath"));
            Assert.Equal("Addresses", (string)document.Element("EntityName"));
            Assert.Equal("1", (string)document.Element("ReferenceID"));
            // DocData holds the photo as Base64, so matching the original bytes proves the content
            // arrived unchanged.
            Assert.Equal(Convert.ToBase64String(bytes), (string)document.Element("DocData"));
        }

        [Fact]
        public void SyncWithoutPhotosAndAScanWithoutMatchEndQuietly()
        {
            using var app = new TestApp();
            // Counting first keeps the test valid whatever documents the seed data already holds.
            var documents = app.Server.Data["EntityDocuments"].Rows.Count();
            app.Do("menu", "tap Adressen", "toolbar Synchronisieren");
            Assert.Contains("Es sind keine Fotos zum Synchronisieren vorhanden.", app.Output);
            Assert.Equal(documents, app.Server.Data["EntityDocuments"].Rows.Count());
            // A code with no match falls back to a text search on the address list, which comes up
            // empty.
            app.Do("toolbar Barcode", "scan 4711");
            Assert.Contains("== Adressen (AddressesPage)", app.Output);
            Assert.Contains("entry txtSearch: 4711", app.Output);
            Assert.Contains("list lstAddresses: 0 items", app.Output);
        }

        [Fact]
        public void AScannedCodeWithOneMatchOpensItsRecord()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Artikel", "toolbar Barcode");
            // The scanner is opened first, and only then is the code fed in.
            Assert.Contains("scanner open", app.Output);
            app.Do("scan 4006380020014");
            Assert.Contains("(ProductBaseData)", app.Output);
            Assert.Contains("label: PF-BOGEN-15", app.Output);
        }

        [Fact]
        public void RequestsCarryTheDevicePositionAndNoneWithoutAFix()
        {
            using var app = new TestApp();
            app.License("Support");
            // The radius filter uses the device position and finds one support case within 10 km.
            app.Do("menu", "tap Service", "tap cmdListViewFilter", "tap Umkreis 10 km");
            Assert.Contains("list lstSupportCases: 1 items", app.Output);
            Assert.Contains("SC-00007", app.Output);
            // Without a position fix the same filter returns no cases at all, rather than all of
            // them.
            Plugin.Geolocator.CrossGeolocator.Position = null;
            app.Do("tap cmdListViewFilter", "tap Umkreis 10 km");
            Assert.Contains("list lstSupportCases: 0 items", app.Output);
        }

        [Fact]
        public void ASignatureIsDrawnSavedAndShownAgain()
        {
            using var app = new TestApp();
            app.License("FastSale");
            // The name typed into the entry becomes the title of the signature page.
            app.Do("menu", "tap Verkauf", "select lstSalesOrders 0", "toolbar Optionen", "tap Unterschrift", "type InfoViewEntry Max Muster", "tap OK");
            Assert.Contains("== Max Muster (SignaturePage)", app.Output);
            // Three points draw two line segments, and saving returns to the sales order.
            app.Do("draw 10,10 100,50 200,80", "toolbar Speichern");
            Assert.Contains("(SalesOrderPage)", app.Output);
            var folder = Path.Combine(HostFolders.Pictures, "Signatures");
            using (var png = SKBitmap.Decode(Path.Combine(folder, "Signature_SalesOrders_1.png")))
                Assert.Equal((210, 90), (png.Width, png.Height));
            // The XML keeps the stroke as SVG path commands: M moves to the first point, and each
            // L draws a line to the next.
            Assert.Contains("<SVGPath>M10 10L100 50L200 80</SVGPath>", File.ReadAllText(Path.Combine(folder, "Signature_SalesOrders_1.xml")));

            app.Do("toolbar Optionen", "tap Unterschrift", "tap OK");
            // Reopening the signature redraws it. Single requires exactly one canvas among the
            // elements of the visible pages.
            var canvas = app.Host.VisiblePages().SelectMany(p => PageText.Elements(p)).OfType<SKCanvasView>().Single();
            using var drawn = SKBitmap.FromImage(canvas.LastSnapshot);
            // The pixel at 100,50 lies on the stroke and is drawn. The pixel at 100,150 lies
            // outside it and stays transparent.
            Assert.NotEqual(0, drawn.GetPixel(100, 50).Alpha);
            Assert.Equal(0, drawn.GetPixel(100, 150).Alpha);
        }

        [Fact]
        public void ADocumentOpensThroughTheFileViewer()
        {
            using var app = new TestApp();
            app.Do("menu", "tap Adressen", "type txtSearch K10011", "enter txtSearch", "tap cmdDocuments", "select lstDocuments 0");
            // Multiline lets ^ and $ match the single "file ..." output line. Trim removes a
            // trailing carriage return, because $ matches only before the line feed.
            var path = Regex.Match(app.Output, "^file (.*)$", RegexOptions.Multiline).Groups[1].Value.Trim();
            Assert.Equal("Anfahrt Stadtwerke.txt", Path.GetFileName(path));
            Assert.StartsWith("Zufahrt über Bayerstraße", File.ReadAllText(path));
        }
    }
}
