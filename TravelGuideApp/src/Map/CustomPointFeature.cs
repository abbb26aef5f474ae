using TravelGuideApp.Model;

namespace TravelGuideApp.Map
{
    /// <summary>
    /// One map point handed to the map: the item it stands for and where it is drawn.
    /// </summary>
    public class CustomPointFeature
    {
        public int ID;
        public ContentType Type;
        public double Lat;
        public double Lon;
        public string Icon;
    }
}
