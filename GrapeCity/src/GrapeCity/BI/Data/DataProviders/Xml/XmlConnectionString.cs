/*
 * Parses and rebuilds the XML provider's connection string: ';'-separated key=value pairs that
 * name an XML source and an optional XSLT transformation, either by location or as inline markup.
 * FromString reads each key up to '=' and dispatches on it. Location values stop at the next ';',
 * while inline values are read element by element through ReadUntilClose and its helpers, so a ';'
 * inside the markup does not end the value.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
	public class XmlConnectionString
	{
		private const string FileKey			= "xmldoc";
		private const string DataKey			= "xmldata";
		private const string XsltFileKey		= "transformationdoc";
		private const string XsltDataKey		= "transformationdata";

		public string Uri;
		public string Data;
		public string XsltUri;
		public string XsltData;

		public static XmlConnectionString FromString( string str )
		{
			string strTrim = " \r\n\t";
			char[] strTrimQuotes = { '"' };

			XmlConnectionString constr = new XmlConnectionString();
			if( string.IsNullOrEmpty( str ) ) 
				return constr;

			var reader = new StringReader( str );
			while( reader.Peek() >= 0 )
			{
				// Keys are matched case-insensitively, with surrounding whitespace dropped before the
				// lookup.
				var key = reader.ReadTo( '=' ).Trim( strTrim.ToArray() );
				reader.Read();
                switch (key.ToLower())
                {
                    case FileKey:
                        constr.Uri = reader.ReadTo(';').TrimEnd(strTrim.ToArray()).Trim(strTrimQuotes);
                        break;
                    case DataKey:
                        // Inline markup goes through ReadUntilClose so that ';' inside the XML
                        // stays part of the value. An opening quote is captured there and trimmed
                        // off here.
                        constr.Data = ReadUntilClose(reader).Trim(strTrimQuotes);
                        break;
                    case XsltFileKey:
                        constr.XsltUri = reader.ReadTo(';').TrimEnd(strTrim.ToArray()).Trim(strTrimQuotes);
                        break;
                    case XsltDataKey:
                        constr.XsltData = ReadUntilClose(reader).Trim(strTrimQuotes);
                        break;
						// An empty key comes from blank segments, for example a trailing ';' or
						// ';;', and is ignored.
						case "":
							break;
                    default:
                        throw XmlDataProviderException.CreateInvalidKey(key);
                }

				// Moves past the next ';', discarding anything left after a value, such as the
				// closing quote of an inline value.
				reader.ReadTo( ';', true );
			}
			return constr;
		}

		private static string ReadUntilClose(StringReader reader)
		{
			StringBuilder sb = new StringBuilder();
			reader.EatWhite();

			if( (ushort)reader.Peek() == (ushort)'"' )
				sb.Append((char)reader.Read());

			// Reads consecutive top-level nodes while the next character is '<'. For example, in
			// "<?xml ...?><rows>...</rows>" the directive is copied alone, and <rows> pulls in
			// everything through its matching </rows>.
			while ((ushort) reader.Peek() == (ushort) '<')
			{
				var element = GetElementFromBegging( reader );
				sb.Append( element.Text );
					
				if (!element.IsDirective && !element.IsClosingTag && !element.IsSelfClosing )
					sb.Append( ReadUntilClosingElement( element.Name, reader ) );

				sb.Append( reader.EatWhite() );
			}
			return sb.ToString();
		}

		private class XmlTag
		{
			public string Text { get; private set; }
			public string Name { get; private set; }

			public bool IsDirective => Text.StartsWith( "<?xml", StringComparison.OrdinalIgnoreCase );
			public bool IsClosingTag => Text.StartsWith( "</" );
			public bool IsSelfClosing => Text.EndsWith( "/>" );

			/// <summary>
			/// Name is the first non-empty piece after splitting on '&lt;', '?', '/', '&gt;' and
			/// space. "&lt;/row&gt;" gives row, "&lt;row id='1'&gt;" gives row, and "&lt;?xml
			/// version='1.0'?&gt;" gives xml.
			/// </summary>
			public XmlTag(string token)
			{
				Text = token;
				Name = token.Split( '<', '?', '/', '>', ' ' ).FirstOrDefault( s => !string.IsNullOrEmpty( s ) );
			}
		}

		private static XmlTag GetElementFromBegging(StringReader reader)
		{
			var c = (char)reader.Peek();
			if( c != '<' )
				throw new Exception( string.Format( "XML token must start with '<', but found '{0}'", c ) );

			string xmlElement = reader.ReadTo( '>', true );
			return new XmlTag( xmlElement );
		}

		private static string ReadUntilClosingElement(string elementName, StringReader reader)
		{
			var sb = new StringBuilder();
			// Counts open same-named elements. For <a><a></a></a>, the inner <a> raises the level
			// to 1, the first </a> lowers it to 0, and only the second </a> ends the read.
			int nestingLevel = 0;
			while (reader.Peek() >= 0)
			{
				sb.Append( reader.ReadTo( '<' ));

				var innerElement = GetElementFromBegging( reader );
				sb.Append( innerElement.Text );
				if (innerElement.Name.Equals( elementName, StringComparison.OrdinalIgnoreCase ))
				{
					if (innerElement.IsClosingTag)
					{
						if( nestingLevel == 0 )
							break;
						nestingLevel -= 1;
					}
					else if (!innerElement.IsSelfClosing)
						++nestingLevel;
				}
			}
			return sb.ToString();
		}

		public override string ToString()
		{
			// Uri and Data are written whenever they are non-null, even if empty, while the XSLT
			// fields are written only when non-empty. Absent parts leave no empty segment.
			return string.Join( ";", new[]
			{
				Uri == null? null: "xmldoc="+Uri,
				Data == null? null: "xmldata="+Data,
				string.IsNullOrEmpty(XsltUri)? null: "transformationdoc="+XsltUri,
				string.IsNullOrEmpty(XsltData)? null: "transformationdata="+XsltData,
			}.Where(s => s != null).ToArray());
		}
	}
}
