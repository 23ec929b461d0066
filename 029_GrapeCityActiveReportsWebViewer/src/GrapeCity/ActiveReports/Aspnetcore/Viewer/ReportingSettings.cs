using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
	/// <summary>
	/// Configures reporting middleware.
	/// </summary>
	public class ReportingSettings
	{
		/// <summary>
		/// Runs once, before the first use of this type. It constructs a PageReport and discards
		/// it, so only the side effects of that construction matter.
		/// </summary>
		static ReportingSettings()
		{
			new PageReport();
		}

		private GrapeCity.ActiveReports.Web.Viewer.IReportsService? _reportsService;
		private Func<bool, string, IStreamBuffer>? _createStreamBuffer;
		private Func<GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs, object>? _locateDataSource;
		private Func<Web.Viewer.LocateDataSourceArgs, object?>? _locateDataSourceEx;

		/// <summary>
		/// Gets the default reporting options.
		/// </summary>
		/// <returns>The default options.</returns>
		public static ReportingSettings CreateDefault()
		{
			var options = new ReportingSettings();
			options.UseFileStore(new DirectoryInfo(Directory.GetCurrentDirectory()));
			options.StoreTemporaryFilesInMemory();
			options.UseCompression = true;
			return options;
		}

		/// <summary>
		/// A null path makes the provider look for the default config file names next to the
		/// application.
		/// </summary>
		private GrapeCity.ActiveReports.Configuration.IConfigurationProvider? _config = new GrapeCity.ActiveReports.Web.Viewer.Internal.FileConfigurationProvider(null);
		private IList<GrapeCity.ActiveReports.Configuration.DataProviderInfo> _dataProviders = new List<GrapeCity.ActiveReports.Configuration.DataProviderInfo>();

		/// <summary>
		/// Adds custom data providers; providers without an assembly qualified name are skipped.
		/// </summary>
		/// <param name="providers">The array of the custom data providers.</param>
		public void UseDataProviders(GrapeCity.ActiveReports.Configuration.DataProviderInfo[]? providers)
		{
			// A null array is ignored. Each call appends to the providers added earlier.
			if (providers != null)
			{
				foreach (var provider in providers)
				{
					if (provider.AssemblyQualifiedName != null)
					{
						_dataProviders.Add(provider);
					}
				}
			}
		}

		/// <summary>
		/// Sets up the report provider for the CodeBasedSectionReports.
		/// </summary>
		/// <param name="assembly">The assembly containing the SectionReport classes.</param>
		/// <param name="defaultNamespace">Namespace containing report classes.</param>
		public void UseCodeBasedSectionReports(Assembly assembly, string defaultNamespace)
		{
			_reportsService = new GrapeCity.ActiveReports.Web.Viewer.Internal.CodeBasedReportService(assembly, defaultNamespace);
		}

		/// <summary>
		/// Sets the root path for the Report Store provider.
		/// </summary>
		/// <param name="rootPath">The root folder of the report store.</param>
		public void UseFileStore(DirectoryInfo rootPath)
		{
			// The store reads _config and the data provider list through delegates each time it
			// needs them. A later UseConfig or UseDataProviders call therefore still reaches this
			// store. The same holds for the other Use...Store methods.
			_reportsService = new GrapeCity.ActiveReports.Web.Viewer.Internal.FileReportsService(
				rootPath,
				() => _config,
				GetDataProviders);
		}

		/// <summary>
		/// Sets up the report provider that reads templates from embedded resources of the specified assembly.
		/// </summary>
		/// <param name="prefix">The prefix to use, e.g. "MyCompany.Assembly.ReportingTemplates".</param>
		/// <param name="asm">Assembly that contains the templates.</param>
		public void UseEmbeddedTemplates(string prefix, Assembly asm)
		{
			var fileProvider = new GrapeCity.ActiveReports.Web.Viewer.Internal.AssemblyFileProvider(asm, prefix);
			var fn = new GrapeCity.ActiveReports.Web.Viewer.Internal.EmbeddedReportLoader(fileProvider);

			_reportsService = new GrapeCity.ActiveReports.Web.Viewer.Internal.ConfiguredReportsService(
				fn.GetReport,
				fn.GetReportDescriptor,
				info => fileProvider.GetFileData(info.Name),
				() => _config,
				null,
				null,
				null,
				GetDataProviders);
		}

		/// <summary>
		/// Sets up the report provider that gets reports from a custom method.
		/// </summary>
		/// <param name="getReportFn">A custom method that provides a specified report.</param>
		public void UseCustomStore(Func<string, object?> getReportFn)
		{
			// The three empty delegates return nothing. Reports come only from the custom
			// function.
			_reportsService = new GrapeCity.ActiveReports.Web.Viewer.Internal.ConfiguredReportsService(
				_ => null,
				_ => null,
				_ => null,
				() => _config,
				null,
				null,
				new RuntimeReportProvider(getReportFn),
				GetDataProviders);
		}

		/// <summary>
		/// Sets the configuration from the file.
		/// </summary>
		/// <param name="path">Path to config file on the disk.</param>
		public void UseConfig(string path)
		{
			_config = new GrapeCity.ActiveReports.Web.Viewer.Internal.FileConfigurationProvider(path);
		}

		/// <summary>
		/// Sets the configuration manually.
		/// </summary>
		/// <param name="provider">The configuration provider.</param>
		public void UseConfig(GrapeCity.ActiveReports.Configuration.IConfigurationProvider? provider)
		{
			_config = provider;
		}

		/// <summary>
		/// Stores temporary files of reporting service on disk.
		/// </summary>
		/// <param name="path">Path to the directory for temporary files.</param>
		public void StoreTemporaryFilesOnDisk(DirectoryInfo path) => SetStreamBuffer(id => new GrapeCity.ActiveReports.Web.Viewer.Internal.DirectoryStreamBuffer(path.CreateSubdirectory(id)));

		/// <summary>
		/// Stores temporary files of reporting service in memory.
		/// </summary>
		public void StoreTemporaryFilesInMemory() => SetStreamBuffer(_ => new GrapeCity.ActiveReports.Web.Viewer.Internal.MemoryStreamBuffer());

		/// <summary>
		/// Defines the font resolving mechanism.
		/// </summary>
		public IFontResolver? FontResolver { get; set; }

		/// <summary>
		/// Controls whether the temporary files of the reporting service are stored compressed.
		/// </summary>
		public bool UseCompression { get; set; }

		/// <summary>
		/// Defines the method that will be called by the <see cref="ActiveReports.Rendering.RenderingExtension"/> when the report provider cannot locate the data source.
		/// </summary>
		[Obsolete("Use SetLocateDataSource(Func<Web.Viewer.LocateDataSourceArgs, object>) instead.")]
		public Func<GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs, object>? LocateDataSource
		{
			get => _locateDataSource;
			set => _locateDataSource = value;
		}

		/// <summary>
		/// Defines the method that will be called by the <see cref="ActiveReports.Rendering.RenderingExtension"/> to get the collection of parameter values for the specified report.
		/// </summary>
		public Func<Web.Viewer.ReportParametersArgs, GrapeCity.ActiveReports.Web.Viewer.ParameterValue[]>? ReportParameterValuesNeeded { get; set; }

		/// <summary>
		/// Defines the method that will be called by the <see cref="ActiveReports.Rendering.RenderingExtension"/> when a hyperlink command is triggered to get the URL for navigation.
		/// </summary>
		public Func<string, string>? OnHyperlink { get; set; }

		/// <summary>
		/// Defines the method that will be called by the <see cref="ActiveReports.Rendering.RenderingExtension"/> to retrieve a data source with the specified name for the specified report.
		/// </summary>
		public void SetLocateDataSource(Func<Web.Viewer.LocateDataSourceArgs, object?> loadDataSource) => _locateDataSourceEx = loadDataSource;

		/// <summary>
		/// Defines the method that will be called by the source providers in the <see cref="ActiveReports.Rendering.RenderingExtension"/> to resolve the network credentials for external resources.
		/// </summary>
		public GrapeCity.ActiveReports.Rendering.ResolveCredentials? ResolveCredentials { get; set; }

		/// <summary>
		/// The URL prefix of the reporting service endpoints.
		/// </summary>
		public string Prefix { get; set; } = "/api/reporting";

		/// <summary>
		/// Gets the data providers from the config and the data provider list.
		/// </summary>
		/// <returns>The list of data providers.</returns>
		private IList<GrapeCity.ActiveReports.Configuration.DataProviderInfo> GetDataProviders()
		{
			// With no configuration provider, this returns the same list instance that
			// UseDataProviders appends to.
			if (_config == null)
			{
				return _dataProviders;
			}

			var config = new GrapeCity.ActiveReports.Configuration.ReportingConfiguration(_config);
			// The configuration is parsed again on every call. A missing configuration or a
			// missing DataProviders section leaves only the providers added in code.
			if (config is not { DataProviders: { } })
			{
				return _dataProviders;
			}

			// Providers added in code come first, then those from the configuration file.
			// Duplicates are not removed.
			return _dataProviders.Concat(config.DataProviders.Where(dt => dt.AssemblyQualifiedName != null)).ToList();
		}

		/// <summary>
		/// Sets the stream buffer using the specified function.
		/// </summary>
		/// <param name="buffer">Creates a buffer for the specified identifier.</param>
		private void SetStreamBuffer(Func<string, IStreamBuffer> buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException(nameof(buffer));
			}

			// The choice between compressed and plain storage is made per buffer. A compressed
			// buffer wraps the plain buffer for the same id.
			_createStreamBuffer = (compression, id) => compression ? new GrapeCity.ActiveReports.Web.Viewer.Internal.CompressedStreamBuffer(buffer(id)) : buffer(id);
		}
		/// <summary>
		/// Unlike the store, the rendering service is built here, once per call. It takes the
		/// fonts, callbacks, data providers and configuration as they are at this moment, so
		/// changing them afterwards does not affect the returned services.
		/// </summary>
		internal ReportingServices CreateConfiguration(bool isWebForms = false, Func<string, string?>? connectionStringReader = null) => new ReportingServices(
			_reportsService ?? throw new Exception("Reports service is not properly configured"),
				id => _createStreamBuffer!(UseCompression, id),
				CreateRenderingService(connectionStringReader),
				isWebForms);

		private GrapeCity.ActiveReports.Web.Viewer.Internal.RenderingService CreateRenderingService(Func<string, string?>? connectionStringReader = null)
		{
			var reportingConfiguration = new GrapeCity.ActiveReports.Configuration.ReportingConfiguration(_config);
			var dataProviders = GetDataProviders();
			GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory;
			if (FontResolver != null)
			{
				fontsFactory = new GrapeCity.ActiveReports.Web.Viewer.Internal.FontResolverAdapter(FontResolver);
			}
			else
			{
				fontsFactory = GrapeCity.ActiveReports.Web.Viewer.Internal.ConfigurationExtensions.GetFontsFactory(reportingConfiguration) ?? new GrapeCity.ActiveReports.Drawing.Core.FontsFactory(true, null, null, true);
				if (FontResolver == null)
				{
					// As a side effect, FontResolver is never null after this runs. A second
					// CreateConfiguration call therefore takes the first branch and wraps this
					// adapter.
					FontResolver = new GrapeCity.ActiveReports.Web.Viewer.Internal.FontResolverAdapter2(fontsFactory);
				}
			}
			var forPage = new GrapeCity.ActiveReports.Web.Viewer.Internal.ReportRenderOptions(_locateDataSource, _locateDataSourceEx, ReportParameterValuesNeeded, ResolveCredentials, dataProviders, OnHyperlink, fontsFactory, _config, connectionStringReader);
			var forSection = new GrapeCity.ActiveReports.Web.Viewer.Internal.RenderingOptions(ReportParameterValuesNeeded, OnHyperlink, fontsFactory, reportingConfiguration, dataProviders, null);
			return GrapeCity.ActiveReports.Web.Viewer.Internal.RenderingServiceFactory.GetRenderingService(forPage, forSection);
		}

		private sealed class RuntimeReportProvider : GrapeCity.ActiveReports.Web.Viewer.IReportsService
		{
			private readonly Func<string, object?> _getReportFn;

			public RuntimeReportProvider(Func<string, object?> getReportFn)
			{
				_getReportFn = getReportFn;
			}

			public object? GetReport(string reportId) => _getReportFn(reportId);

			public ResourceLocator? GetResourceLocator(string reportId)
			{
				// Each lookup calls the custom function again, so one report may be requested once
				// for itself and once more for its locator. Objects of any other type have no
				// locator.
				switch (GetReport(reportId))
				{
					case SectionReport sectionReport:
						return sectionReport.ResourceLocator;
					case PageReport pageReport:
						return pageReport.ResourceLocator;
					case GrapeCity.ActiveReports.PageReportModel.Report report:
						// A report model without a site yields null here.
						return (ResourceLocator?)((System.ComponentModel.Component)report).Site?.GetService(typeof(ResourceLocator));
					default:
						return null;
				}
			}
		}
	}

	/// <summary>
	/// Helper class that allows wrapping custom objects as responses from the middleware
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class Response
	{
		private readonly int _statusCode;

		private Response(int statusCode)
		{
			_statusCode = statusCode;
		}

		/// <summary>
		/// Creates a response with <c>200 Ok</c> status code.
		/// </summary>
		/// <param name="result">A valid json object.</param>
		public static Response Ok(object result)
		{
			return new JsonResponse(200, result);
		}

		/// <summary>
		/// Creates a response with <c>202 Accepted</c> status code.
		/// </summary>
		/// <param name="result">A valid json object.</param>
		public static Response Accepted(object result)
		{
			return new JsonResponse(202, result);
		}

		/// <summary>
		/// Creates a response the content of which should be written to the response stream.
		/// </summary>
		/// <param name="stream">Response data stream that should be written to the response stream.</param>
		/// <param name="mimeType">Mime type of the stream.</param>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="contentInline"><see langword="true"/> to add the 'inline' disposition, specify <see langword="false"/> to create a file attachment.</param>
		public static Response Write(Stream stream, string mimeType, string resourceName, bool contentInline)
		{
			return new WriteResponse(stream, mimeType, resourceName, contentInline);
		}

		/// <summary>
		/// Creates a response with <c>200 Ok</c> status code that would be written as a simple file with the specified mime type.
		/// </summary>
		/// <param name="data">Response data that should be written to the response stream.</param>
		/// <param name="mimeType">Mime type of the stream.</param>
		public static Response File(byte[] data, string mimeType)
		{
			return new RawDataResponse(data, mimeType);
		}

		/// <summary>
		/// Creates a response with <c>200 Ok</c> status code that would be written as a file with the specified mime type.
		/// </summary>
		/// <param name="stream">Response data stream that should be written to the response stream.</param>
		/// <param name="mimeType">Mime type of the stream.</param>
		public static Response FileStream(Stream stream, string mimeType)
		{
			return new FileStreamResponse(stream, mimeType);
		}

		/// <summary>
		/// Creates a response with <c>200 Ok</c> status code that would be written as a file with the specified mime type.
		/// </summary>
		/// <param name="deflatedStream">Gets a stream with the resource data deflate-compressed.</param>
		/// <param name="fallbackStream">Gets a stream with the resource data uncompressed.</param>
		/// <param name="mimeType">Mime type of the stream.</param>
		public static Response FileStream(Func<Stream> deflatedStream, Func<Stream> fallbackStream, string mimeType)
		{
			return new DeflatedFileStreamResponse(deflatedStream, fallbackStream, mimeType);
		}

		/// <summary>
		/// Creates a response containing error information.
		/// </summary>
		/// <param name="data">Information regarding error.</param>
		private static Response Error(object data)
		{
			return new JsonResponse(500, data);
		}

		/// <summary>
		/// Creates a response containing error information.
		/// </summary>
		/// <param name="ex">The exception to report.</param>
		public static Response Error(Exception ex)
		{
			return Error(ex.GetErrorInfo());
		}

		/// <summary>
		/// Sets the status code on the response object and sends the response body.
		/// </summary>
		/// <param name="response">Response to write to.</param>
		/// <param name="acceptDeflate"><see langword="true"/> to send deflate-compressed data with a 'Content-Encoding=deflate' header when available.</param>
		public async Task WriteTo(IHttpResponse response, bool acceptDeflate = false)
		{
			response.StatusCode = _statusCode;
			// NotFound and Success match no case below, so only their status code is sent, with an
			// empty body. The status must be set before any body bytes are written.
			switch (this)
			{
				case JsonResponse jsonResponse:
					response.ContentType = "application/json";
					await response.WriteAsync(System.Text.Json.JsonSerializer.Serialize(jsonResponse.Result, GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters.JsonOptions.JsonSerializerOptions));
					break;
				case DeflatedFileStreamResponse deflatedFileStreamResponse:
					response.ContentType = deflatedFileStreamResponse.MimeType;
					Stream? stream = null;
					if (acceptDeflate)
					{
						stream = deflatedFileStreamResponse.GetDeflatedStream();
					}
					// The deflate header is set only when a compressed stream was actually
					// obtained. If the compressed getter returns null, the uncompressed stream is
					// sent without it.
					if (stream != null)
					{
						response.Headers["Content-Encoding"] = "deflate";
					}
					else
					{
						stream = deflatedFileStreamResponse.GetStream();
					}
					if (stream == null)
					{
						// When both getters return null, the status is overwritten with 404 and no
						// body is written.
						await NotFound.WriteTo(response);
					}
					else
					{
						using (stream)
						{
							await stream.CopyToAsync(response.Body);
						}
					}
					break;
				case RawDataResponse dataResponse:
					response.ContentType = dataResponse.MimeType;
					await response.Body.WriteAsync(dataResponse.Data, 0, dataResponse.Data.Length);
					break;
				case FileStreamResponse streamResponse:
					response.ContentType = streamResponse.MimeType;
					await streamResponse.Stream.CopyToAsync(response.Body);
					streamResponse.Stream.Dispose();
					break;
				case WriteResponse writeResponse:
					var dispositionType = writeResponse.ContentInline ? "inline" : "attachment";

					var contentDispositionHeader = GrapeCity.ActiveReports.Web.Viewer.Internal.HttpHeaders.CreateContentDispositionHeader(writeResponse.ResourceName, dispositionType);

					response.Headers.Add("Content-Disposition", new[] { contentDispositionHeader });
					response.ContentType = writeResponse.MimeType;
					// Unlike the file stream cases, this stream is not disposed here. Whoever
					// created it stays responsible for it.
					await writeResponse.Stream.CopyToAsync(response.Body);
					break;
			}
		}

		/// <summary>
		/// Writes the response to the writer in json.
		/// </summary>
		/// <param name="writer">The middleware response writer.</param>
		public void WriteTo(TextWriter writer)
		{
			// Only JSON responses produce output. Any other kind writes nothing, and the status
			// code is not written.
			if (this is JsonResponse j)
			{
				writer.Write(System.Text.Json.JsonSerializer.Serialize(j.Result, GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters.JsonOptions.JsonSerializerOptions));
			}
		}

		/// <summary>
		/// Gets the <c>404 Not found</c> response.
		/// </summary>
		public static readonly Response NotFound = new Response(404);

		/// <summary>
		/// Gets the <c>200 Ok</c> response with no content.
		/// </summary>
		public static readonly Response Success = new Response(200);

		private class RawDataResponse : Response
		{
			public byte[] Data { get; }
			public string MimeType { get; }

			public RawDataResponse(byte[] data, string mimeType) : base(200)
			{
				Data = data;
				MimeType = mimeType;
			}
		}

		private class FileStreamResponse : Response
		{
			public Stream Stream { get; }
			public string MimeType { get; }

			public FileStreamResponse(Stream stream, string mimeType) : base(200)
			{
				Stream = stream;
				MimeType = mimeType;
			}
		}

		private class DeflatedFileStreamResponse : Response
		{
			private readonly Func<Stream?> _deflatedStream;
			private readonly Func<Stream?> _fallbackStream;

			public Stream? GetStream() => _fallbackStream();

			public Stream? GetDeflatedStream() => _deflatedStream();

			public string MimeType { get; }

			public DeflatedFileStreamResponse(Func<Stream?> deflatedStream, Func<Stream?> fallbackStream, string mimeType) : base(200)
			{
				_deflatedStream = deflatedStream;
				_fallbackStream = fallbackStream;
				MimeType = mimeType;
			}
		}

		private class JsonResponse : Response
		{
			/// <summary>
			/// Gets the json response content
			/// </summary>
			public readonly object Result;

			public JsonResponse(int statusCode, object result) : base(statusCode)
			{
				Result = result;
			}
		}

		private class WriteResponse : Response
		{
			public Stream Stream { get; }

			public string MimeType { get; }

			public string ResourceName { get; }

			public bool ContentInline { get; }

			public WriteResponse(Stream stream, string mimeType, string resourceName, bool contentInline) : base(200)
			{
				Stream = stream;
				ContentInline = contentInline;
				MimeType = mimeType;
				ResourceName = resourceName;
			}
		}
	}
}
