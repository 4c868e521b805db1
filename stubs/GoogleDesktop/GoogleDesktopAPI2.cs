// Stand-in for Google Desktop's API interop assembly (namespace Interop.GoogleDesktopAPI2): the
// component registrar, which can't be had here. It holds only the members the plug-in calls.
using System;

namespace Interop.GoogleDesktopAPI2 {
	public interface IGoogleDesktopRegisterDisplayPlugin {
		void RegisterPlugin(string clsid, bool option);
	}

	public class GoogleDesktopRegistrarClass {
		public void StartComponentRegistration(string clsid, object[] properties) {
			throw new NotImplementedException();
		}

		public object GetRegistrationInterface(string name) {
			throw new NotImplementedException();
		}

		public void FinishComponentRegistration() {
			throw new NotImplementedException();
		}

		public void UnregisterComponent(string clsid) {
			throw new NotImplementedException();
		}
	}
}
