// Stand-in for Plugin.CurrentActivity: remembers the activity the head hands it.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity;

public class CurrentActivityImplementation
{
    public Activity Activity { get; set; }
    public void Init(Activity activity, Bundle bundle) { Activity = activity; }
}

public static class CrossCurrentActivity
{
    public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
}
