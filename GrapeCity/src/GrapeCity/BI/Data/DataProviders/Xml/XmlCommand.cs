/*
 * Runs an XPath query, taken from CommandText, over XML and returns an XmlDataReader over the
 * matching nodes. The XML comes from one of three places, in this order. First is an object from
 * LocateDataSource or the fallback loader, kept in _data. Next is an inline string. Last is a URI,
 * fetched over HTTP or through the connection's resource locator. String or URI data can first
 * pass through an XSLT stylesheet, given as a URI or a string. Namespace prefixes are stripped
 * from the query, and the document element's namespaces become the expression context. The
 * constructors fix which sources are set; the readonly fields never change afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
	/// <summary>
	/// Represents a Xml command.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public sealed class XmlCommand : GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbCommand, IExDbCommand
	{
		#region Fields

		/// <summary>
		/// Matches a prefix such as "ns:" at the start or after a non-word character, but not an
		/// axis separator, so "//ns:book/child::ns:title" becomes "//book/child::title"; the
		/// lookahead rejects the first colon of "::".
		/// </summary>
		private static readonly Regex _regexNamespaceRemover = new Regex(@"(^|\W)(\w+):(?!:)", RegexOptions.Compiled);

		private readonly Uri _dataSourceUri;
		private readonly Uri _xsltSourceUri;
		private readonly string _dataSource;
		private readonly string _xsltSource;

		private object _data;
		private int _timeout;

		#endregion // Fields

		/// <summary>
		/// Null when the connection does not implement IResourceLocatorEnabled; non-HTTP URIs then
		/// cannot be opened and resource-not-found is thrown.
		/// </summary>
		private Func<string, Stream> LocatorFunc => (Connection as IResourceLocatorEnabled)?.ResourceLocator;

		internal XmlCommand(string dataSource, string xsltSource)
		{
			_dataSource = dataSource;
			_xsltSource = xsltSource;
		}

		/// <summary>
		/// The string is inline XML data, while the optional URI is stored as a stylesheet
		/// location, not a data location.
		/// </summary>
		internal XmlCommand(string query, Uri uri = null)
		{
			_dataSource = query;
			_xsltSourceUri = uri;
		}

		internal XmlCommand(Uri dataSourceUri, Uri xsltSourceUri = null)
		{
			if (dataSourceUri == null)
			{
				throw new ArgumentNullException("dataSourceUri");
			}

			_dataSourceUri = dataSourceUri;
			_xsltSourceUri = xsltSourceUri;
		}

		#region Private helper methods

		/// <summary>
		/// Gets a new XmlTextReader object using the current dataSource.
		/// </summary>
		private XmlReader CreateXmlReader()
		{
			// A stylesheet URI takes precedence over an inline stylesheet string; with neither,
			// the data reader is returned untransformed.
			if (_xsltSourceUri != null)
			{
				XmlUrlResolver resolver = new XmlUrlResolver();
				XsltSettings settings = XsltSettings.Default;
				XslCompiledTransform transform = new XslCompiledTransform();
				Stream xsltStream;
				if (IsUriOverInternet(_xsltSourceUri))
				{
					xsltStream = HttpStreamLoader.GetStream(new JsonDataSource2(GetAbsoluteUri(_xsltSourceUri)), CommandTimeout);
				}
				else if (LocatorFunc != null)
				{
					xsltStream = LocatorFunc(_xsltSourceUri.OriginalString);
				}
				else
				{
					throw XmlDataProviderException.CreateResourceNotFound(_xsltSourceUri);
				}

				if (xsltStream == null)
				{
					throw XmlDataProviderException.CreateResourceNotFound(_xsltSourceUri);
				}

				using (XmlTextReader xsltReader = new XmlTextReader(xsltStream))
				{
					// Stops this reader from resolving external references in the stylesheet text
					// itself; xsl:import and xsl:include still go through the XmlUrlResolver
					// passed to Load, and XsltSettings.Default keeps document() and script
					// disabled.
					xsltReader.XmlResolver = null;
					transform.Load(xsltReader, settings, resolver);
				}

				// If the stream load leaves no output settings, the stylesheet is loaded again
				// from the URI's local path, and any failure there is reported as
				// resource-not-found.
				if (transform.OutputSettings == null)
				{
					try
					{
						transform.Load(_xsltSourceUri.LocalPath, settings, resolver);
					}
					catch
					{
						throw XmlDataProviderException.CreateResourceNotFound(_xsltSourceUri);
					}
				}

				Stream output = new MemoryStream();
				using (XmlTextReader dataReader = CreateXmlDataReader())
				{
					transform.Transform(new XPathDocument(dataReader), new XsltArgumentList(), output);
				}
				// The transform leaves the position at the end of the output; rewinding lets the
				// returned reader see the whole result.
				output.Seek(0, SeekOrigin.Begin);
				return System.Xml.XmlReader.Create(output);
			}
			else if (_xsltSource != null)
			{
				XmlUrlResolver resolver = new XmlUrlResolver();
				XsltSettings settings = XsltSettings.Default;
				XslCompiledTransform transform = new XslCompiledTransform();
				XmlReader xsltReader = XmlReader.Create(new StringReader(_xsltSource));
				transform.Load(xsltReader, settings, resolver);

				Stream output = new MemoryStream();
				using (XmlTextReader dataReader = CreateXmlDataReader())
				{
					transform.Transform(new XPathDocument(dataReader), new XsltArgumentList(), output);
				}
				output.Seek(0, SeekOrigin.Begin);
				return XmlReader.Create(output);
			}

			return CreateXmlDataReader();
		}

		private XmlTextReader CreateXmlDataReader()
		{
			// Inline data wins over a data URI. With neither set an InvalidOperationException is
			// thrown, though ExecuteDbDataReader rejects that state first.
			if (_dataSource != null)
			{
				return new NamespacelessXmlReader(new StringReader(_dataSource));
			}

			if (_dataSourceUri != null)
			{
				Stream dataStream;
				if (IsUriOverInternet(_dataSourceUri))
				{
					dataStream = HttpStreamLoader.GetStream(new JsonDataSource2(GetAbsoluteUri(_dataSourceUri)), CommandTimeout);
				}
				else if (LocatorFunc != null)
				{
					dataStream = LocatorFunc(_dataSourceUri.OriginalString);
				}
				else
				{
					throw XmlDataProviderException.CreateResourceNotFound(_dataSourceUri);
				}

				if (dataStream == null)
				{
					throw XmlDataProviderException.CreateResourceNotFound(_dataSourceUri);
				}

				return new NamespacelessXmlReader(dataStream);
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Collects the namespaces in scope on the document element, or returns null when there is
		/// no child or no namespace. The two MoveToParent calls bring nav back to where it began,
		/// so the caller can go on to evaluate with it.
		/// </summary>
		private static XmlNamespaceManager CreateNamespaceManager(XPathNavigator nav)
		{
			XmlNamespaceManager result = null;
			if (nav.HasChildren)
			{
				nav.MoveToFirstChild();
				if (nav.MoveToFirstNamespace())
				{
					do
					{
						if (result == null)
						{
							result = new XmlNamespaceManager(nav.NameTable);
						}
						result.AddNamespace(nav.LocalName, nav.Value);
					} while (nav.MoveToNextNamespace());
					nav.MoveToParent();
				}
				nav.MoveToParent();
			}
			return result;
		}

		#endregion // Private helper methods

		#region Public properties

		/// <summary>
		/// Gets or sets the wait time before the query execution is terminated and
		/// an error is generated.
		/// </summary>
		/// <value>The time in seconds to wait for the command to execute.</value>
		public override int CommandTimeout
		{
			// Seconds, passed unchanged to HttpStreamLoader.GetStream when a data or stylesheet
			// URI starts with http.
			get => _timeout;
            set => _timeout = value;
		}

		#endregion Public properties

		/// <summary>
		/// Executes the query, and returns DataReader for selected nodes.
		/// </summary>
		/// <param name="behavior">Behavior of DataReader</param>
		protected override System.Data.Common.DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior)
		{
			// An empty query is rejected before any data is loaded.
			if (CommandText.Length == 0)
			{
				throw XmlDataProviderException.CommandTextIsEmptyException;
			}

			XmlReader reader;
			Func<object> loader = LocateDataSource ?? nullData;
            object data;
            
            // Once _data holds an object the loader is not called again. XmlDocument is tested
            // before IXPathNavigable, which it also implements, so it is read through a node
            // reader instead of being reserialized via InnerXml.
            if ((data = _data) != null || (data = _data = loader.Invoke()) != null)
				if (data is XmlReader) reader = (XmlReader)data;
                else if (data is XmlDocument document) reader = new XmlNodeReader(document);
                else if (data is IXPathNavigable iXPathNavigable) reader = new NamespacelessXmlReader(new StringReader(iXPathNavigable.CreateNavigator().InnerXml));
                else throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, Strings.PropertyIsNotSupportThisType, data.GetType().Name));
			else if (_dataSourceUri == null && String.IsNullOrEmpty(_dataSource)) throw XmlDataProviderException.InvalidStateException;
			else reader = CreateXmlReader();

			XPathDocument doc;
			try
			{
				doc = new XPathDocument(reader);
			}
			finally
			{
				// Only readers created here from the inline string or URIs are closed; a reader
				// supplied as data is left open for its owner.
				if (data == null)
				{
					reader.Close();
				}
			}
			XPathNavigator nav = doc.CreateNavigator();

			XmlNamespaceManager mgr = CreateNamespaceManager(nav);

			string cmdText = _regexNamespaceRemover.Replace(CommandText, "$1");
			XPathExpression compiled = nav.Compile(cmdText);
			compiled.SetContext(mgr);

			XPathNodeIterator iterator = nav.Evaluate(compiled) as XPathNodeIterator;
			// Evaluate returns a number, string or boolean for expressions such as
			// "count(//item)", which cannot feed a reader, so those are rejected.
			if (iterator == null)
			{
				throw new XmlException("\"" + cmdText + "\"" + " this is result of Non-node array");
			}
			// With no matches rootNodes stays null and the reader is built over the empty
			// iterator.
			IEnumerable<XmlFieldInfo> rootNodes = iterator.Count > 0 ? XmlNodeBuilder.BuildNodes(iterator, mgr) : null;
			return new XmlDataReader(iterator, mgr, rootNodes);
		}

		public Func<object> LocateDataSource { get; set; }
		public bool CanBeCached
		{
			get
			{
                // Reading this property invokes LocateDataSource and overwrites _data, which the
                // next ExecuteDbDataReader then uses; the command counts as cacheable only when no
                // object was located.
                if (LocateDataSource != null)
                    _data = LocateDataSource.Invoke();
                return _data == null;
			}
		}

        /// <summary>
        /// A relative URI is passed as written, since AbsoluteUri throws for relative URIs.
        /// </summary>
        private string GetAbsoluteUri(Uri uri) =>
            uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;

        /// <summary>
        /// The test is on the raw text: any string starting with "http", which also covers "https",
        /// is fetched over the network, and everything else goes to the resource locator.
        /// </summary>
        private bool IsUriOverInternet(Uri uri) =>
			uri.OriginalString.StartsWith(Uri.UriSchemeHttp) ||
            uri.OriginalString.StartsWith(Uri.UriSchemeHttps);
	}
}
