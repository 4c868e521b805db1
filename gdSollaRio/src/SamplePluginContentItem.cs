/*
 * Represents one category row in a Google Desktop display list, drawing its name, APR, fee, card
 * count and optional image. Opening a row that has a feed loads its cards through
 * SamplePlugin.GetCards when the cached list is empty or stale, then makes the category current
 * and asks the plugin to rebuild its items. A row without a feed instead opens the category's web
 * address in a browser. CategoryDisplayed has to be assigned before the display draws, measures or
 * opens the item. Static SamplePlugin.CurrentCategory and CurrentIndex are shared with TopItem,
 * which walks back to the parent.
 */
using System;
using Interop.GoogleDesktopDisplay;
using Interop.GoogleDesktopAPI2;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace gdSollaRio {
	/// <summary>
	/// The helper base class supplies the tooltip and heading fields used here, and the handler
	/// interface lets the display call back into this object.
	/// </summary>
	public class SamplePluginContentItem
	: GoogleDesktopDisplayContentItemHelperClass,
	IGoogleDesktopDisplayContentItemHandler
	{
		private SamplePlugin mainPlugin = null;
		private Category cat;
		private Font font;
		private Font fontBold;
		private Brush brush;
		/// <summary>
		/// A fixed 32 by 32 box that the category image is scaled into, and also the minimum
		/// content height in GetHeight.
		/// </summary>
		private Size imageSize;

		public SamplePluginContentItem(SamplePlugin mainPlugin) {
			this.mainPlugin = mainPlugin;
			font = new Font("Tahoma", 8);
			fontBold = new Font("Tahoma", 8, FontStyle.Bold, GraphicsUnit.Point);
			brush = Brushes.Black;
			imageSize = new Size(32, 32);
		}

		/// <summary>
		/// Write-only, and the tooltip wording follows the same feed test that OnDetailsView uses
		/// to choose between showing subitems and opening the page.
		/// </summary>
		public Category CategoryDisplayed {
			set {
				this.cat = value;
				if(value.Feed == null) this.tooltip = "Click here to view details.";
				else		this.tooltip = "Click here to view subitems.\r\nDouble-click to view details.";
			}
		}

		public void OpenItem()
		{
			Uri uri;
			// Only absolute http or https addresses are launched; a null, relative or other-scheme
			// address is ignored without any message.
			if(this.cat.Url != null && Uri.TryCreate(this.cat.Url, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
				try {
					System.Diagnostics.Process.Start(uri.AbsoluteUri);
				} catch(System.ComponentModel.Win32Exception) {
					System.Diagnostics.Process.Start("iexplore", uri.AbsoluteUri);
				}
			}
		}

		public bool OnDetailsView(out string title, out GoogleDesktopDisplayDetailsViewFlags flags, out object detailsControl) {
			if(this.cat.Feed != null) {
				// With UpdateEvery at twelve hours, a category last fetched thirteen hours ago is
				// refetched, while one fetched an hour ago reuses its elements.
				bool needToUpdateFeedTime =  System.DateTime.Now.Ticks - this.cat.UpdatedAtTicks > Settings.UpdateEvery;
				if(this.cat.Elements.Count == 0 || needToUpdateFeedTime) {
					// Clearing first keeps refetched cards from being appended to the old ones.
					this.cat.Elements.Clear();
					SamplePlugin.GetCards(this.cat.Feed, this.cat, mainPlugin);
				}

				// TopItem later reads this category's parent, and CurrentIndex is reset to 0
				// before the plugin rebuilds the list.
				SamplePlugin.CurrentCategory = this.cat;
				SamplePlugin.CurrentIndex = 0;

				mainPlugin.ClearAndAddFreshItems();
			} else {
				OpenItem();
			}

			detailsControl = new GoogleDesktopDisplayDetailsViewHelperClass();
			flags = 0;
			title = "";
			return true;
		}

		public void ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags flags) {
			if((flags & GoogleDesktopDisplayDetailsViewFlags.GDD_DETAILS_VIEW_FLAG_TOOLBAR_OPEN) != 0)
			{
				// the user opened the item from the toolbar
				OpenItem();
			}
			else if((flags & GoogleDesktopDisplayDetailsViewFlags.GDD_DETAILS_VIEW_FLAG_NEGATIVE_FEEDBACK) != 0)
			{
				// the user indicted "Not interested" in this type of messaging
				// because we are simply demonstrating the API, we will just
				// display a message box. Your code should appropriately
				// handle this feedback (perhaps by filtering on this
				// messaging category).
				MessageBox.Show("Not interesting: " + heading + "Doing default processing");
			}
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
			// Rows narrower than 120 pixels show the card count as "#n" instead of "n cards".
			bool small = bounds.right - bounds.left < 120;

			if(cat.Image != null) {
				// The image sits at the right edge, vertically centred, so a 50 pixel row puts it
				// 9 pixels below the top, and the text width shrinks so wrapping stays clear of
				// it.
				g.DrawImage(cat.Image, new Rectangle(new_bounds.Right - imageSize.Width, new_bounds.Top + (new_bounds.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height),
				new Rectangle(0, 0, cat.Image.Width, cat.Image.Height), GraphicsUnit.Pixel);
				new_bounds.Width -= imageSize.Width;
			}

			// categoryName description:
			g.DrawString(cat.Name, fontBold, brush, new_bounds);
			// currentHeight is the y position for the next text line, below the name, which may
			// wrap over several lines.
			int currentHeight = (int)(new_bounds.Top + g.MeasureString(cat.Name, fontBold, new_bounds.Width).Height);

			// float.MinValue and int.MinValue mark values the category lacks, and such lines are
			// skipped.
			if(cat.Apr != float.MinValue) {
				string apr = "APR: " + cat.Apr + "%";
				g.DrawString(apr, font, brush, new Rectangle(new_bounds.Left, currentHeight, new_bounds.Width, new_bounds.Height));
				currentHeight += (int)g.MeasureString(apr, font, new_bounds.Width).Height;
			}

			if(cat.Fee != float.MinValue) {
				string fee = "Fee: $" + cat.Fee;
				// currentHeight is not advanced here, so the card count below shares this row,
				// right-aligned.
				g.DrawString(fee, font, brush, new Rectangle(new_bounds.Left, currentHeight, new_bounds.Width, new_bounds.Height));
			}

			if(cat.Cards != int.MinValue) {
				if(small) {
					string cards = "#" + cat.Cards.ToString();
					int measuredWidth =	(int)g.MeasureString(cards, font, new_bounds.Width).Width;
					g.DrawString(cards, font, brush, new_bounds.Right - measuredWidth, currentHeight);
				} else {
					// A count of 1 reads "1 card" and 3 reads "3 cards".
					string cards = cat.Cards.ToString() + (cat.Cards == 1 ? " card" : " cards");
					int measuredWidth =	(int)g.MeasureString(cards, font, new_bounds.Width).Width;
					g.DrawString(cards, font, brush, new_bounds.Right - measuredWidth, currentHeight);
				}
			}
			
			g.Dispose();
		}

		public int GetHeight(GoogleDesktopDisplayTarget displayTarget, int dc, int width) {
			// A 1 by 1 bitmap gives a Graphics to measure text with, without drawing on the
			// display's device context.
			Bitmap bitmap = new Bitmap(1, 1);
			Graphics g = Graphics.FromImage(bitmap);

			if(cat.Image != null) width -= imageSize.Width;
			// One APR line is counted even when APR is absent.
			float measuredHeight = g.MeasureString(cat.Name, fontBold, width).Height + g.MeasureString("APR: " + cat.Apr, font, width).Height;
			// Below an APR line, DrawItem puts the fee, and the card count beside it, on a row of their own.
			if(cat.Apr != float.MinValue && (cat.Fee != float.MinValue || cat.Cards != int.MinValue))
				measuredHeight += g.MeasureString("Fee: $" + cat.Fee, font, width).Height;
			g.Dispose();
			bitmap.Dispose();
			// For 28 pixels of measured text the height is max(28, 32) + 10 = 42.
			return Math.Max((int)measuredHeight, imageSize.Height) + 10;
		}

		public void GetIsTooltipRequired(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds, out bool isRequired)
		{
			isRequired = false;
		}
	}
}
