// Stand-in for the provider's web servers (see WebServer.cs): starts ProviderWebServer on
// 127.0.0.1 and runs until it is stopped (Ctrl+C or kill).
//   mono WebServer.exe [--port 8080] [--updates <folder>]
using System;
using System.IO;
using System.Threading;

namespace WebServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string updates = "updates";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				else if (args[i] == "--updates")
					updates = args[i + 1];
				else
				{
					Console.Error.WriteLine("usage: WebServer.exe [--port 8080] [--updates <folder>]");
					return 2;
				}
			}
			updates = Path.GetFullPath(updates);
			ProviderWebServer server = new ProviderWebServer(port, updates);
			server.Start();
			string host = "127.0.0.1:" + server.Port;
			Console.WriteLine("Provider web server stand-in on http://" + host + "/");
			Console.WriteLine("  update server (folder " + updates + "): UpdateAddress = " + host + "/update/");
			Console.WriteLine("  sign-up page: RegisterAddress = " + host + "/signup (IsSecureHttp off)");
			Console.WriteLine("  buddy-icon server: ConfigServerAddress = " + host + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
