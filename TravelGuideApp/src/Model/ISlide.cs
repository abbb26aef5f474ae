/*
 * Text, flags and an image for one item, plus LoadInfo, an async call returning a bool.
 * IsBookmarked is the only settable member. Gallery holds GalleryImage objects, the type
 * Database.GetImagesAsync returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace TravelGuideApp.Model
{
    public interface ISlide
    {
        int GalleryCount { get; }

        string LabelReservation { get; }

        string TitleUppercased { get; }

        string Description { get; }

        string Date { get; }

        string Time { get; }

        string DateAlt { get; }

        string TimeAlt { get; }

        string Price { get; }

        string Phone { get; }

        string PhoneUri { get; }

        string RouteName { get; }

        string TicketsUri { get; }

        string Website { get; }

        string RelatedTitle { get; }

        bool IsBookmarked { get; set; }

        bool IsPaidFree { get; }

        bool HasContacts { get; }

        bool HasGallery { get; }

        bool HasLocation { get; }

        bool HasTickets { get; }

        ImageSource Image { get; }

        List<GalleryImage> Gallery { get; }


        Task<bool> LoadInfo();
    }
}
