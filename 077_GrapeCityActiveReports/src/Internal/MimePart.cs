/*
 * Represents one MIME body part: a header list holding Content-Type, Content-Transfer-Encoding and
 * Content-ID, plus a body stream. WriteTo writes the headers and a blank line, then the body
 * encoded according to the transfer encoding. Quoted-printable goes through
 * QuotedPrintableEncoder, base64 is written in 76-character lines, and any other value decodes the
 * bytes as text.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
	internal class MimePart
	{
		private const string ContentTypeKey             = "Content-Type";
		private const string ContentTransferEncodingKey = "Content-Transfer-Encoding";
		private const string ContentIDKey               = "Content-ID";

		private HeaderCollection headers;
		private System.IO.Stream body;


		public MimePart(string contentType, string contentTransferEncoding, string id, byte[] bodyBytes) : this(contentType, contentTransferEncoding, id, new System.IO.MemoryStream(bodyBytes, 0, bodyBytes.Length, true, true)) { }

		public MimePart(string contentType, string contentTransferEncoding, string id, System.IO.Stream bodyBytes)
		{
			this.headers = new HeaderCollection();

			this.ContentType             = contentType;
			this.TransferEncoding        = contentTransferEncoding;
			this.ContentID               = id;
			this.body                    = bodyBytes;
		}

		/// <summary>
		/// The getter returns an empty string when the header is absent. Unlike ContentID, the
		/// setter always keeps a header, even when given null.
		/// </summary>
		internal string ContentType
		{
			get
			{
				HeaderField header = headers[ContentTypeKey];

				return null == header ? "" : header.Value;
			}
			set
			{
				HeaderField header = headers[ContentTypeKey];

				if (null == header)
				{
					headers.Add(new HeaderField(ContentTypeKey, value));
				}
				else
				{
					header.Value = value;
				}
			}
		}

		internal virtual string TransferEncoding
		{
			get
			{
				HeaderField header = headers[ContentTransferEncodingKey];

				return null == header ? "" : header.Value;
			}
			set
			{
				HeaderField header = headers[ContentTransferEncodingKey];

				if (null == header)
				{
					headers.Add(new HeaderField(ContentTransferEncodingKey, value));
				}
				else
				{
					header.Value = value;
				}
			}
		}
		
		/// <summary>
		/// A null value removes the Content-ID header rather than storing an empty one.
		/// </summary>
		internal virtual string ContentID
		{
		
			get
			{
				HeaderField header = headers[ContentIDKey];

				return null == header ? null : header.Value;
			}

			set 
			{
				if(null == value)
				{
					HeaderField header = headers[ContentIDKey];
					
					if( null != header)
					{
						headers.Remove(header);
					}
				}
				else
				{
					HeaderField header = headers[ContentIDKey];
					if(null == header)
					{
						headers.Add(new HeaderField(ContentIDKey, value));
					}
					else
					{
						header.Value = value;
					}
				}
			}
		}

		internal HeaderCollection Headers
		{
			get
			{
				return headers;
			}
		}

		internal System.IO.Stream Body
		{
			get
			{
				return body;
			}
			set
			{
				body =  value;
			}
		}	

		public virtual void WriteTo(TextWriter output)
		{
			foreach (HeaderField header in Headers)
			{
				output.Write(header.ToString());
			}

			output.WriteLine();

			// The body must be a MemoryStream or this cast throws. ToArray still returns the bytes
			// after whoever filled the stream has closed it.
			byte[] bodyBytes = ((System.IO.MemoryStream)this.body).ToArray();

			if(0 == string.Compare(this.TransferEncoding, "quoted-printable", true))
			{
				QuotedPrintableEncoder.Encode(output, bodyBytes);

				return;
			}
			else if(0 == string.Compare(this.TransferEncoding, "base64", true))
			{
				// Estimates the base64 length and rounds it up to a multiple of 4. For 10 bytes,
				// 13.33 truncates to 13 and is padded to 16, which is the number of characters
				// base64 produces.
				int charBufferSize = (int)(this.body.Length*1.33333333333333333333);
				if (charBufferSize % 4 != 0)
					charBufferSize += 4 - (charBufferSize % 4);

				char[] charBuffer = new char[charBufferSize];
				Convert.ToBase64CharArray(bodyBytes, 0, bodyBytes.Length, charBuffer, 0);

				int index = 0;
				int lineLength = 76;
				while (index < charBufferSize)
				{
					// Only the last line can be shorter: 200 characters come out as lines of 76,
					// 76 and 48.
					lineLength = Math.Min(lineLength, charBufferSize - index);
					output.WriteLine(charBuffer, index, lineLength);
					index += lineLength;
				}

				return;
			}
			else
			{
				// Any other encoding, including an empty one, writes the bytes as text in the
				// writer's own encoding, without line wrapping.
				output.Write(output.Encoding.GetString(bodyBytes, 0, bodyBytes.Length));
			}
		}
	}
}
