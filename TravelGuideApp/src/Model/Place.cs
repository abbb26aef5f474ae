/*
 * Models a place for the map, slide and related-item views by keeping encoded column values in the
 * C-suffixed properties and decoding each one lazily through Crypt.Decode into a cached private
 * field on first read. Derived flags such as HasContacts, HasTickets and HasLocation are
 * recomputed from those decoded values on every access. LoadInfo fills the date, time, price and
 * gallery values once from InfoBuilder and the database, and the private setters raise
 * PropertyChanged so bound views refresh. Bookmark changes write through to Database.Instance and
 * notify listeners.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using TravelGuideApp.Data;
using GuidedToursApp.Data;
using GuidedToursApp.Utils;

namespace TravelGuideApp.Model
{
	public class Place: BaseObject, IInfoWindow, IMapPoint, IRelated, ISlide, INotifyPropertyChanged
	{
		/// <summary>
		/// Set only after LoadInfo finishes without an exception, so a failed load is tried again
		/// on the next call.
		/// </summary>
		private bool loaded = false;
		private string description;
		private string date;
		private string dateAlt;
		private string imageName;
		/// <summary>
		/// -1 marks a coordinate that has not been decoded yet; Lat and Lon replace it on first
		/// read.
		/// </summary>
		private double lat = -1;
		private double lon = -1;
		private string phone;
		private string phoneLabel;
		private string price;
		private string routeName;
		private string tickets;
		private string time;
		private string timeAlt;
		private string title;
		private string titleShort;
		private string website;

		public override ContentType GetContentType() { return ContentType.Place; }

		public bool IsEvent { get { return false; } }
		public bool IsPlace { get { return true; } }

		/// <summary>
		/// ReservType 1 or 2 gives the booking label; 3 and every other value, including the
		/// default 0, give the ticket-buying label.
		/// </summary>
		public string LabelReservation { get { switch (ReservType) {
			case 1:
			case 2:
				return VResources.Get ("action_book");
			case 3:
			default:
				return VResources.Get ("action_buy_ticket");
		} } }

		public int ImagesCount { get; set; }
		public int ReservType { get; set; }
		public int RelatedRouteID { get; set; }
		/// <summary>
		/// Write-only: on iOS the assigned value is copied, on Android IsPaidFree is set to true
		/// whatever is assigned, and on any other platform it stays unchanged.
		/// </summary>
		public bool IsPaidFreeC {
			set {
				if (Device.RuntimePlatform == "iOS") IsPaidFree = value;
				if (Device.RuntimePlatform == "Android") IsPaidFree = true;
			}
		}

		public string LatC { get; set; }
		public string LonC { get; set; }
		public string Icon { get; set; }
		public string TitleC { get; set; }
		public string PhoneC { get; set; }
		public string TicketsC { get; set; }
		public string WebsiteC { get; set; }
		public string ImageNameC { get; set; }
		public string RouteNameC { get; set; }
		public string InfoOpenC { get; set; }
		public string InfoPriceC { get; set; }
		public string DescriptionC { get; set; }
		public string IsBookmarkedC { get; set; }

		public string DateStart { get { return null; } }
		public string Direction { get { return null; } }
		public string Distance { get { return null; } }
		public int EventCount { get; set; }
		public int GalleryCount { get { return Gallery == null ? 0 : Gallery.Count; } }

		public bool Accessible { get { return !IsPaidFree; } }
		public bool HasBookmarkMode { get { return true; } }
		public bool HasContacts { get { return !string.IsNullOrEmpty(Phone) || HasTickets || !string.IsNullOrEmpty(Website); } }
		public bool HasGallery { get { return GalleryCount > 0; } }
		public bool HasImage { get { return ImageName != null; } }
		/// <summary>
		/// A missing LatC or LonC decodes to 0, so such a place reports no location.
		/// </summary>
		public bool HasLocation { get { return Lat != 0 && Lon != 0; } }
		/// <summary>
		/// With ReservType 1 no ticket link is offered even when TicketsUri is set; that type puts
		/// the booking label in front of the phone text instead.
		/// </summary>
		public bool HasTickets { get { return !string.IsNullOrEmpty(TicketsUri) && ReservType != 1; } }
		public bool IsBookmarked {
			// The bookmark flag is held as "1" or null in IsBookmarkedC, so any non-empty stored
			// value counts as bookmarked.
			get { return !string.IsNullOrEmpty (IsBookmarkedC); }
			set {
				// Assigning the current state returns here, so no database write or change event
				// happens.
				if (value == !string.IsNullOrEmpty(IsBookmarkedC)) return;
				if (value) {
					IsBookmarkedC = "1";
					// The database task is started but not awaited; the flag and the event change
					// immediately.
					Database.Instance.AddBookmarkAsync (ID, (int)GetContentType ());
				} else {
					IsBookmarkedC = null;
					Database.Instance.RemoveBookmarkAsync (ID, (int)GetContentType ());
				}
				OnPropertyChanged ();
			}
		}
		public bool IsPaidFree { get; private set; }
		public bool HasRouteIcon { get { return !string.IsNullOrEmpty (RouteName); } }
		public bool HasDescriptionIcon { get { return !string.IsNullOrEmpty (DescriptionC); } }
		public bool HasLocationIcon { get { return HasLocation; } }


		/// <summary>
		/// Parses with the invariant culture so a '.' decimal separator works on any device locale;
		/// a null LatC caches 0.
		/// </summary>
		public double Lat { get {
			if (lat == -1) {
				if (LatC != null)
					lat = double.Parse(Crypt.Decode(LatC), CultureInfo.InvariantCulture.NumberFormat);
				else
					lat = 0;
			}
			return lat;
		} }
		public double Lon { get {
			if (lon == -1) {
				if (LonC != null)
					lon = double.Parse(Crypt.Decode(LonC), CultureInfo.InvariantCulture.NumberFormat);
				else
					lon = 0;
			}
			return lon;
		} }
		public string Title { get { return title ?? (title = Crypt.Decode(TitleC)); } }
		public string TitleUppercased { get { return Title?.ToUpper (); } }
		/// <summary>
		/// Example: a 50-character title is cut to its first 39 characters, then back to the last
		/// space, and gets an ellipsis. Titles of 40 characters or fewer are used whole, and a cut
		/// with no space stays at 39 characters without an ellipsis.
		/// </summary>
		public string TitleShort { get { if (titleShort == null) {
			if (TitleUppercased != null && TitleUppercased.Length > 40) {
				titleShort = TitleUppercased.Substring (0, 39);
				if (titleShort.LastIndexOf(" ") != -1)
					titleShort = titleShort.Substring (0, titleShort.LastIndexOf(" ")) + "…";
			} else
				titleShort = TitleUppercased;
		} return titleShort; } }
		public string Date { get { return date; } private set { date = value; OnPropertyChanged ("Date"); } }
		public string DateAlt { get { return dateAlt; } private set { dateAlt = value; OnPropertyChanged ("DateAlt"); } }
		public string Description { get { return description ?? (description = Crypt.Decode (DescriptionC)); } }
		public string EventLabel { get { return EventCount > 0 ?
			string.Format (VResources.Get ("placeholder_event_count"), EventCount) : null; } }
		public string ImageName { get { return imageName ?? (imageName = Crypt.Decode(ImageNameC)); } }
		/// <summary>
		/// Computed once: every non-digit is stripped from the decoded number, so "+1 (555) 123"
		/// becomes "1555123". The digits are kept in phone, and the returned phoneLabel is, for
		/// ReservType 1, LabelReservation followed by the digits.
		/// </summary>
		public string Phone { get { if (phone == null && PhoneC != null && phoneLabel == null) {
			phone = new Regex("[^\\d]").Replace (Crypt.Decode (PhoneC), "");
			if (ReservType == 1)
				phoneLabel = string.Format ("{0} {1}", LabelReservation, phone);
			else
				phoneLabel = phone;
		} return phoneLabel; } }
		/// <summary>
		/// Uses the digits cached by Phone, so Phone must be read first for the URI to carry a
		/// number.
		/// </summary>
		public string PhoneUri { get { return "tel:" + phone; } }
		public string Price { get { return price; } private set { price = value; OnPropertyChanged ("Price"); } }
		public string RelatedTitle { get { return string.Format (VResources.Get ("placeholder_event_list"), Title); } }
		public string RouteName { get { return routeName ?? (routeName = Crypt.Decode (RouteNameC)); } }
		public string Subtitle { get; set; }
		public string TicketsUri { get { return tickets ?? (tickets = Crypt.Decode (TicketsC)); } }
		public string Time { get { return time; } private set { time = value; OnPropertyChanged ("Time"); } }
		public string TimeAlt { get { return timeAlt; } private set { timeAlt = value; OnPropertyChanged ("TimeAlt"); } }
		public string Website { get { return website ?? (website = Crypt.Decode (WebsiteC)); } }

		public ImageSource Image { get { return GetResourceImage (ImageName); } }
		public List<GalleryImage> Gallery { get; private set; }

		/// <summary>
		/// Fills the title and image name caches eagerly, replacing any values decoded earlier.
		/// </summary>
		public void Decode()
		{
			title = Crypt.Decode (TitleC);
			imageName = Crypt.Decode (ImageNameC);
		}

		public async Task<bool> LoadInfo()
		{
			try {
				if(loaded) return true;
				var b = await InfoBuilder.Build(ID);
				// Each value goes through its private setter, so each raises its own change event.
				Date = b.Date;
				Time = b.Time;
				DateAlt = b.DateAlt;
				TimeAlt = b.TimeAlt;
				Price = b.Price;
				// When the builder gives neither a date nor a time, the encoded opening info is
				// shown as Time; the encoded price likewise fills an empty Price.
				if(string.IsNullOrEmpty(Date) && string.IsNullOrEmpty(Time))
					Time = Crypt.Decode(InfoOpenC);
				if(string.IsNullOrEmpty(Price))
					Price = Crypt.Decode(InfoPriceC);
				Gallery = await Database.Instance.GetImagesAsync(ID);
				// Gallery's setter raises no event, so it and the properties derived from it are
				// announced here by name.
				OnPropertyChanged ("Gallery");
				OnPropertyChanged ("GalleryCount");
				OnPropertyChanged ("HasGallery");
				loaded = true;
#pragma warning disable CS0168 // The variable 'e' is declared but never used
			} catch(Exception e) {
#pragma warning restore CS0168 // The variable 'e' is declared but never used
				Console.WriteLine ("Error loading additional information");
				return false;
			}

			return true;
		}


		// INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName supplies the calling property's name, so setters can call this without
		/// an argument.
		/// </summary>
		protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
