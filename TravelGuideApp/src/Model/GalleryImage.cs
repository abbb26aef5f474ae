/*
 * Gallery image model whose name and description arrive encoded; each is decoded by Crypt.Decode
 * on first read and cached, and the image is loaded from device storage through GetExternalImage.
 */
using Xamarin.Forms;

using GuidedToursApp.Utils;

namespace TravelGuideApp.Model
{
	public class GalleryImage : BaseObject
	{
		public string ImageNameC { get; set; }
		public string DescriptionC { get; set; }

		private string description = null;
		public string Description
		{
			get { return description ?? (description = Crypt.Decode(DescriptionC)); }
		}

		private string imageName = null;
		public string ImageName
		{
			get { return imageName ?? (imageName = Crypt.Decode(ImageNameC)); }
		}

		public ImageSource Image
		{
			get { return GetExternalImage(ImageName); }
		}

		public override ContentType GetContentType()
		{
			return ContentType.Image;
		}
	}

}
