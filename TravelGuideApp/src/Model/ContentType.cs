/*
 * Place is 0, so Event is 1 and Route is 4; Database stores these values as bookmark id_type.
 */
namespace TravelGuideApp.Model
{
    public enum ContentType { Map = -2, Any = -1, Place, Event, RouteStep, Tour, Route, Image }
}
