/*
 * Content item shown in place of the category list after a feed load fails. It draws the error
 * text, and opening it or asking for its details view rebuilds the list and reloads the categories
 * feed. Visible lets ChangeItems add it only once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrinoNor.Utils;
using Interop.GoogleDesktopDisplay;

namespace gdSollaRio {
	public class ErrorItem : GoogleDesktopDisplayContentItemHelperClass, IGoogleDesktopDisplayContentItemHandler {
		private SamplePlugin mainPlugin;
		private string message;
		private bool visible = false;

		private Font font = new Font("Tahoma", 8);
		private Font fontBold = new Font("Tahoma", 8, FontStyle.Bold, GraphicsUnit.Point);
		private Brush brush = Brushes.Black;

		public ErrorItem(SamplePlugin mainPlugin, string message) {
			this.mainPlugin = mainPlugin;
			this.message = "An error occurred: \r\n" + message;
			tooltip = "Click here to retry.";
		}

		public bool Visible {
			get {
				return visible;
			}
			set {
				visible = value;
			}
		}


		public void OpenItem() {
			resetEverything();
		}

		public bool OnDetailsView(out string title, 
			out GoogleDesktopDisplayDetailsViewFlags flags, 
			out object detailsControl) {
			resetEverything();
			detailsControl = new GoogleDesktopDisplayDetailsViewHelperClass();
			flags = 0;
			title = "";

			return true;
		}

		/// <summary>
		/// Order matters here. ClearAndAddFreshItems runs while ErrorOccurred is still true, so it
		/// removes this item without re-adding it; only then is the flag cleared and the feed
		/// fetched. If that fetch fails again, CreateError installs a new, not yet visible
		/// ErrorItem, which the next timer tick shows.
		/// </summary>
		private void resetEverything() {
			if (SamplePlugin.CurrentCategory != null) {
				SamplePlugin.CurrentCategory.Elements.Clear();
			} else {
				SamplePlugin.CurrentCategory = new Category(null);
			}
			mainPlugin.ClearAndAddFreshItems();
			SamplePlugin.ErrorOccurred = false;
			SamplePlugin.GetCards(SamplePlugin.CATEGORIES_URL,
				SamplePlugin.CurrentCategory, mainPlugin);
			SamplePlugin.CurrentIndex = 0;		
		}

		public void ProcessDetailsViewFeedback(
			GoogleDesktopDisplayDetailsViewFlags flags
			) {
			throw new NotImplementedException();
		}

		public void ToggleItemPinnedState() {
			throw new NotImplementedException();
		}

		public bool OnRemoveItem() {
			return false;
		}

		public void DrawItem(
			GoogleDesktopDisplayTarget target,
			int dc,
			ref tagRECT bounds
			) {
			// dc is a device context handle. The Graphics wraps it and is disposed after the
			// message is drawn wrapped inside the item's bounds.
			Graphics g = Graphics.FromHdc((IntPtr) dc);
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			Rectangle rect = new Rectangle(bounds.left, bounds.top,
				bounds.right - bounds.left, 
				bounds.bottom - bounds.top);
			g.DrawString(message, font, brush, rect);
			g.Dispose();
		}

		public int GetHeight(
			GoogleDesktopDisplayTarget displayTarget,
			int dc,
			int width) {
			throw new NotImplementedException();
		}

		public void GetIsTooltipRequired(
			GoogleDesktopDisplayTarget target, 
			int dc,
			ref tagRECT bounds, 
			out bool isRequired) {
			throw new NotImplementedException();
		}
	}
}
