/*
 * A title, a subtitle and an image for one item.
 */
using Xamarin.Forms;


namespace TravelGuideApp.Model
{
    public interface IRelated
    {
        string Title { get; }

        string Subtitle { get; }

        ImageSource Image { get; }
    }
}
