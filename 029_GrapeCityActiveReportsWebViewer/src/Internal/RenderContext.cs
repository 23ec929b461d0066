/*
 * Bundles what a render needs into one object: parameter prompts, hyperlink rewriting, fonts, line
 * breaking, data providers and credential lookup. Every field is read-only once the object is
 * built.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal sealed class RenderContext
    {
        public readonly Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded;
        public readonly Func<string, string> OnHyperlink;
        public readonly IFontsFactory FontsFactory;
        public readonly LineBreakingAlgorithm? LineBreaking;
        public readonly IList<DataProviderInfo> DataProviders;
        public readonly Func<object, string, Rendering.DataProcessing.LoginPasswordCredentials> ResolveCredentials;

        public RenderContext(Func<ReportParametersArgs, ParameterValue[]> reportParameterValuesNeeded,
                  Func<string, string> onHyperlink,
                  IFontsFactory fontsFactory,
                  IConfigurationManager config,
                  IList<DataProviderInfo> providers,
                  Func<object, string, Rendering.DataProcessing.LoginPasswordCredentials> resolveCredentials)
        {
            OnHyperlink = onHyperlink;
            FontsFactory = fontsFactory;
            // The line-breaking setting is read from the configuration once, here, so later
            // configuration changes don't reach an existing context. Its type is nullable, so it
            // may hold no value.
            LineBreaking = ConfigurationExtensions.GetLineBreakingAlgorithm(config);
            ReportParameterValuesNeeded = reportParameterValuesNeeded;
            DataProviders = providers;
            ResolveCredentials = resolveCredentials;
        }
    }
}
