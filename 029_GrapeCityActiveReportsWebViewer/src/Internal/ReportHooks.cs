/*
 * Bundles the host-supplied callbacks and services used when loading and rendering reports into
 * one immutable object: two forms of data source lookup, parameter values, credential resolution,
 * hyperlink rewriting, fonts and configuration. The constructor only stores them, apart from
 * building a data provider factory from the provider list and the connection-string reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Web.Viewer.Internal;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal sealed class ReportHooks
    {
        public readonly Func<Rendering.LocateDataSourceArgs, object> LocateDataSource;

        public readonly Func<LocateDataSourceArgs, object> LocateDataSourceEx;

#pragma warning disable 0618
        public readonly ResolveCredentials ResolveCredentials;
#pragma warning restore 0618

        public readonly IDataProvidersFactory DataProvidersFactory;
        /// <summary>
        /// Takes a hyperlink and returns its replacement, the same shape HtmlExporter accepts for
        /// rewriting links.
        /// </summary>
        public readonly Func<string, string> OnHyperlink;
        public readonly IFontsFactory FontsFactory;
        public readonly IConfigurationProvider Config;
        public readonly Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded;

        public ReportHooks(
            Func<Rendering.LocateDataSourceArgs, object> locateDataSource,
            Func<LocateDataSourceArgs, object> setLocateDataSource,
            Func<ReportParametersArgs, ParameterValue[]> reportParameterValuesNeeded,
#pragma warning disable 0618
            ResolveCredentials resolveCredentials,
#pragma warning restore 0618
            IList<DataProviderInfo> providers,
            Func<string, string> onHyperlink,
            IFontsFactory fontsFactory,
            IConfigurationProvider config,
            Func<string, string> connectionStringReader)
        {
            ReportParameterValuesNeeded = reportParameterValuesNeeded;
            LocateDataSource = locateDataSource;
            LocateDataSourceEx = setLocateDataSource;
            ResolveCredentials = resolveCredentials;
            OnHyperlink = onHyperlink;
            FontsFactory = fontsFactory;
            Config = config;
            var configProviders = providers;
            // A null provider list becomes an empty sequence, so DataProvidersFactory is always
            // created.
            DataProvidersFactory = new CustomDataProvidersFactory(configProviders ?? Enumerable.Empty<DataProviderInfo>(), connectionStringReader);
        }
    }
}
