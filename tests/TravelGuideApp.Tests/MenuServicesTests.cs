using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TravelGuideApp.Tests
{
    /// <summary>The menu's services and the review prompt, run on the stand-in device.</summary>
    public class MenuServicesTests
    {
        /// <summary>
        /// Main view model type name, used by the reflection helpers inside the phone.
        /// </summary>
        const string VM = "TravelGuideApp.ViewModel.MainViewModel";
        /// <summary>
        /// What the phone prints when the store page opens; both the Rate entry and the review
        /// prompt's first button lead here.
        /// </summary>
        const string Rate = "intent: android.intent.action.VIEW https://play.google.com/store/apps/details?id=net.selsalin.barcelona";
        /// <summary>
        /// What the phone prints when a mail is opened; the feedback entry and the prompt's second
        /// button lead here.
        /// </summary>
        const string Mail = "opened: mailto:developer@guide-app.example";

        /// <summary>
        /// Serves a folder over HTTP with Python's http.server on loopback, so Update events reads
        /// real files or gets 404s.
        /// </summary>
        sealed class EventsServer : IDisposable
        {
            readonly Process process;
            /// <summary>
            /// Base address with a trailing slash, handed to the phone as its API URL.
            /// </summary>
            public string Url { get; }

            public EventsServer(string folder)
            {
                // Stdout is read for the startup line; stderr carries the request log and is
                // redirected so it can be drained.
                var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
                // Port 0 lets the system pick a free port; ArgumentList passes the folder path
                // without quoting.
                foreach (var a in new[] { "-m", "http.server", "0", "--bind", "127.0.0.1", "--directory", folder }) start.ArgumentList.Add(a);
                // Unbuffered output makes the startup line reach stdout at once; otherwise
                // ReadLine below could wait for a buffer flush.
                start.Environment["PYTHONUNBUFFERED"] = "1";
                process = Process.Start(start);
                // An empty handler plus async reading drains the request log so a full pipe cannot
                // stall the server.
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                Url = "http://127.0.0.1:" + Regex.Match(process.StandardOutput.ReadLine() ?? "", @"port (\d+)").Groups[1].Value + "/";
            }

            /// <summary>
            /// Kill then wait frees the server before the next test starts its own.
            /// </summary>
            public void Dispose() { process.Kill(); process.WaitForExit(); process.Dispose(); }
        }

        /// <summary>
        /// Walks up from the test output folder to the one holding the solution file, to find the
        /// stubs folder.
        /// </summary>
        static string Repo()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "TravelGuideApp.slnx"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// Sets the connection state that the phone's connectivity plugin reports; tests call it
        /// before each command whose outcome depends on it.
        /// </summary>
        static void Online(Phone phone, bool online) =>
            phone.Call(phone.CallStatic("Plugin.Connectivity.CrossConnectivity", "Current"), "Override", online);

        /// <summary>
        /// Makes the phone's billing store report the offline map product as bought, so Unlock and
        /// Restore find it.
        /// </summary>
        static void AddStorePurchase(Phone phone) =>
            phone.Call(phone.CallStatic("Plugin.InAppBilling.CrossInAppBilling", "Current"), "AddPurchase", "net.selsalin.barcelona.en.offlinemap");

        /// <summary>
        /// Purchase time as recorded by the view model; the tests treat 0 as nothing recorded.
        /// </summary>
        static long PurchaseTime(Phone phone) => (long)phone.Call(phone.CallStatic(VM, "Instance"), "GetPurchaseTime");

        /// <summary>
        /// Current time in Unix seconds, the unit the purchase time is stored and compared in.
        /// </summary>
        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>A test's own call: the phone's IPreferences (from DependencyService) gets a purchase time.</summary>
        static void SetPurchaseTime(Phone phone, long time)
        {
            // The Xamarin.Forms assembly is taken from the phone's Application subclass, so
            // DependencyService is the phone's copy with its registrations, not the test's.
            var forms = phone.CallStatic("Xamarin.Forms.Application", "Current").GetType().BaseType.Assembly;
            // IPreferences is looked up in the app assembly loaded by the phone, matching what
            // DependencyService knows.
            var prefsType = phone.CallStatic(VM, "Instance").GetType().Assembly.GetType("TravelGuideApp.Data.IPreferences");
            var get = forms.GetType("Xamarin.Forms.DependencyService").GetMethods().First(m => m.Name == "Get").MakeGenericMethod(prefsType);
            // Calls Get with the zero value of its single enum parameter.
            var prefs = get.Invoke(null, new[] { Enum.ToObject(get.GetParameters()[0].ParameterType, 0) });
            // Writes under the key the view model itself reads.
            phone.Call(prefs, "SetLong", phone.CallStatic(VM, "PREF_PURCHASE_TIME"), time);
        }

        /// <summary>
        /// Single-digit counts in screen order; places with no events print no label, so grid
        /// counts 3, 0, 1, 2, 0 give 3, 1, 2.
        /// </summary>
        static string[] EventCounts(string screen) => Regex.Matches(screen, @"Events – (\d)").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Each step taps whichever tab is not active; returns the screen after the last switch,
        /// where a prompt raised by it shows.
        /// </summary>
        static string SwitchTabs(Phone phone, int count)
        {
            for (var i = 0; i < count; i++) phone.Send(phone.Screen.Contains("[1] List*") ? "tap 2" : "tap 1");
            return phone.Screen;
        }

        /// <summary>
        /// Labels, menu and place texts change language, and the choice survives a restart.
        /// </summary>
        [Fact]
        public void SwitchLanguageReloadsLabelsMenuAndDataAndIsKeptAfterARestart()
        {
            string dataDir;
            using (var phone = new Phone())
            {
                dataDir = phone.DataDir;
                Assert.Contains("MON\u00A0–\u00A0FRI", phone.Send("tap item 1"));
                phone.Send("back");
                phone.Send("tap ic_menu");
                var russian = phone.Send("tap Изменить язык на русский");
                Assert.Contains("[1] Список* [2] Карта", russian);
                Assert.Contains("Событий – 3", russian);
                Assert.Contains("Обновить события", phone.Send("tap ic_menu"));
                phone.Send("back");
                var hours = phone.Send("tap item 1");
                // Days and hours come back in Russian with the same non-breaking spacing as in
                // English.
                Assert.Contains("ПН\u00A0–\u00A0ПТ\u202F•\u202F9:00\u00A0–\u00A018:00", hours);
                Assert.Contains("МАЙ\u00A0–\u00A0СЕН", hours);
            }
            // The restarted phone opens in Russian with no command sent.
            using (var phone = new Phone(dataDir))
            {
                Assert.Contains("Событий – 3", phone.Screen);
                phone.Send("tap ic_menu");
                var english = phone.Send("tap Change language to English");
                Assert.Contains("[1] List* [2] Map", english);
                Assert.Contains("Events – 3", english);
            }
        }

        [Fact]
        public void UpdateEventsReplacesTheEventsWithTheServersAndShowsThem()
        {
            // The repository's stub folder answers the update requests; the phone's API URL points
            // at this server.
            using (var server = new EventsServer(Path.Combine(Repo(), "stubs", "events")))
            using (var phone = new Phone(api: server.Url))
            {
                // Online first; offline the update stops at the no-connection message.
                Online(phone, true);
                phone.Send("tap ic_menu");
                var updated = phone.Send("tap Update events");
                Assert.Contains("snackbar: Events have been updated", updated);
                // New events by place in grid order 103, 101, 105, 102, 104: 1, 2, 0, 1, 3.
                Assert.Equal(new[] { "1", "2", "1", "3" }, EventCounts(updated));
                phone.Send("tap ic_menu");
                // The events list now holds the server's eight events.
                Assert.Equal(8, Regex.Matches(phone.Send("tap Events"), @"\] item \d").Count);
            }
        }

        [Fact]
        public void UpdateEventsOfflineOrFailingSaysSoAndKeepsTheOldEvents()
        {
            // An empty temporary folder, so every request first gets a 404.
            var folder = Directory.CreateTempSubdirectory("events").FullName;
            string dataDir;
            using (var server = new EventsServer(folder))
            using (var phone = new Phone(api: server.Url))
            {
                dataDir = phone.DataDir;
                // Offline, the update reports no connection.
                Online(phone, false);
                phone.Send("tap ic_menu");
                Assert.Contains("snackbar: No internet connection available", phone.Send("tap Update events"));

                Online(phone, true);
                phone.Send("tap ic_menu");
                // The server answers 404 and the app reports being unavailable.
                Assert.Contains("snackbar: Temporaly unavailable", phone.Send("tap Update events")); // 404

                // A file whose update fails after the old events were deleted: the delete is rolled back.
                Directory.CreateDirectory(Path.Combine(folder, "events"));
                // Only the file "2" exists, with an empty event list and null dates.
                File.WriteAllText(Path.Combine(folder, "events", "2"), "{\"Events\": [], \"Dates\": null}");
                phone.Send("tap ic_menu");
                Assert.Contains("snackbar: Temporaly unavailable", phone.Send("tap Update events"));
            }
            // After a restart on the same data the counts are the starting 3, 1, 2, so the old
            // events were kept.
            using (var phone = new Phone(dataDir))
                Assert.Equal(new[] { "3", "1", "2" }, EventCounts(phone.Screen));
        }

        /// <summary>
        /// Unlock fails while the store has no purchase; once it has one, Unlock records the time,
        /// returns to the list and lifts the limits.
        /// </summary>
        [Fact]
        public void UnlockSaysPurchaseErrorUntilTheStoreHasThePurchaseThenRecordsItAndUnlocks()
        {
            using (var phone = new Phone())
            {
                phone.Send("tap ic_menu");
                // Menu entry 6 is the paid route 2.
                Assert.StartsWith("screen: PurchasePage", phone.Send("tap 6")); // paid route 2
                var refused = phone.Send("tap UNLOCK");
                Assert.Contains("snackbar: Purchase error. Did not purchase", refused);
                // A refused purchase records no time.
                Assert.Equal(0, PurchaseTime(phone));

                AddStorePurchase(phone);
                var unlocked = phone.Send("tap UNLOCK");
                Assert.Contains("snackbar: Item already purchased. Purchased restored", unlocked);
                Assert.Contains("screen: MainPage > IndexedTabbedPage > ListPage", unlocked);
                // The recorded time lies within a minute of now.
                Assert.InRange(PurchaseTime(phone), Now - 60, Now + 60);

                phone.Send("tap ic_menu");
                // The unlocked route 2 opens with a four-point line.
                Assert.Contains("map line route: 4 points", phone.Send("tap 6"));
                // Tab 1 is the list, whose first item is opened below.
                phone.Send("tap 1");
                // 20 openings would show the ad page while unpaid.
                for (var i = 0; i < 20; i++)
                {
                    // Every one of the twenty openings stays a DetailPage.
                    Assert.StartsWith("screen: DetailPage", phone.Send("tap item 1"));
                    phone.Send("back");
                }
            }
        }

        /// <summary>
        /// Restore records a time only once the store holds the product.
        /// </summary>
        [Fact]
        public void RestorePurchasesRecordsOnlyAPurchaseTheStoreKnows()
        {
            using (var phone = new Phone())
            {
                phone.Send("tap ic_menu");
                Assert.Contains("snackbar: Item has not purchased yet", phone.Send("tap Restore purchases"));
                Assert.Equal(0, PurchaseTime(phone));

                AddStorePurchase(phone);
                phone.Send("tap ic_menu");
                Assert.Contains("snackbar: Item already purchased. You may use", phone.Send("tap Restore purchases"));
                Assert.InRange(PurchaseTime(phone), Now - 60, Now + 60);
            }
        }

        /// <summary>
        /// Download requires a purchase, then a connection, then an OK on the alert.
        /// </summary>
        [Fact]
        public void DownloadOfflineMapNeedsThePurchaseAndAConnectionAndAsksFirst()
        {
            using (var phone = new Phone())
            {
                phone.Send("tap ic_menu");
                // With no purchase time the entry leads to the purchase page.
                Assert.StartsWith("screen: PurchasePage", phone.Send("tap Download offline map"));
                phone.Send("back");

                // A purchase time written directly is enough for the download path.
                SetPurchaseTime(phone, Now);
                Online(phone, false);
                phone.Send("tap ic_menu");
                Assert.Contains("snackbar: To download offline map you need to enable internet", phone.Send("tap Download offline map"));

                Online(phone, true);
                phone.Send("tap ic_menu");
                Assert.Contains("alert: Do you want to download offline map? [OK] [Cancel]", phone.Send("tap Download offline map"));
                // Cancel closes the alert without starting the download.
                Assert.DoesNotContain("map: offline map download started", phone.Send("tap Cancel"));
                phone.Send("tap ic_menu");
                phone.Send("tap Download offline map");
                Assert.Contains("map: offline map download started", phone.Send("tap OK"));
            }
        }

        /// <summary>
        /// Rate opens the store page; Leave us a review opens the mail.
        /// </summary>
        [Fact]
        public void RateAndFeedbackFromTheMenuOpenTheStoreAndTheMail()
        {
            using (var phone = new Phone())
            {
                phone.Send("tap ic_menu");
                Assert.Contains(Rate, phone.Send("tap Rate"));
                phone.Send("tap ic_menu");
                Assert.Contains(Mail, phone.Send("tap Leave us a review"));
            }
        }

        /// <summary>
        /// Bought two days and a minute ago, online: five switches show nothing, the sixth shows
        /// the prompt, and after rating it never comes back, even after a restart.
        /// </summary>
        [Fact]
        public void ReviewPromptShowsOnceAfterSixTabSwitchesWhenBoughtOverTwoDaysAgo()
        {
            string dataDir;
            using (var phone = new Phone())
            {
                dataDir = phone.DataDir;
                Online(phone, true);
                // Two days plus 60 seconds, so the age rule already holds.
                SetPurchaseTime(phone, Now - 2 * 24 * 3600 - 60);
                Assert.DoesNotContain("ReviewPage", SwitchTabs(phone, 5));
                var review = SwitchTabs(phone, 1);
                Assert.StartsWith("screen: ReviewPage", review);
                var rated = phone.Send("tap Give us 5 stars");
                Assert.Contains(Rate, rated);
                Assert.Contains("screen: MainPage", rated);
                // Six more switches no longer open the prompt once it was answered.
                Assert.DoesNotContain("ReviewPage", SwitchTabs(phone, 6));
            }
            using (var phone = new Phone(dataDir))
            {
                Online(phone, true);
                // The restarted phone keeps that state.
                Assert.DoesNotContain("ReviewPage", SwitchTabs(phone, 6));
            }
        }

        /// <summary>
        /// The prompt waits for the purchase to be two days old and for a connection; its second
        /// button sends feedback and returns to the main page.
        /// </summary>
        [Fact]
        public void ReviewPromptWaitsForTwoDaysAndAConnectionAndItsSecondButtonSendsFeedback()
        {
            using (var phone = new Phone())
            {
                Online(phone, true);
                // Ten minutes short of two days, so six switches show nothing.
                SetPurchaseTime(phone, Now - 2 * 24 * 3600 + 600);
                Assert.DoesNotContain("ReviewPage", SwitchTabs(phone, 6));
                SetPurchaseTime(phone, Now - 3 * 24 * 3600);
                Online(phone, false);
                // Three days old but offline: the seventh switch still shows nothing.
                Assert.DoesNotContain("ReviewPage", SwitchTabs(phone, 1));
                Online(phone, true);
                // Online again, the very next switch opens the prompt, as the switch count is
                // already past six.
                Assert.StartsWith("screen: ReviewPage", SwitchTabs(phone, 1));
                var mailed = phone.Send("tap Have a problem");
                Assert.Contains(Mail, mailed);
                Assert.Contains("screen: MainPage", mailed);
            }
        }
    }
}
