/*
 * Writes a DataSource as an RptDataSource XML document and reads one back from a file path, a
 * stream or a resource locator. Saving writes the name, the connection properties and the
 * transaction flag through one XmlTextWriter, and writes optional elements only when they differ
 * from their defaults. Loading resolves a reference through the locator, parses the resulting
 * stream with DTD processing prohibited, and maps the elements onto a new DataSource. Load
 * failures surface as SharedDataSourceLoadException, which keeps its error code and context in the
 * exception's Data dictionary.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Functionality related access to data sources.
	/// </summary>
	public static class DataSourceTools
	{
		#region Saving

		/// <summary>
		/// Get stream with xml that describes <see cref="DataSource"/> object.
		/// </summary>
		/// <param name="sharedDataSource"><see cref="DataSource"/> object to be saved to stream.</param>
		/// <returns>Stream with xml that describes <see cref="DataSource"/> object.</returns>
		public static Stream ToStream(this DataSource sharedDataSource)
		{
			// The caller owns the returned stream, and it is already rewound to position 0 by the
			// stream overload.
			var stream = new MemoryStream();
			SaveSharedDataSource(stream, sharedDataSource);
			return stream;
		}

		/// <summary>
		/// Saves object reference to data source to file.
		/// </summary>
		/// <param name="file">Output file.</param>
		/// <param name="sharedDataSource">Reference to <see cref="DataSource"/> object.</param>
		public static void SaveSharedDataSource(FileInfo file, DataSource sharedDataSource)
		{
			// Disposing the writer flushes and closes the file.
			using (var writer = new XmlTextWriter(file.FullName, Encoding.UTF8))
				WriteDataSourceElements(writer, sharedDataSource);
		}

		/// <summary>
		/// Saves <see cref="DataSource"/> object to stream.
		/// </summary>
		/// <param name="stream">Output stream.</param>
		/// <param name="sharedDataSource">Reference to <see cref="DataSource"/> object.</param>
		public static void SaveSharedDataSource(Stream stream, DataSource sharedDataSource)
		{
			// The writer is not disposed, so the caller's stream stays open. The Flush at the end
			// of the write pushes the bytes into the stream before Seek rewinds it, which needs a
			// seekable stream.
			WriteDataSourceElements(new XmlTextWriter(stream, Encoding.UTF8), sharedDataSource);
			stream.Seek(0, SeekOrigin.Begin);
		}

		private static void WriteDataSourceElements(XmlTextWriter writer, DataSource sharedDataSource)
		{
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;

			// The declaration is written as a processing instruction, and it names UTF-8 to match
			// the writer's encoding.
			writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");

			writer.WriteStartElement("RptDataSource");
			writer.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			writer.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

			writer.WriteElementString("Name", sharedDataSource.Name);

			var connectionProperties = sharedDataSource.ConnectionProperties;
			writer.WriteStartElement("ConnectionProperties");
			writer.WriteElementString("ConnectString", connectionProperties.ConnectString);
			// When ConnectStringType is Default it is left out, and on loading the property keeps
			// the value a new ConnectionProperties starts with.
			if (connectionProperties.ConnectStringType != ConnectStringType.Default)
				writer.WriteElementString("ConnectStringType", connectionProperties.ConnectStringType.ToString());

			// An empty provider is saved as "SQL". The loader reads Extension first and falls back
			// to DataProvider.
			writer.WriteElementString("Extension", connectionProperties.DataProvider.Length > 0 ? connectionProperties.DataProvider : "SQL");
			// IntegratedSecurity is written only when true, as "true", which XmlConvert.ToBoolean
			// reads back.
			if (connectionProperties.IntegratedSecurity)
				writer.WriteElementString("IntegratedSecurity", XmlConvert.ToString(connectionProperties.IntegratedSecurity));
			if (connectionProperties.Prompt.Length > 0)
				writer.WriteElementString("Prompt", connectionProperties.Prompt);
			// This closes ConnectionProperties, so Transaction becomes a direct child of the root.
			writer.WriteEndElement();
			if (sharedDataSource.Transaction)
				writer.WriteElementString("Transaction", XmlConvert.ToString(sharedDataSource.Transaction));

            writer.WriteEndElement();

			writer.Flush();
		}

		#endregion

		#region Loading

		/// <summary>
		/// Loads <see cref="DataSource"/> object from shared datasource located in a file.
		/// </summary>
		/// <param name="filePath">File path with shared datasource, like Data\SampleData.rds</param>
		/// <returns>Reference to <see cref="DataSource"/> object.</returns>
		public static DataSource LoadSharedDataSource(string filePath)
		{
			// Checking first turns a missing file into FileNotFoundException instead of a null
			// result.
			if (!File.Exists(filePath))
				throw new FileNotFoundException(filePath);
			var sharedDataSourceName = Path.GetFileName(filePath);
			// The locator is built on the file's absolute URI and asked for the bare file name,
			// which then goes through the extension probing in LoadSharedDataSourceXml.
			return LoadSharedDataSource(new DefaultResourceLocator(new Uri(Path.GetFullPath(filePath))), sharedDataSourceName);
		}

		/// <summary>
		/// Loads <see cref="DataSource"/> object from shared datasource stream.
		/// </summary>
		/// <param name="sharedDataSource">Stream with xml of shared datasource</param>
		/// <returns>Reference to <see cref="DataSource"/> object.</returns>
		public static DataSource LoadSharedDataSource(Stream sharedDataSource)
		{
			// A null stream gives a null DataSource, which is how an unresolved locator reference
			// ends up as null.
			if (sharedDataSource == null) return null;

			var sharedDataSourceXml = new XmlDocument();
			try
			{
				// DTDs are rejected and no resolver is set, so no external content is fetched.
				// CloseInput false leaves disposal of the stream to the caller.
				var settings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null,
					CloseInput = false
				};
				using (var reader = XmlReader.Create(sharedDataSource, settings))
				{
					sharedDataSourceXml.Load(reader);
				}
			}
			catch (XmlException e)
			{
				// The reference is empty because a bare stream has no name. Only XmlException is
				// wrapped here.
				throw SharedDataSourceLoadException.CannotBeLoaded(string.Empty, e);
			}
			return LoadSharedDataSource(sharedDataSourceXml);
		}

		/// <summary>
		/// Loads <see cref="DataSource"/> object with <see cref="ResourceLocator"/>.
		/// </summary>
		/// <param name="resourceLocator">The resource locator.</param>
		/// <param name="dataSourceReference">The shared data source reference.</param>
		/// <returns>The shared data source.</returns>
		public static DataSource LoadSharedDataSource(ResourceLocator resourceLocator, string dataSourceReference)
		{
			// A using block on a null stream is legal, and a null stream yields a null DataSource.
			using (var stream = LoadSharedDataSourceXml(resourceLocator, dataSourceReference))
				return LoadSharedDataSource(stream);
		}

		/// <summary>
		/// Name, provider and ConnectString are required and throw MissingElement when absent,
		/// while the other elements are optional.
		/// </summary>
		private static DataSource LoadSharedDataSource(XmlDocument dataSourceXml)
		{
			if (dataSourceXml != null)
				return new DataSource
				{
					Name = GetName(dataSourceXml),
					ConnectionProperties = GetConnectionProperties(dataSourceXml),
					Transaction = GetTransaction(dataSourceXml),
				};

			return null;
		}

		private static string GetName(XmlDocument sharedDataSourceXml)
		{
			// The path starts from the document node, so the root element must be RptDataSource.
			var node = sharedDataSourceXml.SelectSingleNode("RptDataSource/Name");
			if (node == null)
				throw SharedDataSourceLoadException.MissingElement("Name");
			return node.InnerText;
		}

		private static bool GetTransaction(XmlDocument sharedDataSourceXml)
		{
			var node = sharedDataSourceXml.SelectSingleNode("RptDataSource/Transaction");
			if (node == null)
				return false; // defaults
			// bool.Parse accepts "true" and "false" in any case. Other text such as "1" throws
			// FormatException, which is not wrapped.
			return bool.Parse(node.InnerText);
		}

		private static ConnectionProperties GetConnectionProperties(XmlDocument sharedDataSourceXml)
		{
			var connectionProperties = new ConnectionProperties();
			// Extension wins when both elements exist. When neither exists, the error names
			// ConnectionProperties/DataProvider.
			var node = 
				sharedDataSourceXml.SelectSingleNode("RptDataSource/ConnectionProperties/Extension") ??
				sharedDataSourceXml.SelectSingleNode("RptDataSource/ConnectionProperties/DataProvider");
			if (node == null)
				throw SharedDataSourceLoadException.MissingElement("ConnectionProperties/DataProvider");
			connectionProperties.DataProvider = node.InnerText;

			node = sharedDataSourceXml.SelectSingleNode("RptDataSource/ConnectionProperties/ConnectString");
			if (node == null)
				throw SharedDataSourceLoadException.MissingElement("ConnectionProperties/ConnectString");
			connectionProperties.ConnectString = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(node.InnerText);

			node = sharedDataSourceXml.SelectSingleNode("RptDataSource/ConnectionProperties/ConnectStringType");
			if (node != null)
				connectionProperties.ConnectStringType = Enum.TryParse<ConnectStringType>(node.InnerText, true, out var connectStringType)
					? connectStringType
					: ConnectStringType.Default;

			node = sharedDataSourceXml.SelectSingleNode("RptDataSource/ConnectionProperties/IntegratedSecurity");
			if (node != null)
				connectionProperties.IntegratedSecurity = XmlConvert.ToBoolean(node.InnerText);

			node = sharedDataSourceXml.SelectSingleNode("RptDataSource/ConnectionProperties/Prompt");
			if (node != null)
				connectionProperties.Prompt = node.InnerText;

			return connectionProperties;
		}

		private static Stream LoadSharedDataSourceXml(ResourceLocator resourceLocator, string dataSourceReference)
		{
			if (resourceLocator == null)
				throw new ArgumentNullException(nameof(resourceLocator));

			Resource resource;
			try
			{
				string href = dataSourceReference;
				do
				{
					resource = resourceLocator.GetResource(new ResourceInfo(href, ResourceType.DataSource));
					if (resource.Value != null || href.StartsWith(@"server://"))
						break;

					if ((string.Compare(Path.GetExtension(href), ".rds", true, System.Globalization.CultureInfo.InvariantCulture) != 0) &&
						(string.Compare(Path.GetExtension(href), ".rdsx", true, System.Globalization.CultureInfo.InvariantCulture) != 0))
						resource = resourceLocator.GetResource(new ResourceInfo(href + ".rds", ResourceType.DataSource));
					if (resource.Value != null || (string.Compare(Path.GetExtension(href), ".rdsx", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
						break;

					resource = resourceLocator.GetResource(new ResourceInfo(href + ".rdsx", ResourceType.DataSource));
				}
				while (false);
			}
			catch (Exception e)
			{
				// Any exception from the locator, including from GetResource, is wrapped together
				// with the original reference.
				throw SharedDataSourceLoadException.CannotBeLoaded(dataSourceReference, e);
			}

			// A resource without a value gives null, which callers turn into a null DataSource.
			if (resource.Value == null)
				return null;
			return resource.Value;
		}
		#endregion Loading
	}

	/// <summary>
	/// Exception that can happen on loading shared datasource.
	/// </summary>
	[Serializable]
	public class SharedDataSourceLoadException : Exception
	{
		/// <summary>
		/// Errors that may occur on loading of shared datasource.
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// Missing element in shared datasource.
			/// </summary>
			MissingElement,
			/// <summary>
			/// Shared datasource cannot be loaded.
			/// </summary>
			CanNotBeLoaded,

		}

		/// <summary>
		/// Gets error code of exception
		/// </summary>
		public ErrorCodes ErrorCode
		{
			get
			{
				// Parses back the code name that the private constructors store in Data.
				return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());
			}
		}

		internal static SharedDataSourceLoadException MissingElement(string name)
		{
			// The missing element's name is added to Data next to the ErrorCode entry that the
			// constructor sets.
			return new SharedDataSourceLoadException(ErrorCodes.MissingElement)
			{
				Data = { ["ElementName"] = name }
			};
		}

		internal static SharedDataSourceLoadException CannotBeLoaded(
			string dataSourceReference,
			Exception eLoadResourceWithResourceLocator)
		{
			// Keeps the underlying failure as InnerException and records the reference, which is
			// empty for stream loads.
			return new SharedDataSourceLoadException(ErrorCodes.CanNotBeLoaded, eLoadResourceWithResourceLocator)
			{
				Data = { ["SharedDataSource"] = dataSourceReference }
			};
		}

		/// <summary>
		/// Each defined code has its own message; the default branch covers any other value.
		/// </summary>
		private static string GetMessage(ErrorCodes code)
		{
			switch (code)
			{
				case ErrorCodes.MissingElement:
					return "Missing required XML element.";

				case ErrorCodes.CanNotBeLoaded:
					return "Shared data source cannot be loaded.";

				default:
					return "Error on loading data source.";
			}
		}

		/// <summary>
		/// Hidden from editors; it sets no message and no ErrorCode entry.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SharedDataSourceLoadException()
		{

		}

		private SharedDataSourceLoadException(ErrorCodes code) : base(GetMessage(code))
		{
			// The code is kept in Data as its name, and ErrorCode parses that name back.
			Data["ErrorCode"] = code.ToString();
		}

		private SharedDataSourceLoadException(ErrorCodes code, Exception inner) : base(GetMessage(code), inner)
		{
			Data["ErrorCode"] = code.ToString();
		}

		/// <summary>
		/// The base constructor restores the message, the inner exception and Data, including the
		/// ErrorCode entry.
		/// </summary>
		protected SharedDataSourceLoadException(SerializationInfo info, StreamingContext context):base(info, context)
		{
			
		}
	}
}
