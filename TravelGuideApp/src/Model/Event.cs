/*
 * Holds one event row whose coded string columns (the properties ending in C) are decoded through
 * Crypt.Decode only when first read, and the decoded text is cached in the private fields. Start
 * and end dates are parsed from yyyy-MM-dd text and combined with the decoded time and venue name
 * into DateAndTime and then Subtitle. Many interface members return fixed values (null, false or
 * 0) because an event has no gallery, phone, website or route here. Bookmark state is loaded
 * through IsBookmarkedC with no side effects, while setting IsBookmarked writes to or deletes from
 * the database and raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GuidedToursApp.Data;
using GuidedToursApp.Utils;
using TravelGuideApp.Data;

namespace TravelGuideApp.Model
{
    public class Event : BaseObject, IInfoWindow, IRelated, ISlide, INotifyPropertyChanged
    {
        public override ContentType GetContentType()
        {
            return ContentType.Event;
        }

        public        bool   IsEvent            => true;
        public        bool   IsPlace            => false;
        public        string LabelReservation   => VResources.Get("action_buy_ticket");
        public        int    RelatedPlaceID     { get; set; }
        public        string DateStartC         { get; set; }
        public        string DateEndC           { get; set; }
        public        string TimeC              { get; set; }
        public        string TitleC             { get; set; }
        public        string Price              { get; set; }
        public        string TicketsC           { get; set; }
        public        string ImageNameC         { get; set; }
        public        string DescriptionC       { get; set; }
        /// <summary>
        /// Sets the field directly, so loading a stored flag neither writes a bookmark nor raises a
        /// change. Any non-empty value counts as bookmarked. The getter is there because sqlite-net
        /// fills only properties that have one.
        /// </summary>
        public        string IsBookmarkedC      { get => isBookmarked ? "1" : null; set => isBookmarked = !string.IsNullOrEmpty(value); }
        public        string RelatedPlaceNameC  { get; set; }
        private       bool   isBookmarked;
        private       string dateAndTime;
        private       string description;
        private       string imageName;
        private       string relatedPlaceName;
        private       string subtitle;
        private       string tickets;
        private       string title;
        private       string titleShort;
        public string Direction   => null;
        public string Distance    => null;
        public int    GalleryCount   => 0;
        /// <summary>
        /// IsPaidFree is fixed at true, so Accessible is always false.
        /// </summary>
        public bool Accessible => !IsPaidFree;

        public bool HasBookmarkMode => true;
        /// <summary>
        /// Contacts count as present only when the ticket link decodes to a non-empty string.
        /// </summary>
        public bool HasContacts     => HasTickets;
        public bool HasGallery      => false;
        public bool HasImage        => ImageName != null;
        /// <summary>
        /// A RelatedPlaceID of zero means no linked venue, so there is no location to show.
        /// </summary>
        public bool HasLocation     => RelatedPlaceID != 0;
        public bool HasTickets      => !String.IsNullOrEmpty(TicketsUri);

        public bool IsBookmarked
        {
            get => isBookmarked;
            set
            {
                // Returning on an unchanged value avoids a second database call and a redundant
                // change notification.
                if (isBookmarked == value) return;
                isBookmarked = value;
                if (value)
                {
                    // The database task is started but not awaited, so the setter returns before
                    // the bookmark is stored; the bookmark is keyed by ID together with the
                    // integer value of the content type.
                    TravelGuideApp.Data.Database.Instance.AddBookmarkAsync(ID, (int) GetContentType());
                }
                else
                {
                    TravelGuideApp.Data.Database.Instance.RemoveBookmarkAsync(ID, (int) GetContentType());
                }

                OnPropertyChanged();
            }
        }

        public bool   IsPaidFree       => true;
        /// <summary>
        /// The result of Crypt.Decode is cached through ??; if it is null, decoding runs again on
        /// the next read.
        /// </summary>
        public string Title            => title ?? (title        = Crypt.Decode(TitleC));
        public string TitleUppercased  => Title?.ToUpper();

        public string TitleShort
        {
            get
            {
                // Once computed, the short title is cached; a null title leaves the field null, so
                // it is recomputed on each read.
                if (titleShort == null)
                {
                    // A title over 40 characters is cut to its first 39, then cut back to the last
                    // space with an ellipsis added. For example, if the last space in those 39 is
                    // at index 30, the result is 30 characters plus "…". If there is no space, the
                    // 39 characters are kept with no ellipsis.
                    if (TitleUppercased != null && TitleUppercased.Length > 40)
                    {
                        titleShort = TitleUppercased.Substring(0, 39);
                        if (titleShort.LastIndexOf(" ") != -1)
                            titleShort = titleShort.Substring(0, titleShort.LastIndexOf(" ")) +
                                         "\u2026";
                    }
                    else
                        titleShort = TitleUppercased;
                }

                return titleShort;
            }
        }

        public string Description => description ?? (description = Crypt.Decode(DescriptionC));
        public string EventLabel  => null;
        public string ImageName   => imageName ?? (imageName   = Crypt.Decode(ImageNameC));

        public string Date    => Subtitle;
        public string Time    => null;
        public string DateAlt => null;
        public string TimeAlt => null;

        public string DateAndTime
        {
            get
            {
                // When no start date has been parsed, the field is returned as it is, which is
                // null until a string has been built. Any string built later is returned from the
                // cache.
                if (DateStart == DateTime.MinValue || !String.IsNullOrWhiteSpace(dateAndTime)) return dateAndTime;

                dateAndTime = String.Empty;
                // The dateStart field is read directly because the DateStart call above has
                // already filled it. The parts are a two-digit day, the month abbreviation in the
                // current culture in upper case, and the year, joined by non-breaking spaces so
                // the date never wraps.
                dateAndTime += String.Format("{0}"          + "\u00A0"
                                               + "{1}"      + "\u00A0"
                                               + "{2}",
                                              dateStart.ToString("dd"),
                                              dateStart.ToString("MMM").ToUpper(),
                                              dateStart.ToString("yyyy").ToUpper());
                // The end date is added in the same form after a hyphen with non-breaking spaces
                // on both sides.
                if (DateEnd != DateTime.MinValue)
                {
                    dateAndTime += String.Format("" + "\u00A0"      + "-"
                                                   + "\u00A0" + "{0}"
                                                   + "\u00A0" + "{1}"
                                                   + "\u00A0" + "{2}",
                                                  dateEnd.ToString("dd"),
                                                  dateEnd.ToString("MMM").ToUpper(),
                                                  dateEnd.ToString("yyyy").ToUpper());
                }

                if (!String.IsNullOrWhiteSpace(TimeC))
                {
                    // The time is decoded here and appended after an en dash.
                    dateAndTime += String.Format("" + "\u00A0" + "\u2013"
                                                   + "\u00A0" + "{0}",
                                                  Crypt.Decode(TimeC));
                }

                return dateAndTime;
            }
        }

        public string Phone    => null;
        public string PhoneUri => null;

        public string RelatedPlaceName => relatedPlaceName ?? (relatedPlaceName = Crypt.Decode(RelatedPlaceNameC));

        public string RelatedTitle => VResources.Get("placeholder_venue_list");

        public string RouteName => null;

        public string ShortDate
        {
            get
            {
                // ShortDate is rebuilt on every read and is never cached. The day has no leading
                // zero, unlike in DateAndTime, and the result is empty when there is no start
                // date.
                var shortdate = String.Empty;
                if (DateStart != DateTime.MinValue)
                {
                    shortdate += String.Format("{0}" + "\u00A0" + "{1}",
                                               dateStart.Day, dateStart.ToString("MMM").ToUpper());
                }

                return shortdate;
            }
        }

        public string Subtitle
        {
            get
            {
                if (String.IsNullOrWhiteSpace(subtitle))
                {
                    // If both parts are null the result is "\n". That counts as whitespace, so it
                    // is rebuilt on the next read.
                    subtitle = DateAndTime + '\n' + RelatedPlaceName;
                }

                return subtitle;
            }
        }

        public string            TicketsUri => tickets ?? (tickets = Crypt.Decode(TicketsC));
        public string            Website    => null;

        private DateTime dateStart = DateTime.MinValue;

        public DateTime DateStart
        {
            get
            {
                // Parsing is attempted only while the field still holds MinValue. A failed parse
                // is swallowed, so a malformed column leaves MinValue and is parsed again on every
                // read.
                if (!String.IsNullOrEmpty(DateStartC) && dateStart == DateTime.MinValue)
                {
                    try
                    {
                        dateStart = DateTime.ParseExact(DateStartC, "yyyy-MM-dd", null);
                    }
                    catch
                    {
                    }
                }

                return dateStart;
            }
        }

        private DateTime dateEnd = DateTime.MinValue;

        public DateTime DateEnd
        {
            get
            {
                // Follows the same parse-and-cache rule as DateStart.
                if (!String.IsNullOrEmpty(DateEndC) && dateEnd == DateTime.MinValue)
                {
                    try
                    {
                        dateEnd = DateTime.ParseExact(DateEndC, "yyyy-MM-dd", null);
                    }
                    catch
                    {
                    }
                }

                return dateEnd;
            }
        }

        /// <summary>
        /// GetApiImage is called on every read, so the ImageSource is not cached.
        /// </summary>
        public Xamarin.Forms.ImageSource Image => GetApiImage(ImageName);

        public List<GalleryImage> Gallery => null;

        /// <summary>
        /// Fills the title and image name caches in advance and overwrites any earlier values; the
        /// other decoded properties stay lazy.
        /// </summary>
        public void Decode()
        {
            title     = Crypt.Decode(TitleC);
            imageName = Crypt.Decode(ImageNameC);
        }

        /// <summary>
        /// Completes at once with true, because events have no extra information to load.
        /// </summary>
        public async Task<bool> LoadInfo()
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the IsBookmarked setter raises
        /// a change for "IsBookmarked".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
