/*
 * Registers or unregisters an assembly for COM by running regasm.exe from the .NET Framework
 * folder that matches the running runtime version. Main takes a flag and a DLL path from the first
 * two arguments and prints usage for anything else. Each action starts regasm hidden and waits for
 * it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PluginRegistration
{
  class PluginRegistration
  {
    [STAThread]
    static void Main(string[] args)
    {
      String param = null;
      String gdPluginAssembly = null;

      // With fewer than two arguments, param stays null and the switch falls through to the usage
      // text.
      if (args != null && args.Length > 1)
      {
        param = args[0];
        gdPluginAssembly = args[1];
      }

      switch (param)
      {
        case "-register":
          register(gdPluginAssembly);
          break;
        case "-unregister":
          unregister(gdPluginAssembly);
          break;
        default:
          printInstructions();
          break;
      }
    }

    static void printInstructions()
    {
      Console.WriteLine("BrinoNor plugin for google desktop registration utility");
      Console.WriteLine("USAGE: PluginRegistration.exe Params dllFile");
      Console.WriteLine("Valid Params:");
      Console.WriteLine(" -register");
      Console.WriteLine(" -unregister");
    }

    static void register(String gdAssembly)
    {
      // /codebase writes the DLL's file path into the registry, so the assembly can be loaded from
      // where it sits.
      ProcessStartInfo procStartInfo = new ProcessStartInfo(getNetDir() + "regasm.exe", quoteArgument(gdAssembly) + " /codebase");
      procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

      Process exeProcess = Process.Start(procStartInfo);
      // Polls every 200 ms, so the tool returns only after regasm has finished.
      while (!exeProcess.HasExited)
      {
        Thread.Sleep(200);
      }
    }

    static void unregister(String gdAssembly)
    {
      ProcessStartInfo procStartInfo = new ProcessStartInfo(getNetDir()+"regasm.exe", "/unregister " + quoteArgument(gdAssembly));
      procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

      Process exeProcess = Process.Start(procStartInfo);
      while (!exeProcess.HasExited)
      {
        Thread.Sleep(200);
      }
    }

    static String quoteArgument(String value)
    {
      // Embedded quotes are removed before wrapping, so a path with spaces stays one argument;
      // null becomes an empty quoted string.
      return "\"" + (value ?? String.Empty).Replace("\"", String.Empty) + "\"";
    }

    static String getNetDir()
    {
      // For example, C:\Windows\System32 gives C:\Windows, and runtime 4.0.30319 gives
      // C:\Windows\Microsoft.NET\Framework\v4.0.30319\.
      String path = Environment.GetFolderPath(Environment.SpecialFolder.System);
      path = Path.GetDirectoryName(path);
      Version ver = Environment.Version;

      return path + @"\Microsoft.NET\Framework\" + String.Format("v{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build) + @"\";
    }
  }
}
