/*
 * Static settings read across the app: theme colors, store and contact links, the events download
 * address, version numbers, the map's opening view and a license key. All are readonly except the
 * download address, which can be reassigned at run time.
 */
using Xamarin.Forms;

namespace TravelGuideApp
{
    public class AppResources
    {
        public static readonly int APP_ID = 2;

        /// <summary>
        /// Six hex digits with no alpha part, so Color.FromHex gives a fully opaque color.
        /// </summary>
        public static readonly Color APP_COLOR_PRIMARY = Color.FromHex("A50044");
        public static readonly Color APP_COLOR_PRIMARY_DARK = Color.FromHex("7B0032");
        public static readonly string APP_URI_ANDROID = "https://play.google.com/store/apps/details?id=net.selsalin.barcelona";
        public static readonly string APP_URI_IOS = "https://itunes.apple.com/app/id1309608347";

        // Base address of the events download; the device stand-in points it at this machine.
        public static string API_URL = "http://guide-images.example/api/";

        public static readonly string DEVELOPER_EMAIL = "mailto:developer@guide-app.example";

        public static readonly int MAIN_DB_VERSION = 10;
        public static readonly int OBB_FILE_VERSION = 238;

        public static readonly double MAP_CENTER_LAT = 41.385;
        public static readonly double MAP_CENTER_LON = 2.165;
        public static readonly double MAP_START_ZOOM = 10.0;

        public static readonly string GOOGLE_PLAY_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    }
}
