/*
 * Holds app-wide static state (current page, action count, language codes, preference keys),
 * starts the app on the main page inside a navigation stack, and gives Unix-second timestamps.
 */
using System;
using TravelGuideApp.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TravelGuideApp
{
    public partial class App : Application
    {
        public static ActivePage CurrentPage = ActivePage.MAIN;
        public static int ActionsDone { get; set; }

        /// <summary>
        /// Lang defaults to 0, which matches neither code until it is assigned.
        /// </summary>
        public static readonly int LANG_RU = 1;
        public static readonly int LANG_EN = 2;

        public static int Lang { get; set; }

        public static readonly String PREF_DB_VERSION = "db_version";
        public static readonly String PREF_LANG = "lang";
        public static readonly String IS_MAP_DOWNLOADED = "IS_MAP_DOWNLOADED";

        public App()
        {
            InitializeComponent();
            // NavigationPage gives a page stack to push onto, with white title-bar text.
            MainPage = new NavigationPage(new MainPage()) { BarTextColor = Color.White };
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        public static long TimeStamp()
        {
            // DateTimeOffset keeps the local offset, so the seconds count from the Unix epoch in
            // UTC whatever the time zone.
            return (new DateTimeOffset(DateTime.Now)).ToUnixTimeSeconds();
        }
    }
}
