// Test harness for the stand-in phone (stubs/Device): each Phone runs in its own
// AssemblyLoadContext, so every launch has fresh statics (Xamarin.Forms' Application and
// DependencyService, the app's singletons). A restart is a new Phone on the same data folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace TravelGuideApp.Tests;

public sealed class Phone : IDisposable
{
    static readonly string Folder = Path.GetDirectoryName(typeof(Phone).Assembly.Location);
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
    readonly PhoneContext context = new PhoneContext();
    readonly object phone;

    /// <summary>What the phone printed last: at launch its first screen, then each Send's output.</summary>
    public string Screen { get; private set; }
    public string DataDir => (string)Get(phone, "DataDir");
    /// <summary>True once the app closed (back on the main screen, or Quit).</summary>
    public bool Finished => (bool)Get(phone, "Finished");

    /// <param name="dataDir">data folder (null: a fresh temporary one)</param>
    /// <param name="api">the events server's address for AppResources.API_URL, e.g. http://127.0.0.1:8000/</param>
    public Phone(string dataDir = null, string api = null)
    {
        var type = context.LoadFromAssemblyPath(Path.Combine(Folder, "Device.dll")).GetType("TravelGuideDevice.Phone", true);
        var options = new[] { dataDir != null ? "--data" : null, dataDir, api != null ? "--api" : null, api }.Where(o => o != null).ToArray();
        phone = type.GetConstructors().Single().Invoke(new object[] { options, null });
        Screen = (string)Access(type, phone, "Start");
    }

    /// <summary>One command (tap N, tap TEXT, back, scroll Y); returns what the phone printed for it.</summary>
    public string Send(string command) => Screen = (string)Access(phone.GetType(), phone, "Send", command);

    public void Quit() => Access(phone.GetType(), phone, "Quit");
    public void Dispose() { if (!Finished) Quit(); }

    /// <summary>A static member of a type inside this phone, on its main thread: a property or field
    /// is read (no args) or set (one arg); a method is called.</summary>
    public object CallStatic(string typeName, string member, params object[] args) => OnMainThread(() => Access(FindType(typeName), null, member, args));

    /// <summary>The same for an instance member of an object that came from this phone.</summary>
    public object Call(object target, string member, params object[] args) => OnMainThread(() => Access(target.GetType(), target, member, args));

    object OnMainThread(Func<object> f) => Access(phone.GetType(), phone, "OnMainThread", f);

    static object Get(object target, string member) => Access(target.GetType(), target, member);

    static object Access(Type type, object target, string member, params object[] args)
    {
        var property = args.Length <= 1 ? type.GetProperty(member, All) : null;
        var field = args.Length <= 1 ? type.GetField(member, All) : null;
        try
        {
            if (property != null) { if (args.Length == 0) return property.GetValue(target); property.SetValue(target, args[0]); return null; }
            if (field != null) { if (args.Length == 0) return field.GetValue(target); field.SetValue(target, args[0]); return null; }
            var method = type.GetMethods(All).FirstOrDefault(m => m.Name == member && m.GetParameters().Length == args.Length)
                ?? throw new MissingMemberException(type.FullName, member);
            return method.Invoke(target, args);
        }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    Type FindType(string name) => context.Assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ?? throw new TypeLoadException(name + " is not loaded in the phone");

    /// <summary>Loads every non-framework assembly of the test folder anew (framework ones are shared)
    /// and the native libraries (sqlite) from the folder's runtimes.</summary>
    sealed class PhoneContext : AssemblyLoadContext
    {
        readonly AssemblyDependencyResolver resolver = new AssemblyDependencyResolver(typeof(Phone).Assembly.Location);
        public PhoneContext() : base("phone") { }

        protected override Assembly Load(AssemblyName name)
        {
            var path = resolver.ResolveAssemblyToPath(name) ?? Path.Combine(Folder, name.Name + ".dll");
            return !File.Exists(path) || File.Exists(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), name.Name + ".dll")) ? null : LoadFromAssemblyPath(path);
        }

        protected override IntPtr LoadUnmanagedDll(string name) =>
            resolver.ResolveUnmanagedDllToPath(name) is string path ? LoadUnmanagedDllFromPath(path) : IntPtr.Zero;
    }
}
