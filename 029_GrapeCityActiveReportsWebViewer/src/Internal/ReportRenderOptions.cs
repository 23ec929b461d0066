/*
 * Bundles the callbacks and services a report render needs as read-only fields: data source
 * location, parameter values, credentials, hyperlink rewriting, fonts and configuration. Its one
 * piece of work is building the data providers factory from the given provider list and connection
 * string reader.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal sealed class ReportRenderOptions
	{
		public readonly Func<LocateDataSourceArgs, object> LocateDataSource;

		public readonly Func<LocateDataSourceArgs, object> LocateDataSourceEx;

		public readonly ResolveCredentials ResolveCredentials;

		public readonly IDataProvidersFactory DataProvidersFactory;

		public readonly Func<string, string> OnHyperlink;

		public readonly IFontsFactory FontsFactory;

		public readonly IConfigurationProvider Config;

		public readonly Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded;

		public ReportRenderOptions(Func<LocateDataSourceArgs, object> locateDataSource, Func<LocateDataSourceArgs, object> setLocateDataSource, Func<ReportParametersArgs, ParameterValue[]> reportParameterValuesNeeded, ResolveCredentials resolveCredentials, IList<DataProviderInfo> providers, Func<string, string> onHyperlink, IFontsFactory fontsFactory, IConfigurationProvider config, Func<string, string> connectionStringReader)
		{
			this.ReportParameterValuesNeeded = reportParameterValuesNeeded;
			this.LocateDataSource = locateDataSource;
			// LocateDataSourceEx is taken from the setLocateDataSource argument.
			this.LocateDataSourceEx = setLocateDataSource;
			this.ResolveCredentials = resolveCredentials;
			this.OnHyperlink = onHyperlink;
			this.FontsFactory = fontsFactory;
			this.Config = config;
			IEnumerable<DataProviderInfo> enumerable = providers;
			// A null provider list becomes an empty sequence, so the factory is always built.
			this.DataProvidersFactory = new CustomDataProvidersFactory(enumerable ?? Enumerable.Empty<DataProviderInfo>(), connectionStringReader);
		}
	}
}
