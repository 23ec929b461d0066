/*
 * Immutable bundle of a service provider, a report item descriptor and an optional preview size
 * for rendering a report item preview; all three are set once in the constructor.
 */
using System;
using ReportItemDescriptor = GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.ReportItemDescriptor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportItemRenderOptions
    {
        public IServiceProvider ServiceProvider { get; }

        public ReportItemDescriptor Descriptor { get; }

        public System.Drawing.Size? PreviewSize { get; }

        public ReportItemRenderOptions(IServiceProvider services, ReportItemDescriptor descriptor, System.Drawing.Size? previewSize)
        {
            ServiceProvider = services;
            Descriptor = descriptor;
            PreviewSize = previewSize;
        }
    }
}
