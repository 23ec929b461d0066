/*
 * Collects everything the viewer backend needs in one object. Report lookup and descriptors come
 * from the DelegateReportProvider base and resources come from a third delegate. The remaining
 * settings and callbacks are plain properties set after construction.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ReportViewerBackend : DelegateReportProvider, IReportViewerBackendApi
    {
        private readonly GetResourceFn getResource;

        /// <summary>
        /// The descriptor delegate comes first in this constructor but second in the base
        /// constructor, so the base call swaps the order.
        /// </summary>
        public ReportViewerBackend(
            GetReportDescriptorFn getReportInfo,
            GetReportFn getReport,
            GetResourceFn getResource) : base( getReport, getReportInfo)
        {
            this.getResource = getResource;
        }

        public Stream GetResource(ResourceInfo resource)
        {
            // A null resource delegate yields null rather than an exception.
            return getResource?.Invoke(resource);
        }

        public IConfigurationProvider ConfigurationProvider { get; set; }
        public IFontResolver FontResolver { get; set; }
        public Func<LocateDataSourceArgs, object> LocateDataSource { get; set; }
        public Func<ReportParametersArgs, ParameterValue[]> ReportParameterValuesNeeded { get; set; }
        public Func<string, string> ProcessHyperlink { get; set; }
        public ResolveCredentials ResolveCredentials { get; set; }
        public Func<object, string, LoginPasswordCredentials> ResolveSectionCredentials { get; set; }
        public ReportViewerSettings Settings { get; set; }
    }
}
