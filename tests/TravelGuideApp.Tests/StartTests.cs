/*
 * Launches a fresh phone and checks its first screen: the list tab with five places in their
 * order, the event-count labels, and the menu page. Places without events print no count label, so
 * the grid's counts 3, 0, 1, 2, 0 appear as 3, 1, 2.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TravelGuideApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheSamplePlacesInTheirOrderAndTheMenu()
        {
            using (var phone = new Phone())
            {
                Assert.StartsWith("screen: MainPage > IndexedTabbedPage > ListPage", phone.Screen);
                Assert.Contains("Places", phone.Screen);
                // Grid order 103, 101, 105, 102, 104 carries 3, 0, 1, 2, 0 events.
                Assert.Equal(5, Regex.Matches(phone.Screen, @"\] item \d").Count);
                var counts = Regex.Matches(phone.Screen, @"Events – (\d)").Select(m => m.Groups[1].Value);
                Assert.Equal(new[] { "3", "1", "2" }, counts);

                var menu = phone.Send("tap ic_menu");
                Assert.StartsWith("screen: MainPage > MenuPage", menu);
                Assert.Contains("Update events", menu);
            }
        }
    }
}
