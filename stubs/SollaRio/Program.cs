// Stand-in for SollaRio's feed and image server (www.sollario.example), which isn't here. It
// serves the files under www/ by the request's path, and 404 where there is none. The plug-in's
// URLs stay as written: the http_proxy setting (or a test's WebRequest.DefaultWebProxy) sends
// its requests here. Usage: SollaRio.exe PORT
using System;
using System.IO;
using System.Net;

namespace SollaRio {
	class Program {
		static void Main(string[] args) {
			string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www");
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://*:" + args[0] + "/");
			listener.Start();
			Console.WriteLine("SollaRio stand-in listening on port " + args[0]);
			while (true) {
				HttpListenerContext context = listener.GetContext();
				string path = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
				if (File.Exists(path)) {
					byte[] body = File.ReadAllBytes(path);
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
				} else {
					context.Response.StatusCode = 404;
				}
				context.Response.Close();
			}
		}
	}
}
