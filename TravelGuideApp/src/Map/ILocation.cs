/*
 * Three location operations, none taking arguments or returning values.
 */
namespace TravelGuideApp.Map
{
    public interface ILocation
    {
        void ShowLocation();

        void StartLocation();
        
        void StopLocation();

    }
}
