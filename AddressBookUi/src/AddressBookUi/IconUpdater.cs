using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using B;

namespace AddressBookUi
{
	/// <summary>
	/// Keeps the buddy icons on the provider's icon server (DpiHelper.ServerAddress(), host and
	/// path without the scheme): SetIcon sends a user's icon (null removes it), RequestIcon asks
	/// for one. Each runs on its own thread; its answer comes as IconChanged or IconReceived on
	/// the thread of the owner given to the constructor. The icon of user@domain is at
	/// http://&lt;server address&gt;/icons/&lt;domain&gt;/&lt;user&gt;.
	/// </summary>
	public class IconUpdater
	{
		public delegate void IconHandler(Bitmap bmp, string userName, string domain);

		/// <summary>
		/// The server sent the icon asked for.
		/// </summary>
		public event IconHandler IconReceived;

		/// <summary>
		/// The server took the icon sent (null: removed it).
		/// </summary>
		public event IconHandler IconChanged;

		private ISynchronizeInvoke owner;

		public IconUpdater(ISynchronizeInvoke owner)
		{
			this.owner = owner;
		}

		public void SetIcon(string userName, string domain, Bitmap bmp)
		{
			byte[] picture = null;
			if (bmp != null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					bmp.Save(stream, ImageFormat.Png);
					picture = stream.ToArray();
				}
			}
			string address = IconAddress(userName, domain);
			Run(delegate()
			{
				using (WebClient client = new WebClient())
				{
					if (picture == null)
					{
						client.UploadData(address, "DELETE", new byte[0]);
					}
					else
					{
						client.Headers[HttpRequestHeader.ContentType] = "image/png";
						client.UploadData(address, "PUT", picture);
					}
				}
				Raise(this.IconChanged, bmp, userName, domain);
			});
		}

		public void RequestIcon(string userName, string domain)
		{
			string address = IconAddress(userName, domain);
			Run(delegate()
			{
				byte[] picture;
				using (WebClient client = new WebClient())
				{
					picture = client.DownloadData(address);
				}
				Bitmap bmp;
				using (MemoryStream stream = new MemoryStream(picture))
				using (Bitmap read = new Bitmap(stream))
				{
					bmp = new Bitmap(read);
				}
				Raise(this.IconReceived, bmp, userName, domain);
			});
		}

		private static string IconAddress(string userName, string domain)
		{
			string server = DpiHelper.ServerAddress();
			if (!server.EndsWith("/"))
				server += "/";
			return "http://" + server + "icons/" + Uri.EscapeDataString(domain) + "/" + Uri.EscapeDataString(userName);
		}

		/// <summary>
		/// A server that can't be reached, or has no icon for the user, is logged; no event comes.
		/// </summary>
		private static void Run(ThreadStart work)
		{
			Thread thread = new Thread(delegate()
			{
				try
				{
					work();
				}
				catch (Exception ex)
				{
					ErrorLogger.A("IconUpdater", ex.Message, true);
				}
			});
			thread.IsBackground = true;
			thread.Name = "IconUpdater";
			thread.Start();
		}

		private void Raise(IconHandler handler, Bitmap bmp, string userName, string domain)
		{
			if (handler == null)
				return;
			if (this.owner != null && this.owner.InvokeRequired)
				this.owner.BeginInvoke(handler, new object[] { bmp, userName, domain });
			else
				handler(bmp, userName, domain);
		}
	}
}
