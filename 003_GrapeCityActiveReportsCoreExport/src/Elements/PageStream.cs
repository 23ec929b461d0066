/*
 * Pairs a stream with an HtmlWriter that writes through a StreamWriter in the given encoding,
 * indenting with tabs. With no stream given, it spools into a new MemoryStream. CombineWith
 * appends one spooled stream's bytes onto another, which is how HtmlPage merges its head and body
 * into the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    internal class PageStream
    {
        private readonly Encoding m_encoding;
        private Stream m_stream;

        public HtmlWriter Writer { get; private set; }

        public Uri StreamUri => m_streamUri;

        private readonly Uri m_streamUri;

        public PageStream(Encoding encoding, Stream stream = null, Uri streamUri = null)
        {
            m_encoding = encoding;
            m_stream = stream ?? new MemoryStream();
            Writer = new HtmlWriter(new StreamWriter(m_stream, m_encoding), '\t');
            m_streamUri = streamUri;
        }

        public void CombineWith(PageStream anotherOne)
        {
            try
            {
                // Both writers are flushed first so every buffered character reaches the streams
                // before any bytes are copied.
                anotherOne.Writer?.Flush();
                Writer?.Flush();

                // Copying starts after the source encoding's preamble, so no second byte-order
                // mark lands mid-document. For UTF-8 the preamble is 3 bytes, so the copy starts
                // at position 3.
                anotherOne.m_stream.Position= anotherOne.m_encoding.GetPreamble().Length;

                anotherOne.m_stream.CopyTo(m_stream);
            }
            finally
            {
                // Runs even when the copy fails, so the source writer is always closed and cleared
                // and cannot be written to again.
                anotherOne.Writer?.Close();
                anotherOne.Writer = null;
            }
        }

        /// <summary>
        /// Clearing both references makes repeat calls do nothing.
        /// </summary>
        public void Close()
        {
            Writer?.Close();
            Writer = null;
            m_stream?.Close();
            m_stream = null;
        }
    }
}
