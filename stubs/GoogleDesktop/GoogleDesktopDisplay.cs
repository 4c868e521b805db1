// Stand-in for Google Desktop's display interop assembly (namespace Interop.GoogleDesktopDisplay),
// which can't be had here. It holds only the members the plug-in calls. The plug-in helper keeps
// the rows added to it, in order, where the host (here stubs/Sidebar) reads them.
using System;
using System.Collections.Generic;

namespace Interop.GoogleDesktopDisplay {
	public enum GoogleDesktopDisplayContentItemLayout { GDDCIL_ICON_AND_SNIPPET, GDDCIL_ICON_ONLY }

	[Flags]
	public enum GoogleDesktopDisplayContentFlags { GDDCNTFLG_DOWNLOAD_SNIPPETS = 1, GDDCNTFLG_DOWNLOAD_THUMBNAILS = 2 }

	[Flags]
	public enum GoogleDesktopContentItemDisplayOptions { GDDCIDO_ALLOW_CLICKS = 1 }

	[Flags]
	public enum GoogleDesktopDisplayContentItemFlags { GDDCIDO_PINNED = 1 }

	[Flags]
	public enum GoogleDesktopDisplayDetailsViewFlags {
		GDD_DETAILS_VIEW_FLAG_TOOLBAR_OPEN = 1,
		GDD_DETAILS_VIEW_FLAG_NEGATIVE_FEEDBACK = 2
	}

	public enum GoogleDesktopDisplayTileDisplayState { GDDTDS_SIDEBAR_MAXIMIZED, GDDTDS_SIDEBAR_MINIMIZED }

	public enum GoogleDesktopDisplayPluginCommand { GDDPC_REFRESH }

	/// <summary>
	/// Where an item is drawn or measured: here only the sidebar.
	/// </summary>
	public enum GoogleDesktopDisplayTarget { GDDT_SIDEBAR }

	public struct tagRECT {
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	public interface IGoogleDesktopDisplaySite {
		GoogleDesktopDisplayTileDisplayState display_state { get; }
	}

	public interface IGoogleDesktopDisplayPluginHandler {
		void OnCommand(GoogleDesktopDisplayPluginCommand command);
		void OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState displayState);
	}

	public interface IGoogleDesktopDisplayPluginHelper {
		string title { get; set; }
		string about_text { get; set; }
		int max_content_items { get; set; }
		void SetFlags(int pluginFlags, GoogleDesktopDisplayContentFlags contentFlags);
		void SetIcons(stdole.IPicture smallIcon, stdole.IPicture largeIcon);
		void AddContentItem(object item, GoogleDesktopContentItemDisplayOptions options);
		void RemoveAllContentItems();
	}

	public class GoogleDesktopDisplayPluginHelperClass : IGoogleDesktopDisplayPluginHelper {
		/// <summary>
		/// The rows added, in the order they were added, for the host to show.
		/// </summary>
		public readonly List<object> ContentItems = new List<object>();

		public string title { get; set; }
		public string about_text { get; set; }
		public int max_content_items { get; set; }

		/// <summary>
		/// This host downloads nothing for the rows, so the flags change nothing.
		/// </summary>
		public void SetFlags(int pluginFlags, GoogleDesktopDisplayContentFlags contentFlags) {
		}

		/// <summary>
		/// This host prints its rows and shows no icon.
		/// </summary>
		public void SetIcons(stdole.IPicture smallIcon, stdole.IPicture largeIcon) {
		}

		public void AddContentItem(object item, GoogleDesktopContentItemDisplayOptions options) {
			ContentItems.Add(item);
		}

		public void RemoveAllContentItems() {
			ContentItems.Clear();
		}
	}

	public interface IGoogleDesktopDisplayContentItemHelper {
		string tooltip { get; set; }
		string heading { get; set; }
		GoogleDesktopDisplayContentItemFlags flags { get; set; }
		GoogleDesktopDisplayContentItemLayout layout { get; set; }
	}

	public class GoogleDesktopDisplayContentItemHelperClass : IGoogleDesktopDisplayContentItemHelper {
		public string tooltip { get; set; }
		public string heading { get; set; }
		public GoogleDesktopDisplayContentItemFlags flags { get; set; }
		public GoogleDesktopDisplayContentItemLayout layout { get; set; }
	}

	public interface IGoogleDesktopDisplayContentItemHandler {
		void DrawItem(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds);
		int GetHeight(GoogleDesktopDisplayTarget target, int dc, int width);
		void OpenItem();
		void ToggleItemPinnedState();
		void GetIsTooltipRequired(GoogleDesktopDisplayTarget target, int dc, ref tagRECT bounds, out bool isRequired);
		bool OnDetailsView(out string title, out GoogleDesktopDisplayDetailsViewFlags flags, out object detailsControl);
		void ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags flags);
		bool OnRemoveItem();
	}

	/// <summary>
	/// The details view a content item hands back from OnDetailsView; this host shows none.
	/// </summary>
	public class GoogleDesktopDisplayDetailsViewHelperClass {
	}
}
