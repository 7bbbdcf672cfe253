// Stand-in for the IE browser control as Windows Forms hosts it (AxSHDocVw.AxWebBrowser, the
// wrapper aximp makes from shdocvw.dll), which Mono lacks. It fetches the page over HTTP
// (WebClient), raises the navigation events the control raises (BeforeNavigate2,
// NavigateComplete2, DocumentComplete, NavigateError) on the control's thread, hands out the
// page as Document (mshtml.HTMLDocumentClass), and shows it plainly: text, line breaks, links,
// and the text, password and check boxes and submit buttons of its forms, which send their
// fields to the form's action by GET. No scripts, styles or pictures.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);

	/// <summary>
	/// In this stub the four event objects carry no members, whereas the real wrapper's event
	/// objects carry fields such as the URL, and BeforeNavigate2's and NavigateError's also carry a
	/// cancel flag that handlers set.
	/// </summary>
	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
	}

	public class DWebBrowserEvents2_NavigateErrorEvent
	{
	}

	public class AxWebBrowser : Panel, ISupportInitialize
	{
		private readonly object sync = new object();
		private int navigation;
		private MethodInvoker pending;
		private bool enabled = true;
		private Uri location;
		private mshtml.HTMLDocumentClass document;

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;

		public AxWebBrowser()
		{
			this.AutoScroll = true;
			this.BackColor = Color.White;
		}

		/// <summary>
		/// The control's saved state; the stand-in has none to restore.
		/// </summary>
		public AxHost.State OcxState { get; set; }

		/// <summary>
		/// The value is kept; the stand-in does not pass it on to the page.
		/// </summary>
		public new bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// The page shown (mshtml.HTMLDocumentClass), null before the first one has loaded.
		/// </summary>
		public object Document
		{
			get { return document; }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		/// <summary>
		/// Flags, TargetFrameName, PostData and Headers are ignored here, and every request is a
		/// plain GET; the real control uses them, and post data there turns the request into a
		/// POST.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			// A handler cannot cancel the navigation here, since the event object has no cancel
			// field, unlike the real control's BeforeNavigate2.
			if (BeforeNavigate2 != null)
				BeforeNavigate2(this, new DWebBrowserEvents2_BeforeNavigate2Event());
			if (this.IsDisposed)
				return;
			Uri uri = new Uri(URL);
			int number;
			lock (sync)
			{
				number = ++navigation;
			}
			Thread fetch = new Thread(delegate() { Fetch(number, uri); });
			fetch.IsBackground = true;
			fetch.Name = "AxWebBrowser";
			fetch.Start();
		}

		/// <summary>
		/// Stops the navigation under way: its page is dropped when it arrives.
		/// </summary>
		public void Stop()
		{
			lock (sync)
			{
				navigation++;
				pending = null;
			}
		}

		private void Fetch(int number, Uri uri)
		{
			string html = null;
			try
			{
				using (WebClient client = new WebClient())
					html = Encoding.UTF8.GetString(client.DownloadData(uri));
			}
			catch (Exception)
			{
			}
			RunOnControlThread(number, delegate() { Loaded(uri, html); });
		}

		/// <summary>
		/// Runs the arrival of a page on the control's thread, when its window exists (at once, or
		/// when it is made); a page of a stopped or superseded navigation is dropped.
		/// </summary>
		private void RunOnControlThread(int number, MethodInvoker arrival)
		{
			MethodInvoker run = delegate()
			{
				lock (sync)
				{
					if (number != navigation)
						return;
					pending = null;
				}
				if (!this.IsDisposed)
					arrival();
			};
			lock (sync)
			{
				if (number != navigation)
					return;
				if (!this.IsHandleCreated)
				{
					pending = run;
					return;
				}
			}
			try
			{
				this.BeginInvoke(run);
			}
			catch (InvalidOperationException)
			{
				// the window went away meanwhile
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			MethodInvoker run;
			lock (sync)
			{
				run = pending;
			}
			if (run != null)
				this.BeginInvoke(run);
		}

		private void Loaded(Uri uri, string html)
		{
			if (html == null)
			{
				// As at BeforeNavigate2, a handler cannot cancel this error or learn its status
				// code here, since the event object is empty.
				if (NavigateError != null)
					NavigateError(this, new DWebBrowserEvents2_NavigateErrorEvent());
				if (this.IsDisposed)
					return;
				html = "<html><body><h2>The page cannot be displayed</h2><p>" + WebUtility.HtmlEncode(uri.ToString()) + "</p></body></html>";
			}
			location = uri;
			document = new mshtml.HTMLDocumentClass(html);
			if (NavigateComplete2 != null)
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event());
			if (this.IsDisposed)
				return;
			Show(document.body.innerHTML);
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent());
		}

		#region Showing the page

		/// <summary>
		/// A form of the page: where it sends its fields, and the controls that hold them.
		/// </summary>
		private class PageForm
		{
			public string Action = "";
			public readonly List<KeyValuePair<string, Control>> Fields = new List<KeyValuePair<string, Control>>();
			public readonly List<KeyValuePair<string, string>> Hidden = new List<KeyValuePair<string, string>>();
		}

		private Point cursor;
		private int lineHeight;

		private void Show(string body)
		{
			this.SuspendLayout();
			while (this.Controls.Count > 0)
				this.Controls[0].Dispose();
			this.AutoScrollPosition = Point.Empty;
			cursor = new Point(8, 8);
			lineHeight = 0;
			PageForm form = null;
			string link = null;
			int bold = 0;
			bool skip = false;
			int at = 0;
			while (at < body.Length)
			{
				int open = body.IndexOf('<', at);
				string text = open < 0 ? body.Substring(at) : body.Substring(at, open - at);
				if (text.Trim().Length > 0 && !skip)
					AddText(WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ")).Trim(), bold > 0, link);
				if (open < 0)
					break;
				int close = body.IndexOf('>', open);
				if (close < 0)
					break;
				at = close + 1;
				string tag = body.Substring(open + 1, close - open - 1).Trim();
				string name = TagName(tag);
				Dictionary<string, string> attributes = Attributes(tag);
				switch (name)
				{
					case "br": case "p": case "/p": case "div": case "/div": case "tr": case "/tr": case "li":
						NewLine();
						break;
					case "h1": case "h2": case "h3": case "h4": case "b": case "strong":
						if (name[0] == 'h')
							NewLine();
						bold++;
						break;
					case "/h1": case "/h2": case "/h3": case "/h4": case "/b": case "/strong":
						bold = Math.Max(0, bold - 1);
						if (name[1] == 'h')
							NewLine();
						break;
					case "script": case "style": case "title":
						skip = true;
						break;
					case "/script": case "/style": case "/title":
						skip = false;
						break;
					case "a":
						link = Attribute(attributes, "href");
						break;
					case "/a":
						link = null;
						break;
					case "form":
						form = new PageForm();
						form.Action = Attribute(attributes, "action");
						break;
					case "/form":
						form = null;
						break;
					case "input":
						AddInput(form, attributes);
						break;
				}
			}
			this.ResumeLayout();
		}

		private static string TagName(string tag)
		{
			int end = 0;
			while (end < tag.Length && !char.IsWhiteSpace(tag[end]) && tag[end] != '/' || end == 0 && end < tag.Length)
				end++;
			return tag.Substring(0, end).ToLowerInvariant();
		}

		/// <summary>
		/// The attributes of a tag: name=value, name="value" or name='value'.
		/// </summary>
		private static Dictionary<string, string> Attributes(string tag)
		{
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(tag,
				@"\s([\w\-:]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?");
			foreach (System.Text.RegularExpressions.Match match in matches)
			{
				string value = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Success ? match.Groups[3].Value : match.Groups[4].Value;
				attributes[match.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(value);
			}
			return attributes;
		}

		private static string Attribute(Dictionary<string, string> attributes, string name)
		{
			string value;
			return attributes.TryGetValue(name, out value) ? value : "";
		}

		private void NewLine()
		{
			if (cursor.X == 8 && lineHeight == 0)
				return;
			cursor = new Point(8, cursor.Y + Math.Max(lineHeight, this.Font.Height) + 6);
			lineHeight = 0;
		}

		private void Place(Control control)
		{
			int width = this.ClientSize.Width - 16;
			if (cursor.X > 8 && cursor.X + control.Width > width)
				NewLine();
			control.Location = new Point(cursor.X, cursor.Y);
			this.Controls.Add(control);
			cursor.X += control.Width + 4;
			lineHeight = Math.Max(lineHeight, control.Height);
		}

		private void AddText(string text, bool bold, string link)
		{
			Label label;
			if (link != null)
			{
				LinkLabel linkLabel = new LinkLabel();
				string target = link;
				linkLabel.LinkClicked += delegate { Go(target); };
				label = linkLabel;
			}
			else
				label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.MaximumSize = new Size(Math.Max(50, this.ClientSize.Width - 24), 0);
			if (bold)
				label.Font = new Font(this.Font, FontStyle.Bold);
			Place(label);
		}

		private void AddInput(PageForm form, Dictionary<string, string> attributes)
		{
			string type = Attribute(attributes, "type").ToLowerInvariant();
			string name = Attribute(attributes, "name");
			string value = Attribute(attributes, "value");
			Control control;
			switch (type)
			{
				case "hidden":
					if (form != null && name.Length > 0)
						form.Hidden.Add(new KeyValuePair<string, string>(name, value));
					return;
				case "checkbox":
					CheckBox box = new CheckBox();
					box.Checked = attributes.ContainsKey("checked");
					box.Tag = value.Length == 0 ? "on" : value;
					box.Size = new Size(20, 20);
					control = box;
					break;
				case "submit":
				case "button":
					Button button = new Button();
					button.Text = value.Length == 0 ? "Submit" : value;
					button.AutoSize = true;
					if (type == "submit")
					{
						PageForm owner = form;
						button.Click += delegate { Submit(owner); };
					}
					control = button;
					break;
				default:
					TextBox textBox = new TextBox();
					textBox.Text = value;
					textBox.Width = 180;
					if (type == "password")
						textBox.PasswordChar = '*';
					control = textBox;
					break;
			}
			control.Name = name;
			if (form != null && name.Length > 0 && type != "button" && type != "submit")
				form.Fields.Add(new KeyValuePair<string, Control>(name, control));
			Place(control);
		}

		private void Submit(PageForm form)
		{
			if (form == null)
				return;
			StringBuilder query = new StringBuilder();
			foreach (KeyValuePair<string, string> hidden in form.Hidden)
				Append(query, hidden.Key, hidden.Value);
			foreach (KeyValuePair<string, Control> field in form.Fields)
			{
				CheckBox box = field.Value as CheckBox;
				if (box == null)
					Append(query, field.Key, field.Value.Text);
				else if (box.Checked)
					Append(query, field.Key, (string)box.Tag);
			}
			string action = form.Action;
			int mark = action.IndexOf('?');
			if (mark >= 0)
				action = action.Substring(0, mark);
			Go(action + "?" + query);
		}

		private static void Append(StringBuilder query, string name, string value)
		{
			if (query.Length > 0)
				query.Append('&');
			query.Append(WebUtility.UrlEncode(name)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		/// <summary>
		/// Follows a link or sends a form: the address is taken relative to the page shown.
		/// </summary>
		private void Go(string address)
		{
			Uri target = location == null ? new Uri(address) : new Uri(location, address);
			object none = null;
			Navigate(target.ToString(), ref none, ref none, ref none, ref none);
		}

		#endregion
	}
}
