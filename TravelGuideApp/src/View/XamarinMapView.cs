/*
 * An empty view type with no members of its own.
 */
using Xamarin.Forms;

namespace TravelGuideApp.View
{
    public class XamarinMapView : Xamarin.Forms.View
    {
    }
}
