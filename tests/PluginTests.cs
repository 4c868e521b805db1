using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrinoNor.Utils;
using Interop.GoogleDesktopDisplay;
using Xunit;

namespace gdSollaRio.Tests {
	/// <summary>
	/// The feeds shown, browsed and remembered, through SamplePlugin as the sidebar joins it.
	/// categories.xml holds, in order: two categories (relative and absolute nf), a card, a
	/// category whose feed is malformed and one whose feed is missing.
	/// </summary>
	[Collection("plugin")]
	public class PluginTests {
		readonly Host host;

		public PluginTests(Host host) {
			this.host = host;
		}

		[Fact]
		public void ShowsTheCategoryList() {
			SamplePlugin plugin = host.Start();
			try {
				Assert.Equal("Credit Card Rates", plugin.title);
				Assert.Equal("CCCCC", Host.Kinds(plugin));
				Assert.Equal("Click here to view details.",
					((IGoogleDesktopDisplayContentItemHelper) plugin.ContentItems[2]).tooltip);
			} finally {
				plugin.SetSite(null);
			}
		}

		[Fact]
		public void OpensACategoryBetweenParentBarsAndSavesIt() {
			SamplePlugin plugin = host.Start();
			try {
				Host.Click(plugin, 0);
				Assert.Equal("TCCT", Host.Kinds(plugin));
				Assert.True(File.Exists(Host.SettingsFile));
			} finally {
				plugin.SetSite(null);
			}
		}

		[Fact]
		public void OpensACardInTheBrowser() {
			SamplePlugin plugin = host.Start();
			try {
				Host.Click(plugin, 2);
				Host.Click(plugin, 0);
				Host.Row(plugin, 1).OpenItem();
				Host.Row(plugin, 2).ProcessDetailsViewFeedback(
					GoogleDesktopDisplayDetailsViewFlags.GDD_DETAILS_VIEW_FLAG_TOOLBAR_OPEN);
				string[] expected = {
					"http://www.sollario.example/Finance/cards/classic.html",
					"http://www.sollario.example/Finance/cards/platinum.html",
					"http://www.sollario.example/Finance/cards/everyday.html" };
				Assert.True(Host.PumpUntil(() => File.Exists(Host.Opened)
					&& File.ReadAllLines(Host.Opened).Length == 3, 10));
				Assert.Equal(expected.OrderBy(url => url), File.ReadAllLines(Host.Opened).OrderBy(url => url));
			} finally {
				plugin.SetSite(null);
			}
		}

		[Fact]
		public void ParentBarGoesBackUp() {
			SamplePlugin plugin = host.Start();
			try {
				Host.Click(plugin, 1);
				Host.Click(plugin, 3);
				Assert.Equal("CCCCC", Host.Kinds(plugin));
			} finally {
				plugin.SetSite(null);
			}
		}

		[Fact]
		public void RestartOpensTheSavedCategory() {
			SamplePlugin plugin = host.Start();
			byte[] saved;
			try {
				// Rewards has an image, which the sidebar downloads when it asks for the row's height.
				Host.Row(plugin, 1).GetHeight(GoogleDesktopDisplayTarget.GDDT_SIDEBAR, 0, 200);
				Host.Click(plugin, 1);
				saved = File.ReadAllBytes(Host.SettingsFile);
				// Back to the list, which is saved too and stays the plug-in's static state.
				Host.Click(plugin, 0);
			} finally {
				plugin.SetSite(null);
			}
			File.WriteAllBytes(Host.SettingsFile, saved);

			plugin = host.Start(true);
			try {
				Assert.Equal("TCCT", Host.Kinds(plugin));
				// The parent chain was rebuilt empty, so the bar fetches the list again.
				Host.Click(plugin, 0);
				Assert.Equal("CCCCC", Host.Kinds(plugin));
			} finally {
				plugin.SetSite(null);
			}
			// The saved category keeps its image, and its bytes survive a round trip through a string.
			Category restored = (Category) Serialization.DeserializeObject(saved, 0, saved.Length);
			Assert.IsType<Bitmap>(restored.Image);
			Assert.Equal("Rewards", ((Category) Serialization.DeserializeObject(Serialization.ByteToString(saved))).Name);
		}

