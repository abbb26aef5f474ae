// Stand-in for Mono.Android's Java bindings (Java.Lang.Object, Java.IO.File) and Android.Runtime's
// JavaCast: plain .NET objects on the stand-in phone.
namespace Java.Lang
{
    public class Object { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    public static class JavaObjectExtensions
    {
        /// <summary>On the stand-in every Java object is a .NET object: the cast is a .NET cast.</summary>
        public static T JavaCast<T>(this object instance) where T : class => (T)instance;
    }
}
