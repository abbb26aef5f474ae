using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TravelGuideApp.Tests
{
    /// <summary>
    /// Browsing on the stand-in phone: content types, bookmarks, details, gallery, paid routes, ads.
    /// </summary>
    public class BrowsingTests
    {
        /// <summary>
        /// These are the app's separators as printed: an en dash between no-break spaces, a bullet
        /// between narrow no-break spaces, and a no-break space inside dates; plain spaces would
        /// not match.
        /// </summary>
        const string Dash = "\u00A0–\u00A0", Dot = "\u202F•\u202F", NB = "\u00A0";

        /// <summary>
        /// Counts grid cards printed as "[N] item K". A card prints that way when its content runs
        /// past three lines or holds a tappable of its own; shorter cards print their text on the
        /// number line and are not counted.
        /// </summary>
        static int Items(string screen) => Regex.Matches(screen, @"\] item \d").Count;
        /// <summary>
        /// The title is the line printed right after the menu icon; an empty string means that the
        /// icon or the line after it was not found.
        /// </summary>
        static string Title(string screen) => Regex.Match(screen, @"<ic_menu_white_24dp\.png>\n(.*)\n").Groups[1].Value;
        /// <summary>
        /// Returns the number of the tap area printed on the line right after the given text, or an
        /// empty string when there is none; a tap area prints as "(tap area)" when its content is
        /// too long to share its line.
        /// </summary>
        static string Row(string screen, string after) => Regex.Match(screen, Regex.Escape(after) + @"\n\[(\d+)\] \(tap area\)").Groups[1].Value;

        /// <summary>Gives the shown details' description view this text; returns its labels once built.</summary>
        static object Description(Phone phone, string text)
        {
            // The current page of the app's main page is the details page the test has open, and
            // its description view is read by name.
            var page = phone.Call(phone.Call(phone.CallStatic("Xamarin.Forms.Application", "Current"), "MainPage"), "CurrentPage");
            var view = phone.Call(page, "description");
            phone.Call(view, "Text", text);
            var labels = phone.Call(view, "InternalChildren");
            // Waits up to five seconds for one label per line, e.g. three labels for
            // "One\nTwo\nThree". On timeout the labels are still returned, so the next assertion
            // fails instead.
            SpinWait.SpinUntil(() => (int)phone.Call(labels, "Count") == text.Split('\n').Length, 5000);
            return labels;
        }

        [Fact]
        public void MenuContentTypesFillTheGridSetItsTitleAndHighlightTheEntry()
        {
            using (var phone = new Phone())
            {
                phone.Send("tap ic_menu");
                var events = phone.Send("tap Events");
                Assert.StartsWith("screen: MainPage > IndexedTabbedPage > ListPage", events);
                Assert.Equal("Events", Title(events));
                // One card per event date: event 1 runs twice, so 6 events give 7 cards, from 20 May.
                Assert.Equal(7, Items(events));
                Assert.Matches(@"item 1\n.*\n  20\n  •\n  5\n", events);

                // A menu entry counts as highlighted when its background colour has any alpha, and
                // only the chosen content type may have that.
                var vm = phone.CallStatic("TravelGuideApp.ViewModel.MainViewModel", "Instance");
                var highlighted = ((IEnumerable)phone.Call(vm, "MenuItems")).Cast<object>()
                    .Where(i => (double)phone.Call(phone.Call(i, "BackgroundColor"), "A") > 0)
                    .Select(i => phone.Call(i, "Title"));
                Assert.Equal(new object[] { "Events" }, highlighted);

                phone.Send("tap ic_menu");
                var routes = phone.Send("tap Routes");
                Assert.Equal("Routes", Title(routes));
                Assert.Equal(2, Items(routes));
                Assert.Contains("<route_1.jpg>", routes);

                phone.Send("tap ic_menu");
                // With the menu open, tap 1 is its first entry, which the next assertion expects
                // to be Places.
                var places = phone.Send("tap 1");
                Assert.Equal("Places", Title(places));
                Assert.Equal(5, Items(places));
                Assert.Contains("Events – 3", places);
            }
        }

        [Fact]
        public void BookmarksToggleOnCardsAndDetailsAreKeptAndFilterTheGrid()
        {
            string dataDir;
            using (var phone = new Phone())
            {
                // The folder is kept so that a second phone can start from the same data after
                // this one is disposed.
                dataDir = phone.DataDir;
                // With nothing bookmarked, the filter button only shows a snackbar and leaves all
                // five cards in the grid.
                var none = phone.Send("tap 14");
                Assert.StartsWith("snackbar: Bookmark list is empty", none);
                Assert.Equal(5, Items(none));

                Assert.Contains("[4] <ic_bookmark_24dp.png>", phone.Send("tap 4"));   // card of 103 on
                // This tap turns card 105's bookmark on, and the next tap turns it off again, so
                // it must come back off.
                phone.Send("tap 8");
                Assert.Contains("[8] <ic_bookmark_outline_tr_24dp.png>", phone.Send("tap 8"));   // 105 on, off

                phone.Send("tap 5");   // details of 101
                Assert.Contains("<ic_bookmark_24dp.png>", phone.Send("tap ic_bookmark_outline"));
                // Back on the grid, the card of 101 now shows the bookmark that was set from its
                // details page.
                Assert.Contains("[6] <ic_bookmark_24dp.png>", phone.Send("back"));
            }

            // A fresh phone on the same data folder must show the three bookmark states as they
            // were left.
            using (var phone = new Phone(dataDir))
            {
                Assert.Contains("[4] <ic_bookmark_24dp.png>", phone.Screen);
                Assert.Contains("[6] <ic_bookmark_24dp.png>", phone.Screen);
                Assert.Contains("[8] <ic_bookmark_outline_tr_24dp.png>", phone.Screen);

                var only = phone.Send("tap 14");
                Assert.Equal(2, Items(only));
                Assert.Contains("Events – 3", only);
            }
        }

        [Fact]
        public void DetailsShowHoursDescriptionToggleRelatedItemsScrollingAndBack()
        {
            using (var phone = new Phone())
            {
                var place = phone.Send("tap 3");   // 103
                Assert.StartsWith("screen: DetailPage", place);
                // Hours print by season: the month range on its own line, then the day ranges with
                // their times, joined by the separators above.
                Assert.Contains($"MAY{Dash}SEP\n", place);
                Assert.Contains($"MON{Dash}FRI{Dot}9:00{Dash}18:00\nSAT{Dash}SUN{Dot}from 10:00\n", place);
                Assert.Contains($"OCT{Dash}APR\n", place);
                Assert.Contains($"10:00{Dash}16:00\n", place);
                Assert.Contains("[2] Read more", place);
                // Plain text, as the sample data hides descriptions: every section opens in full.
                var labels = Description(phone, "One\nTwo\nThree");
                Assert.Contains("[2] Read less", phone.Send("tap Read more"));
                // Each label's HeightRequest is back to -1, the Xamarin.Forms unset value, so no
                // section stays cut to a fixed height once Read less shows.
                Assert.Equal(new[] { -1.0, -1.0, -1.0 }, Enumerable.Range(0, 3).Select(i => (double)phone.Call(phone.Call(labels, "get_Item", i), "HeightRequest")));

                // Its events, event 1 once for its two dates.
                Assert.Contains("All events – ", place);
                // Counts tappable dates in the form "DD MMM 2026", joined by no-break spaces.
                Assert.Equal(3, Regex.Matches(place, $@"\[\d+\] \d\d{NB}[A-Z]{{3}}{NB}2026").Count);

                Assert.DoesNotContain("ic_keyboard_arrow_up", place);
                // Scrolling 300 down brings in the up arrow; tapping that arrow scrolls back up,
                // so the arrow goes again.
                var scrolled = phone.Send("scroll 300");
                Assert.Contains("ic_keyboard_arrow_up", scrolled);
                Assert.Equal(2, Regex.Matches(scrolled, "ic_shadow_bottom").Count);   // related and toolbar
                Assert.DoesNotContain("ic_keyboard_arrow_up", phone.Send("tap keyboard_arrow_up"));

                // Here tap 5 is event 3's date button; its details must show the date, the price
                // and a venue row.
                var ev = phone.Send("tap 5");   // event 3
                Assert.Contains($"15{NB}AUG{NB}2026\n", ev);
                Assert.Contains("from 10 €", ev);
                Assert.NotEmpty(Row(ev, "Venues"));

                // The app's own arrow_back returns to the place with its hours and collapsed
                // description, and the device's back then leaves the place.
                var back = phone.Send("tap arrow_back");
                Assert.StartsWith("screen: DetailPage", back);
                Assert.Contains($"MAY{Dash}SEP\n", back);
                Assert.Contains("[2] Read more", back);
                Assert.StartsWith("screen: MainPage", phone.Send("back"));

                phone.Send("tap ic_menu");
                phone.Send("tap Routes");
                var route = phone.Send("tap 3");   // route 1, free: its places 103 and 101
                Assert.StartsWith("screen: DetailPage", route);
                // The route lists its two places as tap areas under Venues; tap 4, the first of
                // them, opens a place page with its events.
                Assert.Contains("\nVenues\n[4] (tap area)\n[5] (tap area)\n", route);
                Assert.Contains("All events – ", phone.Send("tap 4"));
            }
        }

        [Fact]
        public void GalleryOpensFromThePlaceHeaderAndSwitchesFitAndFill()
        {
            using (var phone = new Phone())
            {
                var vm = phone.CallStatic("TravelGuideApp.ViewModel.MainViewModel", "Instance");
                phone.Send("tap 5");   // 101 has no images
                // With no images, the header tap leaves the details page open.
                Assert.StartsWith("screen: DetailPage", phone.Send("tap 1"));
                phone.Send("back");

                phone.Send("tap 3");   // 103 has three
                var gallery = phone.Send("tap 1");
                Assert.StartsWith("screen: GalleryPage", gallery);
                // The carousel's indicator text: three images, with the first one shown.
                Assert.Contains("● ○ ○", gallery);
                Assert.Equal("AspectFit", phone.Call(vm, "GalleryAspect").ToString());

                // Each tap on the aspect button flips GalleryAspect between AspectFit and
                // AspectFill, and the button's icon shows which one is set.
                Assert.Contains("<ic_aspect_ratio_white_24dp.png>", phone.Send("tap aspect"));
                Assert.Equal("AspectFill", phone.Call(vm, "GalleryAspect").ToString());
                Assert.Contains("<ic_aspect_ratio_white_tr_24dp.png>", phone.Send("tap aspect"));
                Assert.Equal("AspectFit", phone.Call(vm, "GalleryAspect").ToString());

                Assert.StartsWith("screen: DetailPage", phone.Send("tap arrow_back"));
            }
        }

        [Fact]
        public void PaidRouteWhileUnpaidOpensThePurchasePageAndCancelClosesIt()
        {
            using (var phone = new Phone())
            {
                phone.Send("tap ic_menu");
                phone.Send("tap Routes");
                var purchase = phone.Send("tap 5");   // route 2
                Assert.StartsWith("screen: PurchasePage", purchase);
                Assert.Contains("PREMIUM ACCESS", purchase);

                // Declining closes the purchase page and returns to the Routes grid.
                var closed = phone.Send("tap NO, THANKS");
                Assert.StartsWith("screen: MainPage > IndexedTabbedPage > ListPage", closed);
                Assert.Equal("Routes", Title(closed));
            }
        }

        [Fact]
        public void EveryTwentiethOpeningWhileUnpaidShowsTheAdPageWithItsPromoLink()
        {
            using (var phone = new Phone())
            {
                // Nineteen openings of place 103, each followed by back, must all reach the
                // details page.
                for (var i = 1; i < 20; i++)
                {
                    Assert.StartsWith("screen: DetailPage", phone.Send("tap 3"));
                    phone.Send("back");
                }
                // ActionsDone counts those openings; the twentieth opening is the one that shows
                // the ad.
                Assert.Equal(19, phone.CallStatic("TravelGuideApp.App", "ActionsDone"));

                var ad = phone.Send("tap 3");
                Assert.StartsWith("screen: AdPage", ad);
                Assert.Contains("Istanbul Transport Map", ad);
                // The promo link is printed as the Android VIEW intent the app starts for the
                // promoted app's store page.
                Assert.StartsWith("intent: android.intent.action.VIEW https://play.google.com/store/apps/details?id=com.example.promoapp\n",
                    phone.Send("tap promo"));
                // Closing the ad carries on to the details page that was being opened.
                Assert.StartsWith("screen: DetailPage", phone.Send("tap close"));
            }
        }
    }
}
