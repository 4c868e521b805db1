// Stand-in for the Google Desktop sidebar, the host that loads the plug-in. It does the host's
// part and no more: it creates SamplePlugin, hands it a site, prints the rows the plug-in added
// and passes the user's clicks to their handlers. It never calls DrawItem: an HDC doesn't fit
// DrawItem's int dc in a 64-bit process, so a row is printed as its tooltip and height.
// Commands, one a line: N clicks row N, "o N" double-clicks it, "x N" is "not interested",
// "a" prints the about text, "q" (or the end of input) quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using gdSollaRio;
using Interop.GoogleDesktopDisplay;

namespace Sidebar {
	class Site : IGoogleDesktopDisplaySite {
		public GoogleDesktopDisplayTileDisplayState display_state {
			get { return GoogleDesktopDisplayTileDisplayState.GDDTDS_SIDEBAR_MAXIMIZED; }
		}
	}

	class Program {
		static readonly Queue<string> commands = new Queue<string>();

		[STAThread]
		static void Main() {
			SamplePlugin plugin = null;
			Call(() => plugin = new SamplePlugin());
			if (plugin == null) return;
			Call(() => plugin.SetSite(new Site()));

			Thread reader = new Thread(ReadCommands);
			reader.IsBackground = true;
			reader.Start();

			List<object> shown = null;
			while (true) {
				if (shown == null || !shown.SequenceEqual(plugin.ContentItems)) {
					shown = new List<object>(plugin.ContentItems);
					Print(plugin, shown);
				}
				string command = null;
				lock (commands) {
					if (commands.Count > 0) command = commands.Dequeue();
				}
				if (command == null) {
					// Pumping messages lets the plug-in's timers run.
					Application.DoEvents();
					Thread.Sleep(50);
				} else if (command == "q") {
					break;
				} else {
					Call(() => Execute(plugin, shown, command));
				}
			}
			Call(() => plugin.SetSite(null));
		}

		static void ReadCommands() {
			string line;
			while ((line = Console.ReadLine()) != null) {
				lock (commands) commands.Enqueue(line.Trim());
			}
			lock (commands) commands.Enqueue("q");
		}

		static void Print(SamplePlugin plugin, List<object> rows) {
			Console.WriteLine("== " + plugin.title);
			for (int i = 0; i < rows.Count; i++) {
				string tooltip = ((IGoogleDesktopDisplayContentItemHelper) rows[i]).tooltip ?? "";
				Console.WriteLine("{0,3}  {1,-40} {2}", i + 1, tooltip.Split('\r', '\n')[0], Height(rows[i]));
			}
		}

		static string Height(object row) {
			try {
				return ((IGoogleDesktopDisplayContentItemHandler) row).GetHeight(
					GoogleDesktopDisplayTarget.GDDT_SIDEBAR, 0, 200).ToString();
			} catch (NotImplementedException) {
				return "-";
			} catch (Exception e) {
				return "error: " + e.Message;
			}
		}

		static void Execute(SamplePlugin plugin, List<object> rows, string command) {
			if (command == "a") {
				Console.WriteLine(plugin.about_text);
				return;
			}
			string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int number;
			if (words.Length == 0 || words.Length > 2 || !int.TryParse(words[words.Length - 1], out number)
				|| (words.Length == 2 && words[0] != "o" && words[0] != "x")) {
				Console.WriteLine("commands: N (click row N), o N (double-click), x N (not interested), a (about), q (quit)");
				return;
			}
			if (number < 1 || number > rows.Count) {
				Console.WriteLine("no row " + number);
				return;
			}
			IGoogleDesktopDisplayContentItemHandler row = (IGoogleDesktopDisplayContentItemHandler) rows[number - 1];
			if (words.Length == 1) {
				string title;
				GoogleDesktopDisplayDetailsViewFlags flags;
				object details;
				row.OnDetailsView(out title, out flags, out details);
			} else if (words[0] == "o") {
				row.OpenItem();
			} else {
				row.ProcessDetailsViewFeedback(GoogleDesktopDisplayDetailsViewFlags.GDD_DETAILS_VIEW_FLAG_NEGATIVE_FEEDBACK);
			}
		}

		/// <summary>
		/// Runs a plug-in call as the COM boundary would: what it throws becomes one error line, and
		/// NotImplementedException means the plug-in declined, so the host does its default.
		/// </summary>
		static void Call(Action call) {
			try {
				call();
			} catch (NotImplementedException) {
			} catch (Exception e) {
				Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
			}
		}
	}
}
