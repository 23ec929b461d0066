/*
 * Builds and serializes a MIME multipart/related document. MimeMultipartDocument is itself a
 * MimePart: its own headers carry MIME-Version, From, Subject, Date and a multipart Content-Type
 * naming a boundary, and it holds a list of child parts. Its WriteTo emits those headers, a
 * preamble line, each part after a "--boundary" line, and a closing "--boundary--" line. Each
 * MimePart writes its headers, a blank line, then its MemoryStream body encoded by its
 * Content-Transfer-Encoding value: quoted-printable through QuotedPrintableEncoder, base64 in
 * 76-character lines, or otherwise as plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
	internal class MimeMultipartDocument : MimePart
	{
		/// <summary>
		/// Filled lazily by Boundary and then reused, so the Content-Type header and every part
		/// separator carry the same string.
		/// </summary>
		private string	boundary;

		private readonly IList<MimePart> parts;

		// Keys used in our Headers collection
		private const string SubjectKey = "Subject";
		private const string FromKey	= "From";
		private const string DateKey	= "Date";

		public MimeMultipartDocument(string subject, string from) : this(subject, from, DateTime.Now.ToLongDateString()) { }

		/// <summary>
		/// The base constructor receives nulls and an empty body; ContentType is replaced below
		/// once the boundary exists.
		/// </summary>
		public MimeMultipartDocument(string subject, string from, string date) : base(null, null, null, new byte[0])
		{
			boundary = null;
			parts = new List<MimePart>();

			From		= from;
			Subject 	= subject;
			Date    	= date;

			Headers.Add(new MimeHeader("MIME-Version","1.0"));

			StringBuilder ctSpec = new StringBuilder();
			ctSpec.Append("multipart/related;");
			ctSpec.Append("\r\n\tboundary=\"");
			// Reading Boundary here generates the boundary, fixing it before any part is written.
			ctSpec.Append(Boundary);
			ctSpec.Append('"');

			ContentType	= ctSpec.ToString();
		}

		// The date this message was originally sent.
		internal string Date
		{
			get
			{
				MimeHeader dateHeader = Headers[DateKey];

				if (dateHeader == null) { return null; }
				return dateHeader.Value;
			}
			set
			{
				// A null value removes the Date header; any other value updates the existing
				// header in place, so a second Date header is never added.
				if (value == null)
				{
					MimeHeader dateHeader = Headers[DateKey];

					if (dateHeader != null)
					{
						Headers.Remove(dateHeader);
					}

					return;
				}

				MimeHeader existing = Headers[DateKey];

				if (existing == null)
				{
					Headers.Add(new MimeHeader(DateKey, value));
				}
				else
				{
					existing.Value = value;
				}
			}
		}
			
		// The sender of the message.
		internal string From
		{
			get
			{
				MimeHeader fromHeader = Headers[FromKey];

				if (fromHeader == null) { return null; }
				return fromHeader.Value;
			}
			set
			{
				// Same rule as Date: null removes the header, otherwise the single From header is
				// created or updated.
				if (value == null)
				{
					MimeHeader fromHeader = Headers[FromKey];

					if (fromHeader != null)
					{
						Headers.Remove(fromHeader);
					}

					return;
				}

				MimeHeader existing = Headers[FromKey];

				if (existing == null)
				{
					Headers.Add(new MimeHeader(FromKey, value));
				}
				else
				{
					existing.Value = value;
				}
			}
		}

		/// <summary>
		/// The list itself is returned, so callers add or insert parts directly; WriteTo writes
		/// them in list order.
		/// </summary>
		public virtual IList<MimePart> Parts {
			get {
				return parts;
			}
		}

		// The subject of this email
		internal string Subject
		{
			get
			{
				MimeHeader subjectHeader = Headers[SubjectKey];

				if (subjectHeader == null) { return null; }
				return subjectHeader.Value;
			}
			set
			{
				// Same rule as Date and From: null removes the Subject header, otherwise it is
				// created or updated.
				if (value == null)
				{
					MimeHeader subjectHeader = Headers[SubjectKey];

					if (subjectHeader != null)
					{
						Headers.Remove(subjectHeader);
					}

					return;
				}

				MimeHeader existing = Headers[SubjectKey];

				if (existing == null)
				{
					Headers.Add(new MimeHeader(SubjectKey, value));
				}
				else
				{
					existing.Value = value;
				}
			}
		}

		private string Boundary {
			get {
				if (boundary == null) {
					boundary = CreateNewBoundary();
				}

				return boundary;
			}
		}

		/// <summary>
		/// Produces a string such as "----=_NextPart_042_0913_1A2B3C4D.00F0A1B2"; D3 and D4
		/// zero-pad the first two numbers and X8 gives eight hex digits.
		/// </summary>
		private static string CreateNewBoundary()
		{
			Random rnd = new Random();
			StringBuilder sb = new StringBuilder(256);

			sb.Append("----=_NextPart");
			sb.AppendFormat("_{0:D3}", rnd.Next(0, 999));
			sb.AppendFormat("_{0:D4}", rnd.Next(0, 9999));
			sb.AppendFormat("_{0:X8}", rnd.Next(0, Int32.MaxValue));
			sb.AppendFormat(".{0:X8}", rnd.Next(0, Int32.MaxValue));

			return sb.ToString();
		}

		public virtual void WriteTo(Stream stream) {
			// The writer is flushed but never disposed, so the caller's stream stays open after
			// the document is written.
			StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.ASCII);

			writer.NewLine = "\r\n";

			WriteTo(writer);

			writer.Flush();
		}

		public override void WriteTo(TextWriter tw) {
			// Write out our headers
			foreach (MimeHeader header in Headers) {
				tw.Write(header.ToString());
			}

			// A blank line ends the top-level headers before the preamble text.
			tw.WriteLine();

			tw.WriteLine("This is a multi-part message in MIME format.");
			tw.WriteLine();

			// And write out our Parts
			foreach (MimePart p in Parts) {
				// Each part is opened by "--" plus the boundary; only the final line adds the
				// trailing "--".
				tw.WriteLine("--" + Boundary);
				p.WriteTo(tw);
				tw.WriteLine();
			}

			// And end our message.
			tw.WriteLine("--" + Boundary + "--");
		}
	}

	internal class MimePart
	{
		private MimeHeaderCollection headers;
		private Stream body;

		private const string ContentTypeKey 				= "Content-Type";
		private const string ContentTransferEncodingKey 	= "Content-Transfer-Encoding";
		private const string ContentIDKey 					= "Content-ID";

		/// <summary>
		/// Wraps the array in a writable, publicly visible MemoryStream.
		/// </summary>
		public MimePart(string contentType, string contentTransferEncoding, string contentID, byte[] buffer) : this(contentType, contentTransferEncoding, contentID, new System.IO.MemoryStream(buffer, 0, buffer.Length,
			true, true)) { }

		public MimePart(string contentType, string contentTransferEncoding, string contentID, Stream content) {
			headers = new MimeHeaderCollection();

			ContentType			= contentType;
			TransferEncoding	= contentTransferEncoding;
			ContentID			= contentID;

			body = content;
		}

		internal string ContentType {
			get {
				MimeHeader contentType = headers[ContentTypeKey];

				if (contentType == null) {
					return "";
				}

				return contentType.Value;
			}

			set {
				MimeHeader contentType = headers[ContentTypeKey];

				if (contentType == null) {
					headers.Add(new MimeHeader(ContentTypeKey,value));
				} else {
					contentType.Value = value;
				}
			}
		}

		internal virtual string TransferEncoding {
			get {
				MimeHeader contentTransferEncoding = headers[ContentTransferEncodingKey];

				if (contentTransferEncoding == null) {
					return "";
				}

				return contentTransferEncoding.Value;
			}

			set {
				MimeHeader contentTransferEncoding = headers[ContentTransferEncodingKey];

				if (contentTransferEncoding == null) {
					headers.Add(new MimeHeader(ContentTransferEncodingKey,value));
				} else {
					contentTransferEncoding.Value = value;
				}
			}
		}

		internal virtual string ContentID {
			get {
				MimeHeader ContentID = headers[ContentIDKey];

				if (ContentID == null) {
					return null;
				}

				return ContentID.Value;
			}
			set {
				if (value == null) {
					MimeHeader ContentID = headers[ContentIDKey];

					if (ContentID != null) {
						headers.Remove(ContentID);
					}

					return;
				}

				MimeHeader existing = headers[ContentIDKey];

				if (existing == null) {
					headers.Add(new MimeHeader(ContentIDKey, value));
				} else {
					existing.Value = value;
				}
			}
		}

		internal MimeHeaderCollection Headers {
			get { return headers; }
		}

		internal Stream Body {
			get {
				return body;
			}

			set {
				body = value;
			}
		}

		public virtual void WriteTo(TextWriter tw) {
			// Write out our headers
			foreach (MimeHeader header in Headers) {
				tw.Write(header.ToString());
			}

			// Blank line separates headers
			tw.WriteLine();

			// The body must be a MemoryStream or this cast throws; ToArray copies the whole
			// content regardless of the stream position.
			byte[] buffer = ((MemoryStream)body).ToArray();

			// Write out our buffer (encoding as necessary)
			if (String.Compare(TransferEncoding, "quoted-printable", true) == 0) {
				QuotedPrintableEncoder.Encode(tw, buffer);
			}  else if (String.Compare(TransferEncoding, "base64", true) == 0) {
				// The buffer length is the base64 size, rounded up to a multiple of 4. Example: 10
				// bytes give 13.33, truncated to 13, padded to 16, which matches the 16 characters
				// Convert produces.
				int length = (int)(buffer.Length * 1.33333333333);
				if (length % 4 != 0) {
					length += 4 - length % 4;
				}
				char[] base64Chars = new char[length];
				Convert.ToBase64CharArray(buffer, 0, buffer.Length, base64Chars, 0);
				// Lines hold at most 76 characters; the last line takes whatever remains.
				int offset = 0, lineLength = 76;
				while (offset < length) {
					lineLength = Math.Min(lineLength, length - offset);
					tw.WriteLine(base64Chars, offset, lineLength);
					offset += lineLength;
				}
			} else {
				// Any other encoding decodes the bytes with the writer's own encoding and writes
				// them unchanged.
				tw.Write(tw.Encoding.GetString(buffer, 0, buffer.Length));
			}
		}
	}

	internal class QuotedPrintableEncoder
	{
		public static void Encode(TextWriter strm, byte[] sourceBytes)
		{
			if (sourceBytes == null)
				throw new ArgumentNullException("sourceBytes");

			if (sourceBytes.Length == 0)
				return;

			// 76 characters per line, not counting the CRLF.
			const int maxLineLen = 76;   // 78 incl CRLF

			char[] charBuff = new char[3];

			int colCount = 0;
			int nBytes = sourceBytes.Length;

			charBuff[0] = '=';

			for (int i = 0; i < sourceBytes.Length; i++)
			{
				byte currByte = sourceBytes[i];

				// At column 75 a soft break "=\r\n" is written, so the "=" lands as the 76th
				// character.
				if (colCount == maxLineLen - 1)
				{  //ALWAYS equals maxLineLen - 1 --> Enable soft linebreak.
					strm.Write("=\r\n");
					colCount = 0;
				}

				// Literal range is 33–60 and 62–126: printable ASCII except '=' (61); space and
				// tab are handled below.
				if ((currByte > 32 && currByte < 61)
					|| (currByte > 61 && currByte < 127))
				{

					// rule 2 - keep as literal
					strm.Write((char)currByte);
					colCount++;

				}
				else if (currByte == 0x0D && i < nBytes - 1 && sourceBytes[i + 1] == 0x0A)
				{

					// CRLF pair - keep as a hard line break
					strm.Write("\r\n");
					// Only a CR directly followed by LF is kept as a line break; the LF is
					// skipped. A lone CR or LF falls through and is encoded as =0D or =0A.
					colCount = 0;
					i++;

				}
				else
				{
					// A tab or space stays literal unless a CRLF follows it or the line is already
					// at column 75; then it is encoded as =09 or =20.
					if ((currByte == 9) || (currByte == 32))
					{
						// rule 5 and 6: white space at end of line must be hex encoded
						bool crFollows = false;
						if (i < nBytes - 2 && sourceBytes[i + 1] == 0x0D && sourceBytes[i + 2] == 0x0A)
							crFollows = true;

						if (colCount < maxLineLen - 1 && !crFollows)
						{
							// rule 2 - keep as literal
							strm.Write((char)currByte);
							colCount++;
							continue;
						}
					}

					// rule 3 - mandatory encoding
					if (colCount > 72)
					{
						// allow for soft line break
						strm.Write("=\r\n");
						colCount = 0;
					}

					// An encoded byte takes three columns; the check above breaks first when
					// colCount exceeds 72. Example: at colCount 72 the triple fills columns 73–75,
					// and the next byte triggers the soft break.
					charBuff[0] = '=';
					charBuff[1] = UpperCaseHexDigit[(currByte >> 4) & 0x0F];
					charBuff[2] = UpperCaseHexDigit[currByte & 0x0F];
					colCount += 3;
					strm.Write(charBuff);
				}
			}
		}

		/// <summary>
		/// Indexed by each nibble, so byte 0xC3 is written as '=', 'C', '3'.
		/// </summary>
		private static readonly char[] UpperCaseHexDigit = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
	}
}
