/*
 * The tests report operations on elements through the phone's screens, then check the transaction
 * lists, the status filter and the details pages. One test also reads the stored values back over
 * HTTP. Unique adds a random suffix to each fault or note text, so a test finds its own
 * transaction among those left behind by earlier tests. The helpers chain taps in the order the
 * pages open. StartService ends on the main page, which is where OpenActive expects to begin.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Elvaren.Mobile;
using Elvaren.Mobile.Services.Base;
using Xunit;

namespace ElvarenMobile.Tests
{
    /// <summary>
    /// Operations reported on elements and transactions, the transaction lists, their filter and the details page.
    /// </summary>
    [Collection(nameof(ServerFixture))]
    public class TransactionTests
    {
        [Fact]
        public void AStartReportedOnAnElementIsAStartedTransactionInTheActiveListAndItsCount()
        {
            using var phone = new Phone();
            // The count is read before anything is reported, so the count + 1 check holds whatever
            // transactions already exist.
            var count = ActiveCount(phone.SignIn());
            var fault = Unique("Blade wobbles");

            OpenElement(phone, "EL-1002");
            phone.Tap("button: Service");
            var screen = phone.Tap("Start service");
            Assert.StartsWith("[OperationCreatePage] Start service", screen);
            // Reporting with the required field empty shows the validation message instead of
            // sending the form.
            Assert.Contains("This field is required.", phone.Tap("button: Report"));

            screen = Report(phone, "Fault", fault);
            Assert.StartsWith("[ResultPage]", screen);
            Assert.Contains("label: Started", screen);
            Assert.Contains("Circular saw", phone.Tap("Finish"));

            // The two backs return to the main page, where the active count is read again.
            phone.Run("back");
            screen = phone.Run("back");
            Assert.Equal(count + 1, ActiveCount(screen));
            // Assert.Matches takes a regular expression, so the pipes are escaped. The unique text
            // goes in unescaped, which works because Unique only appends hex digits.
            Assert.Matches($@"item: Service \| Object: Circular saw \| Fault \| {fault}", phone.Tap("Ongoing loans"));
        }

        [Fact]
        public void TheDetailsShowTheEventsInOrderAndAnEventOpensWithItsValues()
        {
            using var phone = Phone.SignedIn();
            var fault = Unique("Cord frayed");
            var note = Unique("Cord ordered");
            StartService(phone, "EL-1004", fault);

            OpenActive(phone, fault);
            phone.Tap("button: Service note");
            Report(phone, "Note", note);
            phone.Tap("Finish");
            phone.Run("back");

            // Tapping the fault opens the transaction's details page.
            var screen = phone.Tap(fault);
            Assert.StartsWith("[TransactionDetailsPage] Service", screen);
            // Regex '.' stops at a line break, so each '\n.*' only skips the start of the next
            // line. This means Overview, Fault and the fault text must sit on consecutive lines.
            Assert.Matches(@"label: Overview\n.*label: Fault\n.*tap: " + fault, screen);
            // The timestamp pattern matches a value like '2025-03-01 14:07'. The Service note line
            // must come directly after the Start service line, which checks the order of the
            // events.
            Assert.Matches(@"label: Reported\n.*tap: Start service \| \d{4}-\d\d-\d\d \d\d:\d\d\n.*tap: Service note \|", screen);

            // The trailing ' |' picks the event line, not the Service note button tapped earlier.
            screen = phone.Tap("tap: Service note |");
            Assert.StartsWith("[DataObjectDetailsPage] Service note", screen);
            Assert.Contains(note, screen);
        }

        [Fact]
        public void FinishingATransactionMovesItFromTheActiveListToTheCompletedOnes()
        {
            using var phone = Phone.SignedIn();
            var fault = Unique("Switch sticks");
            StartService(phone, "EL-1003", fault);

            OpenActive(phone, fault);
            phone.Tap("button: Service done");
            var screen = Report(phone, "Work done", "Switch replaced");
            Assert.Contains("label: Completed", screen);
            phone.Tap("Finish");
            // Once the transaction is finished, the active list shown after going back no longer
            // holds it.
            Assert.DoesNotContain(fault, phone.Run("back"));

            phone.Run("back");
            phone.Tap("Lists");
            Assert.DoesNotContain(fault, phone.Tap("tap: Open service jobs"));
            // Each status checked is one more that matches.
            phone.Tap("icon F236");
            // Line gives the number of the status label's line, and the tap goes to the line one
            // above it, which is where the status's checkbox is taken to be.
            phone.Run($"tap {phone.Line("label: Completed") - 1}");
            screen = phone.Tap("Apply filter");
            Assert.Contains(fault, screen);
            Assert.Contains("Disc guard cracked", screen);

            phone.Tap("icon F236");
            phone.Run($"tap {phone.Line("label: Started") - 1}");
            screen = phone.Tap("Apply filter");
            Assert.Contains(fault, screen);
            Assert.DoesNotContain("Disc guard cracked", screen);
        }

        [Fact]
        public void AServiceChosenOnTheActivePageKeepsToTheUsersStartedTransactions()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("Ongoing loans");
            phone.Tap("icon F236");
            // When the filter is opened from the active list, the picker offers services but no
            // status filter.
            Assert.DoesNotContain("Filter by status", phone.Tap("picker:"));
            phone.Tap("choice: Tool loan");

            var screen = phone.Tap("Apply filter");
            Assert.Contains("Loan of circular saw", screen);
            // The filter keeps only started transactions of the chosen service, so a transaction
            // for another object is absent.
            Assert.DoesNotContain("Object: Angle grinder", screen);
        }

        [Fact]
        public void AnEndedLoanOffersNoOperationsAndAnElementOnLoanIsNotLentAgain()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("Lists");
            phone.Tap("tap: All loans");
            var screen = phone.Tap("Loan of ladder");
            Assert.StartsWith("[TransactionDetailsPage]", screen);
            // A loan that has ended shows its details without a Return operation.
            Assert.DoesNotContain("button: Return", screen);
            phone.Run("back");
            // The two backs reach the main page again before an element is scanned.
            phone.Run("back");

            OpenElement(phone, "EL-1002");
            phone.Tap("button: Tool loan");
            phone.Tap("tap: Lend");
            screen = Report(phone, "Borrower", "Bo");
            Assert.StartsWith("[OperationCreatePage]", screen);
            // Lending an element that already has a started transaction is refused, and the phone
            // stays on the create page.
            Assert.Contains("snackbar: The object already has a started transaction", screen);
        }

        [Fact]
        public void AGroupFilledInItsPopupIsReportedWithTheOperationAndTheVanIsNotInspectedTwice()
        {
            using var phone = Phone.SignedIn(user: "north");
            phone.Tap("Enter vehicle code");
            phone.Type("(Code)", "NW-001");
            phone.Tap("button: Inspect");
            phone.TypeBelow("label: Mileage", "48210");
            phone.Tap("button: Checks");
            phone.Tap("checkbox");
            // The first Submit closes the group popup and shows its values as a summary. The
            // second Submit reports the operation itself.
            Assert.Contains("Brakes OK: True / Lights OK: False", phone.Tap("button: Submit"));
            Assert.Matches(@"\[ResultPage\]\n.*label: Started\n.*label: Vehicle inspection", phone.Tap("button: Submit"));

            // This reads the stored transaction straight from the services endpoint the fixture
            // set. It checks that the mileage was stored as a number and the checks as booleans,
            // under their own keys.
            using var client = new HttpClient(new DelegatedHttpClientHandler());
            Assert.Contains("\"values\":{\"tp-mileage\":48210,\"tp-brakes\":true,\"tp-lights\":false}",
                client.GetStringAsync(GlobalSettings.Instance.ServicesEndpoint + "/transactions/list?elementId=el-van").Result);

            phone.Tap("Finish");
            phone.Tap("button: Inspect");
            phone.TypeBelow("label: Mileage", "48211");
            // A second inspection while the first is still started is refused with the same
            // message as a second loan.
            Assert.Contains("snackbar: The object already has a started transaction", phone.Tap("button: Submit"));
        }

        /// <summary>
        /// This keeps the first six hex digits of a fresh Guid, for example 'Blade wobbles 3f9a1c'.
        /// </summary>
        private static string Unique(string text) => $"{text} {Guid.NewGuid().ToString("N")[..6]}";

        /// <summary>
        /// This reads the number on the line after the Ongoing loans entry, for example 3 from
        /// '...tap: Ongoing loans\n  5. label: 3'. If no match is found, the group value is empty
        /// and int.Parse throws.
        /// </summary>
        private static int ActiveCount(string mainScreen) => int.Parse(Regex.Match(mainScreen, @"tap: Ongoing loans\n\s*\d+\. label: (\d+)").Groups[1].Value);

        /// <summary>
        /// The code is typed in the text entry instead of scanning a tag.
        /// </summary>
        private static void OpenElement(Phone phone, string code)
        {
            phone.Tap("Scan tag");
            phone.Tap("ShowTextEntry");
            phone.Type("(Code)", code);
        }

        /// <summary>Types the text under the field's label and submits the form.</summary>
        private static string Report(Phone phone, string field, string text)
        {
            phone.TypeBelow("label: " + field, text);
            return phone.Tap("button: Report");
        }

        /// <summary>Starts a service on the element and returns to the main page.</summary>
        private static void StartService(Phone phone, string code, string fault)
        {
            OpenElement(phone, code);
            phone.Tap("button: Service");
            phone.Tap("Start service");
            Report(phone, "Fault", fault);
            phone.Tap("Finish");
            phone.Run("back");
            phone.Run("back");
        }

        private static string OpenActive(Phone phone, string text)
        {
            // This starts from the main page and returns the screen of the transaction that was
            // tapped.
            phone.Tap("Ongoing loans");
            return phone.Tap(text);
        }
    }
}
