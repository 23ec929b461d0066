/*
 * Turns report definitions into an in-memory rendered document and exports that document to one of
 * many file formats. RenderDocument picks the resource locator, fonts and configuration, applies
 * and checks parameter values, fetches data and returns a RenderContext2 that holds the report
 * store, data parameters and snapshot. Export takes that same object back, builds a report from it
 * and the export settings, and dispatches on the export type to a format-specific renderer that
 * writes into the caller's stream, returning the MIME type and file extension. GetReportInfo and
 * the ParameterValues overloads answer metadata and parameter queries. The ReportHooks passed to
 * the constructor supply fallback fonts, configuration, data-source lookup, credentials and
 * parameter values to all of these.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Export.Word;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Export.Html.Page;
using GrapeCity.ActiveReports.Export.Image.Page;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Export.Word.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using GrapeCity.Documents.Text;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Font = GrapeCity.Documents.Text.Font;
using FontInfo = GrapeCity.ActiveReports.Drawing.FontInfo;
using IFontNameResolver = GrapeCity.ActiveReports.Drawing.IFontNameResolver;
using IReport = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport;
using ReportParameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
using CoreParameterValue = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue;
using ExportSettings = GrapeCity.ActiveReports.Web.Viewer.Services.ExportSettings;
using RenderSettings = GrapeCity.ActiveReports.Aspnetcore.Viewer.Services.RenderSettings;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	using StreamWrapper = GrapeCity.ActiveReports.Viewer.Win.Internal.Export.SingleStreamStreamProvider;

	using FontResolverAdapter = GrapeCity.ActiveReports.Internal.FontResolverAdapter;
	using ReportType = GrapeCity.ActiveReports.Web.Viewer.Services.ReportType;
	using ViewerType = GrapeCity.ActiveReports.Web.Viewer.Services.ViewerType;
	using CsvExportSettings = GrapeCity.ActiveReports.Export.Text.Page.CsvExportSettings;
	using JsonExportSettings = GrapeCity.ActiveReports.Export.Text.Page.JsonExportSettings;
	using XmlExportSettings = GrapeCity.ActiveReports.Export.Text.Page.XmlExportSettings;
	/// <summary>
	/// Document exporting support.
	/// </summary>
	internal class ReportService
	{
		/// <summary>
		/// Hooks and defaults consulted whenever the report object itself does not supply fonts,
		/// configuration, data-source lookup, credentials or parameter values.
		/// </summary>
		private readonly ReportHooks _config;

		/// <summary>
		/// Class constructor
		/// </summary>
		public ReportService(ReportHooks config)
		{
			_config = config;
		}

		/// <summary>
		/// Runs once before the type is first used, so chart report items are registered before any
		/// instance renders or exports a report.
		/// </summary>
		static ReportService()
		{
			ChartReportItemRegistrar.Register();
		}

		/// <summary>
		/// The document must be the RenderContext2 returned by RenderDocument, or the cast below
		/// throws. The export type is matched case-insensitively, so "pdf" selects the PDF branch.
		/// </summary>
		public ExportFormatInfo Export(
			object document,
			Stream originalStream,
			ExportSettings exportSettings,
			CancellationToken cancel
		)
		{
			var resultDoc = (RenderContext2)document;
			// A rendering context without its own fonts uses the shared FontsFactory.Instance.
			var fonts = resultDoc.Fonts ?? FontsFactory.Instance;
			var lineBreaking = resultDoc.LineBreaking;
			// This report serves every branch except TEXTPRINT, which builds its own report from a
			// prepared definition.
			var report = ReportBuilderExtensions.BuildReport(resultDoc, exportSettings, fonts);
			var exportType = exportSettings.ExportType.ToUpperInvariant();
			switch (exportType.ToUpperInvariant())
			{
				// Word export
				case "DOC":
					// Copying the collection means adding LineBreaking does not change the
					// caller's settings; a null collection becomes an empty one.
					var settings = new NameValueCollection(exportSettings.Settings ?? new NameValueCollection());
					settings["LineBreaking"] = lineBreaking.ToString();
					// The caller's stream is wrapped as a single-stream provider, so the Word
					// renderer writes all output into it.
					new WordRenderingExtension().Render(report, new StreamWrapper(originalStream), settings,
						cancel);
					return new ExportFormatInfo("application/word", ".doc");
				// HTML export
				case "MHT":
					var setts = new NameValueCollection(exportSettings.Settings ?? new NameValueCollection());
					setts["LineBreaking"] = lineBreaking.ToString();
					new HtmlRenderingExtension().Render(report, new StreamWrapper(originalStream), setts, cancel);
					return new ExportFormatInfo("message/rfc822", ".mht");
				// PDF export
				case "PDF":
					// GetPdfSettings may swap in a fonts factory built from fallback-font
					// settings. Both the PDF exporter and its bitmap renderer factory receive that
					// returned factory, not the original one.
					var (pdfSettings, newFonts) = GetPdfSettings(exportSettings.Settings, fonts);

					using (var stream = originalStream.UseMemoryBuffer())
					{
						var pdfExport = new PdfExport(
							newFonts,
							new BitmapRenderersFactory(newFonts, null,
								new BitmapRenderersFactory.ExportSettings()
								{
									ConverterService = MetricsFactory.GetImageConverter(),
									LineBreaking = lineBreaking,
								}),
							new PdfExport.ExportSettings()
							{
								ConverterService = MetricsFactory.GetImageConverter(), LineBreaking = lineBreaking
							});
						pdfExport.Export(report, stream, pdfSettings, cancel);
					}


					return new ExportFormatInfo("application/pdf", ".pdf");
				// Excel export
				case "XLS":
					using (var stream1 = originalStream.UseMemoryBuffer())
					{
						// The XLS and XLSX branches run the same export call with the same
						// settings; only the MIME type and extension they return differ.
						MetricsFactory.GetExcelExport(fonts, lineBreaking)
							.Export(report, stream1, cancel, GetExcelExportSettings(exportSettings));
					}

					return new ExportFormatInfo("application/vnd.ms-excel", ".xls");
				// Excel XML export
				case "XLSX":
					using (var stream1 = originalStream.UseMemoryBuffer())
					{
						MetricsFactory.GetExcelExport(fonts, lineBreaking)
							.Export(report, stream1, cancel, GetExcelExportSettings(exportSettings));
					}

					return new ExportFormatInfo("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
						".xlsx");
				// Word export
				case "DOCX":
					// A missing or unparsable TOCAutoUpdate value leaves the flag false. "true"
					// changes only the returned extension from .docx to .docm.
					bool.TryParse(exportSettings.Settings.Get("TOCAutoUpdate"), out var tocAutoUpdate);
					var embedFontsMode = exportSettings.Settings.Get("FontEmbeddingMode");
					using (var stream = originalStream.UseMemoryBuffer())
					{
						// Only a FontEmbeddingMode value that parses to True embeds all fonts; any
						// other, missing or unparsable value embeds none.
						var settingsRE = new WordExportSettings(exportSettings.Settings)
						{
							EmbedFonts = Enum.TryParse(embedFontsMode, out FontEmbeddingMode embedFonts) &&
							             embedFonts == FontEmbeddingMode.True
								? FontsEmbeddingMode.All
								: FontsEmbeddingMode.None
						};
						// The callback maps a FontInfo to the first matching font's data, or to
						// null when the collection is empty. The adapter then serves that font
						// file to the renderer.
						DocxRenderer.Render(report, stream, settingsRE, MetricsFactory.GetRenderersFactory(fonts, lineBreaking, false), cancel,
							MetricsFactory.GetTextMetricsProvider(fonts, lineBreaking) as IFontNameResolver, (fi =>
							{
								var font = fonts.GetFonts(fi).FirstOrDefault();
								if (font == null)
								{
									return null;
								}
								return new FontDataAdapter(font);
							}));

						// Encryption runs after rendering on the same buffered stream, with
						// security settings read from the same settings collection.
						MetricsFactory.EncryptDocx(stream, new GrapeCity.ActiveReports.Export.Word.Page.Settings(exportSettings.Settings).SecuritySettings);
					}

					return new ExportFormatInfo("application/word", tocAutoUpdate ? ".docm" : ".docx");

				// CSV export
				case "CSV":
					// An empty or whitespace Encoding value means UTF-8; any other value goes to
					// Encoding.GetEncoding, which throws for an unknown name.
					var enc = exportSettings.Settings.Get("Encoding");
					var csvEncoding = string.IsNullOrWhiteSpace(enc) ? Encoding.UTF8 : Encoding.GetEncoding(enc);
					// Disposing this StreamWriter also disposes originalStream, so the stream is
					// closed when this branch returns.
					using (var writer = new StreamWriter(originalStream, csvEncoding))
					{
						var settingsRE = new CsvExportSettings();
						exportSettings.Settings.ApplyTo(settingsRE);
						CsvExport.Export(report, writer, cancel, settingsRE);
					}

					return new ExportFormatInfo("text/csv", ".csv");
				// JSON export
				case "JSON":
					// No Encoding setting is read here; the writer uses StreamWriter's default
					// UTF-8.
					using (var writer = new StreamWriter(originalStream))
					{
						var settingsRE = new JsonExportSettings();
						exportSettings.Settings.ApplyTo(settingsRE);
						JsonExport.Export(report, writer, cancel, settingsRE);
					}

					return new ExportFormatInfo("application/json", ".json");
				// Text print export
				case "TEXTPRINT":
					using (var stream = new StreamWriter(originalStream))
					{
						// Defaults from TextPrintSettings remain for any key the collection does
						// not set.
						var settingsTextPrint = new TextPrintSettings();
						exportSettings.Settings.ApplyTo(settingsTextPrint);
						var settingsRE = new TxtSettings();
						// Character sizes are multiplied by 20 and truncated to whole twips; the
						// default width 6.0 becomes 120.
						settingsRE.CharWidthInTwips = (int)(settingsTextPrint.CharWidth * 20.0f);
						settingsRE.CharHeightInTwips = (int)(settingsTextPrint.CharHeight * 20.0f);
						settingsRE.HorizontalPaddings = settingsTextPrint.HorizontalPaddings;
						// Unescaping turns an escaped value such as the text \r\n into real
						// control characters. A null LineEnding keeps the TxtSettings default.
						settingsRE.LineEnding = System.Text.RegularExpressions.Regex.Unescape(settingsTextPrint.LineEnding ?? settingsRE.LineEnding);
						// Text export prepares its own report definition and store, reapplies the
						// requested interactivity to the snapshot, and builds a fresh report from
						// that store.
						var resLocator = resultDoc.ReportStore.ResourceLocator ?? new DefaultResourceLocator();
						var rStore = new ReportStore(TxtExport.PrepareReport(report, settingsRE, resLocator), resLocator);
						var snapshot = resultDoc.Snapshot.ApplyInteractivity(resultDoc.ReportStore,
							exportSettings.Interactivity, resultDoc.CustomContext);

						TxtExport.Export(rStore.BuildReport(snapshot), stream, settingsRE, cancel);
					}

					return new ExportFormatInfo("text/plain", ".txt");
				// XML export
				case "XML":
					// Uses the same encoding rule as CSV: blank means UTF-8, otherwise a named
					// encoding.
					var encEncoding = exportSettings.Settings.Get("Encoding");
					var xmlEncoding = string.IsNullOrWhiteSpace(encEncoding) ? Encoding.UTF8 : Encoding.GetEncoding(encEncoding);
					using (var writer = new StreamWriter(originalStream, xmlEncoding))
					{
						var settingsRE = new XmlExportSettings();
						exportSettings.Settings.ApplyTo(settingsRE);
						// Set after ApplyTo, so Formatted is always true whatever the settings
						// say.
						settingsRE.Formatted = true;
						XmlExport.Export(report, writer, cancel, settingsRE);
					}

					return new ExportFormatInfo("text/plain", ".xml");
				// TIFF export
				case "TIFF":
					// The TIFF renderer takes the context's fonts and line-breaking, and the same
					// image converter the PDF branch uses.
					var renderer = new ImageRendering(
						fonts,
						MetricsFactory.GetRenderersFactory(fonts, lineBreaking, false),
						new ImageRendering.ExportSettings
						{
							ConverterService = MetricsFactory.GetImageConverter(),
							LineBreaking = lineBreaking,
						});

					using (var stream = originalStream.UseMemoryBuffer())
					{
						// The stream callback ignores its argument and returns the one buffered
						// stream, so all rendered output lands in a single TIFF stream.
						renderer.Render(
							report,
							_ => stream,
							GetImageSettings(report, exportSettings),
							cancel);
					}

					return new ExportFormatInfo("image/tiff", ".tiff");
				case "XLSXDATA":
				{
					// Exports the report's data rather than its page layout into an XLSX workbook,
					// configured by DataXlsxSettings.
					using (var stream = originalStream.UseMemoryBuffer())
					{
						var dataExport = MetricsFactory.GetDataExcelExport(fonts, lineBreaking);
						var settingsRE = new DataXlsxSettings();
						exportSettings.Settings.ApplyTo(settingsRE);

						dataExport.ExportToXlsx(
							report,
							stream,
							settingsRE,
							cancel);
					}

					return new ExportFormatInfo("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
						".xlsx");
				}
				case "CSVDATA":
				{
					// Each file name the exporter asks for gets a new MemoryStream recorded under
					// that name; a repeated name replaces the earlier entry.
					var streams = new Dictionary<string, Stream>();
					var dataExportCsv = MetricsFactory.GetDataExcelExport(fonts, lineBreaking);
					var settingsRE = new DataCsvSettings();
					exportSettings.Settings.ApplyTo(settingsRE);
					var enc2 = exportSettings.Settings.Get("Encoding");
					var csvTablesEncoding = string.IsNullOrWhiteSpace(enc2) ? Encoding.UTF8 : Encoding.GetEncoding(enc2);
					dataExportCsv.ExportToCsv(
						report,
						(fileName) =>
						{
							var stream = new MemoryStream();
							streams[fileName] = stream;
							// Every table writer uses the same encoding, resolved with the same
							// blank-means-UTF-8 rule as the CSV branch.
							return new StreamWriter(stream, csvTablesEncoding);
						},
						settingsRE,
						cancel);
					// The collected tables are packed into one ZIP archive; a table named Orders
					// becomes the entry Orders.csv.
					using (var stream = originalStream.UseMemoryBuffer())
					using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
					{
						foreach (var item in streams)
						{
							using (Stream zipStream = archive.CreateEntry(item.Key + ".csv").Open())
							{
								// Writing left each buffer's position at its end, so it is rewound
								// before copying; otherwise the entry would be empty.
								item.Value.Position = 0;
								item.Value.CopyTo(zipStream);
							}
						}
					}

					return new ExportFormatInfo("application/zip", ".zip");
				}
				default:
					// The message shows the export type as the caller gave it, not the upper-cased
					// form.
					throw new InvalidOperationException($"Unsupported export type: {exportSettings.ExportType}");
			}
		}

		/// <summary>
		/// Maps the raw options into PdfSettings and chooses the fonts factory for PDF output. A
		/// factory that is not the concrete FontsFactory is wrapped in ScopedFontsFactory, and EUDC
		/// fonts are kept only when Export Pro licensing is enabled. A fallback list is split on
		/// ';' or ',', so "Arial;Tahoma,Meiryo" yields three names.
		/// </summary>
		private (PdfSettings, IFontsFactory) GetPdfSettings(NameValueCollection settings, IFontsFactory fonts)
		{
			var mappedSettings = PdfExportOptionsExtensions.MapPdfExportOptionsForRE(settings);
			var pdfSettings = new PdfSettings(mappedSettings);
			if (!(fonts is GrapeCity.ActiveReports.Drawing.Core.FontsFactory))
			{
				return (pdfSettings, new ScopedFontsFactory(fonts, Licensing.License.IsExportProEnabled()));
			}

			IFontsFactory ff = null;
			// "FallbackFonts" takes precedence over "FontFallback"; when neither is set, the
			// original fonts factory is returned.
			if (mappedSettings["FallbackFonts"] != null)
			{
				ff = new GrapeCity.ActiveReports.Drawing.Core.FontsFactory(Licensing.License.IsExportProEnabled(),
					mappedSettings["FallbackFonts"]
						.Split(new[] { ';', ',' }), null, false);
			}
			else if (mappedSettings["FontFallback"] != null)
			{
				ff = new GrapeCity.ActiveReports.Drawing.Core.FontsFactory(Licensing.License.IsExportProEnabled(),
					mappedSettings["FontFallback"]
						.Split(new[] { ';', ',' }), null, false);
			}

			return (pdfSettings, ff ?? fonts);
		}

		/// <summary>
		/// Returns the request's values for this parameter when the dictionary has an entry under
		/// its name. Otherwise it returns the parameter's current values, which covers both a null
		/// and an empty dictionary.
		/// </summary>
		private object[] GetParameterValue(ReportParameter parameter,
			Dictionary<string, object[]> parametersValues)
		{
			if (parametersValues != null && parametersValues.Count > 0 &&
			    parametersValues.TryGetValue(parameter.Name, out object[] val))
			{
				return val;
			}

			return parameter.Values.Cast<CoreParameterValue>().Select(r => r.Value).ToArray();
		}

		/// <summary>
		/// Builds a report in memory and returns a document object.
		/// </summary>
		public object RenderDocument(string reportId, object reportObj, RenderSettings renderSettings,
			ResourceLocator resourceLocator, CancellationToken cancel, bool skipValidValues)
		{
			// A PageReport's own locator wins unless the caller passed a DefaultResourceLocator. A
			// locator that is still null becomes a new DefaultResourceLocator.
			var pageReport = reportObj as PageReport;
			if (pageReport?.ResourceLocator != null && !(resourceLocator is DefaultResourceLocator))
			{
				resourceLocator = pageReport.ResourceLocator;
			}
			if (resourceLocator == null)
			{
				resourceLocator = new DefaultResourceLocator();
			}
			// Fonts come first from the PageReport's font resolver, then from the hooks' factory,
			// and last from a new FontsFactory.
			IFontsFactory fonts = pageReport?.FontResolver != null
				? new FontResolverAdapter(pageReport.FontResolver)
				: _config.FontsFactory ??
				  new GrapeCity.ActiveReports.Drawing.Core.FontsFactory(true);
			var config = pageReport?.ConfigurationProvider ?? _config.Config;
			var reportConfig = new ReportingConfiguration(config);
			// A ReportSnapshot carries its template and parameters, so its report is loaded from
			// the template and wrapped at once. That skips parameter checks, validation and data
			// retrieval.
			var report = pageReport?.Report ?? reportObj as Report;
			if (report == null)
			{
				if (reportObj is ReportSnapshot reportSnapshot)
				{
					report = PersistenceFilter.Load(new StringReader(reportSnapshot.Template), resourceLocator, true);
					var snapshotDataParameters = ParameterConverter.ConvertToDataParameter(reportSnapshot.Parameters);
					var reportStore = new ReportStore(report, resourceLocator);
					return new RenderContext2(reportStore, snapshotDataParameters, reportSnapshot, true, MetricsFactory.GetRdlCustomContext(reportConfig),
						fonts, reportConfig.GetLineBreakingAlgorithm(), config, report.Language?.EvalConst().ToString());
				}
			}

			if (report == null)
			{
				// Any reportObj that is not a PageReport, Report or ReportSnapshot ends here.
				throw new ArgumentOutOfRangeException("reportObj", "The report must be specified.");
			}

			IEnumerable<ReportParameter> reportParameters;

			// A plain Report gets its parameters from a parameters manager built with the hooks. A
			// PageReport supplies them from its document.
			if (pageReport == null)
			{
				var reportParametersManager = ParameterConverter.GetReportParametersManager(report, resourceLocator, _config, skipValidValues);
				reportParameters = reportParametersManager.Parameters;
			}
			else
			{
				reportParameters = pageReport.Document.Parameters;
			}
			// Parameters are ordered by dependency; the hook sees them in this order, and values
			// are applied in this order.
			var viewerParameters = ParameterConverter.OrderParametersByDependency(reportParameters);
			Dictionary<string, object[]> parameterValues = null;
			// When the hook is set, it receives each parameter's request or current values, and
			// its answer fully replaces the request values. A null answer falls back to
			// renderSettings.Parameters, and duplicate names in the answer make ToDictionary
			// throw.
			if (_config.ReportParameterValuesNeeded != null)
			{
				var args = new ReportParametersArgs(reportId,
					viewerParameters.Select(p => new ParameterValue(p.Name, GetParameterValue(p, renderSettings.Parameters))).ToArray());
				var values = _config.ReportParameterValuesNeeded(args);
				parameterValues = values?.ToDictionary(par => par.Name, par => par.Values);
			}

			ParameterConverter.ApplyParameters(viewerParameters, parameterValues ?? renderSettings.Parameters, skipValidValues);

			// The first parameter not in the HasValidValue state stops rendering. Its error code
			// and name travel in the exception's Data so callers can report which parameter
			// failed.
			var validParam = reportParameters.FirstOrDefault(r => r.State != ParameterState.HasValidValue);
			if (validParam != null)
			{
				var newEX = new Exception(validParam.ErrorMessage);
				newEX.Data["ErrorCode"] = validParam.ValidationState.ToString();
				newEX.Data["ParameterName"] = validParam.Name;
				throw newEX;
			}

			var dataParameters = ParameterConverter.ConvertToDataParameter(reportParameters);
			// An unnamed report takes the reportId as its name, and that name is then passed to
			// ReportInformationProvider.
			if (string.IsNullOrEmpty(report.Name))
			{
				report.Name = reportId;
			}

			var reportName = report.Name;
			var extraInfo = string.Empty;
			var language = report.Language?.EvalConst().ToString();
			var info = new ReportInformationProvider(reportName, extraInfo, language);
			var store= new ReportStore(report, resourceLocator);

			// Validation before processing runs unless the configuration explicitly skips it.
			if (!reportConfig.GetSkipReportValidation())
			{
				store.ValidateReport(ValidationMode.BeforeProcessing);
			}

			// Data sources are located first by the PageReport document's function, then by
			// LocateDataSourceEx with the converted data parameters, then by LocateDataSource.
			// Credentials follow the same order and end as the default value when no resolver
			// exists.
			var dataTreeBuilderConfig = new DataTreeBuilderConfig
			{
				LocateDataSource = args => pageReport?.Document.LocateDataSourceFn != null ? pageReport.Document.LocateDataSourceFn(args) : _config.LocateDataSourceEx != null
					? _config.LocateDataSourceEx(new LocateDataSourceArgs(dataParameters, args.Parameters, args.Report, args.DataSet))
					: _config.LocateDataSource?.Invoke(args),
				ResolveCredentials = (source, user) =>
					pageReport?.Document.ResolveCredentialsFn != null ? pageReport.Document.ResolveCredentialsFn(source, user) : _config.ResolveCredentials != null
					? _config.ResolveCredentials(source, user)
					: default,
				DataProviders = _config.DataProvidersFactory
			};
			var customContext = MetricsFactory.GetRdlCustomContext(reportConfig);
			// Data is built with no interactive state, so the snapshot reflects only the applied
			// parameter values.
			var data = DataTreeBuilder.BuildData(store, cancel, null, dataTreeBuilderConfig, dataParameters, (GrapeCity.Enterprise.Data.DataEngine.DataProcessing.InteractiveState)null, info, customContext?.Context);

			// The initial state of each slicer is evaluated and stored in the snapshot under the
			// slicer's name.
			var rdlSlicers = SlicersHelper.EvaluateInitialState(report, resourceLocator, dataTreeBuilderConfig).ToArray();
			var snapshot = new ReportSnapshot(data: data, slicers: rdlSlicers.Select(e => new ReportSlicerState(e.Key.Name, e.Value.ToObject())).ToArray());
			return new RenderContext2(store, dataParameters, snapshot, false, customContext, fonts,
				reportConfig.GetLineBreakingAlgorithm(), config, info.Language);
		}

		/// <summary>
		/// Builds report from report information, can get parameters region from report.
		/// </summary>
		/// <returns>Returns report information.</returns>
		public ReportInfoModel GetReportInfo(Report report, bool withParams, bool skipValidValues)
		{
			IEnumerable<object> parameters;
			// When withParams is false, the report gets an empty parameter list and no parameters
			// manager is built.
			if (withParams)
			{
				var ddManager = ParameterConverter.GetReportParametersManager(report, null, _config, skipValidValues);
				parameters = ParameterConverter.ConvertParameters(report.ReportParameters, ddManager.Parameters);
			}
			else
			{
				parameters = Enumerable.Empty<object>();
			}

			// The ViewerType custom property is parsed into a viewer type; a missing or unparsable
			// value yields ViewerType.Report for the model.
			var displayType = report.CustomProperties?["ViewerType"]?.Value?.EvalConst()?.ToString();
			// Galley mode is allowed only for reports that are not fixed-page and have at least
			// one item in the body or in any section body.
			return new ReportInfoModel()
			{
				Parameters = parameters.ToArray(),
				Name = report.Name,
				DisplayType = report.CustomProperties?["DisplayType"]?.Value?.EvalConst()?.ToString(),
				SizeType = report.CustomProperties?["SizeType"]?.Value?.EvalConst()?.ToString(),
				ParametersView = report.CustomProperties?["ParametersView"]?.Value?.EvalConst()?.ToString(),
				Type = report.IsFixedPageReport ? ReportType.Page : ReportType.Rdl,
				ViewerType = (ViewerType)(Enum.TryParse<ViewerType>(displayType, out var viewerType) ? viewerType : ViewerType.Report),
				GalleyModeAllowed = !report.IsFixedPageReport &&
				                    (report.Body?.ReportItems?.Any() == true
				                     || report.ReportSections?.Any(e => e.Body.ReportItems.Any()) == true),
				Exports = MetricsFactory.GetAvailableExports(viewerType),
				Sections = report.ReportSections.Select(s => s.Name).ToArray()
			};
		}

		/// <summary>
		/// Delegates to ParameterConverter with the hooks, passing false for its last flag.
		/// </summary>
		public object ParameterValues(object report, ResourceLocator resourceLocator, string[] parameters,
			Dictionary<string, object[]> parametersValues)
		{
			return ParameterConverter.ParameterValues(report, resourceLocator, parameters, parametersValues, _config, false);
		}

		/// <summary>
		/// Same as the overload above, but also passes the fields requested for each parameter.
		/// </summary>
		public object ParameterValues(object report, ResourceLocator resourceLocator, string[] parameters,
			Dictionary<string, string[]> parametersFields, Dictionary<string, object[]> parametersValues)
		{
			return ParameterConverter.ParameterValues(report, resourceLocator, parameters, parametersFields, parametersValues, _config, false);
		}

		/// <summary>
		/// IncludeMargins is forced to true after the collection is applied, so settings cannot
		/// turn it off.
		/// </summary>
		private static ExcelExportSettings GetExcelExportSettings(ExportSettings exp)
		{
			return new ExcelExportSettings(exp.Settings) { PageSettings = { IncludeMargins = true } };
		}

		/// <summary>
		/// Applies the request's settings to image-rendering settings and forces TIFF output. When
		/// no BackgroundColor key exists, matched case-insensitively, it uses the body background
		/// of the first visible section, or else the first section. An empty color falls back to
		/// white.
		/// </summary>
		private static ImageRenderingSettings GetImageSettings(IReport report, ExportSettings exp)
		{
			var pageSettings = new ImageRenderingSettings();
			exp.Settings.ApplyTo(pageSettings);
			if (!exp.Settings.AllKeys.Contains("BackgroundColor", StringComparer.InvariantCultureIgnoreCase))
			{
				string bgColor = "";
				if (report is ReportBase rBase)
				{
					bgColor = (rBase.VisibleReportSections.FirstOrDefault() ?? rBase.ReportSections[0])?.Body.Style.BackgroundColor;
				}

				pageSettings.BackgroundColor = string.IsNullOrEmpty(bgColor) ? Color.White : bgColor.ToColor();
			}

			pageSettings.OutputFormat = ImageFormats.Tiff;

			return pageSettings;
		}

		/// <summary>
		/// Defaults for text-print export; ApplyTo overwrites them with any matching keys from the
		/// settings.
		/// </summary>
		internal class TextPrintSettings
		{
			public float CharWidth = 6.0f;
			public float CharHeight = 12.85f;
			public PaddingsType HorizontalPaddings;
			public string LineEnding = Environment.NewLine;
		}

		/// <summary>
		/// Wraps a fonts factory that is not the concrete FontsFactory. When EUDC is disabled it
		/// removes EUDC fonts from every returned collection, and it forwards fallback scope and
		/// global fonts to the wrapped factory when that factory supports them.
		/// </summary>
		private sealed class ScopedFontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
		{
			private readonly IFontsFactory _fonts;
			private readonly bool _withEudc;

			public ScopedFontsFactory(IFontsFactory fonts, bool withEudc)
			{
				_fonts = fonts;
				_withEudc = withEudc;
			}

			/// <summary>
			/// A wrapped factory without IFontScope is treated as having global fallback scope.
			/// </summary>
			public FontFallbackScope FontFallbackScope => (_fonts as IFontScope)?.FontFallbackScope ?? FontFallbackScope.Global;

			public bool WithEudc => _withEudc;
			public FontCollection GetFonts(FontInfo fontInfo)
			{
				var gnGetFonts = _fonts.GetFonts(fontInfo);
				if (!_withEudc)
				{
					gnGetFonts.ClearEudcFonts();
				}

				return gnGetFonts;
			}

			FontCollection IGlobalFontsProvider.GetFonts()
			{
				// Returns null when the wrapped factory cannot list global fonts.
				return (_fonts as IGlobalFontsProvider)?.GetFonts();
			}
		}

		/// <summary>
		/// Exposes a font to the DOCX renderer by opening its file path afresh on every OpenStream
		/// call, always reporting a TrueType MIME type.
		/// </summary>
		private class FontDataAdapter : IFontData
		{
			private Font _font;

			public FontDataAdapter(Font font)
			{
				_font = font;
			}

			/// <inheritdoc />
			public Stream OpenStream()
			{
				return File.OpenRead(_font.FontPath);
			}

			/// <inheritdoc />
			public string MimeType => "application/x-font-ttf";
		}
	}
}
