/*
 * Checks the data rules directly in this test process, without the Phone harness: InfoBuilder's
 * date and time texts, interval formatting and route steps read from Database. The static
 * constructor runs once before any test, giving Database an in-memory Preferences and a new
 * temporary folder and setting English. Expected strings use non-breaking spaces around dashes and
 * narrow no-break spaces around the bullet.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TravelGuideApp;
using TravelGuideApp.Data;
using TravelGuideApp.Model;
using Xunit;

namespace TravelGuideApp.Tests
{
    /// <summary>
    /// The rules under the pages, run against the bundled sample database in this test process.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// In-memory IPreferences; an unset name returns the caller's default, and reading a value
        /// with another type than written fails the cast.
        /// </summary>
        class Preferences : IPreferences
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            T Get<T>(string name, T defaultValue) => values.TryGetValue(name, out var v) ? (T)v : defaultValue;
            public string GetString(string name, string defaultValue = null) => Get(name, defaultValue);
            public void SetString(string name, string value) => values[name] = value;
            public bool GetBool(string name, bool defaultValue = false) => Get(name, defaultValue);
            public void SetBool(string name, bool value) => values[name] = value;
            public int GetInt(string name, int defaultValue = 0) => Get(name, defaultValue);
            public void SetInt(string name, int value) => values[name] = value;
            public long GetLong(string name, long defaultValue = 0) => Get(name, defaultValue);
            public void SetLong(string name, long value) => values[name] = value;
        }

        static RulesTests()
        {
            var folder = Directory.CreateTempSubdirectory("rules").FullName;
            // Database gets the folder with a trailing slash.
            Database.Init(new Preferences(), folder + "/");
            // English is set so the expected texts are English.
            App.Lang = App.LANG_EN;
        }

        [Fact]
        public async void InfoBuilderWritesClosedDaysAndClosedHoursOnTheirOwnLines()
        {
            var closedDay = await InfoBuilder.Build(101);
            Assert.Equal("mid-MAY\u00A0–\u00A0late-SEP", closedDay.Date);
            // The closed day comes after a line break, below the open hours.
            Assert.Equal("TUE\u00A0–\u00A0SUN\u202F•\u202F10:00\u00A0–\u00A017:30\nclosed MON", closedDay.Time);

            var closedHours = await InfoBuilder.Build(105);
            Assert.Equal("MON\u00A0–\u00A0SUN\u202F•\u202F8:00\u00A0–\u00A020:00\nclosed 14:00\u00A0–\u00A015:00", closedHours.Time);

            // Place 103 has a second season with its own dates and hours in the Alt fields.
            var twoSeasons = await InfoBuilder.Build(103);
            Assert.Equal("MAY\u00A0–\u00A0SEP", twoSeasons.Date);
            Assert.Equal("OCT\u00A0–\u00A0APR", twoSeasons.DateAlt);
            Assert.Equal("10:00\u00A0–\u00A016:00", twoSeasons.TimeAlt);
        }

        [Fact]
        public void IntervalsWriteOpenEndsAndEqualEnds()
        {
            // 9.5 becomes 9:30; 9999 on either end prints as an open end, "to" or "from".
            Assert.Equal("9:30\u00A0–\u00A018:00", new TimeInterval(9.5f, 18f, false).GetInterval());
            Assert.Equal("to 17:00", new TimeInterval(9999f, 17f, false).GetInterval());
            Assert.Equal("from 10:15", new TimeInterval(10.25f, 9999f, false).GetInterval());
            // Equal ends print one time; 13.25 in 12-hour style gives 1:15pm.
            Assert.Equal("1:15pm", new TimeInterval(13.25f, 13.25f, false).GetInterval(TimeInterval.TYPE_12));
            // Both ends open print nothing.
            Assert.Equal("", new TimeInterval(9999f, 9999f, false).GetInterval());

            // With names set, a day interval prints them instead of numbers.
            var days = new Interval(2, 7, true);
            days.SetNames("Tue", "Sun");
            Assert.Equal("Tue\u00A0–\u00A0Sun", days.GetInterval());
            // Equal ends print a single number.
            Assert.Equal("3", new Interval(3, 3, false).GetInterval());
        }

        [Fact]
        public async void RouteStepsEndWithAnExtraStepAtTheLastPlace()
        {
            // Route 1's steps in their order.
            var steps = await Database.Instance.GetRouteStepsAsync(1);

            Assert.Equal(new[] { 11, 12, 13, 14, 15 }, steps.Select(s => s.ID));
            // Only the first and the last step carry a place.
            Assert.Equal(new[] { 101, 0, 0, 0, 103 }, steps.Select(s => s.RelatedPlaceID));
            // The last step sits in segment 2 as its first step.
            Assert.Equal((2, 1), (steps[4].SegmentID, steps[4].SegmentStepID));
            // An unknown route gives an empty list.
            Assert.Empty(await Database.Instance.GetRouteStepsAsync(99));
        }
    }
}
