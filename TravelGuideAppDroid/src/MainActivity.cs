using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using TravelGuideApp.Data;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TravelGuideApp.Droid
{
    [Activity(Label = "Travel Guide", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            // The database path is joined by plain concatenation, so the folder ends with a separator.
            Database.Init(DependencyService.Get<IPreferences>(), FilesDir.AbsolutePath + "/");
            LoadApplication(new App());
        }
    }
}
