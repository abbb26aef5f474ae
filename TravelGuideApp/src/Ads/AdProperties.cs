/*
 * Holds the AdMob interstitial unit IDs, an action count and store links for a promoted app, with
 * separate Android and iOS values.
 */
namespace TravelGuideApp.Ads
{
    public class AdProperties
    {
        // ADMOB ID
        public const string ADMOB_DROID_INTERSTITIAL_UNIT_ID = "YOUR_ADMOB_DROID_INTERSTITIAL_UNIT_ID";
        public const string ADMOB_IOS_INTERSTITIAL_UNIT_ID = "YOUR_ADMOB_IOS_INTERSTITIAL_UNIT_ID";

        public static readonly int ACTIONS_TO_SHOW_ADS = 20;

        /// <summary>
        /// AdViewModel.LabelPromoAppURL picks one of these two links by runtime platform.
        /// </summary>
        public const string PROMO_APP_DROID_URL = "https://play.google.com/store/apps/details?id=com.example.promoapp";
        public const string PROMO_APP_IOS_URL = "https://itunes.apple.com/us/app/id0000000000";
    }
}
