/*
 * Eight menu actions, starting with Feedback at 0.
 */
namespace TravelGuideApp.Model
{
    public enum MenuCommand { Feedback, Rate, RestorePurchases, ShowContentType, ShowRoute, SwitchLanguage, UpdateEvents, DownloadOfflineMap }
}
