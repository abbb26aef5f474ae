using System.Collections.Generic;

namespace TravelGuideApp.Map
{
    /// <summary>
    /// One line handed to the map; each point is { lat, lon }.
    /// </summary>
    public class CustomLineFeature
    {
        public List<double[]> Points = new List<double[]>();
    }
}
