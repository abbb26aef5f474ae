/*
 * Models a route for the slide and related-item views, exposing the same members as Place but with
 * most place-only values fixed to null, false or zero. Encoded columns in the C-suffixed
 * properties are decoded lazily through Crypt.Decode and cached in private fields on first read.
 * The bookmark state lives in one boolean that IsBookmarkedC fills quietly when rows are loaded
 * and IsBookmarked changes with a database write and a change event. LoadInfo has nothing to fetch
 * and reports success at once.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using TravelGuideApp.Data;
using GuidedToursApp.Data;
using GuidedToursApp.Utils;
using System.ComponentModel;

namespace TravelGuideApp.Model
{
	public class Route: BaseObject, IRelated, ISlide, INotifyPropertyChanged
	{
		private string description;
		private string price;
		private string routeFor;
		private string time;
		private string title;
		private string titleShort;
		/// <summary>
		/// Single store for the bookmark state, shared by IsBookmarkedC and IsBookmarked.
		/// </summary>
		private bool isBookmarked = false;

		public override ContentType GetContentType() { return ContentType.Route; }

		public bool IsEvent { get { return false; } }
		public bool IsPlace { get { return false; } }
		public string EventLabel { get { return null; } }
		public string LabelReservation { get { return null; } }
		public int IsPaidFreeC { get; set; }
		public string DescriptionC { get; set; }
		/// <summary>
		/// For loading stored rows: it sets the flag without touching the database or raising a
		/// change. The getter is there because sqlite-net fills only properties that have one.
		/// </summary>
		public string IsBookmarkedC {
			get { return isBookmarked ? "1" : null; }
			// Any non-empty string counts as bookmarked; null or empty clears the flag.
			set { isBookmarked = value != null && value.Length > 0; }
		}
		public string PriceC { get; set; }
		public string RouteForC { get; set; }
		public string TimeC { get; set; }
		public string TitleC { get; set; }

		public string Direction { get { return null; } }
		public string Distance { get { return null; } }
		public int GalleryCount { get { return 0; } }

		public bool Accessible { get { return !IsPaidFree; } }
		public bool HasBookmarkMode { get { return true; } }
		public bool HasContacts { get { return false; } }
		public bool HasGallery { get { return false; } }
		/// <summary>
		/// Always true for routes, whereas Place checks its decoded coordinates.
		/// </summary>
		public bool HasLocation { get { return true; } }
		public bool HasTickets { get { return false; } }
		public bool IsBookmarked {
			get { return isBookmarked; }
			// Returns early on an unchanged value; otherwise the database task is started without
			// being awaited and listeners are told under the name IsBookmarked.
			set { if (isBookmarked == value) return;
				isBookmarked = value;
				if (value)
					Database.Instance.AddBookmarkAsync (ID, (int)GetContentType ());
				else
					Database.Instance.RemoveBookmarkAsync (ID, (int)GetContentType ());
				OnPropertyChanged ();
			}
		}
		/// <summary>
		/// Only a stored 1 marks the route as paid-free; any other number leaves Accessible true.
		/// </summary>
		public bool IsPaidFree { get {
			return IsPaidFreeC == 1;
		} }
		public string Title { get { return title ?? (title = Crypt.Decode(TitleC)); } }
		public string TitleUppercased { get { return Title?.ToUpper (); } }
		/// <summary>
		/// Same shortening as Place: titles over 40 characters are cut to 39, then back to the last
		/// space, and get an ellipsis.
		/// </summary>
		public string TitleShort { get { if (titleShort == null) {
			if (TitleUppercased != null && TitleUppercased.Length > 40) {
				titleShort = TitleUppercased.Substring (0, 39);
				if (titleShort.LastIndexOf(" ") != -1)
					titleShort = titleShort.Substring (0, titleShort.LastIndexOf(" ")) + "…";
			} else
				titleShort = TitleUppercased;
		} return titleShort; } }
		/// <summary>
		/// The decoded description is followed by a blank line and the RouteFor text, and the
		/// joined string is cached.
		/// </summary>
		public string Description { get { return description ?? (description = Crypt.Decode (DescriptionC) + "\n\n" + RouteFor); } }
		public string Date { get { return null; } }
		public string Time { get { return time ?? (time = Crypt.Decode (TimeC)); } }
		public string DateAlt { get { return null; } }
		public string TimeAlt { get { return null; } }
		public string Phone { get { return null; } }
		public string PhoneUri { get { return null; } }
		public string Price { get { return price ?? (price = Crypt.Decode (PriceC)); } }
		public string RelatedPlaceName { get { return null; } }
		public string RelatedTitle { get { return VResources.Get ("placeholder_venue_list"); } }
		public string RouteFor { get { return routeFor ?? (routeFor = Crypt.Decode (RouteForC)); } }
		public string RouteName { get { return null; } }
		public string Subtitle { get { return null; } }
		public string TicketsUri { get { return null; } }
		public string Website { get { return null; } }

		/// <summary>
		/// The image is found by ID, so a route with ID 7 loads "route_7.jpg" through
		/// GetResourceImage.
		/// </summary>
		public ImageSource Image { get { return GetResourceImage (string.Format ("route_{0}.jpg", ID)); } }
		public System.Collections.Generic.List<GalleryImage> Gallery { get { return null; } }

		public void Decode()
		{
			title = Crypt.Decode (TitleC);
		}

		/// <summary>
		/// Routes have no extra info to fetch, so this completes at once with true.
		/// </summary>
		public async Task<bool> LoadInfo()
		{
			return true;
		}

		// INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
