/*
 * Declares a single parameterless call that shows an interstitial ad.
 */
namespace TravelGuideApp.Ads
{
    public interface IAdInterstitial
    {
        void ShowAd();
    }
}
