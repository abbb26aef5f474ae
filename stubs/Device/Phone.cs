// The stand-in phone (no real counterpart): launches the app's MainLauncher activity as Android
// does, then is the platform (navigation, appearing, alerts, layout, scrolling) and the phone's
// screen and touch in text. In-process use: new Phone(options, output).Start(), Send(command), Quit().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TravelGuideApp.Data;
using TravelGuideApp.Map;
using TravelGuideApp.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace TravelGuideDevice;

public sealed partial class Phone
{
    public const double Width = 360, Height = 640;
    readonly TextWriter output;
    readonly StringBuilder printed = new StringBuilder();
    readonly Looper looper = new Looper();
    readonly Navigation navigation;
    readonly Snackbar snackbar;
    readonly MapStandIn map;
    readonly string api;
    readonly HashSet<ScrollView> scrollViews = new HashSet<ScrollView>();
    List<Page> appeared = new List<Page>();
    Application app;
    volatile AlertArguments alert;

    public string DataDir { get; }
    public bool Finished { get; private set; }

    /// <param name="options">--data DIR (default: a fresh temporary folder), --api URL</param>
    /// <param name="output">gets all the phone prints, as it prints it (may be null)</param>
    public Phone(string[] options, TextWriter output = null)
    {
        this.output = output;
        for (var i = 0; i < options.Length; i++)
            if (options[i] == "--data" && i + 1 < options.Length) DataDir = options[++i];
            else if (options[i] == "--api" && i + 1 < options.Length) api = options[++i];
            else throw new ArgumentException("unknown option " + options[i] + " (use --data DIR, --api URL)");
        DataDir = Path.GetFullPath(DataDir ?? Path.Combine(Path.GetTempPath(), "travelguide-phone-" + Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(DataDir);
        navigation = new Navigation(this);
        snackbar = new Snackbar(this);
        map = new MapStandIn(this);
        looper.OnError = e => Event("exception: " + Describe(e));
        looper.AfterEach = UpdateAppearing;
    }

    /// <summary>Launches the app; returns the first screen.</summary>
    public string Start() { looper.Invoke(() => { Launch(); return 0; }); return Finish(); }

    /// <summary>One command (tap N, tap TEXT, back, scroll Y, quit); returns what the phone printed for it.</summary>
    public string Send(string command)
    {
        command = (command ?? "").Trim();
        if (Finished) return "the app is closed\n";
        if (command == "quit") { Quit(); return Take(); }
        looper.Invoke(() => { try { Execute(command); } catch (Exception e) { Event("exception: " + Describe(e)); } return 0; });
        return Finish();
    }

    /// <summary>Runs f on the phone's main thread (a test's own calls into the app).</summary>
    public object OnMainThread(Func<object> f) => looper.Invoke(f);

    public void Quit() { Finished = true; looper.Stop(); }

    internal void Event(string line) { lock (printed) { printed.Append(line).Append('\n'); output?.WriteLine(line); } }

    string Take() { lock (printed) { var s = printed.ToString(); printed.Clear(); return s; } }

    string Finish()
    {
        if (!looper.WaitSettled(() => alert != null)) Event("(still busy after 15 s)");
        if (!Finished) looper.Invoke(() => { PrintScreen(); return 0; });
        return Take();
    }

    static string Describe(Exception e)
    {
        while ((e is TargetInvocationException || e is InvalidOperationException) && e.InnerException != null) e = e.InnerException;
        var trace = e.StackTrace?.Split('\n').Select(l => l.Trim()).ToList();
        var frame = trace?.FirstOrDefault(l => l.Contains("TravelGuideApp")) ?? trace?.FirstOrDefault();
        return e.GetType().Name + ": " + e.Message + (frame != null ? " (" + frame + ")" : "");
    }

    /// <summary>What Android and FormsAppCompatActivity do: create the launcher activity, OnCreate, start the app.</summary>
    void Launch()
    {
        DeviceHost.DataDir = DataDir;
        DeviceHost.MainThread = looper;
        DeviceHost.Report = Event;
        DeviceHost.Loaded = a => app = a;
        if (api != null) TravelGuideApp.AppResources.API_URL = api;
        DependencyService.RegisterSingleton<IPreferences>(new Preferences(DataDir));
        DependencyService.RegisterSingleton<INotify>(snackbar);
        DependencyService.RegisterSingleton<IBarDimensions>(new BarDimensions());
        DependencyService.RegisterSingleton<IMapboxMethods>(map);
        DependencyService.RegisterSingleton<ILocation>(map);
        DependencyService.RegisterSingleton<IMapDownload>(map);

        var head = typeof(TravelGuideApp.Droid.DependencyInterfaces).Assembly;
        var type = head.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true)
            ?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + head.GetName().Name);
        var activity = (Android.App.Activity)Activator.CreateInstance(type);
        Android.App.Application.Context = activity;
        try { type.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(activity, new object[] { null }); }
        catch (Exception e) { Event("exception: " + Describe(e)); }
        if (app == null) { Event("the activity loaded no application"); return; }

        app.NavigationProxy.Inner = navigation;
        MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
        {
            alert = a;
            Event("alert: " + Join(a.Title, a.Message) + string.Concat(new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => " [" + b + "]")));
        });
        app.DescendantAdded += (s, e) => Attach(e.Element);
        foreach (var e in app.Descendants()) Attach(e);
        app.SendStart();
        UpdateAppearing();
    }

    /// <summary>A renderer's part for each element: it has a platform; scroll requests are answered.</summary>
    void Attach(Element e)
    {
        if (e is VisualElement ve && !ve.IsPlatformEnabled) ve.IsPlatformEnabled = true;
        if (e is ScrollView sv && scrollViews.Add(sv))
            sv.ScrollToRequested += (s, a) => looper.Post(_ =>
            {
                // The request's ShouldAnimate flag is ignored. The offset is set in one step and
                // ScrollFinished is sent right after, whereas Xamarin.Forms' Android renderer
                // scrolls smoothly when asked to animate.
                var p = a.Mode == ScrollToMode.Element ? sv.GetScrollPositionForElement((VisualElement)a.Element, a.Position) : new Point(a.ScrollX, a.ScrollY);
                sv.SetScrolledPosition(Math.Max(0, p.X), Math.Max(0, p.Y));
                sv.SendScrollFinished();
            }, null);
    }

    /// <summary>The pages shown, outermost first. forScreen: an open menu replaces the detail; for
    /// appearing, the menu page counts as shown beside the detail, as on Android.</summary>
    List<Page> Shown(bool forScreen)
    {
        var list = new List<Page>();
        for (var page = navigation.Modals.LastOrDefault() ?? app?.MainPage; page != null;)
        {
            list.Add(page);
            if (page is FlyoutPage fp)
            {
                if (forScreen && fp.IsPresented) { page = fp.Flyout; continue; }
                if (!forScreen && fp.Flyout != null) list.Add(fp.Flyout);
                page = fp.Detail;
            }
            else page = (page as IPageContainer<Page>)?.CurrentPage;
        }
        return list;
    }

    /// <summary>Keeps Appearing/Disappearing in step with the pages shown.</summary>
    void UpdateAppearing()
    {
        if (app == null || Finished) return;
        var now = Shown(false);
        var gone = appeared.Where(p => !now.Contains(p)).Reverse().ToList();
        var come = now.Where(p => !appeared.Contains(p)).ToList();
        appeared = now;
        foreach (var p in gone) p.SendDisappearing();
        foreach (var p in come) p.SendAppearing();
    }

    /// <summary>Lays out every shown page at the phone's size (the menu drawer at 80% width).</summary>
    void LayoutPages()
    {
        var screen = new Rectangle(0, 0, Width, Height);
        var drawer = new Rectangle(0, 0, Math.Min(320, Width * 0.8), Height);
        foreach (var page in Shown(false))
        {
            foreach (var e in Tree(page)) Attach(e);
            if (page is FlyoutPage fp) { fp.FlyoutBounds = drawer; fp.DetailBounds = screen; }
            var bounds = page.Parent is FlyoutPage f && f.Flyout == page ? drawer : screen;
            if (page.Bounds != bounds) page.Layout(bounds);
        }
    }

    void Execute(string command)
    {
        var parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts.FirstOrDefault() ?? "")
        {
            case "tap":
                var index = int.TryParse(arg, out var n) ? n - 1 : tappables.FindIndex(t => t.Text.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0);
                if (arg == "" || index < 0 || index >= tappables.Count) { Event("nothing to tap: " + arg); return; }
                snackbar.Current = null;
                tappables[index].Tap();
                break;
            case "back": Back(); break;
            // The offset is clamped only at 0 and not to the content's height. A scroll past the
            // end is therefore kept here, while a real ScrollView stops at the end of its content.
            case "scroll":
                var sv = Find<ScrollView>(Shown(true).LastOrDefault());
                if (sv == null || !double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) { Event("nothing to scroll"); return; }
                ((IScrollViewController)sv).SetScrolledPosition(sv.ScrollX, Math.Max(0, y));
                break;
            case "": break;
            default: Event("unknown command: " + command + " (tap N | tap TEXT | back | scroll Y | quit)"); break;
        }
    }

    /// <summary>Android's back button: alert, modal page, open menu, then the main page; else the activity ends.</summary>
    void Back()
    {
        var modal = navigation.Modals.LastOrDefault();
        var menu = Shown(true).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
        if (alert != null) Answer(false);
        else if (modal != null) { if (!modal.SendBackButtonPressed()) app.NavigationProxy.PopModalAsync(); }
        else if (menu != null) menu.IsPresented = false;
        else if (app?.MainPage?.SendBackButtonPressed() != true) { Event("activity finished"); Quit(); }
    }

    void Answer(bool accept) { var a = alert; alert = null; a.SetResult(accept); }

    static IEnumerable<Element> Tree(Element e) => new[] { e }.Concat(e.Descendants());

    static T Find<T>(Element root) where T : Element =>
        root == null ? null : root as T ?? root.LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);

    /// <summary>The platform side of Application.NavigationProxy: the modal stack; other pushes go to the NavigationPage.</summary>
    sealed class Navigation : INavigation
    {
        readonly Phone phone;
        public readonly List<Page> Modals = new List<Page>();
        public Navigation(Phone phone) { this.phone = phone; }

        INavigation Main => (phone.app?.MainPage as NavigationPage)?.Navigation ?? throw new InvalidOperationException("the main page is no NavigationPage");
        public IReadOnlyList<Page> ModalStack => Modals.ToList();
        public IReadOnlyList<Page> NavigationStack => Main.NavigationStack;

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The animated flag is ignored, so the page is added and Appearing is raised at once,
        /// while Xamarin.Forms on Android animates the modal push when the flag is true.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            foreach (var e in Tree(page)) phone.Attach(e);
            Modals.Add(page);
            phone.UpdateAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        /// <summary>
        /// Here too the animated flag changes nothing, and the page leaves without any transition.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated)
        {
            var page = Modals.LastOrDefault() ?? throw new InvalidOperationException("no modal page to pop");
            Modals.Remove(page);
            phone.UpdateAppearing();
            return Task.FromResult(page);
        }

        public Task PushAsync(Page page) => Main.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Main.PushAsync(page, animated);
        public Task<Page> PopAsync() => Main.PopAsync();
        public Task<Page> PopAsync(bool animated) => Main.PopAsync(animated);
        public Task PopToRootAsync() => Main.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Main.PopToRootAsync(animated);
        public void InsertPageBefore(Page page, Page before) => Main.InsertPageBefore(page, before);
        public void RemovePage(Page page) => Main.RemovePage(page);
    }
}
