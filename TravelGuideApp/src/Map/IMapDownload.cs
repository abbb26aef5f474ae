/*
 * One parameterless call that starts an offline map download.
 */
namespace TravelGuideApp.Map
{
    public interface IMapDownload
    {
        void StartDownloadOfflineMap();
    }
}
