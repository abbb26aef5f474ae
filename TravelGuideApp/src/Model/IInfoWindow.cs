/*
 * Read-only strings, two flags and an image for one item; only IsBookmarked can be set.
 */
using Xamarin.Forms;


namespace TravelGuideApp.Model
{
    public interface IInfoWindow
    {
        string Title { get; }

        string Date { get; }

        string Time { get; }

        string Price { get; }

        string Direction{ get; }

        string Distance { get; }

        bool HasImage { get; }

        bool HasBookmarkMode { get; }

        bool IsBookmarked { get; set; }

        ImageSource Image { get; }
    }
}
