/*
 * Builds a multipart/related MIME message on top of MimeEntity. The Subject, From, Date and
 * MIME-Version headers sit in the inherited collection, and the body parts are kept in a list. A
 * boundary is generated on first need and kept, so the Content-Type header and the delimiters
 * between parts match. WriteTo(Stream) wraps the target in an ASCII writer with CRLF line ends and
 * calls WriteTo(TextWriter). That method writes the headers, a preamble, each part framed by the
 * boundary and a closing delimiter.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
    internal class MimeMultipartMessage : MimeEntity
    {
        #region Members

        private string mboundary;
        private readonly IList<MimeEntity> mparts;

        #endregion

        #region Constants

        private const string SubjectKey = "Subject";
        private const string FromKey = "From";
        private const string DateKey = "Date";

        #endregion

        #region Constructors

        /// <summary>
        /// The default Date is today's date in the current culture's long date format, with no time
        /// of day.
        /// </summary>
        public MimeMultipartMessage(string subject, string from) : this(subject, from, DateTime.Now.ToLongDateString())
        { }

        /// <summary>
        /// The base gets an empty body; the parts list supplies this message's content.
        /// </summary>
        public MimeMultipartMessage(string subject, string from, string date) : base(null, null, null, new byte[0])
        {
            mboundary = null;
            mparts = new List<MimeEntity>();
            From = from;
            Subject = subject;
            Date = date;
            Headers.Add(new HttpHeader("MIME-Version", "1.0"));
            StringBuilder contentType = new StringBuilder();
            contentType.Append("multipart/related;");
            // The boundary parameter is folded onto a continuation line (CRLF then a tab) inside
            // the one Content-Type value. Reading Boundary here fixes its value for the life of
            // the message.
            contentType.Append("\r\n\tboundary=\"");
            contentType.Append(Boundary);
            contentType.Append('"');
            ContentType = contentType.ToString();
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Date, From and Subject read as null when absent, and assigning null removes the header.
        /// </summary>
        internal string Date
        {
            get
            {
                HttpHeader pair = Headers[DateKey];
                if (pair == null)
                    return null;
                return pair.Value;
            }

            set
            {
                HttpHeader pair;
                if (value == null)
                {
                    pair = Headers[DateKey];
                    if (pair != null)
                        Headers.Remove(pair);
                }
                else
                {
                    pair = Headers[DateKey];
                    if (pair == null)
                        Headers.Add(new HttpHeader(DateKey, value));
                    else
                        pair.Value = value;
                }
            }
        }

        internal string From
        {
            get
            {
                HttpHeader pair = Headers[FromKey];
                if (pair == null)
                    return null;
                return pair.Value;
            }

            set
            {
                HttpHeader pair;
                if (value == null)
                {
                    pair = Headers[FromKey];
                    if (pair != null)
                        Headers.Remove(pair);
                }
                else
                {
                    pair = Headers[FromKey];
                    if (pair == null) Headers.Add(new HttpHeader(FromKey, value));
                    else
                        pair.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets the collection of body parts in the e-mail.
        /// </summary>
        public virtual IList<MimeEntity> Parts
        {
            // Returns the live list, so parts are added through it, and they are written in list
            // order.
            get
            {
                return mparts;
            }
        }

        internal string Subject
        {
            get
            {
                HttpHeader pair = Headers[SubjectKey];
                if (pair == null)
                    return null;
                return pair.Value;
            }

            set
            {
                HttpHeader pair;
                if (value == null)
                {
                    pair = Headers[SubjectKey];
                    if (pair != null)
                        Headers.Remove(pair);
                }
                else
                {
                    pair = Headers[SubjectKey];
                    if (pair == null)
                        Headers.Add(new HttpHeader(SubjectKey, value));
                    else
                        pair.Value = value;
                }
            }
        }

        #endregion

        #region Private Interface

        #region Boundary

        private string Boundary
        {
            get
            {
                if (mboundary == null)
                    mboundary = CreateNewBoundary();
                return mboundary;
            }
        }

        /// <summary>
        /// Random sections give three decimal digits (0 to 998), four decimal digits (0 to 9998)
        /// and two eight-digit hex numbers, such as ----=_NextPart_042_0317_0001A2B3.7FFF0000.
        /// </summary>
        private static string CreateNewBoundary()
        {
            Random r = new Random();
            StringBuilder sb = new StringBuilder(256);
            sb.Append("----=_NextPart");
            sb.AppendFormat("_{0:D3}", r.Next(0, 999));
            sb.AppendFormat("_{0:D4}", r.Next(0, 9999));
            sb.AppendFormat("_{0:X8}", r.Next(0, int.MaxValue));
            sb.AppendFormat(".{0:X8}", r.Next(0, int.MaxValue));
            return sb.ToString();
        }
        #endregion

        #endregion

        #region MailPart Overrides

        public virtual void WriteTo(Stream targetStream)
        {
            // Characters outside ASCII come out as '?'. The writer is flushed but not disposed, so
            // the target stream stays open.
            StreamWriter sw = new StreamWriter(targetStream, Encoding.ASCII);
            sw.NewLine = "\r\n";
            WriteTo(sw);
            sw.Flush();
        }

        public override void WriteTo(TextWriter writer)
        {
            // Only headers are written for the message itself; the inherited body stream is never
            // emitted.
            foreach (HttpHeader pair in Headers)
            {
                writer.Write(pair.ToString());
            }
            writer.WriteLine();
            // The preamble is plain text before the first delimiter, for readers that do not parse
            // MIME.
            writer.WriteLine("This is a multi-part message in MIME format.");
            writer.WriteLine();
            foreach (MimeEntity mp in Parts)
            {
                // Each part is preceded by a delimiter line of two hyphens plus the boundary and
                // followed by an empty line.
                writer.WriteLine("--" + Boundary);
                mp.WriteTo(writer);
                writer.WriteLine();
            }

            // The closing delimiter ends with two more hyphens; with no parts, only this line
            // follows the preamble.
            writer.WriteLine("--" + Boundary + "--");
        }

        #endregion
    }
}
