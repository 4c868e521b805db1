/*
 * Draws the header row above a category list, and clicking it moves up one level to the parent
 * category. It reloads the parent's cards when none are cached or they are older than
 * Settings.UpdateEvery, sets the shared SamplePlugin.CurrentCategory and CurrentIndex, then has
 * the plugin rebuild the list. The row is a translucent fill with an optional centred image at a
 * fixed height.
 */
using System;
using Interop.GoogleDesktopDisplay;
using Interop.GoogleDesktopAPI2;
using System.Windows.Forms;
using System.Drawing;

namespace gdSollaRio {
	public class TopItem
	: GoogleDesktopDisplayContentItemHelperClass,
	IGoogleDesktopDisplayContentItemHandler
	{
		private SamplePlugin mainPlugin = null;
		/// <summary>
		/// An alpha of 200 out of 255 lets what lies under the row show faintly through the fill.
		/// </summary>
		private SolidBrush brush = new SolidBrush(Color.FromArgb(200, Color.WhiteSmoke));
        public Image BackGroundImage = null;

		public TopItem(SamplePlugin mainPlugin, Image image) {
			this.mainPlugin = mainPlugin;
            this.BackGroundImage = image;
			this.tooltip = "Click here to go to parent category.";
		}

		public void OpenItem()
		{
			// Relies on CurrentCategory having been set by a category row's OnDetailsView or an
			// earlier call here.
			Category cat = SamplePlugin.CurrentCategory.ParentCategory;

			bool needToUpdateFeedTime =  System.DateTime.Now.Ticks - cat.UpdatedAtTicks > Settings.UpdateEvery;
			if(cat.Elements.Count == 0 || needToUpdateFeedTime) {
				cat.Elements.Clear();
				SamplePlugin.GetCards(cat.Feed, cat, mainPlugin);
			}

			SamplePlugin.CurrentCategory = cat;
			SamplePlugin.CurrentIndex = 0;
			mainPlugin.ClearAndAddFreshItems();
		}

		public bool OnDetailsView(out string title, out GoogleDesktopDisplayDetailsViewFlags flags, out object detailsControl) {
			OpenItem();
			detailsControl = new GoogleDesktopDisplayDetailsViewHelperClass();
			flags = 0;
			title = "";
			return true;
		}

		public void ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags flags) {
		}

		/// <summary>
		/// CheckItemPinned and UncheckItemPinned Callback Method
		/// </summary>
		public void ToggleItemPinnedState()
		{
		}

		/// <summary>
		/// OnRemoveItem Callback Method
		/// </summary>
		public bool OnRemoveItem() 
		{
			// return false to prevent pinned items from being removed
			return false;
		}

		public void DrawItem(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds) {
			Graphics g = Graphics.FromHdc(new IntPtr(dc));
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			Rectangle new_bounds = new Rectangle(bounds.left, bounds.top, bounds.right - bounds.left, bounds.bottom - bounds.top);

			g.FillRectangle(brush, new_bounds);

			if(this.BackGroundImage != null) {
				// The image keeps its own size and is centred, so a 100 pixel image in a 200 pixel
				// row starts 50 pixels in, and a larger image overflows evenly on both sides.
				g.DrawImage(this.BackGroundImage, new Rectangle(new_bounds.Left + (new_bounds.Width - BackGroundImage.Width) / 2, new_bounds.Top + (new_bounds.Height - BackGroundImage.Height) / 2, BackGroundImage.Width, BackGroundImage.Height),
				new Rectangle(0, 0, BackGroundImage.Width, BackGroundImage.Height), GraphicsUnit.Pixel);
			}

			g.Dispose();
		}

		public int GetHeight(GoogleDesktopDisplayTarget displayTarget, int dc, int width) {
			// The height is fixed at 16 pixels whatever the width or image.
			return 16;
		}

		public void GetIsTooltipRequired(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds, out bool isRequired)
		{
			isRequired = false;
		}
	}
}
