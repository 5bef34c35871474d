/*
 * These tests run the app's variants without sign-in. They cover news, customer centres, OCR
 * lookup, network messages and the crash-report prompt. xUnit builds a new instance for each test.
 * So the constructor turns on SkipLoginFlow and points the news feed at the fixture's server
 * before every test, and Dispose turns SkipLoginFlow off and clears the position variable
 * afterwards. The crash-report tests use reflection to reset App Center's static Configured flag,
 * so the prompt appears as it would on a first start after a crash.
 */
using System;
using System.IO;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace ElvarenMobile.Tests
{
    /// <summary>
    /// The customer variants (no sign-in), news, customer centres, OCR lookup, connectivity and crash-report prompts.
    /// </summary>
    [Collection(nameof(ServerFixture))]
    public class VariantTests : IDisposable
    {
        private readonly ServerFixture _server;

        public VariantTests(ServerFixture server)
        {
            // The fixture is kept for its BaseUrl, which the news test needs to build the expected
            // link.
            _server = server;
            Elvaren.Mobile.GlobalSettings.Instance.SkipLoginFlow = true;
            Elvaren.Mobile.GlobalSettings.Instance.NewsFeedEndpoint = server.BaseUrl + "/feed";
        }

        public void Dispose()
        {
            Elvaren.Mobile.GlobalSettings.Instance.SkipLoginFlow = false;
            Environment.SetEnvironmentVariable("ELVAREN_POSITION", null);
        }

        [Theory]
        [InlineData("MainPage", "Scan tag")]
        [InlineData("Ess2MainPage", "News")]
        [InlineData("BrameMexMainPage", "Enter inventory number")]
        public void EachVariantStartsOnItsMainPage(string mainPage, string button)
        {
            // The page name passed to Phone selects which variant starts.
            using var phone = new Phone(mainPage);
            var screen = phone.Screen;
            Assert.StartsWith($"[{mainPage}]", screen);
            Assert.Contains(button, screen);
        }

        [Fact]
        public void Ess2AboutOpensTheAboutPageWhoseLinksReachTheDevice()
        {
            using var phone = new Phone("Ess2MainPage");
            Assert.StartsWith("[Ess2AboutPage]", phone.Tap("About"));
            // The number shown with a dash and a space reaches the device as digits only.
            Assert.Contains("device: dial 069000000", phone.Tap("0690-000 00"));
        }

        [Fact]
        public void NewsListsTheFeedsItemsNewestFirstAndOpensOneInTheBrowser()
        {
            using var phone = new Phone("Ess2MainPage");
            // '[\s\S]*' crosses line breaks, so the three items only need to appear in this order,
            // newest first. The summary keeps its HTML markup.
            Assert.Matches(@"\[FeedListPage\] News[\s\S]*item: New service points in Sundsvall \| <p>From March[^\n]*\| 2025-02-20[\s\S]*item: Room booking[\s\S]*item: Opening hours",
                phone.Tap("News"));
            // Opening an item hands the feed item's own address on the test server to the device
            // browser.
            Assert.Contains($"device: browser {_server.BaseUrl}/feed/n-2", phone.Tap("Room booking"));
        }

        [Theory]
        [InlineData("55.7047,13.1910", "55.6059,13.0007", "Malmö", "040-000 00 40")]
        [InlineData("59.3405,18.0587", "59.3405,18.0587", "Stockholm", "08-000 00 10")]
        public void CustomerCentresShowTheOneNearestToTheDevice(string position, string centre, string city, string phoneNo)
        {
            // The position is read when the phone is created, so it is set first. Dispose clears
            // it. In the first case the device is away from every centre, and the map centres on
            // the nearest one. In the second case the device stands on a centre. The doubled
            // braces in the pattern yield '{4}', meaning exactly four pin lines come before the
            // nearest centre's city label.
            Environment.SetEnvironmentVariable("ELVAREN_POSITION", position);
            using var phone = new Phone("BrameMexMainPage");
            phone.Tap("ToggleMasterDetailDrawer");
            var screen = phone.Tap("Customer centres");
            Assert.Matches($@"^\[BrameMexCcPage\][\s\S]*map: centre {centre}\n(\s+\d+\. pin: [^\n]+\n){{4}}\s+\d+\. label: {city}\n", screen);
            Assert.Contains("device: dial " + phoneNo, phone.Tap(phoneNo));
        }

        [Fact]
        public void OcrPhotoOffersTheRecognizedLinesAndTheChosenCodeOpensItsElement()
        {
            // Data/ocr-label.png shows "Elvaren Demo AB" above "EL-1003" printed twice; Data/ocr-blank.png no text.
            var data = Path.Combine(AppContext.BaseDirectory, "Data");
            using var phone = new Phone("BrameMexMainPage");
            phone.Tap("Enter inventory number");
            Assert.Contains("camera: waiting for a photo", phone.Tap("Scan code"));
            // A photo with no text gives the No result message instead of a list.
            Assert.Contains("snackbar: No result", phone.Run("photo " + Path.Combine(data, "ocr-blank.png")));

            phone.Tap("Scan code");
            // The negative lookahead rules out a fourth item, so the code printed twice is offered
            // only once.
            Assert.Matches(@"2\. item: Elvaren Demo AB\s+3\. item: EL-1003\n(?!\s+4\. item)", phone.Run("photo " + Path.Combine(data, "ocr-label.png")));
            // Choosing the recognised code opens that element's details page.
            Assert.Matches(@"^\[DataObjectDetailsPage\][\s\S]*Ladder 3 m", phone.Tap("EL-1003"));
        }

        [Fact]
        public void NetworkChangesShowTheirMessageOnTheCurrentPage()
        {
            using var phone = new Phone("Ess2MainPage");
            // The page is left and comes back first.
            phone.Tap("About");
            phone.Run("back");
            try
            {
                // The assertion for coming back online sits in finally, so the network is turned
                // on again even if this check fails.
                Assert.Contains("snackbar: No internet connection", phone.Run("net off"));
            }
            finally
            {
                Assert.Contains("snackbar: You are back online", phone.Run("net on"));
            }
        }

        [Theory]
        [InlineData("Send", UserConfirmation.Send, 1)]
        [InlineData("Always send", UserConfirmation.AlwaysSend, 1)]
        [InlineData("Don't send", UserConfirmation.DontSend, 0)]
        public void CrashReportChoiceReachesAppCenter(string choice, UserConfirmation confirmation, int sent)
        {
            // As a start in a new process after a crash: App Center not started yet, a report waiting.
            typeof(Microsoft.AppCenter.AppCenter).GetProperty("Configured").SetValue(null, false);
            Crashes.HasPendingReport = true;
            // The count is read first, so the check holds whatever earlier cases have already
            // sent.
            var sentBefore = Crashes.SentReports;
            using var phone = new Phone("BrameMexMainPage");
            Assert.Contains("sheet: The app closed unexpectedly", phone.Screen);
            // Any choice closes the prompt and leaves the variant's main page showing.
            Assert.StartsWith("[BrameMexMainPage]", phone.Tap(choice));
            Assert.Equal(confirmation, Crashes.LastUserConfirmation);
            Assert.Equal(sentBefore + sent, Crashes.SentReports);

            if (confirmation == UserConfirmation.AlwaysSend)
            {
                // The next crash's report goes without asking.
                typeof(Microsoft.AppCenter.AppCenter).GetProperty("Configured").SetValue(null, false);
                Crashes.HasPendingReport = true;
                phone.Restart();
                // After Always send, the restart shows no prompt and the new report is still sent,
                // which makes two in total.
                Assert.DoesNotContain("sheet:", phone.Screen);
                Assert.Equal(sentBefore + 2, Crashes.SentReports);
            }
        }
    }
}
