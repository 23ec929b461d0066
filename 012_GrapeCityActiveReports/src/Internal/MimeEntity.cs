/*
 * Represents one MIME part whose headers live in an HttpHeaderCollection and whose content is a
 * stream. ContentType, TransferEncoding and ContentID keep no fields of their own; they read and
 * write their header entries in that collection. WriteTo writes the headers, an empty line and
 * then the body, encoded according to the Content-Transfer-Encoding value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
    internal class MimeEntity
    {
        HttpHeaderCollection headers;
        Stream body;

        /// <summary>
        /// Wraps the array in a writable MemoryStream, the stream type WriteTo requires; a null
        /// array fails here on body.Length.
        /// </summary>
        public MimeEntity(string contentType, string transferEncoding, string contentID, byte[] body)
            : this(contentType, transferEncoding, contentID, new MemoryStream(body, 0, body.Length, true, true))
        {
        }

        public MimeEntity(string contentType, string transferEncoding, string contentID, Stream body)
        {
            headers = new HttpHeaderCollection();
            // A null ContentType or TransferEncoding still adds a header entry holding null,
            // whereas a null ContentID adds none.
            ContentType = contentType;
            TransferEncoding = transferEncoding;
            ContentID = contentID;
            this.body = body;
        }

        private const string ContentTransferEncodingKey = "Content-Transfer-Encoding";
        private const string ContentTypeKey = "Content-Type";
        private const string ContentIDKey = "Content-ID";

        /// <summary>
        /// Reads as an empty string when the header is absent; setting it updates the existing
        /// entry in place or appends a new one.
        /// </summary>
        internal string ContentType
        {
            get
            {
                HttpHeader pair = headers[ContentTypeKey];
                if (pair == null) return "";
                return pair.Value;
            }
            set
            {
                HttpHeader pair = headers[ContentTypeKey];
                if (pair == null) headers.Add(new HttpHeader(ContentTypeKey, value));
                else
                    pair.Value = value;
            }
        }

        internal virtual string TransferEncoding
        {
            get
            {
                HttpHeader pair = headers[ContentTransferEncodingKey];
                if (pair == null) return "";
                return pair.Value;
            }
            set
            {
                HttpHeader pair = headers[ContentTransferEncodingKey];
                if (pair == null) headers.Add(new HttpHeader(ContentTransferEncodingKey, value));
                else
                    pair.Value = value;
            }
        }

        /// <summary>
        /// Unlike the two properties above, an absent header reads as null and assigning null
        /// removes the header.
        /// </summary>
        internal virtual string ContentID
        {
            get
            {
                HttpHeader pair = headers[ContentIDKey];
                if (pair == null) return null;
                return pair.Value;
            }
            set
            {
                HttpHeader pair;
                if (value == null)
                {
                    pair = headers[ContentIDKey];
                    if (pair != null) headers.Remove(pair);
                }
                else
                {
                    pair = headers[ContentIDKey];
                    if (pair == null) headers.Add(new HttpHeader(ContentIDKey, value));
                    else
                        pair.Value = value;
                }
            }
        }

        internal HttpHeaderCollection Headers
        {
            get
            {
                return headers;
            }
        }

        internal Stream Body
        {
            get
            {
                return body;
            }
            set
            {
                this.body = value;
            }
        }

        /// <summary>
        /// Header strings are written back to back with no separator added here, then one empty
        /// line ends the header block.
        /// </summary>
        public virtual void WriteTo(TextWriter writer)
        {
            byte[] data;

            foreach (HttpHeader pair in Headers)
                writer.Write(pair.ToString());
            writer.WriteLine();

            // Body must be a MemoryStream; any other stream assigned through Body makes this cast
            // throw InvalidCastException. Encoding names are compared case-insensitively.
            data = ((MemoryStream)body).ToArray();
            if (string.Compare(TransferEncoding, "quoted-printable", true) == 0)
            {
                QuotedPrintableEncoder.Encode(writer, data);
            }
            else if (string.Compare(TransferEncoding, "base64", true) == 0)
            {
                // Base64 needs four characters per three bytes, rounded up to a multiple of four:
                // 10 bytes gives 13.33, truncated to 13 and padded to 16.
                int count = (int)(data.Length * 4.0 / 3.0);
                if (count % 4 != 0) count += 4 - (count % 4);
                char[] buffer = new char[count];
                Convert.ToBase64CharArray(data, 0, data.Length, buffer, 0);
                int pos = 0;
                // Output is split into lines of at most 76 characters; for 100 bytes, 136
                // characters become lines of 76 and 60.
                int nchars = 76;
                while (pos < count)
                {
                    nchars = Math.Min(nchars, count - pos);
                    writer.WriteLine(buffer, pos, nchars);
                    pos += nchars;
                }
            }
            else
            {
                // Any other encoding writes the bytes decoded with the writer's own encoding.
                writer.Write(writer.Encoding.GetString(data, 0, data.Length));
            }
        }
    }
}
