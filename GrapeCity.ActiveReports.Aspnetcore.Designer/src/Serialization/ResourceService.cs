/*
 * Serves resources to the designer and converts them on the way out: themes and reports become
 * JSON streams, and other resources are returned as stored. Listing and describing go through the
 * repository provider, and each report descriptor is copied with its stored type mapped back to
 * the designer's, e.g. Rdlx to Rdl. The same provider also resolves resources referenced while an
 * RDL report loads. Stream ownership follows the conversion: a source stream replaced by a
 * converted one is disposed here, and one returned as it is passes to the caller.
 */
using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Rdl.Themes;
using System.Text;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ResourceService : IResourceProvider
    {
        private readonly IResourceRepositoryProvider _resourceProvider;

        public ResourceService(IResourceRepositoryProvider resourceProvider)
        {
            _resourceProvider = resourceProvider ?? throw new Exception("Resource provider is not specified");
        }

        public Stream GetResource(ResourceInfo resource)
        {
            var stream = _resourceProvider.GetResource(resource);

            // A missing resource yields null rather than an exception.
            if (stream == null) return null;

            switch (resource.Type)
            {
                case ResourceType.Theme:
                    // The source theme stream is disposed after conversion, since only the
                    // converted stream is returned.
                    using (stream)
                    {
                        return ConvertThemeToJson(stream);
                    }

                case ResourceType.Report:
                    Stream converted = null;
                    try
                    {
                        // If the report can't be described, the stream is returned unconverted
                        // and left open for the caller.
                        converted = ConvertReportToJson(stream, resource);
                        return converted;
                    }
                    finally
                    {
                        // Disposal depends on identity: if conversion threw, converted is still
                        // null and the source is disposed; if the source itself came back, the
                        // caller owns it.
                        if (!ReferenceEquals(converted, stream)) stream.Dispose();
                    }
                // Other resource types, such as images, are returned unchanged and left for the
                // caller to dispose.
                default:
                    return stream;
            }

        }

        public ResourceDescriptor[] ListResources(ResourceType resourceType)
        {
            var resourceDescriptors = _resourceProvider.ListResources(resourceType);
            return WitdrawResourceDescriptorData(resourceDescriptors);
        }

        public ResourceDescriptor[] DescribeResources(ResourceInfo[] resources)
        {
            var resourceDescriptors = _resourceProvider.DescribeResources(resources);
            return WitdrawResourceDescriptorData(resourceDescriptors);
        }

        private ResourceDescriptor[] WitdrawResourceDescriptorData(ResourceDescriptor[] resourceDescriptors) => 
            resourceDescriptors
                .Select(WitdrawReportResourceData)
                .ToArray();

        /// <summary>
        /// Unlike the report service's version, unknown types pass through here instead of
        /// throwing, so descriptors of any report type can be listed.
        /// </summary>
        private ReportType WitdrawReportType(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.Rdlx: return ReportType.Rdl;
                case ReportType.Rdlx_json: return ReportType.Rdl_json;
                case ReportType.Rpx: return ReportType.Spx;
                default:
                    return reportType;
            }
        }

        private Stream ConvertThemeToJson(Stream stream) => Theme.Create(string.Empty, new ThemeStreamLocator(stream)).ToJsonStream();

        /// <summary>
        /// Hands Theme.Create (which reads a theme through a resource locator) the theme's stream already read from the
        /// store.
        /// </summary>
        private sealed class ThemeStreamLocator : ResourceLocator
        {
            private readonly Stream _stream;

            public ThemeStreamLocator(Stream stream) => _stream = stream;

            /// <summary>
            /// Every request gets the same stream, whatever resource is asked for; the requested
            /// name only becomes the resource's Uri.
            /// </summary>
            public override Resource GetResource(ResourceInfo resourceInfo) => new Resource(_stream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Asks the provider to describe this one resource and uses the first report descriptor's
        /// type. With no such descriptor, or with a type other than Rdlx, Rdlx_json or Rpx, the
        /// stream comes back unconverted.
        /// </summary>
        private Stream ConvertReportToJson(Stream stream, ResourceInfo resource)
        {
            var reportResourcesDescriptors = _resourceProvider.DescribeResources(new[] { resource })
                .OfType<ReportResourceDescriptor>()
                .FirstOrDefault();

            if (reportResourcesDescriptors == null)
                return stream;

            var reportType = reportResourcesDescriptors.ReportType;

            switch (reportType)
            {
                case ReportType.Rdlx:
                case ReportType.Rdlx_json:
                    // ReportExtensions' report serializers, named: this namespace's ToJsonStream(object) would take the call.
                    return ReportExtensions.ToJsonStream(new StreamReader(stream, Encoding.UTF8, true, 1024, true)
                        .LoadRdlXml(resourceInfo => _resourceProvider.GetResource(resourceInfo)));
                case ReportType.Rpx:
                    return ReportExtensions.ToJsonStream(stream.LoadRpxXml());
            }

            return stream;
        }

        private ResourceDescriptor WitdrawReportResourceData(ResourceDescriptor resourceDescriptor)
        {
            // Non-report descriptors are returned as they are; report descriptors are copied
            // rather than changed in place, so the provider's objects keep the stored type.
            if (!(resourceDescriptor is ReportResourceDescriptor reportResourceDescriptor)) return resourceDescriptor;

            return new ReportResourceDescriptor
            {
                Id = reportResourceDescriptor.Id,
                Name = reportResourceDescriptor.Name,
                Description = reportResourceDescriptor.Description,
                ReportType = WitdrawReportType(reportResourceDescriptor.ReportType),
                Thumbnail = reportResourceDescriptor.Thumbnail
            };
        }
    }
}
