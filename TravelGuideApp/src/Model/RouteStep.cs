using System.Globalization;
using Xamarin.Forms;
using GuidedToursApp.Utils;

namespace TravelGuideApp.Model
{
	/// <summary>
	/// One step of a route on the map. Fields hold decoded values; null, or -1 for coordinates,
	/// means the matching encoded property has not been decoded yet.
	/// </summary>
	public class RouteStep: BaseObject, IInfoWindow, IMapPoint
	{
		private double lat = -1;
		private double lon = -1;
		private string direction;
		private string distance;

		public override ContentType GetContentType() { return ContentType.RouteStep; }

		public int RelatedPlaceID { get; set; }
		public int SegmentID { get; set; }
		public int SegmentStepID { get; set; }

		public string LatC { get; set; }
		public string LonC { get; set; }
		public string LatEndC { get; set; }
		public string LonEndC { get; set; }
		public string DistanceC { get; set; }
		public string DirectionC { get; set; }

		public string Icon { get; set; }
		/// <summary>
		/// A step has no title of its own; the view model puts its place's title here.
		/// </summary>
		public string Title { get; set; }

		public string Date { get { return null; } }
		public string Time { get { return null; } }
		public string Price { get { return null; } }

		public bool HasImage { get { return false; } }
		public bool HasBookmarkMode { get { return false; } }
		/// <summary>
		/// Steps cannot be bookmarked, so setting does nothing.
		/// </summary>
		public bool IsBookmarked { get { return false; } set { } }

		public ImageSource Image { get { return null; } }

		/// <summary>
		/// -1 marks "not decoded yet"; a missing LatC caches 0.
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
		public string Direction { get { return direction ?? (direction = Crypt.Decode (DirectionC)); } }
		public string Distance { get { return distance ?? (distance = Crypt.Decode (DistanceC)); } }
	}
}
