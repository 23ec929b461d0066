/*
 * Immutable bundle for ChartRenderer2.Setup: the caller's service provider, the wizard settings
 * used as the chart model, and an optional preview size.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartSetupOptions
    {
        public IServiceProvider ServiceProvider { get; }

        public ReportWizardSettings Model { get; }

        public System.Drawing.Size? PreviewSize { get; }

        public ChartSetupOptions(IServiceProvider services, ReportWizardSettings model, System.Drawing.Size? previewSize = null)
        {
            ServiceProvider = services;
            Model = model;
            PreviewSize = previewSize;
        }
    }
}
