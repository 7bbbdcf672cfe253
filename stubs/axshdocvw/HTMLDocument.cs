// Stand-in for the part of Microsoft.mshtml.dll (the IE document object model) the program
// reads: the document the browser control shows, and its body's innerHTML (the markup inside
// <body>, as the page sent it).
namespace mshtml
{
	public interface IHTMLElement
	{
		string innerHTML { get; }
	}

	public class HTMLDocumentClass
	{
		private readonly IHTMLElement bodyElement;

		public HTMLDocumentClass(string html)
		{
			bodyElement = new HTMLBodyClass(Body(html));
		}

		public IHTMLElement body
		{
			get { return bodyElement; }
		}

		/// <summary>
		/// The text between the body's start and end tags; a page without them is all body.
		/// </summary>
		private static string Body(string html)
		{
			string lower = html.ToLowerInvariant();
			int start = lower.IndexOf("<body");
			if (start < 0)
				return html;
			start = lower.IndexOf('>', start);
			if (start < 0)
				return "";
			int end = lower.IndexOf("</body", start);
			return end < 0 ? html.Substring(start + 1) : html.Substring(start + 1, end - start - 1);
		}
	}

	public class HTMLBodyClass : IHTMLElement
	{
		private readonly string html;

		public HTMLBodyClass(string html)
		{
			this.html = html;
		}

		public string innerHTML
		{
			get { return html; }
		}
	}
}
