/*
 * A Google Desktop sidebar plugin that shows a tree of card categories read from XML feeds. The
 * static CurrentCategory and CurrentIndex hold the category on show and how many of its elements
 * are already items. GetCards fills a category's Elements from its feed, and ChangeItems, run on
 * each rotation tick, turns elements not yet shown into content items. Switching CurrentCategory
 * saves it to the settings file, which InitNew restores and refetches on the next start. A failed
 * fetch sets ErrorOccurred, and ChangeItems then shows the ErrorItem instead.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using Interop.GoogleDesktopDisplay;
using Interop.GoogleDesktopAPI2;
using Microsoft.Win32;
using BrinoNor.Utils;

namespace gdSollaRio {
	/// <summary>
	/// Summary description for SamplePlugin.
	/// </summary>
	[Guid("31D795CA-B5EF-4a0f-9795-E41157DD3702")]
	public class SamplePlugin : GoogleDesktopDisplayPluginHelperClass,
		IGoogleDesktopDisplayPluginHandler,
		ISpecifyPropertyPages,
		IPersistStreamInit,
		IObjectWithSite {
		/// <summary>
		/// Same value as the class Guid attribute. It is the CLSID used for the registry keys, the
		/// registrar calls and GetClassID.
		/// </summary>
		private static string controlGuid = "{31D795CA-B5EF-4a0f-9795-E41157DD3702}";
		private static string pluginName = "Credit Card Rates";
		private static string pluginDescShort = "The largest free direct access credit card database on the internet";
		private static string pluginDesc = "Offers from more than 30 issuers with an analysis of over 200 cards. Apply on-line or by phone.";
		private static string aboutStr =
			"SollaRio's credit card database\n" +
			"Finally puts you in control of your finances\n\n" +
			"© 2006 SollaRio\n" +
			"Credit card rates at SollaRio are provided as a free resource for business professionals and to the general public, and are compiled from hundreds of card offers in the United States of America. Rates contained in the database are verified and updated continuously.\n" +
			"Feel the power of a database that is not comprised of a select group of credit card issuers, but a program that allows the issuing bank or institution to directly manage and maintain offers available to you.\n\n" +
			"Web: http://www.sollario.example/";

		private const int itemRotateMax = 6;
		private int itemRotate = 0;
		private int itemStart = 0;

		private GoogleDesktopDisplayContentItemLayout contentLayout;


		private bool firstTime;
		private bool isDirty = false;
		private static bool errorOccurred = false;
		/// <summary>
		/// The error item ChangeItems shows while ErrorOccurred is set. CreateError replaces it on
		/// each failure, and InitNew clears it.
		/// </summary>
		internal static ErrorItem ErrorItem;

		// IObjectWithSite specific members
		IGoogleDesktopDisplaySite displaySite = null;

		private System.Windows.Forms.Timer timerAddItem;

		private System.Windows.Forms.Timer timerUpdateFeed;

		#region Custom properties
		internal static bool ErrorOccurred {
			get {
				return errorOccurred;
			}
			set {
				errorOccurred = value;
			}
		}

		/// <summary>
		/// Rotation timer interval. The constructor's RefreshTime of 4.0 makes it 4000 before
		/// StartShowingContent reads it.
		/// </summary>
		private int itemRotateTimeMs = 1000;

		#endregion

		/// <summary>
		/// Constructor, set inital values and create a timer
		/// </summary>
		public SamplePlugin() {
			// timerUpdateFeed_Tick checks the feeds once a minute. Setting MaxNumberOfItems also
			// marks the plugin dirty and rebuilds the items, which adds no categories while
			// CurrentCategory is still null.
			try {
				timerUpdateFeed = new System.Windows.Forms.Timer();
				timerUpdateFeed.Interval = 60000;
				timerUpdateFeed.Tick += new EventHandler(timerUpdateFeed_Tick);
				timerUpdateFeed.Start();

				itemStart = 0;

				System.Windows.Forms.Application.ThreadException += 
					new ThreadExceptionEventHandler (Application_ThreadException);

				max_content_items = 25;
				MaxNumberOfItems = max_content_items;
				RefreshTime = 4.0f;
			} catch (Exception e) {
				logException(e);
			}
			// Outside the try, so the saved or default category is loaded even when timer setup
			// throws.
			InitNew();
		}

		/// <summary>
		/// Sets the layout and resets dirty state. It then gives the host the about text, the
		/// title, and the 16 and 32 pixel icons taken from the embedded icon resource.
		/// </summary>
		private void Initialize() {
			try {
				contentLayout = GoogleDesktopDisplayContentItemLayout.GDDCIL_ICON_AND_SNIPPET;
				
				// Set the plugin icon
				isDirty = false;

				Stream stream = System.Reflection.Assembly.GetExecutingAssembly().
					GetManifestResourceStream("gdSollaRio.plugin.ico");
				Bitmap icon_16 = new Icon(stream, 16, 16).ToBitmap();
				// The first Icon read consumed the stream, and Mono's also closes it. Opening the
				// resource again lets the 32-pixel image come from the same resource.
				stream = System.Reflection.Assembly.GetExecutingAssembly().
					GetManifestResourceStream("gdSollaRio.plugin.ico");
				Bitmap icon_32 = new Icon(stream, 32, 32).ToBitmap();

				IGoogleDesktopDisplayPluginHelper helper = this;
				helper.about_text = aboutStr;
				helper.SetIcons(ImageConverter.ImageToIpicture(icon_16),
					ImageConverter.ImageToIpicture(icon_32));

				// Set the plugin name
				UpdateTitle();
			} catch (Exception e) {
				logException(e);
			}
		}

		private void UpdateTitle() {
			title = pluginName;
		}

		/// <summary>
		/// Resets rotation state and removes every content item. Setting CurrentIndex back to 0
		/// makes the next ChangeItems re-add all elements of the current category.
		/// </summary>
		private void Clear(IGoogleDesktopDisplayPluginHelper helper) {
			try {
				firstTime = true;
				itemRotate = 0;
				// Remove previous items
				helper.RemoveAllContentItems();
				CurrentIndex = 0;
			} catch (Exception e) {
				logException(e);
			}
		}

		internal void ClearAndAddFreshItems() {
			try {
				IGoogleDesktopDisplayPluginHelper helper = this;

				// Thumbnails are requested only for the icon-only layout. Initialize sets icon and
				// snippet, so snippets are the usual case.
				GoogleDesktopDisplayContentFlags flags =
					GoogleDesktopDisplayContentFlags.GDDCNTFLG_DOWNLOAD_SNIPPETS;
				if (contentLayout == GoogleDesktopDisplayContentItemLayout.GDDCIL_ICON_ONLY) {
					flags = GoogleDesktopDisplayContentFlags.GDDCNTFLG_DOWNLOAD_THUMBNAILS;
				}

				helper.SetFlags(0, flags);
				Clear(helper);
				// A child category gets a back-to-parent item at the top, and ChangeItems adds a
				// second one after its last element.
				if (CurrentCategory != null && CurrentCategory.ParentCategory != null) {
					addGotoParentButton();
				}

				// Adds all elements at once, since CurrentIndex was just reset.
				ChangeItems(false);
			} catch (Exception e) {
				logException(e);
			}
		}

		private void addGotoParentButton() {
			TopItem topItem = new TopItem(this,
				Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("gdSollaRio.previousCategory.png")));
			IGoogleDesktopDisplayContentItemHelper helper = topItem;
			helper.flags = 0;
			helper.layout = GoogleDesktopDisplayContentItemLayout.GDDCIL_ICON_AND_SNIPPET;
			AddContentItem(topItem, GoogleDesktopContentItemDisplayOptions.GDDCIDO_ALLOW_CLICKS);
		}

		/// <summary>
		/// Called when the host gives a site. Each call creates a new rotation timer using the
		/// interval in itemRotateTimeMs.
		/// </summary>
		private void StartShowingContent() {
			try {
				ClearAndAddFreshItems();

				// start the timer that will cause rotation of items
				timerAddItem = new System.Windows.Forms.Timer();
				timerAddItem.Tick += new EventHandler(OnTimer);
				timerAddItem.Interval = itemRotateTimeMs;
				timerAddItem.Start();
			} catch (Exception e) {
				logException(e);
			}
		}

		private void StopShowingContent() {
			timerAddItem.Stop();
			timerAddItem.Dispose();
		}

		private void OnTimer(Object myObject, EventArgs eventArgs) {
			ChangeItems(false);
		}

		#region Plugin Settings
		
		/// <summary>
		/// Setting the value marks the plugin dirty and rebuilds the item list.
		/// </summary>
		public int MaxNumberOfItems {
			get {
				return max_content_items;
			}
			set {
				this.max_content_items = value;
				isDirty =  true;
				ClearAndAddFreshItems();
			}
		}

		/// <summary>
		/// Seconds outside, milliseconds inside: 4.0 becomes 4000, and 0.0015 truncates to 1. Only
		/// StartShowingContent reads the value, so a running timer keeps its old interval.
		/// </summary>
		public float RefreshTime {
			get {
				return this.itemRotateTimeMs/1000f;
			}
			set {
				this.itemRotateTimeMs = (int) (value * 1000);
			}
		}

		/// <summary>
		/// Save writes this after the version number, and Load reads it back when the version
		/// matches.
		/// </summary>
		public int ItemStart {
			get {
				return itemStart;
			}
		}

		#endregion

		/// <summary>
		/// While an error is flagged, the ErrorItem is added once, guarded by Visible, and no
		/// categories are shown. Otherwise every element from CurrentIndex to the end becomes a
		/// content item. CurrentIndex keeps its value across ticks, so later calls add only
		/// elements appended since then, and nothing when there are none.
		/// </summary>
		private void ChangeItems(bool refreshOnly) {
			if (ErrorOccurred) {
				if (ErrorItem != null && !ErrorItem.Visible) {
					ErrorItem.Visible = true;
					AddContentItem(ErrorItem, GoogleDesktopContentItemDisplayOptions.GDDCIDO_ALLOW_CLICKS);
				}
				return;
			}
			if (CurrentCategory == null) {
				return;
			}

			try {
				int itemRotateIncrement = 0;
				if (firstTime) {
					itemRotateIncrement = 1;
					firstTime = false;
				} else {
					itemRotateIncrement = 1;
				}

				IGoogleDesktopDisplayPluginHelper helper = this;
				GoogleDesktopDisplayContentItemFlags itemFlags = 0;
				if (contentLayout == GoogleDesktopDisplayContentItemLayout.GDDCIL_ICON_AND_SNIPPET) {
					itemFlags = GoogleDesktopDisplayContentItemFlags.GDDCIDO_PINNED;
				}

				while (CurrentIndex < CurrentCategory.Elements.Count) {
					object currentObject = CurrentCategory.Elements[CurrentIndex];

					if (currentObject is Category) {
						SamplePluginContentItem currentItem = new SamplePluginContentItem(this);
						IGoogleDesktopDisplayContentItemHelper itemHelper = currentItem; 
						Category content_item = (Category) currentObject;
						itemHelper.flags = itemFlags;
						itemHelper.layout = contentLayout;
						GoogleDesktopContentItemDisplayOptions options = 
							GoogleDesktopContentItemDisplayOptions.GDDCIDO_ALLOW_CLICKS;

						currentItem.CategoryDisplayed = content_item;

						helper.AddContentItem(currentItem, options);

						// When the last element has been added, a child category also gets a
						// back-to-parent item at the bottom.
						if ((++CurrentIndex) == CurrentCategory.Elements.Count) {
							if (CurrentCategory.ParentCategory != null) {
								addGotoParentButton();
							}
						}
					}
				}

				if (!refreshOnly) {
					itemRotate = (itemRotate + itemRotateIncrement)
						% itemRotateMax;
				}

				if (displaySite != null && displaySite.display_state == 
					GoogleDesktopDisplayTileDisplayState.GDDTDS_SIDEBAR_MAXIMIZED) {
					UpdateTitle();
				}
			} catch (Exception e) {
				logException(e);
			}
		}

		#region Web
		/// <summary>
		/// Any failure, whether a bad URL, the network or the image format, returns null.
		/// Category.Image takes null as the signal to stop retrying.
		/// </summary>
		internal static Image DownloadImage(string imageUrl) {
			try {
				WebClient myWebClient = new WebClient();
				// Read whole, so the connection is free again; the image keeps the memory stream.
				Stream myStream = new MemoryStream(myWebClient.DownloadData(imageUrl));
				return Image.FromStream(myStream);
			} catch {
				return null;
			}

		}
		#endregion

		#region COM
		/// <summary>
		/// Runs when the assembly is registered for COM. It writes the CLSID key with its Control,
		/// MiscStatus, name and Description entries, then registers the plugin with the desktop
		/// registrar.
		/// </summary>
		[ComRegisterFunctionAttribute]
		public static void RegisterFunction(System.Type t) {
			try {

				// BUILD KEY
				StringBuilder keyBuilder = new StringBuilder( @"CLSID\" );
				keyBuilder.Append( t.GUID.ToString( "B" ) );

				RegistryKey registry_key = Registry.ClassesRoot.CreateSubKey( keyBuilder.ToString() );
				try {
					// BUILD ITEM
					RegistryKey item_key = registry_key.CreateSubKey( "Control" );
					item_key.Close();

					// ADD VALUE

					RegistryKey misc_key = registry_key.CreateSubKey("MiscStatus");

					try {
						misc_key.SetValue("", "131457");
					} finally { misc_key.Close(); }

					item_key = registry_key.CreateSubKey("Control");
					item_key.Close();

					registry_key.SetValue("", pluginName);
					RegistryKey desc_key = registry_key.CreateSubKey("Description");
					try {
						desc_key.SetValue("", pluginDesc);
					} finally { desc_key.Close(); }
				} finally { registry_key.Close(); }

				// Create and register the plugin registrar
				GoogleDesktopRegistrarClass registrar = new GoogleDesktopRegistrarClass();
				object[] propArray = {
										 "Title", pluginName,
										 "Description", pluginDescShort,
										 "Icon", ""
									 };
				// Registration is bracketed: start with the title and description, register the
				// display plugin through the interface obtained by name, then finish.
				registrar.StartComponentRegistration(controlGuid, propArray);
				// Register with the display plugin registration interface
				IGoogleDesktopRegisterDisplayPlugin displayRegistrar =
					(IGoogleDesktopRegisterDisplayPlugin)
					registrar.GetRegistrationInterface("GoogleDesktop.DisplayPluginRegistration");
				displayRegistrar.RegisterPlugin(controlGuid, false);
				registrar.FinishComponentRegistration();
			}
			catch (COMException e) {
				// COM failures are shown to the user and not rethrown. Three codes get their own
				// message; any other shows the code and the full exception text.
				switch((uint)e.ErrorCode) {
					case (0x80004005):
						MessageBox.Show("Can't register plugin: you have to click on 'Yes' to install it\r\n" +
							"Please run again the installer.");
						break;
					case (0x80040006):
						MessageBox.Show("Can't register plugin: it is alreay installed.");
						break;
					case (0x80040154):
						MessageBox.Show("Can't register plugin: Are you sure Google Desktop is installed on this System?");
						break;
					default:
						MessageBox.Show(e.ErrorCode + "Exception thrown during registration. Description:\r\n" + e.ToString());
						break;
				}
			}
		}

		/// <summary>
		/// A missing entry, reported as ArgumentException, is ignored. COM errors are shown as in
		/// RegisterFunction.
		/// </summary>
		[ComUnregisterFunctionAttribute]
		public static void UnregisterFunction(System.Type t) {
			try {
				GoogleDesktopRegistrarClass registrar = new GoogleDesktopRegistrarClass();
				registrar.UnregisterComponent(controlGuid);
			} catch (ArgumentException) {
				// Ignore if entry does not exist
			} catch (COMException e) {
				if ((uint) e.ErrorCode == 0x80040154) {
					MessageBox.Show("Can't unregister plugin: Are you sure Google Desktop is installed on this System?");
				} else {
					MessageBox.Show("Exception thrown while unregistering. Description:\r\n" + e.Message);
				}
			}
		}
		#endregion

		#region IGoogleDesktop*
		public void OnCommand(GoogleDesktopDisplayPluginCommand command) {
			switch(command) {
				case GoogleDesktopDisplayPluginCommand.GDDPC_REFRESH:
					throw new NotImplementedException();
			} 
		}

		public void OnDisplayStateChange(GoogleDesktopDisplayTileDisplayState displayState) {
			switch (displayState) {
				case GoogleDesktopDisplayTileDisplayState.GDDTDS_SIDEBAR_MAXIMIZED:
				case GoogleDesktopDisplayTileDisplayState.GDDTDS_SIDEBAR_MINIMIZED:
					UpdateTitle();
					break;
				default:
					// do nothing
					break;
			}
		}
		#endregion

		#region ISpecifyPropertyPages
		public void GetPages(ref CAUUID pPages) {
			pPages.SetPages(new Guid[0]);
		}
		#endregion

		#region IPersistStreamInit
		public void GetClassID(out Guid classId) {
			classId = new Guid(controlGuid);
		}

		public ulong GetSizeMax() {
			return 0;
		}

		public uint IsDirty() {
			// S_OK (0) when dirty, S_FALSE (1) when clean
			if (isDirty) {
				return 0;
			} else {
				return 1;
			}
		}

		/// <summary>
		/// Called from the constructor. If a saved category file exists it is restored; otherwise a
		/// root "All cards" category is built. Either way its feed is fetched before it becomes
		/// CurrentCategory.
		/// </summary>
		public void InitNew() {
			Initialize();
			ErrorItem = null;
			ErrorOccurred = false;

			try {
				if (File.Exists(Settings.FileSettings)) {
					FileStream settingsFile = new FileStream(Settings.FileSettings,
						FileMode.Open, FileAccess.Read);
					byte[] buffer = new byte[settingsFile.Length];
					settingsFile.Read(buffer, 0, buffer.Length);
					settingsFile.Close();

					// The binder maps the stream's types to Category, so the saved chain of
					// ancestors comes back as Category objects.
					Category savedCategory = (Category) Serialization.DeserializeObject(buffer, 0, buffer.Length);
					Category temp = savedCategory;
					// Elements is NonSerialized and comes back null. Each ancestor gets an empty
					// collection, so walking up the chain finds a collection rather than null.
					while (temp != null) {
						temp.Elements = new CategoryCollection();
						temp = temp.ParentCategory;
					}
					SamplePlugin.GetCards(savedCategory.Feed, savedCategory, this);
					CurrentCategory = savedCategory;
				} else {
					// The MinValue arguments are the same markers GetCards uses for a missing apr,
					// fee or cards value.
					Category allCards = new Category(null);
					
					allCards.SetProperties("All cards", "http://www.sollario.example/",
						float.MinValue, float.MinValue, int.MinValue, 
						SamplePlugin.CATEGORIES_URL, null);

					SamplePlugin.GetCards(SamplePlugin.CATEGORIES_URL, allCards, this);
					CurrentCategory = allCards;
				}
				CurrentIndex = 0;
			} catch (Exception e) {
				logException(e);
			}
		}

		/// <summary>
		/// Reads a version number and, if it matches dataVersion, itemStart. On a mismatch the user
		/// is told and itemStart keeps its value. Initialize then runs again.
		/// </summary>
		public void Load(UCOMIStream stm) {
			byte[] buff = new byte[1000]; 
			// the big size of this buffer is for testing 
			//purpose!!! Don't do that in a real plugin ;-) 
			stm.Read(buff, buff.Length, IntPtr.Zero); 
			System.IO.MemoryStream strm = new MemoryStream(buff); 
			System.IO.BinaryReader rdr = new BinaryReader(strm); 
			int nVersion = rdr.ReadInt32(); 
			if (nVersion != dataVersion) { 
				MessageBox.Show("Invalid data version, using default values"); 
			} else { 
				// Read Settings 
				itemStart = rdr.ReadInt32();
			}

			Initialize();
		}

		/// <summary>
		/// Writes two Int32 values, eight bytes in all: dataVersion, then itemStart, the layout
		/// Load expects.
		/// </summary>
		public void Save(UCOMIStream stm, bool clearDirty) {
			System.IO.MemoryStream strm = new System.IO.MemoryStream(); 
			System.IO.BinaryWriter wrtr = new System.IO.BinaryWriter(strm); 
			wrtr.Write(dataVersion); 
			// save the current Settings
			wrtr.Write(itemStart);
			wrtr.Flush(); 
			byte[] buff = strm.ToArray(); 
			stm.Write(buff, buff.Length, IntPtr.Zero); 
			// Clear the IsDirty flag if required, otherwise this will 
			// contiuously save data. 
			if (clearDirty) {
				isDirty = false;
			}
		}
		#endregion

		#region IObjectWithSite
		/// <summary>
		/// A non-null site starts item rotation; null stops it.
		/// </summary>
		public void SetSite(object site) {
			displaySite = (IGoogleDesktopDisplaySite) site;
			if (displaySite != null) {
				StartShowingContent();
			}  else {
				StopShowingContent();
			}
		}

		public void GetSite(ref Guid riid, out object site) {
			site = displaySite;
		}
		#endregion

		#region Category
		/// <summary>
		/// The first assignment while the field is null only stores the value. After that,
		/// assigning a different object saves it to the settings file, and assigning the same
		/// object does nothing.
		/// </summary>
		internal static Category CurrentCategory { 
			get {
				return SamplePlugin.currentCategory;
			}
			set {
				if (SamplePlugin.currentCategory == null) {
					SamplePlugin.currentCategory = value;
					return;
				}

				if (SamplePlugin.currentCategory != value) {
					SamplePlugin.currentCategory = value;
					saveCurrentCategory();
				}
			}
		}


		private static Category currentCategory = null;
		/// <summary>
		/// How many elements of CurrentCategory are already shown as items. It is reset to 0
		/// whenever the list is cleared or refetched.
		/// </summary>
		internal static int CurrentIndex = 0;

		internal const string CATEGORIES_URL = "http://www.sollario.example/Finance/rss/categories.xml";
		const int dataVersion = 1; 

		/// <summary>
		/// Appends one child Category to cat.Elements for each rate element, without clearing what
		/// is there, so callers clear first when refetching. On success, CurrentIndex is reset and
		/// UpdatedAtTicks stamped. Network and XML or number format failures create an error item;
		/// other exceptions are only logged. Children added before a failure remain.
		/// </summary>
		public static void GetCards(string feedUrl, Category cat, SamplePlugin sp) {
			WebClient myWebClient = new WebClient();
			Stream myStream = null;
			try {
				myStream = myWebClient.OpenRead(feedUrl);
				XmlTextReader categoriesReader = new XmlTextReader(myStream);
				// With no resolver, DTDs and entities referenced by the feed are not fetched.
				categoriesReader.XmlResolver = null;
				while (categoriesReader.Read()) {
					// Every node on the feed's first line is skipped, whatever its kind.
					if (categoriesReader.LineNumber == 1) continue;
					if (categoriesReader.NodeType != XmlNodeType.Element || categoriesReader.Name != "rate") continue;

					Category newCat = new Category(cat);


					// A missing or empty attribute gives MinValue. Numbers are parsed with the
					// invariant culture, so apr="19.5" reads as 19.5 under any locale.
					int cards = categoriesReader["cards"] == null || categoriesReader["cards"] == "" ? int.MinValue : System.Convert.ToInt32(categoriesReader["cards"]);
					float apr = categoriesReader["apr"] == null || categoriesReader["apr"] == "" ? float.MinValue: System.Convert.ToSingle(categoriesReader["apr"], NumberFormatInfo.InvariantInfo);
					float fee = categoriesReader["fee"] == null || categoriesReader["fee"] == "" ? float.MinValue : System.Convert.ToSingle(categoriesReader["fee"], NumberFormatInfo.InvariantInfo);


					newCat.SetProperties(categoriesReader["name"], categoriesReader["url"],
						apr, fee, cards, categoriesReader["nf"], categoriesReader["image"]);

					cat.Elements.Add(newCat);
				}
				categoriesReader.Close();
				myStream.Close();

				CurrentIndex = 0;
				cat.UpdatedAtTicks = System.DateTime.Now.Ticks;
			} catch (WebException e) {
				logException(e);
				CreateError("Connection error", cat, sp);
			} catch (XmlException e) {
				logException(e);
				CreateError("Bad data", cat, sp);
			} catch (FormatException e) {
				logException(e);
				CreateError("Bad data", cat, sp);
			} catch (Exception e) {
				logException(e);
			} finally {
				// A feed that fails halfway would otherwise keep its connection busy.
				if (myStream != null) myStream.Close();
				myWebClient.Dispose();
			}
		}

		/// <summary>
		/// Only sets the flag and builds a new, not yet visible item; the next ChangeItems call
		/// adds it to the display.
		/// </summary>
		public static void CreateError(string message, Category cat, SamplePlugin sp) {
			ErrorOccurred = true;
			ErrorItem = new ErrorItem(sp, message);

			IGoogleDesktopDisplayContentItemHelper helper = ErrorItem;
			helper.flags = 0;
			helper.layout = GoogleDesktopDisplayContentItemLayout.GDDCIL_ICON_AND_SNIPPET;
		}

		#endregion
		void Application_ThreadException(object sender, ThreadExceptionEventArgs e) {
			logException(e.Exception);
		}

		internal static void logException(Exception e) {
			System.Diagnostics.Trace.WriteLine(e.ToString());
		}

		/// <summary>
		/// Serializes a shallow copy with BinaryFormatter. Elements is NonSerialized, so the file
		/// holds this category, its ancestors through ParentCategory and any downloaded images.
		/// FileMode.Create replaces the old file.
		/// </summary>
		private static void saveCurrentCategory() {
			Category toSave = CurrentCategory.Clone();
			byte[] buffer = Serialization.SerializeObject(toSave);

			FileStream settingsFile = new FileStream(Settings.FileSettings,
				FileMode.Create, FileAccess.Write);
			settingsFile.Write(buffer, 0, buffer.Length);
			settingsFile.Close();
		}

		/// <summary>
		/// Runs every 60 seconds. Half a day is 432,000,000,000 ticks. UpdatedAtTicks is set only
		/// by a successful GetCards, so a category whose fetch failed stays at 0 and is retried
		/// every minute.
		/// </summary>
		private void timerUpdateFeed_Tick(object sender, EventArgs e) {
			if (CurrentCategory == null) return;
			
			const long halfDayInTicks = TimeSpan.TicksPerDay / 2;
			long currentTimeTicks = System.DateTime.Now.Ticks;
			if ((currentTimeTicks - CurrentCategory.UpdatedAtTicks) > halfDayInTicks) {
				// GetCards appends, so the old elements are cleared first.
				CurrentCategory.Elements.Clear();
				GetCards(CurrentCategory.Feed, CurrentCategory, this);
				CurrentIndex = 0;

				// Maybe we have to refresh our display
				ClearAndAddFreshItems();
			}
		}
	}
}
