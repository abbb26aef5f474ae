/*
 * Drives the map tab of a fresh phone through text commands and asserts on what the phone prints:
 * tabs, map layers, point counts, the centre, and the icons and texts of the info window. Send
 * runs a chain of commands and keeps only the last output, so the screens in between are never
 * checked. TapInfoWindow reads the current Screen to find the tap area's index, so it must come
 * right after the command that opened the window. One test restarts on the same data folder to
 * show that a bookmark set from the map is stored.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TravelGuideApp.Tests
{
    /// <summary>
    /// The map. Places have no location in the sample data (hidden coordinates), so the
    /// point source of places and events is empty and every point sits at 0,0; route steps are
    /// the only points, and have no text, so their info window shows only its buttons.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Prefix of every map screen; StartsWith on it proves the map page is the one in front.
        /// </summary>
        const string MapTab = "screen: MainPage > IndexedTabbedPage > MapPage";

        /// <summary>
        /// Select is lazy, so ToList sends every command in order before Last picks the final
        /// output; an empty command list makes Last throw.
        /// </summary>
        static string Send(Phone phone, params string[] commands) => commands.Select(phone.Send).ToList().Last();

        /// <summary>Taps the info window itself (its only tappable without text of its own).</summary>
        static string TapInfoWindow(Phone phone) =>
            phone.Send("tap " + Regex.Match(phone.Screen, @"\[(\d+)\] \(tap area\)").Groups[1].Value);

        /// <summary>
        /// Opens the menu, the events list, the first event and its Show on map button; returns the
        /// map screen with that event's window open.
        /// </summary>
        static string ShowEventOnMap(Phone phone) => Send(phone, "tap ic_menu", "tap Events", "tap item 1", "tap Show on map");

        /// <summary>
        /// The map icon and the Map tab title both select the second tab, and the list icon goes
        /// back; the point layers exist but hold no points.
        /// </summary>
        [Fact]
        public void MapTabAndSwitchButtonsHandTheMapThePointSource()
        {
            // Dispose quits the app if it has not finished by itself.
            using (var phone = new Phone())
            {
                var map = phone.Send("tap ic_map_white");
                Assert.StartsWith(MapTab, map);
                Assert.Contains("tabs: [1] List [2] Map*", map);
                Assert.Contains("map layers: route-line(route), clusters(points), points(points)", map);
                Assert.Contains("map points points (clustered): 0", map);

                Assert.StartsWith("screen: MainPage > IndexedTabbedPage > ListPage", phone.Send("tap ic_windows_white"));
                Assert.StartsWith(MapTab, phone.Send("tap Map"));
            }
        }

        [Fact]
        public void TappingAPointOpensItsInfoWindowWhichOpensDetailsBookmarksAndCloses()
        {
            // Kept outside the first using so the second Phone reopens this data folder as a
            // restart.
            string dataDir;
            using (var phone = new Phone())
            {
                dataDir = phone.DataDir;
                // A route step: its window stays open on an empty spot and opens the step's place (103).
                var step = Send(phone, "tap ic_menu", "tap ic_directions", "tap point RouteStep 15", "tap empty spot");
                // Step 15's window shows only its chevron buttons and, unlike an event's window,
                // has no close button and survives the empty-spot tap.
                Assert.Contains("<ic_chevron_right.png>", step);
                Assert.DoesNotContain("ic_close", step);
                // Tapping the window opens place 103's details; "OCT – APR" is the DateAlt that
                // RulesTests reads for 103.
                Assert.Contains("OCT\u00A0–\u00A0APR", TapInfoWindow(phone));

                // An event's window: rows, bookmark (written), details, close button, empty spot.
                phone.Send("back");
                // Back from the details returns to the map first, so the menu is reachable again.
                var window = ShowEventOnMap(phone);
                Assert.Contains("20 €", window);
                // The grey outline turns cyan in the window; the restart below checks it was
                // written.
                Assert.Contains("<ic_bookmark_border_cyan800_24dp.png>", phone.Send("tap ic_bookmark_border_grey600"));
                Assert.StartsWith("screen: DetailPage", TapInfoWindow(phone));
                Assert.Contains("20 €", phone.Send("tap Show on map"));
                // The close button hides the window, so the price text disappears.
                Assert.DoesNotContain("20 €", phone.Send("tap ic_close"));
                // The List tab still holds the events list, so item 1 here is the same event.
                Assert.Contains("20 €", Send(phone, "tap List", "tap item 1", "tap Show on map"));
                // An empty spot closes an event's window, unlike a route step's.
                Assert.DoesNotContain("20 €", phone.Send("tap empty spot"));
            }
            using (var phone = new Phone(dataDir))
            {
                var events = Send(phone, "tap ic_menu", "tap Events");
                // Item 1 is now followed directly by the filled bookmark icon, proving the
                // bookmark outlived the restart.
                Assert.Matches(@"\[3\] item 1\s+\[4\] <ic_bookmark_24dp.png>", events);
            }
        }

        [Fact]
        public void ShowOnMapFromAnEventReturnsToTheMapOnItsVenueWithItsInfoWindow()
        {
            using (var phone = new Phone())
            {
                // Before any point is chosen the map prints this centre; showing the event moves
                // it.
                Assert.Contains("map: centre 41.385,2.165", phone.Send("tap Map"));

                var map = ShowEventOnMap(phone);
                Assert.StartsWith(MapTab, map);
                Assert.Contains("tabs: [1] List [2] Map*", map);
                // The venue (place 103) has no location in the sample data: 0,0.
                Assert.Contains("map: centre 0,0", map);
                Assert.Contains("20\u00A0MAY\u00A02026", map);
                Assert.Contains("20 €", map);
                Assert.Contains("<ic_close_grey600_24dp.png>", map);
            }
        }

        [Fact]
        public void RoutesShowTheirStepsMoveThroughThemAndLeaveForTheContentPoints()
        {
            using (var phone = new Phone())
            {
                // The first directions entry in the menu opens route 1 on the map.
                var route = Send(phone, "tap ic_menu", "tap ic_directions");
                Assert.StartsWith(MapTab, route);
                // Five line points and five markers match steps 11 to 15 in RulesTests.
                Assert.Contains("map line route: 5 points", route);
                Assert.Contains("map points points: 5", route);
                // Step 11 has place 101 and gets the place icon; step 12 has no place and gets the
                // plain step icon.
                Assert.Contains("point RouteStep 11 at 0,0 <ic_route_place>", route);
                Assert.Contains("point RouteStep 12 at 0,0 <ic_route_step>", route);
                // The info window is up (buttons only: steps have no text), no close or filter button.
                Assert.Contains("<ic_chevron_left.png>", route);
                // A route window has neither a close nor a bookmark button.
                Assert.DoesNotContain("ic_close", route);
                Assert.DoesNotContain("ic_bookmark", route);

                // Step 12 has no place; back at step 11 the window opens place 101.
                phone.Send("tap ic_chevron_right");
                // On step 12 the tap leaves the map in front, because that step has no place to
                // open.
                Assert.StartsWith(MapTab, TapInfoWindow(phone));
                phone.Send("tap ic_chevron_left");
                // Back on step 11 the window opens place 101, whose date starts "mid-MAY".
                Assert.Contains("mid-MAY", TapInfoWindow(phone));

                // Choosing Places from the menu drops the route and returns to the list tab.
                Assert.StartsWith("screen: MainPage > IndexedTabbedPage > ListPage", Send(phone, "back", "tap ic_menu", "tap Places"));
                var points = phone.Send("tap Map");
                // The point source is back: no route line, no chevrons, and the window shows the
                // bookmark outline.
                Assert.Contains("map points points (clustered): 0", points);
                Assert.DoesNotContain("map line", points);
                Assert.DoesNotContain("ic_chevron", points);
                Assert.Contains("<ic_bookmark_border_grey600_24dp.png>", points);

                // Show on map from a route's details also opens its line.
                var fromDetails = Send(phone, "tap ic_menu", "tap Routes", "tap item 1", "tap Show on map");
                Assert.StartsWith(MapTab, fromDetails);
                Assert.Contains("map line route: 5 points", fromDetails);

                // Route 2 is paid.
                var menu = phone.Send("tap ic_menu");
                // The last directions entry is route 2; its tap index is read from the menu rather
                // than fixed.
                var paid = Regex.Matches(menu, @"\[(\d+)\] <ic_directions").Last().Groups[1].Value;
                Assert.StartsWith("screen: PurchasePage", phone.Send("tap " + paid));
            }
        }

        /// <summary>
        /// The location button only shows the position; leaving and reopening the map turns on
        /// tracking, and leaving again turns it off.
        /// </summary>
        [Fact]
        public void LocationButtonShowsTheLocationThenTrackingFollowsTheMapPage()
        {
            using (var phone = new Phone())
            {
                var shown = Send(phone, "tap Map", "tap ic_my_location");
                Assert.Contains("| my location shown", shown);
                Assert.DoesNotContain("tracking location", shown);

                Assert.Contains("| tracking location", Send(phone, "tap List", "tap Map"));
                phone.Send("tap List");
                // The view model is read by reflection inside the phone, on its main thread, after
                // the switch to List.
                var vm = phone.CallStatic("TravelGuideApp.ViewModel.MainViewModel", "Instance");
                Assert.False((bool)phone.Call(phone.Call(vm, "MapMethods"), "tracking"));
            }
        }
    }
}
