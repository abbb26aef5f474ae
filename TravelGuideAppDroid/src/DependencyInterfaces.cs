/*
 * Supplies the Android version of the shared IUtils service, registered with the Xamarin.Forms
 * dependency service by the assembly attribute, so shared code can read screen orientation and
 * open a link from the current activity.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Plugin.CurrentActivity;
using TravelGuideApp.Utils;

[assembly: Xamarin.Forms.Dependency(typeof(TravelGuideApp.Droid.DependencyInterfaces))]

namespace TravelGuideApp.Droid
{
    public class DependencyInterfaces : Java.Lang.Object, IUtils
    {
        public DeviceOrientations GetOrientation()
        {
            var surfaceOrientation = Android.App.Application.Context.GetSystemService("window").JavaCast<Android.Views.IWindowManager>().DefaultDisplay.Rotation;
            // Only quarter-turn rotations count as landscape, so a 180-degree rotation falls
            // through to portrait.
            if (surfaceOrientation == SurfaceOrientation.Rotation90 || surfaceOrientation == SurfaceOrientation.Rotation270)
            {
                return DeviceOrientations.Landscape;
            }
            return DeviceOrientations.Portrait;
        }

        public bool IsNotch()
        {
            return false;
        }

        public void SetStatusBarBackgroundColor()
        {
        }

        public void RateApp(string url)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            if (uri == null)
            {
                return;
            }

            var intent = new Intent(Intent.ActionView, uri);
            // The NewTask flag starts the view intent in a separate task.
            intent.AddFlags(ActivityFlags.NewTask);
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }
    }

}
