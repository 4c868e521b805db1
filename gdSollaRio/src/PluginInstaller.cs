using System; 
using System.ComponentModel; 
using System.Collections; 
using System.Configuration.Install; 
using System.Runtime.InteropServices; 
 
namespace gdSollaRio {
	/// <summary> 
	/// Summary description for PluginInstaller. 
	/// </summary> 
	[RunInstaller(true)] 
	public class PluginInstaller : System.Configuration.Install.Installer { 
		// Public Constructor for registrar installer class - must be public so 
		// that installation utilities can access it 
		public PluginInstaller() { 
		} 
 
		// overriding installer class member responsible for installation action 
		// automatically invoked by installation infrastructure on install action 
		public override void Install(IDictionary stateSaver) { 
			base.Install(stateSaver);             
			// SetCodeBase records the assembly path so COM can load it from its install folder.
			// Registering also runs SamplePlugin.RegisterFunction.
			RegistrationServices regService = new RegistrationServices(); 
			 
			if (!regService.RegisterAssembly(this.GetType().Assembly, 
				AssemblyRegistrationFlags.SetCodeBase)) { 
				// Throwing here makes the installer roll back the installation.
				throw new Exception("Failed to register object");         
			} 
		} 
 
		// overriding installer class member responsible for uninstall action 
		// automatically invoked by installation infrastructure on uninstall action 
		public override void Uninstall(IDictionary savedState) { 
			base.Uninstall(savedState); 
			RegistrationServices regSvc = new RegistrationServices(); 
			// Unregistering runs SamplePlugin.UnregisterFunction, which removes the plugin from
			// Google Desktop.
			if (!regSvc.UnregisterAssembly(this.GetType().Assembly)) { 
				throw new Exception("Failed to unregister object");       
			} 
		} 
	}
}
