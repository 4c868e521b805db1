using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Interop.GoogleDesktopDisplay;
using Xunit;

namespace gdSollaRio.Tests {
	/// <summary>
	/// The host's part for the plug-in tests: the SollaRio stand-in on a free port behind
	/// WebRequest.DefaultWebProxy, a settings folder of the tests' own and an iexplore first on PATH
	/// that writes the URLs it is given to a file.
	/// </summary>
	public class Host : IDisposable, IGoogleDesktopDisplaySite {
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "gdSollaRio-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly string Opened = Path.Combine(Folder, "opened");
		readonly Process feed;

		public Host() {
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "share"));
			string iexplore = Path.Combine(Folder, "iexplore");
			File.WriteAllText(iexplore, "#!/bin/sh\necho \"$1\" >> '" + Opened + "'\n");
			Process.Start("chmod", "+x " + iexplore).WaitForExit();
			Environment.SetEnvironmentVariable("PATH", Folder + ":" + Environment.GetEnvironmentVariable("PATH"));

			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint) free.LocalEndpoint).Port;
			free.Stop();
			ProcessStartInfo info = new ProcessStartInfo("mono",
				"\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SollaRio.exe") + "\" " + port);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			feed = Process.Start(info);
			feed.StandardOutput.ReadLine(); // printed once it listens
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
		}

		public GoogleDesktopDisplayTileDisplayState display_state {
			get { return GoogleDesktopDisplayTileDisplayState.GDDTDS_SIDEBAR_MAXIMIZED; }
		}

		/// <summary>
		/// Where Settings.FileSettings lands under Mono: the folder's path joined with a backslash.
		/// </summary>
		public static string SettingsFile {
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\gdSollaRioSettings"; }
		}

		/// <summary>
		/// Starts the plug-in as the sidebar does, from no settings file unless keepSettings.
		/// </summary>
		public SamplePlugin Start(bool keepSettings = false) {
			if (!keepSettings) File.Delete(SettingsFile);
			File.Delete(Opened);
			SamplePlugin plugin = new SamplePlugin();
			plugin.SetSite(this);
			return plugin;
		}

		public static void Click(SamplePlugin plugin, int row) {
			string title;
			GoogleDesktopDisplayDetailsViewFlags flags;
			object details;
			Row(plugin, row).OnDetailsView(out title, out flags, out details);
		}

		public static IGoogleDesktopDisplayContentItemHandler Row(SamplePlugin plugin, int row) {
			return (IGoogleDesktopDisplayContentItemHandler) plugin.ContentItems[row];
		}

		/// <summary>
		/// The rows' kinds, one letter a row: C a category or card, T the parent bar, E an error.
		/// </summary>
		public static string Kinds(SamplePlugin plugin) {
			return new string(plugin.ContentItems.Select(row =>
				row is TopItem ? 'T' : row is ErrorItem ? 'E' : row is SamplePluginContentItem ? 'C' : '?').ToArray());
		}

		/// <summary>
		/// Pumps messages, so the plug-in's timers run, until done or the seconds have passed.
		/// </summary>
		public static bool PumpUntil(Func<bool> done, int seconds) {
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}

		public void Dispose() {
			feed.Kill();
			File.Delete(SettingsFile);
			Directory.Delete(Folder, true);
		}
	}

	[CollectionDefinition("plugin")]
	public class PluginCollection : ICollectionFixture<Host> {
	}
}
