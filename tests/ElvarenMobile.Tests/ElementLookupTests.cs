/*
 * Checks finding an element by its code: a QR image made in the test goes to the scanner view
 * through the host's scan command, or a code is typed, and the screen that follows is asserted. Qr
 * writes the image, Scan opens the scanner and feeds it, and Device reads what the app handed to
 * the phone, such as a file, a link, a mail recipient, a number to dial or a map position. The
 * data-rows test also compares the opened file with the bytes the server serves.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageWriteSharp;
using Xunit;
using ZXing;
using ZXing.Common;

namespace ElvarenMobile.Tests
{
    [Collection(nameof(ServerFixture))]
    public class ElementLookupTests
    {
        /// <summary>
        /// Gives the server's base address, used to fetch a file directly for comparison.
        /// </summary>
        private readonly ServerFixture _server;

        public ElementLookupTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ScanningAKnownCodeShowsTheElementAndItsServices()
        {
            using var phone = Phone.SignedIn();
            // A known code opens the details page of the element's type with the element's data
            // rows.
            var screen = Scan(phone, "EL-1001");
            Assert.StartsWith("[DataObjectDetailsPage] Tool", screen);
            Assert.Contains("Cordless drill", screen);
            Assert.Contains("DX18-0042", screen);

            screen = phone.Tap("Tool loan");
            Assert.Contains("Lend", screen);
            Assert.Contains("Ongoing loans", screen);
            // Back from the service page goes to the main page, not to the scanner.
            Assert.StartsWith("[MainPage]", phone.Run("back"));
        }

        [Fact]
        public void AnUnknownCodeOffersAnAdminToAddIt()
        {
            using var phone = Phone.SignedIn();
            // The random suffix makes sure that no element has this code.
            var screen = Scan(phone, "NO-SUCH-" + Guid.NewGuid().ToString("N"));
            Assert.StartsWith("[NoElementResultPage]", screen);
            Assert.Contains("button: Add", screen);
            Assert.StartsWith("[ElementSavePage]", phone.Tap("Add"));
        }

        [Fact]
        public void ATypedCodeShowsTheElementAndAnEmptyCodeIsRefused()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("Scan tag");
            phone.Tap("ShowTextEntry");
            // An empty code leaves the code entry page open.
            Assert.StartsWith("[CodeEntryPage]", phone.Type("(Code)", ""));

            var screen = phone.Type("(Code)", "EL-1003");
            Assert.StartsWith("[DataObjectDetailsPage]", screen);
            Assert.Contains("Ladder 3 m", screen);
            // Back from the details page returns to the scanner that the entry was opened from.
            Assert.StartsWith("[ScannerPage]", phone.Run("back"));
        }

        [Fact]
        public void APlainUserClosesTheNoResultPopupAndScansOnButSeesNoRestrictedImage()
        {
            using var phone = Phone.SignedIn(user: "user");
            var screen = Scan(phone, "NO-SUCH-CODE");
            Assert.DoesNotContain("button: Add", screen);
            // Closing the no-result popup returns to a scanner that is still scanning, so the next
            // scan needs no new tap.
            Assert.Contains("scanner: scanning", phone.Tap("Close"));

            // A link code ends in the element's code.
            Assert.Contains("Circular saw", phone.Run("scan " + Qr("https://tags.example/EL-1002")));
            phone.Run("back");

            Scan(phone, "EL-1001");
            phone.Tap("Cordless drill");
            // The plain user is refused the inspection file but may still open the photo.
            Assert.Contains("not authorized", phone.Tap("f-drill-inspection"));
            phone.Tap("Ok");
            Assert.StartsWith("[DisplayImagePage]", phone.Tap("f-drill-photo"));
        }

        [Fact]
        public async Task TheDataRowsOfAnElementAreHandedToTheDevice()
        {
            using var phone = Phone.SignedIn();
            Scan(phone, "EL-1001");
            phone.Tap("Cordless drill");

            Assert.StartsWith("[DisplayImagePage]", phone.Tap("f-drill-inspection"));
            phone.Run("back");

            // The open-file handoff gives a local path; its bytes must equal the file the server
            // serves, so the manual was downloaded in full.
            var file = Device(phone.Tap("Manual"), "open-file ");
            Assert.EndsWith("drill-manual.pdf", file);
            using (var client = new HttpClient())
            {
                Assert.Equal(await client.GetByteArrayAsync(_server.BaseUrl + "/files/f-drill-manual"), File.ReadAllBytes(file));
            }

            // Each tapped data row hands its value to the device under its own kind: a browser
            // link, a mail recipient, a number to dial and a map position.
            Assert.Equal("https://tools.example.com/dx18", Device(phone.Tap("https://tools"), "browser "));
            Assert.StartsWith("to=order@tools.example.com", Device(phone.Tap("order@"), "email "));
            Assert.Equal("+46 8 555 010 20", Device(phone.Tap("+46 8"), "dial "));
            Assert.StartsWith("59.3293,18.0686", Device(phone.Tap("59.3293"), "map "));

            var screen = phone.Tap("More");
            Assert.StartsWith("[MessagePage]", screen);
            Assert.Contains("Service interval: every six months", screen);
            Assert.StartsWith("[DataObjectDetailsPage]", phone.Tap("Close"));
        }

        /// <summary>
        /// Opens the scanner from the main page and scans the QR image of the code, returning the
        /// screen after the scan.
        /// </summary>
        private static string Scan(Phone phone, string code)
        {
            phone.Tap("Scan tag");
            return phone.Run("scan " + Qr(code));
        }

        /// <summary>The text after "device: {kind}" on the screen.</summary>
        private static string Device(string screen, string kind)
        {
            // Trims each line and takes the first that starts with the kind's prefix; the trailing
            // space in kinds such as "map " is part of the prefix.
            var line = screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("device: " + kind));
            Assert.True(line != null, $"nothing handed to the device as {kind}:\n{screen}");
            return line.Substring(("device: " + kind).Length);
        }

        private static string Qr(string text)
        {
            // Renders the text as a 240 by 240 QR code with a margin of 2 into raw RGBA pixels,
            // which are written as the PNG that the scanner view decodes.
            var image = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions { Width = 240, Height = 240, Margin = 2 }
            }.Write(text);
            // A fresh temp name on each call keeps the images of different codes apart.
            var path = Path.Combine(Path.GetTempPath(), "elvaren-qr-" + Guid.NewGuid().ToString("N") + ".png");
            using (var stream = File.Create(path))
            {
                new ImageWriter().WritePng(image.Pixels, image.Width, image.Height, ColorComponents.RedGreenBlueAlpha, stream);
            }
            return path;
        }
    }
}
