/*
 * Each test drives a simulated phone through signing in, signing out, restarting and the side
 * menu, then checks the screen text that each tap or command returns. A screen's text starts with
 * the page name in brackets, so StartsWith checks which page is open and Contains checks what it
 * shows. All tests share the ServerFixture collection, which runs them one at a time. So the
 * network switch, the refusal variable and SkipLoginFlow are each set back in a finally block, and
 * later tests still start from the default device state.
 */
using System;
using Elvaren.Mobile;
using Xunit;

namespace ElvarenMobile.Tests
{
    [Collection(nameof(ServerFixture))]
    public class SignInTests
    {
        [Fact]
        public void SignInThenSignOutFromTheMenu()
        {
            using var phone = new Phone();
            // SignIn returns the screen reached after signing in, so one call both signs in and
            // tells which page opened.
            Assert.StartsWith("[MainPage]", phone.SignIn());
            Assert.Contains("Ada Admin / Headquarters", phone.Screen);

            var menu = phone.Tap("ToggleMasterDetailDrawer");
            Assert.StartsWith("[MainMenuPage]", menu);
            Assert.Contains("Elvaren Demo / Headquarters", menu);

            // Without a connection the sign-out is refused with its message.
            phone.Run("net off");
            // The finally turns the network back on even when an assertion fails, because later
            // tests in the collection use the same device state.
            try
            {
                phone.Tap("action: OK");
                Assert.Contains("snackbar: No internet connection.", phone.Tap("Log out"));
            }
            finally
            {
                phone.Run("net on");
            }

            // With the connection back, the same tap signs out. The restart that follows still
            // opens the login page, which shows the sign-out removed the stored session.
            Assert.StartsWith("[LoginPage]", phone.Tap("Log out"));
            phone.Restart();
            Assert.StartsWith("[LoginPage]", phone.Screen);
        }

        [Fact]
        public void RestartWithStoredSessionOpensTheMainRoute()
        {
            // SignedIn hands back a phone that is already signed in. The restart checks that the
            // stored session is enough to reach the main page again.
            using var phone = Phone.SignedIn();
            phone.Restart();
            var screen = phone.Screen;
            Assert.StartsWith("[MainPage]", screen);
            Assert.Contains("Ada Admin", screen);
        }

        [Fact]
        public void EachMenuEntryOpensItsPage()
        {
            using var phone = Phone.SignedIn("BrameMexMainPage");
            // Each tuple holds the menu entry to tap, the page it should open and a text that page
            // shows.
            foreach (var (entry, page, text) in new[]
            {
                ("Available sites", "SitesListPage", "Depot"), ("Settings", "SettingsPage", "Clear cache"),
                ("Support", "SupportPage", "support@demo.elvaren.test"), ("Customer centres", "BrameMexCcPage", "Stockholm"),
                ("Start page", "BrameMexMainPage", "Enter inventory number")
            })
            {
                phone.Tap("ToggleMasterDetailDrawer");
                var screen = phone.Tap(entry);
                Assert.StartsWith($"[{page}]", screen);
                Assert.Contains(text, screen);
                // Each page opens above the main page and goes back to it.
                Assert.StartsWith("[BrameMexMainPage]", page == "BrameMexMainPage" ? screen : phone.Run("back"));
            }
        }

        [Fact]
        public void RefusedSignInStaysOnTheLoginPageWithItsMessage()
        {
            using var phone = new Phone();
            // The variable is set before SignIn and cleared in finally, so only this sign-in is
            // refused.
            Environment.SetEnvironmentVariable("ELVAREN_REFUSE_SIGNIN", "1");
            try
            {
                var screen = phone.SignIn();
                Assert.StartsWith("[LoginPage]", screen);
                Assert.Contains("snackbar: access_denied", screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELVAREN_REFUSE_SIGNIN", null);
            }

            // After a refused sign-in, a restart still lands on the login page, so the refused
            // attempt left no session behind.
            phone.Restart();
            Assert.StartsWith("[LoginPage]", phone.Screen);
        }

        [Fact]
        public void WithoutConnectionLoginIsNotOffered()
        {
            using var phone = new Phone();
            try
            {
                // Run returns the screen after the command, so switching the network off is enough
                // to see the login page change.
                var screen = phone.Run("net off");
                Assert.Contains("label: No internet connection", screen);
                Assert.DoesNotContain("Log in", screen);
            }
            finally
            {
                phone.Run("net on");
            }

            // Once the network is back, the login tap is offered again.
            Assert.Contains("tap: Log in", phone.Screen);
        }

        [Fact]
        public void WithoutLoginFlowTheMenuSignsInAndOut()
        {
            // SkipLoginFlow is a setting on the shared singleton. With it set, the app opens on
            // the main page unsigned, and the menu entry swaps between Log in and Log out. It is
            // reset in finally so the other tests go through the normal login flow.
            GlobalSettings.Instance.SkipLoginFlow = true;
            try
            {
                using var phone = new Phone();
                Assert.StartsWith("[MainPage]", phone.Screen);
                phone.Tap("ToggleMasterDetailDrawer");
                Assert.Contains("button: Log out", phone.Tap("Log in"));
                Assert.Contains("Ada Admin", phone.Run("back"));

                phone.Tap("ToggleMasterDetailDrawer");
                Assert.Contains("button: Log in", phone.Tap("Log out"));
                Assert.DoesNotContain("Ada Admin", phone.Run("back"));
            }
            finally
            {
                GlobalSettings.Instance.SkipLoginFlow = false;
            }
        }
    }
}
