/*
 * Exports a page report as plain text into the primary stream of a StreamProvider. Incoming
 * name/value settings become TxtSettings, and the report is prepared for text output. Its data is
 * either taken from a ReportSnapshot service on the report or built anew with the data providers
 * that the report's data sources name. The laid-out report is then written by TxtExport.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using System.IO;
using System.Linq;
using System.Threading;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Represents the TXT rendering extension.
	/// </summary>
	public partial class TxtRenderingExtension : IRenderingExtension, IConfigurable
	{
		/// <inheritdoc/>
		public ISettings GetSupportedSettings() => GetSupportedSettings(false);

		/// <inheritdoc/>
		public ISettings GetSupportedSettings(bool fpl) => new Settings();

		/// <inheritdoc/>
		public void Render(IReport report, StreamProvider streams) => Render(report, streams, new NameValueCollection());

		/// <inheritdoc/>
		public void Render(IReport report, StreamProvider streams, NameValueCollection settings) =>
			Render(report, streams, settings, CancellationToken.None);

		/// <inheritdoc/>
		public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
		{
			var txtSettings = Settings.GetTxtRESettings(settings);
			Render(txtSettings, streams, report, cancel);
		}

		private void Render(TxtSettings settings, StreamProvider streams, IReport report, CancellationToken cancel)
		{
			streams.CreatePrimaryStream("text/plain", "txt");
			using (var stream = streams.GetPrimaryStream().OpenStream())
			using (var writer = new System.IO.StreamWriter(stream))
			{
				// Report services take priority; without a ResourceLocator service a
				// DefaultResourceLocator is used.
				var resourceLocator = report.GetService(typeof(ResourceLocator)) as ResourceLocator
									  ?? new DefaultResourceLocator();
				var snapshotProvider = report.GetService(typeof(Core.Rendering.Data.ReportSnapshot))
										   as Core.Rendering.Data.ReportSnapshot;
				var fixedReport = TxtExport.PrepareReport(report, settings, resourceLocator);
				var reportDef = new ReportStore(fixedReport, resourceLocator);
				var query = DataTreeBuilder.BuildQuery(reportDef);
				// A snapshot supplied by the report is reused. The query is run through
				// GetSnapshotForExport only when there is no such service or its Data is null.
				var snapshot = snapshotProvider?.Data ??
					GetSnapshotForExport(report, fixedReport, reportDef, query, cancel);

				var fixedRoot = reportDef.BuildReport(snapshot);
				TxtExport.Export(fixedRoot, writer, settings, cancel);
			}
		}

		private Core.Rendering.Data.ReportDataSnapshot GetSnapshotForExport(IReport report,
			PageReportModel.Report fixedReport,
			ReportStore reportDef, GrapeCity.Enterprise.Data.DataEngine.Definitions.Report query, CancellationToken cancel)
		{
			// Collects the providers that the report's data sources name into a new factory. Each
			// factory and adapter comes from the report's IDataProvidersFactory service or,
			// failing that, from DataProvidersFactory.Default.
			var dataProvidersGiven = report.GetService(typeof(Core.Rendering.Data.IDataProvidersFactory))
				as Core.Rendering.Data.IDataProvidersFactory;
			dataProvidersGiven = dataProvidersGiven ?? Core.Rendering.Data.DataProvidersFactory.Default;
			// The HashSet drops duplicate names, so a provider used by several data sources is
			// registered once.
			var providerNames = fixedReport.DataSources.Select(provider => provider.ConnectionProperties.DataProvider).ToHashSet();
			var dataProviders = new Core.Rendering.Data.DataProvidersFactory();
			foreach (var providerName in providerNames)
			{
				dataProviders.Register(providerName, dataProvidersGiven.GetFactory(providerName),
					dataProvidersGiven.GetAdapter(providerName));
			}
			var dataTreeConfig = new DataTreeBuilderConfig { DataProviders = dataProviders };
			// Data is built with only the providers registered above, and the cancellation token
			// is passed on.
			return reportDef.BuildData(cancel, query, dataTreeConfig);
		}
	}
}
