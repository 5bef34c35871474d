/*
 * Signs in on fresh phones and checks the main page's buttons, branding and active count, the
 * choice of site, a settings switch that must outlast a restart, the main report page, and a
 * second tenant's own layout. The active count is not fixed in the test but read from the server's
 * transaction list at test time, so it follows whatever transactions other tests have started.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Elvaren.Mobile.Services.Base;
using Xamarin.Forms;
using Xunit;

namespace ElvarenMobile.Tests
{
    /// <summary>
    /// The main page with the tenant's branding and buttons, the sites list, settings and the main report.
    /// </summary>
    [Collection(nameof(ServerFixture))]
    public class MainPageTests
    {
        private readonly ServerFixture _server;

        public MainPageTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void MainPageShowsOneButtonPerServiceOfTheTenantAndTheActiveCount()
        {
            using var phone = new Phone();
            var screen = phone.SignIn();

            // The regex needs these lines in this order: logo, user and site, one tap per service,
            // then the ongoing loans button with the server's count under it.
            Assert.Matches(@"tap: f-logo-demo\n.*label: Ada Admin / Headquarters\n.*tap: Scan tag\n.*tap: Tool loan\n.*tap: Service\n.*tap: Room booking\n"
                + $@".*tap: Ongoing loans\n.*label: {StartedTransactionsOfTheUser()}\n.*tap: Lists\n", screen);
            // After sign-in, the tenant's primary colour is in the app's resources.
            Assert.Equal(Color.FromHex("#1E5AA8"), Application.Current.Resources["PrimaryColor"]);
        }

        [Fact]
        public void ChoosingAnotherSiteShowsItOnTheMainPage()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("ToggleMasterDetailDrawer");
            phone.Tap("Available sites");
            // Taps the line above the Depot label, its radio button, which then shows as checked.
            Assert.Contains("radio: (x) ", phone.Run($"tap {phone.Line("Depot") - 1}"));

            // Going back, the main page shows the chosen site.
            Assert.Contains("Ada Admin / Depot", phone.Tap("Go back"));
        }

        [Fact]
        public void ASettingsSwitchSurvivesARestart()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("ToggleMasterDetailDrawer");
            phone.Tap("Settings");
            // The switch is the line under its label; the same line number is expected again after
            // the restart.
            var sound = phone.Line("Use sound effects") + 1;
            Assert.Contains($"{sound}. switch: on", phone.Run($"tap {sound}"));

            // Restart stops and starts the app on the same data folder, so the setting must be
            // read back from storage.
            phone.Restart();
            phone.Tap("ToggleMasterDetailDrawer");
            Assert.Contains($"{sound}. switch: on", phone.Tap("Settings"));
        }

        [Fact]
        public void TheReportListsTheServicesAndShowsTheChosenOnesDescriptionAndStartEvents()
        {
            using var phone = new Phone("MainReportPage");
            Assert.Matches(@"\[MainReportPage\].*\n.*item: Tool loan\n.*item: Service\n.*item: Room booking\n", phone.SignIn());
            Assert.Matches(@"label: Service\n.*label: Report service work on a tool.\n.*label: Start service", phone.Tap("item: Service"));
        }

        [Fact]
        public void ATenantWithManualCodeEntryAndNoActiveTransactionsButtonGetsItsOwnButtons()
        {
            using var phone = new Phone(user: "north");
            var screen = phone.SignIn();
            // This tenant's user gets a code entry button and its own services instead of a scan
            // button, and no active transactions button.
            Assert.Matches(@"label: Nora North / Kiruna\n.*tap: Enter vehicle code\n.*tap: Vehicle inspection\n.*tap: Fleet\n.*tap: ToggleMasterDetailDrawer\n", screen);
            Assert.DoesNotContain("Rented", screen);
            Assert.StartsWith("[CodeEntryPage]", phone.Tap("Enter vehicle code"));
        }

        /// <summary>The server's own count of the signed-in user's started transactions.</summary>
        private int StartedTransactionsOfTheUser()
        {
            using var client = new HttpClient(new DelegatedHttpClientHandler());
            // Asks the server for up to 1000 transactions of the admin user and counts those with
            // status Started; .Result blocks because the test is not async.
            var answer = JsonDocument.Parse(client.GetStringAsync(_server.BaseUrl + "/api/transactions/list?ownerId=u-admin&limit=1000").Result);
            return answer.RootElement.GetProperty("data").EnumerateArray().Count(t => t.GetProperty("status").GetString() == "Started");
        }
    }
}
