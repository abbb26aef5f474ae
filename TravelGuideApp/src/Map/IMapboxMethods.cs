/*
 * ClickResult carries an id, a type and coordinates, and LayerType names three layer kinds.
 * IMapboxMethods feeds point and line feature lists into sources named by string id. It adds or
 * removes layers by id and sets bounds, zoom, center and a marker. SetMapViewCenter defaults
 * newZoom to -1.
 */
using System.Collections.Generic;

namespace TravelGuideApp.Map
{
    public struct ClickResult
    {
        public int ID;
        public int Type;
        public double Lat;
        public double Lon;
    }




    public enum LayerType
    {
        LineLayer, CircleLayer, SymbolLayer
    }




    public interface IMapboxMethods
    {
        void SetPointFeatureSource(List<CustomPointFeature> list, string sourceID, bool clustered = false);

        void SetLineFeatureSource(List<CustomLineFeature> list, string sourceID);

        void AddLayers(string[] layers, string[] sources, string[] filterStyles, string[] below = null);


        void RemoveLayers(string[] layers);

        void SetMapViewBounds(double northLatitude, double eastLongitude, double southLatitude, double westLongitude);

        void SetMapViewZoom(double newZoom);

        void SetMapViewCenter(double lat, double lon, double newZoom = -1);

        void SetMarkerPosition(double lat, double lon);
    }
}
