// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: installs the stand-in phone's platform
// services (Platform.cs) into Xamarin.Forms.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms;

public static class Forms
{
    public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
    {
        Device.PlatformServices = new Platform.Android.PlatformServices();
        Device.Info = new Platform.Android.PhoneInfo();
        Device.SetIdiom(TargetIdiom.Phone);
        DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
        DependencyService.Register<IDeserializer, Platform.Android.PropertiesStore>();
    }
}
