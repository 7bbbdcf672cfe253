// Stand-in for the provider's web servers that the program reaches over HTTP: the live-update
// server (AutoUpdate.AutoUpdater), the sign-up page (AddressBookUi.RegistrationForm) and the
// buddy-icon server (IconUpdater). One small HTTP server on 127.0.0.1; the program finds it only
// through its settings (SoftphoneSettings.UpdateAddress/UpdateName, RegisterAddress,
// ConfigServerAddress), never through a fixed address.
//  - /update/<file>        GET and HEAD serve the files of one folder: <N>Setup.txt,
//                          <N>Details.rtf and <N>.zip (UpdateAddress = 127.0.0.1:<port>/update/);
//  - /signup               the sign-up page (RegisterAddress = 127.0.0.1:<port>/signup, plain
//                          http): a form (any query) that sends user, password and voip2phone
//                          to /signup/create by GET; that makes the account and answers with
//                          the hidden fields sft_success_, sft_user_, sft_voip2phone_ and
//                          sft_password_, which the program reads;
//  - /icons/<domain>/<user> the buddy icons (ConfigServerAddress = 127.0.0.1:<port>/): PUT keeps
//                          the picture sent, DELETE removes it, GET answers with it (404 when
//                          there is none).
// Accounts and icons are kept in memory for the life of the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebServerStandIn
{
	public class ProviderWebServer : IDisposable
	{
		private readonly string updateFolder;
		private TcpListener listener;
		private readonly object sync = new object();
		private readonly Dictionary<string, string[]> accounts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, byte[]> icons = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A server on 127.0.0.1:port (0 picks a free port) that serves updateFolder under /update/.
		/// </summary>
		public ProviderWebServer(int port, string updateFolder)
		{
			this.updateFolder = updateFolder;
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Start()
		{
			listener.Start();
			TcpListener started = listener;
			Thread accept = new Thread(delegate() { Accept(started); });
			accept.IsBackground = true;
			accept.Name = "ProviderWebServer";
			accept.Start();
		}

		public void Dispose()
		{
			listener.Stop();
		}

		private void Accept(TcpListener from)
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = from.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;     // stopped
				}
				Thread serve = new Thread(delegate() { Serve(client); });
				serve.IsBackground = true;
				serve.Start();
			}
		}

		#region HTTP

		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				using (NetworkStream stream = client.GetStream())
				{
					stream.ReadTimeout = 10000;
					string head = ReadHead(stream);
					if (head == null)
						return;
					string[] lines = head.Split(new string[] { "\r\n" }, StringSplitOptions.None);
					string[] request = lines[0].Split(' ');
					if (request.Length < 2)
						return;
					int length = 0;
					for (int i = 1; i < lines.Length; i++)
					{
						int colon = lines[i].IndexOf(':');
						if (colon <= 0)
							continue;
						string name = lines[i].Substring(0, colon).Trim().ToLowerInvariant();
						string value = lines[i].Substring(colon + 1).Trim();
						if (name == "content-length")
							length = int.Parse(value);
					}
					byte[] body = new byte[length];
					for (int read = 0; read < length; )
					{
						int n = stream.Read(body, read, length - read);
						if (n <= 0)
							return;
						read += n;
					}
					string method = request[0].ToUpperInvariant();
					string target = request[1];
					string query = "";
					int mark = target.IndexOf('?');
					if (mark >= 0)
					{
						query = target.Substring(mark + 1);
						target = target.Substring(0, mark);
					}
					List<string> path = new List<string>();
					foreach (string segment in target.Split('/'))
						if (segment.Length != 0)
							path.Add(Uri.UnescapeDataString(segment));
					Response response = Handle(method, path, query, body);
					Write(stream, method, response);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("ProviderWebServer: " + e.Message);
			}
		}

		private static string ReadHead(Stream stream)
		{
			MemoryStream head = new MemoryStream();
			int matched = 0;
			while (matched < 4)
			{
				int b = stream.ReadByte();
				if (b < 0 || head.Length > 65536)
					return null;
				head.WriteByte((byte)b);
				matched = (b == (matched % 2 == 0 ? '\r' : '\n')) ? matched + 1 : (b == '\r' ? 1 : 0);
			}
			return Encoding.ASCII.GetString(head.ToArray(), 0, (int)head.Length - 4);
		}

		private class Response
		{
			public int Status;
			public string Type;
			public byte[] Body;

			public Response(int status, string type, byte[] body)
			{
				Status = status;
				Type = type;
				Body = body;
			}

			public Response(int status, string text)
				: this(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text))
			{
			}
		}

		private static void Write(Stream stream, string method, Response response)
		{
			string reason = response.Status == 200 ? "OK" : "Not Found";
			string head = "HTTP/1.1 " + response.Status + " " + reason + "\r\n"
				+ "Content-Type: " + response.Type + "\r\n"
				+ "Content-Length: " + response.Body.Length + "\r\n"
				+ "Connection: close\r\n\r\n";
			byte[] bytes = Encoding.ASCII.GetBytes(head);
			stream.Write(bytes, 0, bytes.Length);
			if (method != "HEAD")
				stream.Write(response.Body, 0, response.Body.Length);
			stream.Flush();
		}

		private Response Handle(string method, List<string> path, string query, byte[] body)
		{
			if (path.Count == 2 && path[0] == "update")
				return Update(path[1]);
			if (path.Count == 1 && path[0] == "signup")
				return SignUpPage("");
			if (path.Count == 2 && path[0] == "signup" && path[1] == "create")
				return CreateAccount(Fields(query));
			if (path.Count == 3 && path[0] == "icons")
				return Icon(method, path[1], path[2], body);
			return new Response(404, "not found");
		}

		private static Dictionary<string, string> Fields(string text)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int equals = pair.IndexOf('=');
				string name = equals < 0 ? pair : pair.Substring(0, equals);
				string value = equals < 0 ? "" : pair.Substring(equals + 1);
				fields[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
			return fields;
		}

		#endregion

		#region The update server

		private Response Update(string file)
		{
			string full = Path.Combine(updateFolder, file);
			if (file.IndexOfAny(new char[] { '/', '\\' }) >= 0 || file.StartsWith(".") || !File.Exists(full))
				return new Response(404, "no such file: " + file);
			return new Response(200, "application/octet-stream", File.ReadAllBytes(full));
		}

		#endregion

		#region The sign-up page

		private static string Page(string body)
		{
			return "<html><head><title>Sign up</title></head><body>\r\n" + body + "\r\n</body></html>\r\n";
		}

		private static Response SignUpPage(string message)
		{
			string form = "<h2>Sign up</h2>\r\n"
				+ (message.Length == 0 ? "" : "<p><b>" + message + "</b></p>\r\n<input type=hidden name=sft_success_N>\r\n")
				+ "<form method=get action=\"/signup/create\">\r\n"
				+ "<p>User name <input type=text name=user></p>\r\n"
				+ "<p>Password <input type=password name=password></p>\r\n"
				+ "<p><input type=checkbox name=voip2phone value=Y> Calls to regular phones</p>\r\n"
				+ "<p><input type=submit value=\"Sign up\"></p>\r\n"
				+ "</form>";
			return new Response(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(Page(form)));
		}

		/// <summary>
		/// The account's user name and password go into the page as they are, inside the hidden
		/// fields' names, so both are kept to characters that read back unchanged.
		/// </summary>
		private static bool Plain(string text)
		{
			if (text.Length == 0)
				return false;
			foreach (char c in text)
				if (!(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '.' || c == '_' || c == '-'))
					return false;
			return true;
		}

		private Response CreateAccount(Dictionary<string, string> fields)
		{
			string user;
			string password;
			string voip2phone;
			fields.TryGetValue("user", out user);
			fields.TryGetValue("password", out password);
			fields.TryGetValue("voip2phone", out voip2phone);
			user = (user ?? "").Trim();
			password = password ?? "";
			voip2phone = voip2phone == "Y" ? "Y" : "N";
			if (!Plain(user) || !Plain(password))
				return SignUpPage("User name and password may hold only letters, digits, '.', '_' and '-'.");
			lock (sync)
			{
				if (accounts.ContainsKey(user))
					return SignUpPage("The user name " + user + " is taken.");
				accounts[user] = new string[] { password, voip2phone };
			}
			string done = "<h2>Welcome</h2>\r\n<p>Your account " + user + " is ready.</p>\r\n"
				+ "<input type=hidden name=sft_success_Y>\r\n"
				+ "<input type=hidden name=sft_user_" + user + ">\r\n"
				+ "<input type=hidden name=sft_voip2phone_" + voip2phone + ">\r\n"
				+ "<input type=hidden name=sft_password_" + password + ">\r\n"
				+ "<p><a href=\"/signup\">Close</a></p>";
			return new Response(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(Page(done)));
		}

		#endregion

		#region The buddy-icon server

		private Response Icon(string method, string domain, string user, byte[] body)
		{
			string key = user + "@" + domain;
			lock (sync)
			{
				if (method == "PUT")
					icons[key] = body;
				else if (method == "DELETE")
					icons.Remove(key);
				else if (!icons.ContainsKey(key))
					return new Response(404, "no icon for " + key);
				else
					return new Response(200, "application/octet-stream", icons[key]);
				return new Response(200, "OK");
			}
		}

		#endregion
	}
}
