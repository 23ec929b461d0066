namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
	using System.IO;
	using System.Net;

	/// <summary>
	/// Writes the Word HTML document (.doc): the html element with the Office namespaces Word reads (VML, Office, Word),
	/// tags, attributes and text. A start tag stays open for attributes until content, an end tag or CloseTag follows.
	/// </summary>
	internal sealed class WordHtmlWriter
	{
		private readonly TextWriter _writer;
		private bool _tagOpen;

		public WordHtmlWriter(TextWriter writer)
		{
			_writer = writer;
		}

		public void StartHtmlDocument()
		{
			_writer.WriteLine("<html xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:w=\"urn:schemas-microsoft-com:office:word\" xmlns=\"http://www.w3.org/TR/REC-html40\">");
		}

		public void EndHtmlDocument()
		{
			_writer.WriteLine("</html>");
		}

		public void StartHead()
		{
			_writer.WriteLine("<head>");
			_writer.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
			_writer.WriteLine("<meta name=\"ProgId\" content=\"Word.Document\" />");
		}

		public void StartStyle()
		{
			_writer.WriteLine("<style>");
			_writer.WriteLine("v\\:* {behavior:url(#default#VML);}");
			_writer.WriteLine("o\\:* {behavior:url(#default#VML);}");
		}

		/// <summary>
		/// The start of a tag, open for attributes.
		/// </summary>
		public void WriteBeginTag(string tagName)
		{
			Content();
			_writer.Write("<" + tagName);
			_tagOpen = true;
		}

		public void WriteAttribute(string name, string value) => _writer.Write(" " + name + "=\"" + WebUtility.HtmlEncode(value ?? string.Empty) + "\"");

		public void WriteStyle(string style) => WriteAttribute("style", style);

		/// <summary>
		/// Closes the start tag; content follows.
		/// </summary>
		public void CloseTag() => Content();

		/// <summary>
		/// Ends a tag that has no content.
		/// </summary>
		public void EndTag()
		{
			_writer.Write(" />");
			_tagOpen = false;
		}

		public void WriteEndTag(string tagName)
		{
			Content();
			_writer.Write("</" + tagName + ">");
		}

		public void Write(string text)
		{
			Content();
			_writer.Write(text);
		}

		/// <summary>
		/// Text as the reader sees it: markup characters escaped, new lines as line breaks.
		/// </summary>
		public void WriteText(string text) => Write(WebUtility.HtmlEncode(text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "<br />"));

		public void WriteLine(string text)
		{
			Content();
			_writer.WriteLine(text);
		}

		public void WriteLine()
		{
			Content();
			_writer.WriteLine();
		}

		/// <summary>
		/// Content follows: an open start tag is closed first.
		/// </summary>
		private void Content()
		{
			if (_tagOpen)
				_writer.Write(">");
			_tagOpen = false;
		}

		public void Flush() => _writer.Flush();

		public void Close() => _writer.Close();
	}
}
