/*
 * Drives the app through the Phone host to list, filter, add, edit and check elements against the
 * shared server fixture, and each test starts its own signed-in phone. Each step finds a line by
 * its text, taps it or types into it, and asserts on the screen text the host returns after the
 * command. The last test skips the host and runs the element list view model on a fake service
 * that records every page request, so the paging and search rules can be checked by the numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MonkeyCache.SQLite;
using Prism.Events;
using Prism.Navigation;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.ElementType;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.ViewModels;
using Xunit;

namespace ElvarenMobile.Tests
{
    /// <summary>
    /// Shares the server fixture with the other classes in this collection, so data one test adds
    /// stays on the server for the others; the random code in the save test keeps reruns from
    /// hitting a code already in use.
    /// </summary>
    [Collection(nameof(ServerFixture))]
    public class ElementFormTests
    {
        [Fact]
        public void TheListShowsTheTypesElementsAndASearchAndAFilterNarrowIt()
        {
            // The using declaration stops the device when the test ends, also when an assert
            // throws.
            using var phone = Phone.SignedIn();
            var screen = phone.Tap("Service");
            Assert.StartsWith("[ElementListPage] Service", screen);
            Assert.Contains("Cordless drill", screen);
            Assert.Contains("Ladder 3 m", screen);
            Assert.DoesNotContain("Room Aurora", screen);

            // Type puts the text into the first line holding "search"; only the saw matches, and
            // typing an empty string brings the whole list back.
            screen = phone.Type("search", "saw");
            Assert.Contains("item: Circular saw", screen);
            Assert.DoesNotContain("Cordless drill", screen);
            Assert.Contains("Cordless drill", phone.Type("search", ""));

            Assert.StartsWith("[ElementFilterPage]", phone.Tap("icon F236"));
            // TypeBelow types into the line right under the weight label, the From entry; with To
            // at 5, only the grinder and the saw may remain, which checks both ends of the range.
            phone.TypeBelow("label: Weight", "2");
            phone.Type("entry (To)", "5");
            screen = phone.Tap("Apply filter");
            Assert.StartsWith("[ElementListPage]", screen);
            Assert.Contains("Angle grinder", screen);
            Assert.Contains("Circular saw", screen);
            Assert.DoesNotContain("Cordless drill", screen);
            Assert.DoesNotContain("Ladder 3 m", screen);

            // The applied filter is shown again.
            screen = phone.Tap("icon F236");
            Assert.Contains("entry (From): 2", screen);
            Assert.Contains("entry (To): 5", screen);
        }

        [Fact]
        public void ANewElementSavedThroughTheFormComesBackWithItsValues()
        {
            // An eight-hex-digit random suffix gives each run a code the server has not seen,
            // since the server refuses a code in use (see the required-field test).
            var code = "NEW-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var photo = Path.Combine(Path.GetTempPath(), $"photo-{Guid.NewGuid():N}.png");
            // Writes the fixed PNG bytes to a fresh temp file; the host's photo command later
            // hands this file to the waiting camera, and the form shows its file name.
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGM4IScHRwzEcQCxYxBBO0tjggAAAABJRU5ErkJggg=="));
            using var phone = Phone.SignedIn();
            phone.Tap("Service");
            Assert.StartsWith("[ElementSavePage]", phone.Tap("toolbar: Add"));
            phone.TypeBelow("label: Code", code);
            phone.TypeBelow("label: Serial number", "SN-" + code);
            // The picker opens as a list of choices, and tapping the choice line sets the
            // condition that the details page shows later.
            phone.Tap("picker: Choose an item");
            phone.Tap("choice: Worn");
            phone.Tap("button: Add");
            Assert.Contains("camera: waiting for a photo", phone.Tap("Take a photo"));
            Assert.Contains("button: " + Path.GetFileName(photo), phone.Run("photo " + photo));
            // Draws on the signature pad by typing three x,y points into the pad's line; the saved
            // form then has the Received by field.
            phone.Run($"type {phone.Line("signature: blank")} 10,10 40,20 70,10");

            // The supplier button opens a popup form; its Submit returns to the element form,
            // whose screen then shows the supplier value.
            Assert.StartsWith("[FormPopupPage]", phone.Tap("button: Supplier"));
            phone.TypeBelow("label: Supplier name", "ACME AB");
            Assert.Contains("Supplier name: ACME AB", phone.Tap("button: Submit"));

            // This Submit sends the whole element form; on success it lands on the details page,
            // whose row joins the code and each label/value pair with " | ".
            var screen = phone.Tap("button: Submit");
            Assert.StartsWith("[DataObjectDetailsPage]", screen);
            Assert.Contains($"{code} | Serial number | SN-{code} | Condition | Worn", screen);
            // More shows the rest of the saved fields: the supplier from the popup, the photo as
            // an item and the signature.
            screen = phone.Tap("More");
            Assert.Contains("ACME AB", screen);
            Assert.Contains("item: Photo", screen);
            Assert.Contains("Received by", screen);

            // Edited: the element page shows the new values; a pad left blank keeps the signature.
            screen = phone.Tap("EditElement");
            // The edit form is filled from the saved element, the entry and the picker alike.
            Assert.Contains("entry: SN-" + code, screen);
            Assert.Contains("picker: Choose an item: Worn", screen);
            phone.TypeBelow("label: Serial number", "SN-2");
            screen = phone.Tap("button: Submit");
            Assert.StartsWith("[DataObjectDetailsPage]", screen);
            Assert.Contains($"{code} | Serial number | SN-2 | Condition | Worn", screen);
            Assert.Contains("Received by", screen);
            Assert.Contains("ACME AB", screen);
        }

        [Fact]
        public void ARequiredFieldLeftEmptyBlocksTheSubmitWithItsMessage()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("Service");
            phone.Tap("toolbar: Add");
            phone.TypeBelow("label: Code", "EL-1002");
            var screen = phone.Tap("button: Submit");
            Assert.StartsWith("[ElementSavePage]", screen);
            // Matches three numbered lines in a row: the Serial number label, its empty entry and
            // the message right under it, so the message belongs to that field.
            Assert.Matches(@"label: Serial number\n\s*\d+\. entry\n\s*\d+\. label: This field is required\.", screen);

            // Filled in, the message goes; the server still refuses a code in use.
            Assert.DoesNotContain("This field is required.", phone.TypeBelow("label: Serial number", "SN-X"));
            // The field check now passes and the request reaches the server; EL-1002 already
            // exists there, so the form stays open and the refusal shows in a snackbar.
            screen = phone.Tap("button: Submit");
            Assert.StartsWith("[ElementSavePage]", screen);
            Assert.Contains("snackbar: The code 'EL-1002' is already in use.", screen);
        }

        [Fact]
        public void ALongOptionListIsChosenFromAListThatTypingNarrows()
        {
            using var phone = Phone.SignedIn();
            phone.Tap("Room booking");
            // Adding a room booking opens the form with the category picker already set to Meeting
            // room.
            Assert.Contains("picker: Choose a category: Meeting room", phone.Tap("toolbar: Add"));
            // Taps the line under the Office label, the entry that opens its options as a popup
            // list.
            var screen = phone.Run($"tap {phone.Line("label: Office") + 1}");
            Assert.StartsWith("[ListPopupPage]", screen);
            // Counting the item lines checks that the popup starts with all twelve options.
            Assert.Equal(12, screen.Split('\n').Count(l => l.Contains(". item: ")));

            screen = phone.Type("search", "köp");
            // Typing köp narrows by a match anywhere in the name, keeping these three towns in
            // this order.
            Assert.Equal(new[] { "Linköping", "Jönköping", "Norrköping" }, screen.Split('\n').Where(l => l.Contains(". item: ")).Select(l => l.Substring(l.IndexOf("item: ") + 6)));
            screen = phone.Tap("item: Jönköping");
            Assert.StartsWith("[ElementSavePage]", screen);
            Assert.Contains("entry (Choose an item): Jönköping", screen);
            // Choosing closes the popup and puts the value into the form's entry, with no error
            // snackbar.
            Assert.DoesNotContain("snackbar", screen);
        }

        [Fact]
        public void APlainUserCannotAddAnElement()
        {
            // The server's plain user still sees the list but gets no Add button in the toolbar.
            using var phone = Phone.SignedIn(user: "user");
            var screen = phone.Tap("Service");
            Assert.Contains("Cordless drill", screen);
            Assert.DoesNotContain("toolbar: Add", screen);
        }

        [Fact]
        public void TheListIsPagedUntilAPageComesBackShortAndASearchStartsAgain()
        {
            // A type with 45 elements: with pages of 20 the requests are skip 0, 20 and 40, and
            // the last one gives only 5.
            var service = new PagedElements(45);
            var facade = new AppServicesFacade(new SettingsService(), new EventAggregator(), new CacheService(Barrel.Current), null);
            var list = new ElementListPageViewModel(facade, null, service, service, null, null);
            // Initialize loads the first page, skip 0, which gives 20 items.
            list.Initialize(new NavigationParameters());
            Assert.Equal(20, list.Items.Count);

            // Each load asks for the next page: skip 20 gives 20 more and skip 40 gives 5; that
            // short page ends the paging, so the third load makes no request, as the three
            // recorded skips show.
            list.LoadDataCommand.Execute();
            list.LoadDataCommand.Execute();
            list.LoadDataCommand.Execute();
            Assert.Equal(Enumerable.Range(0, 45).Select(i => "e" + i), list.Items.Select(e => e.Id));
            Assert.Equal(new[] { 0, 20, 40 }, service.Skips);

            // Another list's filter is not taken.
            facade.EventAggregator.GetEvent<FilterEvent>().Publish(new TypeFilterParameters { TypeId = "tt-x" });
            Assert.Equal(3, service.Skips.Count);

            // A search starts again at skip 0 and replaces the items: the fake ignores the search
            // text and returns e0 to e19, so a count of 20 rather than 65 shows that the list was
            // cleared, and the search text reaches the service in the filter.
            list.SearchCommand.Execute("e4");
            Assert.Equal(0, service.Skips.Last());
            Assert.Equal(20, list.Items.Count);
            Assert.Equal("e4", service.Filters.Last().SearchCriteria);
        }

        /// <summary>Element pages of a type with the given number of elements.</summary>
        private sealed class PagedElements : IElementService, IElementTypeService
        {
            /// <summary>
            /// The total number of elements the fake type holds.
            /// </summary>
            private readonly int _count;

            public PagedElements(int count) => _count = count;

            /// <summary>
            /// The skip of each page request in call order, so a test can see which pages were
            /// fetched.
            /// </summary>
            public List<int> Skips { get; } = new List<int>();

            public List<TypeFilterParameters> Filters { get; } = new List<TypeFilterParameters>();

            public Task<IEnumerable<ElementModel>> GetFilteredElementsAsync(TypeFilterParameters parameters)
            {
                Skips.Add(parameters.Skip);
                Filters.Add(parameters);
                // Returns ids from Skip onward, at most Limit of them and never past the end: Skip
                // 40, Limit 20, count 45 gives min(20, 5) = 5 elements, e40 to e44; a Skip of 45
                // or more gives none.
                return Task.FromResult(Enumerable.Range(parameters.Skip, Math.Max(0, Math.Min(parameters.Limit, _count - parameters.Skip))).Select(i => new ElementModel { Id = "e" + i }));
            }

            public Task<IEnumerable<ElementTypeModel>> GetAllAsync() => Task.FromResult<IEnumerable<ElementTypeModel>>(new[] { new ElementTypeModel { Id = "et-x" } });

            /// <summary>
            /// The remaining members throw, so a call the list is not expected to make fails the
            /// test.
            /// </summary>
            public Task<ElementTypeModel> GetByIdAsync(string id) => throw new NotSupportedException();

            public Task<ElementModel> GetByIdAsync(string id, bool full = false) => throw new NotSupportedException();

            public Task<ElementModel> GetByCodeAsync(string code) => throw new NotSupportedException();

            public Task<IEnumerable<ElementModel>> GetPagedListAsync(int skip = 0, int limit = 20) => throw new NotSupportedException();

            public Task<ElementModel> SaveAsync(ElementModel element, IEnumerable<FileModel> files) => throw new NotSupportedException();
        }
    }
}
