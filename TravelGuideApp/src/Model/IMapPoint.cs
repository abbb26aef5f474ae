/*
 * A latitude, a longitude and an icon name.
 */
namespace TravelGuideApp.Model
{
    public interface IMapPoint
    {
        double Lat { get; }

        double Lon { get; }

        string Icon { get; }
    }
}
