/*
 * Builds and writes a multipart/related MIME message. The document is itself a MimePart: its own
 * headers come first, followed by each entry of Parts framed by boundary lines. The caller fills
 * Parts before WriteTo runs. The boundary is generated once in the constructor and cached, so
 * every delimiter written later matches the one named in the Content-Type header.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
	internal class MimeMultipartDocument : MimePart
	{
		private string boundary;
		private readonly IList<MimePart> parts;

		const string SubjectKey = "Subject";
		const string FromKey    = "From";
		const string DateKey    = "Date";

        
		public MimeMultipartDocument(string Subject, string From) : this(Subject, From, DateTime.Now.ToLongDateString()) { }

		/// <summary>
		/// The base constructor adds the Content-Type header first. The later assignment updates
		/// that header in place, so it is written ahead of From, Subject, Date and MIME-Version.
		/// </summary>
		public MimeMultipartDocument(string Subject, string From, string Date) : base(null, null, null, new byte[0])
		{
			boundary = null;

			parts    = new List<MimePart>();

			this.From    = From;
			this.Subject = Subject;
			this.Date    = Date;

			this.Headers.Add(new HeaderField("MIME-Version", "1.0"));

			System.Text.StringBuilder content = new StringBuilder();

			content.Append("multipart/related;");
			content.Append("\r\n\tboundary=\"");
			content.Append(this.Boundary);
			content.Append('\"');

			this.ContentType = content.ToString();
		}


		internal string Date
		{
		
			get
			{
				HeaderField header = Headers[DateKey];

				return null == header ? null : header.Value;
			}

			// A null value removes the header, and any other value updates the existing header or
			// appends a new one. From and Subject follow the same rule.
			set 
			{
				if(null == value)
				{
					HeaderField header = Headers[DateKey];
					
					if( null != header)
					{
						Headers.Remove(header);
					}
				}
				else
				{
					HeaderField header = Headers[DateKey];
					if(null == header)
					{
						Headers.Add(new HeaderField(DateKey, value));
					}
					else
					{
						header.Value = value;
					}
				}
			}
		}

		internal string From
		{
			get
			{
				HeaderField header = Headers[FromKey];

				return null == header ? null : header.Value;
			}

			set 
			{
				if(null == value)
				{
					HeaderField header = Headers[FromKey];
					
					if( null != header)
					{
						Headers.Remove(header);
					}
				}
				else
				{
					HeaderField header = Headers[FromKey];
					if( null == header)
					{
						Headers.Add(new HeaderField(FromKey, value));    
					}
					else
					{
						header.Value = value;    
					}
				}
			}
		}
		
		public virtual IList<MimePart> Parts
		{
			
			get
			{
				return parts;
			}
		}

		internal string Subject
		{
			get
			{
				HeaderField header = Headers[SubjectKey];

				return null == header ? null : header.Value;
			}

			set 
			{
				if(null == value)
				{
					HeaderField header = Headers[SubjectKey];
					
					if( null != header)
					{
						Headers.Remove(header);
					}
				}
				else
				{
					HeaderField header = Headers[SubjectKey];
					if( null == header)
					{
						Headers.Add(new HeaderField(SubjectKey, value));    
					}
					else
					{
						header.Value = value;    
					}
				}
			}
		}

		/// <summary>
		/// Created on first read and then kept, so the Content-Type parameter and every delimiter
		/// in WriteTo use the same string.
		/// </summary>
		private string Boundary
		{
			get
			{
				if (boundary == null)
				{
					boundary = CreateNewBoundary();
				}

				return boundary;
			}
		}


		/// <summary>
		/// Example result: ----=_NextPart_007_0042_0000ABCD.00001234. It has random fields padded
		/// to 3 and 4 decimal digits, then two 8-digit hex fields.
		/// </summary>
		private static string CreateNewBoundary()
		{
			Random random = new Random();

			System.Text.StringBuilder s = new StringBuilder(256);

			s.Append("----=_NextPart");
			s.AppendFormat("_{0:D3}", random.Next(0, 999));
			s.AppendFormat("_{0:D4}", random.Next(0, 9999));
			s.AppendFormat("_{0:X8}", random.Next(0, int.MaxValue));
			s.AppendFormat(".{0:X8}", random.Next(0, int.MaxValue));

			return s.ToString();
		}


		/// <summary>
		/// Writes ASCII with CRLF line endings and flushes without closing, so the caller still
		/// owns the stream.
		/// </summary>
		public virtual void WriteTo(Stream stream)
		{
			StreamWriter output = new StreamWriter(stream, System.Text.Encoding.ASCII);
			output.NewLine = "\r\n";

			WriteTo(output);

			output.Flush();
		}


		/// <summary>
		/// Each part follows a "--boundary" line and writes its own headers and body, and the
		/// message ends with "--boundary--". With an empty Parts list, only the headers, the
		/// preamble and the closing line are written.
		/// </summary>
		public override void WriteTo(TextWriter output)
		{
			foreach (HeaderField header in Headers)
			{
				output.Write(header.ToString());
			}

			output.WriteLine();
			output.WriteLine("This is a multi-part message in MIME format.");
			output.WriteLine();


			foreach( MimePart bodyPart in Parts )
			{
				output.WriteLine("--" + Boundary);
				bodyPart.WriteTo(output);
				output.WriteLine();
			}

			output.WriteLine("--" + Boundary + "--");
		}
	}
}
