/*
 * Defines a device orientation enum and a device helper interface, which AdViewModel resolves
 * through DependencyService.
 */
namespace TravelGuideApp.Utils
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IUtils
    {
        void RateApp(string url);
        DeviceOrientations GetOrientation();
        bool IsNotch();
        void SetStatusBarBackgroundColor();
    }
}
