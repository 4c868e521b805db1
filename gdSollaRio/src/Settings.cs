/*
 * Holds the site and feed addresses, the cache lifetime for category cards and the local settings
 * file path.
 */
using System;

namespace gdSollaRio{
	public class Settings {
		internal const string MainUrl = "http://www.sollario.example/";
		internal const string MainFeed =  "http://www.sollario.example/Finance/rss/categories.xml";

		/// <summary>
		/// Compared with a difference of DateTime ticks (100 ns each), so this is 43,200 seconds,
		/// twelve hours.
		/// </summary>
		internal const long UpdateEvery = 432000000000;
		internal static string FileSettings = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\gdSollaRioSettings";
	}
}