		[Fact]
		public void RowHeightCoversTheFeeLineBelowTheApr() {
			int Height(float fee) {
				Category card = new Category(null);
				card.SetProperties("Platinum Low Rate", "", 7.25f, fee, int.MinValue, "", "");
				SamplePluginContentItem row = new SamplePluginContentItem(null);
				row.CategoryDisplayed = card;
				return row.GetHeight(GoogleDesktopDisplayTarget.GDDT_SIDEBAR, 0, 200);
			}
			Assert.True(Height(19.5f) > Height(float.MinValue));
		}

		static string ErrorMessage(SamplePlugin plugin) {
			object error = plugin.ContentItems.Single(row => row is ErrorItem);
			return (string) typeof(ErrorItem).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(error);
		}

		static void ShowsErrorAndRetries(SamplePlugin plugin, string message) {
			Assert.Equal("TE", Host.Kinds(plugin));
			Assert.EndsWith(message, ErrorMessage(plugin));
			Host.Click(plugin, 1);
			// The retry refetches the category list, and it comes back on the next rotation tick.
			Assert.True(Host.PumpUntil(() => Host.Kinds(plugin) == "TCCCCCT", 10), Host.Kinds(plugin));
		}

		[Fact]
		public void ABadFeedShowsAnErrorRowThatRetries() {
			SamplePlugin plugin = host.Start();
			try {
				Host.Click(plugin, 3);
				ShowsErrorAndRetries(plugin, "Bad data");
				// Again: a failed feed that kept its connection busy would leave none for this retry.
				Host.Click(plugin, 4);
				ShowsErrorAndRetries(plugin, "Bad data");

				Host.Click(plugin, 5);
				Assert.Equal("TE", Host.Kinds(plugin));
				Assert.EndsWith("Connection error", ErrorMessage(plugin));
			} finally {
				plugin.SetSite(null);
			}
		}

		[Fact]
		public void FeedRules() {
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Category list = new Category(null);
			Category cards = new Category(list);
			try {
				// A comma decimal culture must not change how "7.25" parses.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				SamplePlugin.GetCards("http://www.sollario.example/Finance/rss/categories.xml", list, null);
				SamplePlugin.GetCards("http://www.sollario.example/Finance/rss/low-interest.xml", cards, null);
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(5, list.Elements.Count);
			Assert.Equal("http://www.sollario.example/Finance/rss/low-interest.xml", list.Elements[0].Feed);
			Assert.Equal("http://www.sollario.example/Finance/rss/rewards.xml", list.Elements[1].Feed);
			Assert.Null(list.Elements[2].Feed);

			// Everyday Card's end tag is no third card.
			Assert.Equal(2, cards.Elements.Count);
			Category platinum = cards.Elements[0], everyday = cards.Elements[1];
			Assert.Equal(new object[] { 7.25f, 19.5f, 3 }, new object[] { platinum.Apr, platinum.Fee, platinum.Cards });
			Assert.Equal("http://www.sollario.example/Finance/cards/platinum.html", platinum.Url);
			Assert.Equal("http://www.sollario.example/images/card.png", platinum.ImageUrl);
			// Empty apr and fee, and missing cards, are absent.
			Assert.Equal(new object[] { float.MinValue, float.MinValue, int.MinValue }, new object[] { everyday.Apr, everyday.Fee, everyday.Cards });
			Assert.Equal("http://www.sollario.example/Finance/cards/everyday.html", everyday.Url);
			Assert.Null(everyday.ImageUrl);

			// An image downloads once; a failed one clears ImageUrl and is not fetched again.
			Assert.NotNull(platinum.Image);
			Assert.Same(platinum.Image, platinum.Image);
			Category broken = new Category(null);
			broken.SetProperties("Broken", "", 0, 0, 0, "", "images/missing.png");
			Assert.Null(broken.Image);
			Assert.Null(broken.ImageUrl);
		}
	}
}
