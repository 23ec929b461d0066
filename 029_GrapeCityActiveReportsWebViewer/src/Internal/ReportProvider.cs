/*
 * Loads reports by id for the viewer and supplies matching resource locators. GetReport normalizes
 * the id and asks the descriptor and stream delegates; when both answer, it parses the stream by
 * the descriptor's report type. Otherwise it tries the optional code-based source, then the
 * runtime source, and finally throws ReportNotFoundException. GetResourceLocator repeats the same
 * decision without parsing. The nested ReportResourceLocator serves layouts through the report
 * delegate and other resources through the resource delegate, with an inner locator as the last
 * resort.
 */
using System;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using GrapeCity.ActiveReports.Rendering;
using IConfigurationProvider = GrapeCity.ActiveReports.Configuration.IConfigurationProvider;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ReportProvider : IReportSource
    {
        private readonly GetReportFn reportGetter;
        private readonly GetReportDescriptorFn descriptorGetter;
        private readonly GetResourceFn resourceGetter;
        private readonly Func<IConfigurationProvider> configProvider;
        private readonly IReportSource codeBasedLoader;
        private readonly IReportSource runtimeLoader;

        /// <summary>
        /// codeBasedService and runtimeService are optional; passing null skips that fallback.
        /// </summary>
        public ReportProvider(GetReportFn getReport, GetReportDescriptorFn getReportDescriptor, GetResourceFn getResource, Func<IConfigurationProvider> config, IReportSource codeBasedService = null, IReportSource runtimeService = null)
        {
            reportGetter = getReport;
            descriptorGetter = getReportDescriptor;
            resourceGetter = getResource;
            configProvider = config;
            codeBasedLoader = codeBasedService;
            runtimeLoader = runtimeService;
        }

        public object GetReport(string reportId)
        {
            // Both delegates receive the normalized id, e.g. "sales%2Fq1.rdlx" becomes
            // "sales/q1.rdlx".
            var id = NormalizeReportId(reportId);
            var descriptor = descriptorGetter(id);
            var stream = reportGetter(id);
            // Loading through the delegates needs both a descriptor and a stream; otherwise the
            // fallback sources below are used.
            if (descriptor != null && stream != null)
            {
                // The stream is disposed as soon as the chosen loader returns, so each loader must
                // finish reading before then.
                using (stream)
                {
                    switch (descriptor.Type)
                    {
                        case ReportType.RdlXml:
                        case ReportType.RdlMasterXml:
                            return LoadPageReport(stream, id);
                        case ReportType.RdlDataSnapshot:
                            return ReportLoader.LoadRdlSnapshot(stream);
                        case ReportType.RpxXml:
                            return LoadSectionReport(stream, id);
                        case ReportType.Rdf:
                            return ReportLoader.LoadRdf(stream, id);
                        default:
                            throw ViewerException.UnsupportedReportType();
                    }
                }
            }

            // The code-based source is tried first and the runtime source second; the exception
            // carries the id as received, not the normalized one.
            var report = (object)codeBasedLoader?.GetReport(id) ?? runtimeLoader?.GetReport(id) ?? throw new ReportNotFoundException(reportId);

            return report;
        }

        public ResourceLocator GetResourceLocator(string reportId)
        {
            var id = NormalizeReportId(reportId);
            var descriptor = descriptorGetter(id);
            // The stream is opened only to learn whether the report exists, and it is disposed at
            // once.
            var stream = reportGetter(id);
            stream?.Dispose();

            if (descriptor != null && stream != null)
            {
                // These five types match the ones GetReport can load; any other type goes to the
                // fallback here instead of throwing.
                if (descriptor.Type == ReportType.RdlXml || descriptor.Type == ReportType.RdlMasterXml || descriptor.Type == ReportType.RdlDataSnapshot || descriptor.Type == ReportType.RpxXml || descriptor.Type == ReportType.Rdf)
                {
                    return new ReportResourceLocator(resourceGetter, reportGetter);
                }
            }

            // Nothing is thrown here. If neither source has the report, locator stays null and a
            // viewer locator wrapping a DefaultResourceLocator is returned.
            var report = (object)codeBasedLoader?.GetReport(id) ?? runtimeLoader?.GetReport(id);
            ResourceLocator locator = null;
            switch (report)
            {
                case SectionReport rpx: locator = rpx.ResourceLocator; break;
                case PageReport rdl: locator = rdl.ResourceLocator; break;
            }

            // use viewer resource locator, keeping the report's own locator for embedded images.
            return locator is ReportResourceLocator ? locator : new ReportResourceLocator(resourceGetter, reportGetter, locator);
        }

        private Report LoadPageReport(Stream stream, string fileName)
        {
            using (var tr = new StreamReader(stream))
            {
                try
                {
                    // Parsing with a viewer locator lets references inside the layout resolve
                    // through the same delegates.
                    return GrapeCity.ActiveReports.Rdl.Persistence.PersistenceFilter.Load(tr, new ReportResourceLocator(resourceGetter, reportGetter), true);
                }
                catch (Exception ex)
                {
                    // Any parse failure is rethrown as a ViewerException. A length-unit range
                    // error gets its own error, everything else becomes InvalidReportFormat, and
                    // the original is passed as the cause.
                    if (ex is ReportDefinitionException && ((ReportDefinitionException)ex).ErrorCode == ReportDefinitionException.ErrorCodes.InvalidLengthUnitRange)
                        throw ViewerException.ReportUnitRangeValidationError(ex);
                    throw ViewerException.InvalidReportFormat(ex);
                }
            }
        }

        private SectionReport LoadSectionReport(Stream stream, string fileName)
        {
            var rpx = new SectionReport();
            // With Prohibit set, XmlReader throws on any DOCTYPE in the layout instead of
            // processing it.
            var settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit
            };
            using (var reader = XmlReader.Create(stream, settings))
            {
                rpx.LoadLayout(reader);
                // The policy is applied after LoadLayout, and only section reports receive it.
                ApplyScriptExecutionPolicy(rpx);
                return rpx;
            }
        }

        private void ApplyScriptExecutionPolicy(object report)
        {
            if (report is SectionReport section)
            {
                // Configuration is read fresh on each load; a null provider passes null to
                // ReportingConfiguration.
                var config = new ReportingConfiguration(configProvider?.Invoke());
                section.ScriptExecutionPolicy = config.GetScriptExecutionPolicy();
            }
        }

        /// <summary>
        /// Only the exact uppercase %2F escape becomes a slash; %2f and all other escapes are left
        /// as they are.
        /// </summary>
        private static string NormalizeReportId(string name) => name.Replace("%2F", "/");

        private class ReportResourceLocator : ResourceLocator
        {
            private readonly GetResourceFn resourceGetter;
            private readonly GetReportFn reportGetter;
            /// <summary>
            /// Either the wrapped report locator or a DefaultResourceLocator. It is consulted for
            /// null names, for data URIs and when the resource delegate returns null.
            /// </summary>
            private ResourceLocator innerLocator;

            public ReportResourceLocator(GetResourceFn getResource, GetReportFn getReport, ResourceLocator resourceLocator = null)
            {
                resourceGetter = getResource;
                reportGetter = getReport;
                // it allows to not override default user resourceLocator (it is needed for embedded images).
                innerLocator = resourceLocator ?? new DefaultResourceLocator();
            }

            private const string EmbeddedDataPrefix = "data:";

            public override Resource GetResource(ResourceInfo resourceInfo)
            {
                // Null names and data URIs go to the inner locator first. A null name returns its
                // result; for a data URI with no value, the later steps still run with the same name.
                if (resourceInfo.Name == null || resourceInfo.Name.StartsWith(EmbeddedDataPrefix))
                {
                    var resource = innerLocator.GetResource(resourceInfo);
                    if (resource.Value != null || resourceInfo.Name == null)
                    {
                        return resource;
                    }
                }

                // we're about to process layout as a resource
                if (resourceInfo.Type == ResourceType.Report || resourceInfo.Type == ResourceType.Drillthrough || resourceInfo.Type == ResourceType.Parameter || resourceInfo.Type == ResourceType.HtmlViewer || resourceInfo.Type == ResourceType.Subreport)
                {
                    // A layout the delegate can't find falls through to the resource delegate and
                    // inner locator below.
                    var layout = reportGetter(resourceInfo.Name);
                    if (layout != null)
                    {
                        return new Resource(layout, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
                    }
                }
                // Absolute http or https image URLs return no resource when the inner locator is
                // the default one, so neither the resource delegate nor the inner locator is
                // asked.
                if (resourceInfo.Name.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) && Uri.IsWellFormedUriString(resourceInfo.Name, UriKind.Absolute) && resourceInfo.Type == ResourceType.Image && innerLocator is DefaultResourceLocator)
                {
                    return default;
                }
                // A delegate result is wrapped with the name as its URI; a null result hands the
                // request to the inner locator.
                var result = resourceGetter(resourceInfo);
                var ret = result != null ? new Resource(result, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute)) :
                                           innerLocator.GetResource(resourceInfo);
                return ret;
            }
        }
    }
}
