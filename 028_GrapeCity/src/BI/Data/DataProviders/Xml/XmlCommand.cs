/*
 * Runs an XPath query against XML and exposes the selected nodes as a data reader. The XML comes
 * from an object handed over by the connection's locate callback or, failing that, from inline
 * text or a location given at construction, optionally passed through an XSLT stylesheet first.
 * ExecuteDbDataReader compiles CommandText after stripping prefixes from steps, binds command
 * parameters as XPath variables through ParametricXsltContext, and hands the node set to
 * XPathDataReader. CanBeCached and ExecuteDbDataReader share the data field: the first fills it
 * from the callback and the second consumes and clears it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
	/// <summary>
	/// Represents XML command. The command that allows reading XML data.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class XmlCommand : TextDbCommand, IExDbCommand
	{
		private readonly Uri _xsltUri;
		private readonly Uri _xmlUri;
		private readonly string _xsltData;
		private readonly string _xmlData;

		/// <summary>
		/// Holds an object that CanBeCached got from the locate callback until the next
		/// ExecuteDbDataReader uses it and sets it back to null.
		/// </summary>
		private object data;

		internal XmlCommand(string xmlData, string xsltData)
		{
			_xmlData = xmlData;
			_xsltData = xsltData;
		}

		internal XmlCommand(string xmlData, Uri xsltPath = null)
		{
			_xmlData = xmlData;
			_xsltUri = xsltPath;
		}

	    internal XmlCommand(Uri xmlPath, Uri xsltPath = null)
	    {
	        if (xmlPath == null)
	        {
	            throw new ArgumentNullException("xmlPath");
	        }

	        _xmlUri = xmlPath;
	        _xsltUri = xsltPath;
	    }

		/// <summary>
		/// Gets or sets a wait time before terminating the attempt to execute a command and generating an error.
		/// </summary>
		public override int CommandTimeout { get; set; }

		/// <summary>
		/// Checks three cases in order: a stylesheet location, inline stylesheet text, or no
		/// transform. With a stylesheet, the XML from GetXmlTextReader is transformed into a
		/// MemoryStream, and a new reader over that output is returned.
		/// </summary>
		private XmlReader GetXmlReader()
		{
			if (_xsltUri != null)
			{
				var xmlUrlResolver = new XmlUrlResolver();
				var xsltSettings = XsltSettings.Default;
				var xslCompiledTransform = new XslCompiledTransform();
				Stream uriStream;
				try
				{
					// The stylesheet is fetched like any other resource, honouring CommandTimeout.
					// A null stream, such as one from a non-success HTTP status, is reported as
					// resource not found.
					uriStream = ResourceLoader.GetStream(new ResourceInfo(GetUriString(_xsltUri)), CommandTimeout);
				}
				catch (Exception e)
				{
					throw XmlDataProviderException.DataCanNotBeRead(e);
				}
				if (uriStream == null)
				{
					throw XmlDataProviderException.ResourceNotFound(_xsltUri);
				}

				var readerSettings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = xmlUrlResolver
				};
				using (uriStream)
				using (var xmlReader = XmlReader.Create(uriStream, readerSettings))
				{
					xslCompiledTransform.Load(xmlReader, xsltSettings, xmlUrlResolver);
				}

				// A second load attempt uses the local path of the stylesheet location, and any
				// failure there is reported as resource not found.
				if (xslCompiledTransform.OutputSettings == null)
				{
					// just try. Actually this procedure is needed if a path starts with prefix like File//:
					try
					{
						xslCompiledTransform.Load(_xsltUri.LocalPath, xsltSettings, xmlUrlResolver);
					}
					catch
					{
						throw XmlDataProviderException.ResourceNotFound(_xsltUri);
					}
				}

				using (var transformXslDataReader = GetXmlTextReader())
				{
					var memoryStream = new MemoryStream();
					xslCompiledTransform.Transform(
						new XPathDocument(transformXslDataReader),
						new XsltArgumentList(),
						memoryStream);
					memoryStream.Seek(0, SeekOrigin.Begin);
					return XmlReader.Create(memoryStream);
				}
			}
			if (_xsltData != null)
			{
				var xmlUrlResolver = new XmlUrlResolver();
				var xsltSettings = XsltSettings.Default;
				var xslCompiledTransform = new XslCompiledTransform();
				var xsltReader = System.Xml.XmlReader.Create(new StringReader(_xsltData));
				xslCompiledTransform.Load(xsltReader, xsltSettings, xmlUrlResolver);
				using (var xmlTextReader = GetXmlTextReader())
				{
					var memoryStream = new MemoryStream();
					xslCompiledTransform.Transform(
						new XPathDocument(xmlTextReader),
						new XsltArgumentList(),
						memoryStream);
					memoryStream.Seek(0, SeekOrigin.Begin);
					return XmlReader.Create(memoryStream);
				}
			}

			return GetXmlTextReader();
		}

		/// <summary>
		/// Inline XML text takes priority over the location. DataException from ResourceLoader
		/// passes through unchanged, while other errors are wrapped as data that cannot be read.
		/// </summary>
		private XmlTextReader GetXmlTextReader()
		{
			if (_xmlData != null)
			{
				return new NamespaceIgnoringXmlReader(new StringReader(_xmlData))
				{
					DtdProcessing = DtdProcessing.Prohibit
				};
			}
			
			Stream inputStream;
			try
			{
				inputStream = ResourceLoader.GetStream(new ResourceInfo(_xmlUri.OriginalString));
			}
            catch (DataException)
            {
                throw;
            }
            catch (Exception e)
			{
				throw XmlDataProviderException.DataCanNotBeRead(e);
			}

			if (inputStream == null)
			{
				throw XmlDataProviderException.ResourceNotFound(_xmlUri);
			}

			return new NamespaceIgnoringXmlReader(inputStream)
			{
				DtdProcessing = DtdProcessing.Prohibit
			};
		}

		/// <summary>
		/// Matches a slash followed by a prefix and a colon, so "/a:root/a:item" becomes
		/// "/root/item" before compiling.
		/// </summary>
		private static readonly Regex _regexNamespaceRemover = new Regex(
				@"/\w+:", RegexOptions.Compiled);

		/// <summary>
		/// XPath context that supplies namespace prefixes and resolves $name variables from the
		/// command parameters. Unknown names evaluate to null, and no custom functions are
		/// resolved.
		/// </summary>
		private sealed class ParametricXsltContext : XsltContext
		{
			private readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();

			public ParametricXsltContext(NameTable nameTable)
				: base(nameTable)
			{
			}

			public void AddParameters(DbParameterCollection dbParameters)
			{
				foreach (DbParameter parameter in dbParameters)
				{
					// Keys are parameter names as given, so $id looks up a parameter named "id".
					// Two parameters with the same name make Dictionary.Add throw
					// ArgumentException.
					parameters.Add(parameter.ParameterName, parameter.Value);
				}
			}
			public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
			{
				return null;
			}

			public override IXsltContextVariable ResolveVariable(string prefix, string name)
			{
				return new XPathExtensionVariable(parameters.TryGetValue(name, out var val) ? val : null);
			}

			public override int CompareDocument(string baseUri, string nextbaseUri)
			{
				return 0;
			}

			public override bool PreserveWhitespace(XPathNavigator node)
			{
				return true;
			}

			public override bool Whitespace => true;
		}

		/// <summary>
		/// Collects the namespace nodes found on the first child of the document root, then returns
		/// the navigator to the root. Null is returned when the root has no child or no namespace
		/// node is found, and then no parameters are bound.
		/// </summary>
		private static ParametricXsltContext ConstructXmlNamespaceManager(XPathNavigator navigator)
		{
			ParametricXsltContext xmlNamespaceManager = null;

			if (navigator.HasChildren)
			{
				navigator.MoveToFirstChild();
				if (navigator.MoveToFirstNamespace())
				{
					do
					{
						if (xmlNamespaceManager == null)
							xmlNamespaceManager = new ParametricXsltContext(navigator.NameTable as NameTable ?? new NameTable());
						xmlNamespaceManager.AddNamespace(navigator.LocalName, navigator.Value);
					}
					while (navigator.MoveToNextNamespace());

					navigator.MoveToParent();
				}
				navigator.MoveToParent();
			}

			return xmlNamespaceManager;
		}

		/// <summary>
		/// Builds an DbDataReader object from the command text and the connection string.
		/// </summary>
		/// <param name="behavior">One of the CommandBehavior values.</param>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			if (CommandText.Length == 0)
			{
				throw XmlDataProviderException.CommandTextIsEmpty;
			}

			XmlReader xmlReader;
			
			Func<string, object> locateData = LocateDataSource ?? nullData;
			// Data primed by CanBeCached is used first. Otherwise the locate callback is asked
			// with the XML location, or with null for inline XML.
			if (data != null || (data = locateData(_xmlUri?.OriginalString)) != null)
			{
				if (data is XmlReader reader)
				{
					xmlReader = reader;
				}
				else if (data is XmlDocument document)
				{
					xmlReader = new XmlNodeReader(document);
				}
				else if (data is IXPathNavigable navigable)
				{
					var strReader = new StringReader(navigable.CreateNavigator().InnerXml);
					xmlReader = new NamespaceIgnoringXmlReader(strReader)
					{
					    DtdProcessing = DtdProcessing.Prohibit
					};
				}
				else if (data is Stream)
				{
					xmlReader = new NamespaceIgnoringXmlReader(
						new StreamReader(data as Stream)
						)
					{
					    DtdProcessing = DtdProcessing.Prohibit
					};
				}
				else if (data is string)
				{
					xmlReader = new NamespaceIgnoringXmlReader(new StringReader(data as string))
					{
					    DtdProcessing = DtdProcessing.Prohibit
					};
				}
				else
				{
					throw new NotSupportedException(
							string.Format(
									CultureInfo.InvariantCulture,
									"the objects of {0} type are not supported by XML Data Provider",
									data.GetType().Name));
				}
				// Cleared so that each execution asks the callback again.
				data = null;
			}
			else
			{
				if (_xmlUri == null && string.IsNullOrEmpty(_xmlData))
				{
					throw XmlDataProviderException.NoDataNoLocator;
				}

				xmlReader = GetXmlReader();
			}

			string xpath;
			XPathExpression expression;
			ParametricXsltContext namespaceManager;
			object evaluated;
			try
			{
				var xmlFor = new XPathDocument(xmlReader);
				var navigator = xmlFor.CreateNavigator();

				namespaceManager = ConstructXmlNamespaceManager(navigator);
				namespaceManager?.AddParameters(Parameters);

				xpath = _regexNamespaceRemover.Replace(CommandText, @"/");
				expression = navigator.Compile(xpath);
				expression.SetContext(namespaceManager);
				
				evaluated = navigator.Evaluate(expression);
			}
			catch (Exception e)
			{
				throw XmlDataProviderException.InvalidDataInConnectionString(e);
			}

			// Expressions that yield a number, string or boolean, such as count(/root/item), are
			// rejected because only a node set can form rows.
			var xpathNodeIterator = evaluated as XPathNodeIterator;
			if (xpathNodeIterator == null)
			{
				throw new XmlException("Specified rowset is invalid '" + xpath + "'");
			}

			// Fields are mapped only when the query selects at least one node; an empty result
			// passes null.
			var fields = xpathNodeIterator.Count > 0 ? XmlFieldMapper.GetFields(xpathNodeIterator, namespaceManager) : null;
			// The callback closes the source reader when the data reader finishes with it.
			return new XPathDataReader(xpathNodeIterator, namespaceManager, fields, () =>
			{
				xmlReader.Close();
			});
		}
		
		private Func<string, object> LocateDataSource
		{
			get
			{
				// A command with no connection or no callback gets null here, so
				// ExecuteDbDataReader falls back to nullData.
				Action<LocateDataSourceArgs> callback = ((XmlDbConnection) Connection)?.LocateDataSource;
				if (callback != null)
				{
					return (string name) =>
					{
						var args = new LocateDataSourceArgs(name, Parameters);
						callback(args);
						// If the callback never calls SetData, the result is null, and the command
						// uses its own data.
						if (!args.HasTheDataBeenSet)
							return null;
						return args.Data;
					};
				}

				return null;
			}
		}

		/// <inheritdoc />
		public bool CanBeCached
		{
			get
			{
				// Each call invokes the callback and keeps its result for the next execution;
				// caching is allowed only when the callback supplied nothing.
				if (LocateDataSource != null)
				{
					data = LocateDataSource(_xmlUri?.OriginalString);
				}

				return data == null;
			}
		}

		private string GetUriString(Uri uri) => uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
		
		// Internal classes

		private sealed class XPathExtensionVariable : IXsltContextVariable
		{
			private readonly object value;

			public XPathExtensionVariable(object value)
			{
				this.value = value;
			}

			public object Evaluate(XsltContext xsltContext)
			{
				return value;
			}

			public bool IsLocal => false;

			public bool IsParam => false;

			public XPathResultType VariableType
			{
				get
				{
					// Only int and string map to specific XPath types; other values, including
					// null and double, report Any.
					switch(value)
					{
						case int _:
							return XPathResultType.Number;
						case string _:
							return XPathResultType.String;
						default:
							return XPathResultType.Any;
					}
				}
			}
		}
	}
}
