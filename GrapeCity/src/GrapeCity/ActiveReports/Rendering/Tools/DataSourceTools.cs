namespace GrapeCity.ActiveReports.Rendering.Tools
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Text;
	using System.Globalization;

	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;

	/// <summary>
	/// Provides methods for loading and saving data sources in the Page Report Language.
	/// </summary>
	public static class DataSourceTools
	{
		#region ToStream

		/// <summary>
		/// Saves data source into new stream and returns it.
		/// </summary>
		/// <param name="sharedDataSource">Target shared data source.</param>
		/// <returns>Strem with completely written shared data source content.</returns>
		public static Stream ToStream(this DataSource sharedDataSource)
		{
			var stream = new MemoryStream();
			SaveSharedDataSource(stream, sharedDataSource);
			return stream;
		}

		#endregion

		#region SharedDataSource Save

		/// <summary>
		/// Saves data source to shared data source file.
		/// </summary>
		/// <param name="file">The destination file to which shared dataset will be written.</param>
		/// <param name="sharedDataSource">Target shared data source.</param>
		public static void SaveSharedDataSource(FileInfo file, DataSource sharedDataSource)
		{
			// The using statement disposes the writer, which closes the file.
			using (var xw = new XmlTextWriter(file.FullName, Encoding.UTF8))
				WriteDataSourceElements(xw, sharedDataSource);
		}

		public static void SaveSharedDataSource(Stream stream, DataSource sharedDataSource)
		{
			// The writer is not disposed here, because that would close the caller's stream. The
			// Flush inside WriteDataSourceElements is what pushes the content out.
			var xw = new XmlTextWriter(stream, Encoding.UTF8);
			WriteDataSourceElements(xw, sharedDataSource);

			// The stream is rewound so that callers such as ToStream can read it from the start.
			stream.Seek(0, SeekOrigin.Begin);
		}

		/// <summary>
		/// Writes passed datasource to file in shared data source format.
		/// </summary>
		/// <param name="xw">Text writer.</param>
		/// <param name="sharedDataSource">Shared data source.</param>
		private static void WriteDataSourceElements(XmlTextWriter xw, DataSource sharedDataSource)
		{
			xw.Formatting = Formatting.Indented;
			xw.Indentation = 4;

			// <?xml version="1.0" encoding="utf-8"?>
			xw.WriteProcessingInstruction("xml", @"version=""1.0"" encoding=""UTF-8""");

			// <RptDataSource>
			xw.WriteStartElement("RptDataSource");
			// <RptDataSource xmlns:xsd="http://www.w3.org/2001/XMLSchema">
			xw.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			// <RptDataSource xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
			xw.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

			// <Name>name</Name>
			xw.WriteElementString("Name", sharedDataSource.Name);

			// <ConnectionProperties>
			var props = sharedDataSource.ConnectionProperties;
			xw.WriteStartElement("ConnectionProperties");
			xw.WriteElementString("ConnectString", (string)props.ConnectString);
			// The default ConnectStringType and a false IntegratedSecurity are omitted. Loading
			// treats a missing element as exactly those values, so they round-trip.
			if (props.ConnectStringType != default(ConnectStringType))
				xw.WriteElementString("ConnectStringType", props.ConnectStringType.ToString());
			// An empty DataProvider is saved as "SQL", so loading never sees an empty Extension
			// from this writer.
			xw.WriteElementString("Extension", props.DataProvider.Length > 0 ? props.DataProvider : "SQL");
			if (props.IntegratedSecurity)
				xw.WriteElementString("IntegratedSecurity", XmlConvert.ToString(props.IntegratedSecurity));
			if (props.Prompt.Length > 0)
				xw.WriteElementString("Prompt", props.Prompt);
			xw.WriteEndElement();			// </ConnectionProperties>

			// <Transaction>true</Transaction>
			if (sharedDataSource.Transaction)
				xw.WriteElementString("Transaction", XmlConvert.ToString(sharedDataSource.Transaction));

			// </RptDataSource>
			xw.WriteEndElement();

			xw.Flush();
		}

		#endregion

		#region SharedDataSource Load

		/// <summary>
		/// Loads an shared data source from the given file.
		/// </summary>
		/// <param name="filePath">Shared dataSource file path.</param>
		/// <returns>Instance of the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> class.</returns>
		public static DataSource LoadSharedDataSource(string filePath)
		{
			if (!File.Exists(filePath))
				throw new FileNotFoundException(filePath);

			var fileName = Path.GetFileName(filePath);
			return LoadSharedDataSource(new DefaultResourceLocator(new Uri(Path.GetFullPath(filePath))), fileName);
		}

		/// <summary>
		/// Loads an shared datasource from the given stream.
		/// </summary>
		/// <param name="sharedDataSource">The stream to load the <see cref="DataSource"/> object from. (null returns null)
		/// </param>
		/// <returns>Instance of the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> class.
		/// </returns>
		public static DataSource LoadSharedDataSource(Stream sharedDataSource)
		{
			if (sharedDataSource == null)
				return null;

			// Setting XmlResolver to null stops the document from fetching external entities or
			// DTDs while it loads.
			var doc = new XmlDocument { XmlResolver = null };
			try
			{
				doc.Load(new StreamReader(sharedDataSource));
			}
			catch (XmlException ex)
			{
				throw SharedDataSourceLoadException.CannotBeLoaded(string.Empty, ex);
			}

			return LoadSharedDataSource(doc);
		}

		/// <summary>
		/// Loads shared datasource with the given reference.
		/// </summary>
		/// <param name="resourceLocator">Resource provider from which shared data set should be loaded.</param>
		/// <param name="dataSourceReference">SharedDataSource path.</param>
		/// <returns>Instance of the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> class.</returns>
		public static DataSource LoadSharedDataSource(ResourceLocator resourceLocator, string dataSourceReference)
		{
			using (var doc = LoadSharedDataSourceXml(resourceLocator, dataSourceReference))
			{
				return LoadSharedDataSource(doc);
			}
		}

		/// <summary>
		/// Loads shared data source by XmlDocument.
		/// </summary>
		/// <param name="doc">Xml document of the shared data source.</param>
		/// <returns>Instance of the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> class.</returns>
		private static DataSource LoadSharedDataSource(XmlDocument doc)
		{
			if (doc == null)
				return null;

			var sharedDataSource = new DataSource
			{
				Name = GetName(doc),
				ConnectionProperties = GetConnectionProperties(doc),
				Transaction = GetTransaction(doc)
			};

			return sharedDataSource;
		}

		private static string GetName(XmlDocument doc)
		{
			var xnName = doc.SelectSingleNode("RptDataSource/Name");
			if (xnName == null)
				throw SharedDataSourceLoadException.MissingElement("Name");
			var name = xnName.InnerText;
			return name;
		}

		private static bool GetTransaction(XmlDocument doc)
		{
			var xnTransaction = doc.SelectSingleNode("RptDataSource/Transaction");
			// A missing Transaction element means false. Text that bool.Parse rejects throws
			// FormatException, not the load exception.
			return xnTransaction != null && bool.Parse(xnTransaction.InnerText);
		}

		private static ConnectionProperties GetConnectionProperties(XmlDocument doc)
		{
			var connectionProperties = new ConnectionProperties();
			// The Extension element is preferred, and the older DataProvider element is accepted
			// as a fallback.
			var xn = doc.SelectSingleNode("RptDataSource/ConnectionProperties/Extension") ?? doc.SelectSingleNode("RptDataSource/ConnectionProperties/DataProvider");
			if (xn == null)
				throw SharedDataSourceLoadException.MissingElement("ConnectionProperties/DataProvider");
			connectionProperties.DataProvider = xn.InnerText;

			xn = doc.SelectSingleNode("RptDataSource/ConnectionProperties/ConnectString");
			if (xn == null)
				throw SharedDataSourceLoadException.MissingElement("ConnectionProperties/ConnectString");
			connectionProperties.ConnectString = ExpressionInfo.Parse(xn.InnerText);

			xn = doc.SelectSingleNode("RptDataSource/ConnectionProperties/ConnectStringType");
			if (xn != null)
			{
				ConnectStringType connectStringType;
				// An unrecognised ConnectStringType value falls back to the default, where an
				// error could have been thrown.
				connectionProperties.ConnectStringType = Enum.TryParse(xn.InnerText, true, out connectStringType)
					? connectStringType
					: default(ConnectStringType);
			}

			xn = doc.SelectSingleNode("RptDataSource/ConnectionProperties/IntegratedSecurity");
			if (xn != null)
				connectionProperties.IntegratedSecurity = XmlConvert.ToBoolean(xn.InnerText);

			xn = doc.SelectSingleNode("RptDataSource/ConnectionProperties/Prompt");
			if (xn != null)
				connectionProperties.Prompt = xn.InnerText;
			return connectionProperties;
		}

		/// <summary>
		/// Loads the content of a shared data source as a stream.
		/// </summary>
		/// <param name="resourceLocator">Resource provider.</param>
		/// <param name="uri">ShareDataSource path.</param>
		/// <returns>Stream with the shared data source content; null if it was not found.</returns>
		private static Stream LoadSharedDataSourceXml(ResourceLocator resourceLocator, string uri)
		{
			if (resourceLocator == null)
				throw new ArgumentNullException("resourceLocator");

			Resource resource;
			try
			{
				// check for default .rds file extension if none is provided

				string tempUri = uri;

				// The loop runs once, and the breaks are used as early exits. The order is: the
				// exact name, then name + ".rds", then name + ".rdsx". Server paths get no suffix
				// attempts.
				while (true)
				{
					resource = resourceLocator.GetResource(new ResourceInfo(tempUri, ResourceType.SharedDataSource));

					if (resource.Value != null || tempUri.StartsWith("server://"))
						break;
					// The ".rds" attempt is skipped when the name already ends in ".rds" or
					// ".rdsx", in any case.
					if (String.Compare(Path.GetExtension(tempUri), ".rds", true, CultureInfo.InvariantCulture) != 0 &&
						String.Compare(Path.GetExtension(tempUri), ".rdsx", true, CultureInfo.InvariantCulture) != 0)
					{
						// try .rds
						resource = resourceLocator.GetResource(new ResourceInfo(tempUri + ".rds", ResourceType.SharedDataSource));
					}

					if (resource.Value != null || String.Compare(Path.GetExtension(tempUri), ".rdsx", true, CultureInfo.InvariantCulture) == 0)
						break;
					
					//try .rdsx
					resource = resourceLocator.GetResource(new ResourceInfo(tempUri + ".rdsx", ResourceType.SharedDataSource));
					break;
				}
			}
			catch (Exception ex)
			{
				// Any locator failure is wrapped together with the requested uri.
				throw SharedDataSourceLoadException.CannotBeLoaded(uri, ex);
			}

			// A null return means not found. LoadSharedDataSource(XmlDocument) then returns null.
			if (resource.Value == null)
				return null;

			return resource.Value;
		}

		#endregion
	}
}
