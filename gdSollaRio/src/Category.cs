/*
 * One node of the category tree: a card category's name, links, rates and card count, with its
 * child categories in Elements and a link to its parent.
 */
using System;
using System.Drawing;

namespace gdSollaRio {
	/// <summary>
	/// Description résumée de Category.
	/// </summary>
	[Serializable]
	public class Category {
		public Category ParentCategory;
		public string Name;
		public string Url;
		public string Feed;
		public string ImageUrl;
		public Image image;
		public float Apr;
		public float Fee;
		public int Cards;
		/// <summary>
		/// Downloads the image on first read and caches it in the serialized image field. A failed
		/// download clears ImageUrl, so later reads return null without retrying.
		/// </summary>
		public Image Image {
			get {
				if (image != null) {
					return image;
				}
				if (ImageUrl != null) {
					image = SamplePlugin.DownloadImage(ImageUrl);
					if (image == null)
						ImageUrl = null;
					return image;
				}
				return null;
			}
		}


		/// <summary>
		/// NonSerialized: a deserialized category has null Elements and zero UpdatedAtTicks.
		/// </summary>
		[NonSerialized] public CategoryCollection Elements;

		[NonSerialized] public long UpdatedAtTicks = 0;


		public Category(Category parent) {
			Elements = new CategoryCollection();
			ParentCategory = parent;
		}

		public void SetProperties(
			string name,
			string url, 
			float apr, 
			float fee,
			int cards,
			string feed,
			string imageUrl
				) {
			this.Name = name;
			// Null or empty becomes null, a value starting with "http" is kept, and anything else
			// is prefixed with the site address.
			if (url == null || url.Length == 0) {
				this.Url = null;
			} else if (url.StartsWith("http")) {
				this.Url = url;
			} else {
				this.Url = "http://www.sollario.example/" + url;
			}

			this.Apr = apr;
			this.Fee = fee;
			this.Cards = cards;

			if (feed == null || feed.Length == 0) {
				this.Feed = null;
			} else if (feed.StartsWith("http")) {
				this.Feed = feed;
			} else {
				this.Feed = "http://www.sollario.example/" + feed;
			}

			if (imageUrl == null || imageUrl.Length == 0) {
				this.ImageUrl = null;
			} else if (imageUrl.StartsWith("http")) {
				this.ImageUrl = imageUrl;
			} else {
				this.ImageUrl = "http://www.sollario.example/" + imageUrl;
			}


		}


		/// <summary>
		/// Shallow copy: Elements and ParentCategory are shared with the original.
		/// </summary>
		public Category Clone() {
			return (Category) MemberwiseClone();
		}
	}
}
