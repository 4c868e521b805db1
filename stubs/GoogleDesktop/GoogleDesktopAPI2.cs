// Stand-in for Google Desktop's API interop assembly (namespace Interop.GoogleDesktopAPI2): the
// component registrar, which can't be had here. It holds only the members the plug-in calls, and
// records finished registrations in the registry under a key of its own (ComponentsKey in
// HKEY_CURRENT_USER; Mono keeps the registry under ~/.mono/registry).
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Interop.GoogleDesktopAPI2 {
	public interface IGoogleDesktopRegisterDisplayPlugin {
		void RegisterPlugin(string clsid, bool option);
	}

	public class GoogleDesktopRegistrarClass {
		public const string ComponentsKey = @"Software\GoogleDesktopStandIn\Components";
		const int AlreadyRegistered = unchecked((int) 0x80040006);

		private string clsid;
		private object[] properties;
		private bool displayPlugin;

		/// <summary>
		/// Begins a component's registration with its name/value pairs (Title, Description, Icon).
		/// </summary>
		public void StartComponentRegistration(string clsid, object[] properties) {
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ComponentsKey + "\\" + clsid)) {
				if (key != null) {
					throw new COMException("The component is already registered.", AlreadyRegistered);
				}
			}
			this.clsid = clsid;
			this.properties = properties;
			displayPlugin = false;
		}

		public object GetRegistrationInterface(string name) {
			if (name != "GoogleDesktop.DisplayPluginRegistration") {
				throw new ArgumentException("Unknown registration interface: " + name, "name");
			}
			return new DisplayPluginRegistration(this);
		}

		public void FinishComponentRegistration() {
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ComponentsKey + "\\" + clsid)) {
				for (int i = 0; i + 1 < properties.Length; i += 2) {
					key.SetValue((string) properties[i], properties[i + 1]);
				}
				key.SetValue("DisplayPlugin", displayPlugin ? 1 : 0);
			}
			clsid = null;
		}

		public void UnregisterComponent(string clsid) {
			// Throws ArgumentException when the component isn't registered.
			Registry.CurrentUser.DeleteSubKeyTree(ComponentsKey + "\\" + clsid);
		}

		/// <summary>
		/// Marks the component being registered as a display plug-in.
		/// </summary>
		class DisplayPluginRegistration : IGoogleDesktopRegisterDisplayPlugin {
			readonly GoogleDesktopRegistrarClass registrar;

			public DisplayPluginRegistration(GoogleDesktopRegistrarClass registrar) {
				this.registrar = registrar;
			}

			public void RegisterPlugin(string clsid, bool option) {
				registrar.displayPlugin = true;
			}
		}
	}
}
