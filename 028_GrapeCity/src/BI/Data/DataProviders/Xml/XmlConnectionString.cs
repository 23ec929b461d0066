/*
 * Parses and rebuilds connection strings made of key=value pairs separated by semicolons; keys are
 * matched case-insensitively, and unknown keys throw. File keys take the text up to the next
 * semicolon, while the inline data keys are read as XML, element by element, so semicolons and
 * equals signs inside the markup do not end the value. ToString writes the fields back in a fixed
 * order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
	/// <summary>
	/// Implements a data source connection string.
	/// </summary>
	public class XmlConnectionString
	{
		private const string FileKey = "xmldoc";
		private const string DataKey = "xmldata";
		private const string XsltFileKey = "transformationdoc";
		private const string XsltDataKey = "transformationdata";

		/// <summary>
		/// Uri of xml.
		/// </summary>
		public string Uri;
		/// <summary>
		/// Xml data as string.
		/// </summary>
		public string Data;
		/// <summary>
		/// Uri of Xslt transformation.
		/// </summary>
		public string XsltUri;
		/// <summary>
		/// Xslt transformation.
		/// </summary>
		public string XsltData;

		#region Parsing of ConnectionString
		/// <summary>
		/// Parsing of connection string.
		/// </summary>
		/// <param name="str">Connection string.</param>
		/// <returns>Parsed connection string.</returns>
		public static XmlConnectionString FromString(string str)
		{
			var result = new XmlConnectionString();
			// Null or empty input gives an instance with all four fields null.
			if (string.IsNullOrEmpty(str))
			{
				return result;
			}

			var charsToTrim = new[] { '"' };
			var charsToTrimEx = new[] { ' ', '\n', '\r', '\t' };
			var reader = new StringReader(str);

			while (reader.Peek() >= 0)
			{
				var key = reader.ReadTo('=', false).Trim(charsToTrimEx);
				// Consumes the '=' at which the key read stopped.
				reader.Read();
				switch (key.ToLower())
				{
					case FileKey:
						// Trailing whitespace and surrounding double quotes are removed:
						// xmldoc="a.xml" followed by a space gives a.xml.
						result.Uri = reader.ReadTo(';', false).TrimEnd(charsToTrimEx).Trim(charsToTrim);
						break;
					case XsltFileKey:
						result.XsltUri = reader.ReadTo(';', false).TrimEnd(charsToTrimEx).Trim(charsToTrim);
						break;
					case DataKey:
						// ReadXml keeps a leading quote, and this Trim strips it.
						result.Data = ReadXml(reader).Trim(charsToTrim);
						break;
					case XsltDataKey:
						result.XsltData = ReadXml(reader).Trim(charsToTrim);          
						break;
					default:
						throw XmlDataProviderException.InvalidKeyInConnectionString(key);
				}
				// Moves past the next semicolon so the loop starts on the following key,
				// discarding anything left after the value, such as a closing quote.
				reader.ReadTo(';', true);
			}

			return result;
		}

		/// <summary>
		/// Collects consecutive top-level nodes and the whitespace between them, stopping at the
		/// first character that is not '&lt;'. For xmldata="&lt;a&gt;&lt;b/&gt;&lt;/a&gt;";… it
		/// returns "&lt;a&gt;&lt;b/&gt;&lt;/a&gt; with the opening quote, and the closing quote is
		/// left for the caller to skip.
		/// </summary>
		private static string ReadXml(StringReader reader)
		{
			var data = new StringBuilder();
			reader.ReadSpaces();
			if (reader.Peek() == '"')
			{
				data.Append((char)reader.Read());
			}
			while (reader.Peek() == '<')
			{
				var node = ReadNode(reader);
				data.Append(node.Value);
				// Declarations, end tags and self-closing tags have no content, so only opening
				// tags read on to their matching end tag.
				if (!node.IsDeclaration && !node.IsEndNode && !node.IsClosedNode)
				{
					data.Append(ReadNodeContentAndTail(node.Name, reader));
				}
				data.Append(reader.ReadSpaces());
			}
			return data.ToString();
		}

		private static Node ReadNode(StringReader reader)
		{
			var ch = (char)reader.Peek();
			if (ch != '<')
			{
				throw XmlDataProviderException.UnexpectedSymbolInConnectionString(ch);
			}
			return new Node(reader.ReadTo('>', true));
		}

		/// <summary>
		/// Returns everything after an opening tag up to and including its matching end tag. depth
		/// counts nested elements with the same name, compared case-insensitively: in
		/// &lt;a&gt;&lt;a&gt;&lt;/a&gt;&lt;/a&gt;, the inner &lt;a&gt; raises depth to 1, the first
		/// &lt;/a&gt; lowers it to 0, and the second &lt;/a&gt; ends the loop.
		/// </summary>
		private static string ReadNodeContentAndTail(string nodeName, StringReader reader)
		{
			var result = new StringBuilder();
			var depth = 0;
			while (reader.Peek() >= 0)
			{
				result.Append(reader.ReadTo('<', false));
				var node = ReadNode(reader);
				result.Append(node.Value);
				if (node.Name == null)
				{
					throw XmlDataProviderException.UnexpectedEndOfNodeInConnectionString();
				}
				if (string.Equals(node.Name, nodeName, StringComparison.OrdinalIgnoreCase))
				{
					if (node.IsEndNode)
					{
						if (depth == 0)
						{
							break;
						}
						depth--;
					}
					else if (!node.IsClosedNode)
					{
						depth++;
					}

				}
			}

			return result.ToString();
		}

		private class Node
		{
			public string Value { get; private set; }
			public string Name { get; private set; }
			public bool IsDeclaration => Value.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase);
			public bool IsEndNode => Value.StartsWith("</");
			public bool IsClosedNode => Value.EndsWith("/>");
			public Node(string value)
			{
				Value = value;
				// Name is the first non-empty piece after splitting on tag punctuation and spaces,
				// for example item for </item> and xml for an <?xml …?> declaration.
				Name = value.Split(new [] {'<', '?', '<', '/', '>', ' '}).FirstOrDefault(x => !string.IsNullOrEmpty(x));
			}
		}


		#endregion

		/// <summary>
		/// Retrieves connection string.
		/// </summary>
		/// <returns>Connection string.</returns>
		public override string ToString()
		{
			// Uri and Data are written whenever they are non-null, even if empty, while the
			// transformation keys are written only when non-empty; values are not quoted again.
			return String.Join(";", new string[] {
                Uri == null ? null : "xmldoc=" + Uri,
                Data == null ? null : "xmldata=" + Data,
                string.IsNullOrEmpty(XsltUri) ? null : "transformationdoc=" + XsltUri,
                string.IsNullOrEmpty(XsltData) ? null : "transformationdata=" + XsltData
            }.Where(x => x != null).ToArray());
		}
	}
}
