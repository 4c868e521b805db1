/*
 * Runs PluginRegistration.exe under mono as a child process and checks that its standard output
 * prints usage for a lone switch and for an unknown one.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The plug-in keeps its current category and error state in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace gdSollaRio.Tests {
	public class PluginRegistrationTests {
		static string Run(string arguments) {
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PluginRegistration.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info)) {
				// Reading all output before WaitForExit keeps the child from blocking on a full
				// redirected pipe.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		[Theory]
		[InlineData("-register")]
		[InlineData("-install gdSollaRio.dll")]
		public void PrintsUsageForTooFewArgumentsOrAnUnknownSwitch(string arguments) {
			Assert.Contains("USAGE: PluginRegistration.exe Params dllFile", Run(arguments));
		}
	}
}
