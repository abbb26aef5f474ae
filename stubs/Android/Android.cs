// Stand-in for Mono.Android (Android.App, Android.Content, Android.Net, Android.OS, Android.Views):
// the members the Android head calls, acting on the stand-in phone (portrait, data folder from
// the device, intents reported to its screen).
using System;
using Xamarin.Forms.Platform.Android;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        /// <summary>Null for text that is no absolute URI, as the head's null check expects.</summary>
        public static Uri Parse(string uriString) =>
            uriString != null && System.Uri.TryCreate(uriString, UriKind.Absolute, out _) ? new Uri(uriString) : null;
        public override string ToString() => text;
    }
}

namespace Android.Views
{
    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public class Display : Java.Lang.Object
    {
        /// <summary>The stand-in phone is held upright.</summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    public class Context : Java.Lang.Object
    {
        public virtual object GetSystemService(string name) =>
            name == "window" ? new Android.Views.WindowManager() : null;

        /// <summary>The app's private files folder: the device's data folder.</summary>
        public Java.IO.File FilesDir => new Java.IO.File(DeviceHost.File("."));

        /// <summary>No other app is installed on the stand-in phone: the intent is shown on its screen.</summary>
        public virtual void StartActivity(Intent intent) =>
            DeviceHost.Report?.Invoke(("intent: " + intent.Action + " " + intent.Data).TrimEnd());
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
    }

    public static class Application
    {
        /// <summary>The application context: set by the device when it launches the activity.</summary>
        public static Android.Content.Context Context { get; set; }
    }
}
