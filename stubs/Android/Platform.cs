// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity and the platform services that
// Forms.Init installs. DeviceHost is the hook through which the device program supplies its data
// folder, main thread and screen, and learns of the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android;

public static class DeviceHost
{
    public static string DataDir;                       // the app's files folder
    public static SynchronizationContext MainThread;    // the phone's UI thread
    public static Action<string> Report;                // one line on the phone's screen
    public static Action<Application> Loaded;           // LoadApplication was called
    public static readonly Size Screen = new Size(360, 640);
    internal static string File(string name) => Path.Combine(DataDir ?? Path.GetTempPath(), name);
}

public class FormsAppCompatActivity : global::Android.App.Activity
{
    protected void LoadApplication(Application application)
    {
        Application.Current = application ?? throw new ArgumentNullException(nameof(application));
        DeviceHost.Loaded?.Invoke(application);
    }
}

class PlatformServices : IPlatformServices
{
    public bool IsInvokeRequired => DeviceHost.MainThread != null && SynchronizationContext.Current != DeviceHost.MainThread;
    public string RuntimePlatform => Device.Android;
    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public void BeginInvokeOnMainThread(Action action)
    {
        if (DeviceHost.MainThread == null) action(); else DeviceHost.MainThread.Post(_ => action(), null);
    }

    public Ticker CreateTicker() => new InstantTicker();

    /// <summary>The assemblies of the load context that holds Xamarin.Forms, i.e. this phone's.</summary>
    public Assembly[] GetAssemblies()
    {
        var alc = Type.GetType("System.Runtime.Loader.AssemblyLoadContext");
        var ctx = alc?.GetMethod("GetLoadContext")?.Invoke(null, new object[] { typeof(Application).Assembly });
        return ctx == null ? AppDomain.CurrentDomain.GetAssemblies() : ((IEnumerable<Assembly>)alc.GetProperty("Assemblies").GetValue(ctx)).ToArray();
    }

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
        size == NamedSize.Micro ? 10 : size == NamedSize.Medium ? 17 : size == NamedSize.Large ? 22 : size == NamedSize.Caption ? 12
        : size == NamedSize.Subtitle ? 16 : size == NamedSize.Title ? 24 : size == NamedSize.Header ? 96 : 14;

    public Color GetNamedColor(string name) => Color.Default;

    /// <summary>The stand-in phone has no browser or mail app: the address is shown on its screen.</summary>
    public void OpenUriAction(Uri uri) => DeviceHost.Report?.Invoke("opened: " + uri.OriginalString);

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        Timer timer = null;
        timer = new Timer(_ => BeginInvokeOnMainThread(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
    }

    public void QuitApplication() => DeviceHost.Report?.Invoke("quit");

    /// <summary>A plain estimate of what the native control needs: text by characters and lines,
    /// icons and spinners at their usual sizes, lists filling what they are given.</summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
    {
        switch (view)
        {
            case Label label:
                var size = label.FontSize > 0 ? label.FontSize : 14;
                var wrap = label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap;
                double lineHeight = size * 1.3, max = 0, lines = 0;
                foreach (var line in (label.Text ?? label.FormattedText?.ToString() ?? "").Split('\n'))
                {
                    var w = line.Length * size * 0.55;
                    var over = !double.IsInfinity(widthConstraint) && w > widthConstraint;
                    lines += over && wrap ? Math.Ceiling(w / Math.Max(1, widthConstraint)) : 1;
                    max = Math.Max(max, over ? widthConstraint : w);
                }
                if (label.MaxLines > 0) lines = Math.Min(lines, label.MaxLines);
                return new SizeRequest(new Size(Math.Ceiling(max), Math.Ceiling(lines * lineHeight)), new Size(0, lineHeight));
            case Image _: return new SizeRequest(new Size(24, 24));
            case ActivityIndicator _: return new SizeRequest(new Size(48, 48));
            case ItemsView _:
            case ListView _:
                return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? DeviceHost.Screen.Width : widthConstraint,
                    double.IsInfinity(heightConstraint) ? DeviceHost.Screen.Height : heightConstraint));
            default: return new SizeRequest(new Size(0, 0));
        }
    }

    // Image loading and caching: nothing on the stand-in phone draws images.
    public string GetHash(string input) => throw new NotSupportedException();
    public string GetMD5Hash(string input) => throw new NotSupportedException();
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
}

/// <summary>Animations are off on the stand-in phone (Android's "remove animations"): with
/// SystemEnabled false Xamarin.Forms sets each animation to its end at once.</summary>
class InstantTicker : Ticker
{
    Timer timer;
    public override bool SystemEnabled => false;
    protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals(16)), null, 16, 16);
    protected override void DisableTimer() { timer?.Dispose(); timer = null; }
}

class PhoneInfo : DeviceInfo
{
    public PhoneInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
    public override Size PixelScreenSize => new Size(DeviceHost.Screen.Width * 2, DeviceHost.Screen.Height * 2);
    public override Size ScaledScreenSize => DeviceHost.Screen;
    public override double ScalingFactor => 2;
}

class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

/// <summary>Application.Properties, kept in a file of the data folder.</summary>
class PropertiesStore : IDeserializer
{
    static string FilePath => DeviceHost.File("PropertyStore.forms");
    static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

    public Task<IDictionary<string, object>> DeserializePropertiesAsync()
    {
        if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
        using (var stream = File.OpenRead(FilePath)) return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
    }

    public Task SerializePropertiesAsync(IDictionary<string, object> properties)
    {
        using (var stream = File.Create(FilePath)) serializer.WriteObject(stream, new Dictionary<string, object>(properties));
        return Task.CompletedTask;
    }
}
