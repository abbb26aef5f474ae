/*
 * Shared model plumbing for content objects. ListExtensions.DistinctBy filters a sequence lazily
 * by a derived key, and BaseObject gives every model an ID, a content type from its subclass, and
 * helpers that turn a stored image name into an ImageSource from the web, embedded resources,
 * device files or plain file paths. Identity is the pair of ID and content type, so objects of
 * different types may share an ID without being equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Xamarin.Forms;

using GuidedToursApp.Utils;

namespace TravelGuideApp.Model
{
	public static class ListExtensions
	{
		/// <summary>
		/// Keeps the first element seen for each key and skips later ones, yielding lazily as the
		/// source is enumerated; for keys 1,2,1,3 it yields the elements with keys 1, 2 and 3.
		/// </summary>
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			var seenKeys = new HashSet<TKey>();
			foreach (var element in source)
			{
				if (seenKeys.Contains(keySelector(element)))
					continue;
				else
				{
					seenKeys.Add(keySelector(element));
					yield return element;
				}
			}
		}
	}
	//
	// Model Object abstraction.
	// Has default setters/getters to read from API stream and Images.
	//
	public abstract class BaseObject
	{
		public int ID { get; set; }

		public abstract ContentType GetContentType();

        public ImageSource GetApiImage (string name)
		{
			return (name == null) ? null : $"http://guide-images.example/api/images/{AppResources.APP_ID}/{name}";
		}

		/// <summary>
		/// The image stream is opened from the assembly's embedded resources each time the source
		/// loads, named by the fixed prefix plus the given name.
		/// </summary>
		public ImageSource GetAssetImage(string name)
		{
			if (name == null)
				return null;

			string srcPath = "TravelGuideApp.Assets.Images." + name;
			return ImageSource.FromStream(() => Assembly.GetExecutingAssembly().GetManifestResourceStream(srcPath));
		}

		/// <summary>
		/// Android reads from an Images folder under the personal documents folder; iOS reads a
		/// relative Images path; any other platform gets null.
		/// </summary>
		public ImageSource GetExternalImage(string name)
		{
			if (name == null)
				return null;

			ImageSource image = null;
			if (Device.RuntimePlatform == Device.Android)
				image = ImageSource.FromFile(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Images", name));
			if (Device.RuntimePlatform == Device.iOS)
				image = ImageSource.FromFile("Images/" + name);

			return image;
		}

        public ImageSource GetResourceImage(string name)
		{
			return (name == null) ? null : ImageSource.FromFile(name);
		}

		/// <summary>
		/// Equality needs both a matching ID and a matching content type, while GetHashCode uses
		/// the ID alone, which keeps equal objects hashing alike.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is BaseObject && (obj as BaseObject).ID == ID && (obj as BaseObject).GetContentType() == GetContentType());
		}

		public override int GetHashCode()
		{
			return ID;
		}
	}
}
