using System;
using Interop.GoogleDesktopAPI2;
using Microsoft.Win32;
using Xunit;

namespace gdSollaRio.Tests {
	public class RegistrationTests {
		const string Component = GoogleDesktopRegistrarClass.ComponentsKey + @"\{31D795CA-B5EF-4a0f-9795-E41157DD3702}";
		const string Clsid = @"CLSID\{31D795CA-B5EF-4A0F-9795-E41157DD3702}";

		[Fact]
		public void RegistersWithComAndGoogleDesktopAndUnregisters() {
			// A component left registered would end in a message box.
			SamplePlugin.UnregisterFunction(typeof(SamplePlugin));
			try {
				SamplePlugin.RegisterFunction(typeof(SamplePlugin));
				using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(Clsid)) {
					Assert.Equal("Credit Card Rates", key.GetValue(""));
					Assert.StartsWith("Offers from more than 30 issuers", (string) key.OpenSubKey("Description").GetValue(""));
					Assert.Equal("131457", key.OpenSubKey("MiscStatus").GetValue(""));
					Assert.NotNull(key.OpenSubKey("Control"));
				}
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Component)) {
					Assert.Equal("Credit Card Rates", key.GetValue("Title"));
					Assert.Equal(1, key.GetValue("DisplayPlugin"));
				}

				SamplePlugin.UnregisterFunction(typeof(SamplePlugin));
				Assert.Null(Registry.CurrentUser.OpenSubKey(Component));
			} finally {
				// With false, the cleanup doesn't throw when the key is absent.
				Registry.ClassesRoot.DeleteSubKeyTree(Clsid, false);
			}
		}
	}
}
