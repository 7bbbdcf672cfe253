using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.CSharp;
using SkinnedControls;
using SoftphoneUpdates;

namespace Softphone.Tests.LiveUpdate
{
	/// <summary>
	/// An update server for one test: the provider's web server stand-in (stubs/webserver,
	/// compiled here) on 127.0.0.1 serving a folder of its own, the settings pointing the program
	/// at it, and update packages built from the stand-in package's patch source. Dispose stops
	/// the server and puts the settings back.
	/// </summary>
	internal sealed class UpdateSite : IDisposable
	{
		private static Assembly serverAssembly;

		private readonly string folder;
		private IDisposable server;
		private readonly string oldAddress = SoftphoneSettings.UpdateAddress;
		private readonly string oldName = SoftphoneSettings.UpdateName;
		private readonly int oldLevel = SoftphoneSettings.UpgradeLevel;
		private readonly bool oldNotify = SoftphoneSettings.ShowUpdateNotification;

		public readonly string UpdateName = "LiveUpdateTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
		public readonly int Next = SoftphoneSettings.UpgradeLevel + 1;

		public UpdateSite()
		{
			folder = Path.Combine(Path.GetTempPath(), UpdateName);
			Directory.CreateDirectory(folder);
			Type type = ServerAssembly().GetType("WebServerStandIn.ProviderWebServer");
			server = (IDisposable)Activator.CreateInstance(type, 0, folder);
			type.GetMethod("Start").Invoke(server, null);
			int port = (int)type.GetProperty("Port").GetValue(server, null);
			SoftphoneSettings.UpdateAddress = "127.0.0.1:" + port + "/update/";
			SoftphoneSettings.UpdateName = UpdateName;
		}

		public static string RepositoryFile(string relative)
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, relative);
				if (File.Exists(path))
					return path;
			}
			throw new FileNotFoundException(relative);
		}

		private static Assembly ServerAssembly()
		{
			if (serverAssembly == null)
				serverAssembly = Compile(null, new string[] { "System.dll" }, new string[0], RepositoryFile("stubs/webserver/WebServer.cs"));
			return serverAssembly;
		}

		private static Assembly Compile(string output, string[] references, string[] resources, string source)
		{
			CompilerParameters parameters = new CompilerParameters(references);
			parameters.GenerateInMemory = output == null;
			if (output != null)
				parameters.OutputAssembly = output;
			parameters.EmbeddedResources.AddRange(resources);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, source);
			StringBuilder errors = new StringBuilder();
			foreach (CompilerError error in results.Errors)
				if (!error.IsWarning)
					errors.AppendLine(error.ToString());
			if (errors.Length != 0)
				throw new InvalidOperationException(errors.ToString());
			return output == null ? results.CompiledAssembly : null;
		}

		/// <summary>
		/// Puts update Next on the server: NextSetup.txt, NextDetails.rtf and Next.zip holding the
		/// patch assembly UpdateName + Next + ".dll" built from the stand-in package's
		/// UpdatePatch.cs, with the given files to install (name, content).
		/// </summary>
		public void Publish(string detailsRtf, params string[] files)
		{
			string build = Path.Combine(folder, "build");
			Directory.CreateDirectory(build);
			string[] resources = new string[files.Length / 2];
			for (int i = 0; i < resources.Length; i++)
			{
				resources[i] = Path.Combine(build, "SoftphoneUpdates." + files[2 * i]);
				File.WriteAllText(resources[i], files[2 * i + 1]);
			}
			string dll = Path.Combine(build, UpdateName + Next + ".dll");
			Compile(dll, new string[] { "System.dll", "System.Windows.Forms.dll", "System.Drawing.dll", typeof(IUpdateSteps).Assembly.Location },
				resources, RepositoryFile("stubs/webserver/package/UpdatePatch.cs"));

			File.WriteAllText(Path.Combine(folder, Next + "Setup.txt"), "# test update\nVERSION=test " + Next + "\n");
			File.WriteAllText(Path.Combine(folder, Next + "Details.rtf"), detailsRtf);
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(folder, Next + ".zip"))))
			{
				zip.PutNextEntry(new ZipEntry(Path.GetFileName(dll)));
				byte[] bytes = File.ReadAllBytes(dll);
				zip.Write(bytes, 0, bytes.Length);
				zip.CloseEntry();
			}
		}

		/// <summary>
		/// Stops the server: the settings still point at its address, where nothing answers now.
		/// </summary>
		public void StopServer()
		{
			server.Dispose();
		}

		public void Dispose()
		{
			server.Dispose();
			SoftphoneSettings.UpdateAddress = oldAddress;
			SoftphoneSettings.UpdateName = oldName;
			SoftphoneSettings.UpgradeLevel = oldLevel;
			SoftphoneSettings.ShowUpdateNotification = oldNotify;
			try
			{
				Directory.Delete(folder, true);
			}
			catch (Exception)
			{
			}
		}
	}
}
