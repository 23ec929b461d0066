using System.Collections.Concurrent;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    /// <summary>
    /// An HTML target device.
    /// </summary>
    internal sealed class DeviceCapabilityMap : ITargetDevice
    {
        /// <summary>
        /// Indexed by the Features enum value. Features that were never set return null from the
        /// indexer.
        /// </summary>
        private readonly DeviceCapabilities[] m_capabilities = new DeviceCapabilities[20];

        internal DeviceCapabilityMap(HtmlSettings htmlSettings)
        {
            // The professional edition is told to the layout. Missing settings leave it off.
            m_capabilities[(int)Features.ProfessionalEditionRequired] = new DeviceCapabilities(htmlSettings?.ProfessionalEdition ?? false, null);
            m_capabilities[(int)Features.TargetDevice] = new DeviceCapabilities(true, htmlSettings?.Target ?? TargetDeviceKind.Mobile);
        }


        public void SetPageInfo(IReport report, bool paginated, HtmlSettings settings, bool isMailMessageMode, bool isSnapshot)
        {

            // Anchors and toggles are enabled only in the web viewer and never for snapshots or
            // mail messages.
            var isInteractive = !isSnapshot && !isMailMessageMode && (settings?.PreviewSettings.WebViewer ?? false);
            m_capabilities[(int)Features.FeatureInteractivity] = new DeviceCapabilities(isInteractive, null);
            m_capabilities[(int)Features.FeatureInteractiveSortingToggling] = new DeviceCapabilities(isInteractive, null);

            // Page info is published only for paginated output with settings and outside mail
            // mode. Otherwise any earlier SupportedPageInfo is kept.
            if (!paginated || settings == null || isMailMessageMode)
                return;

            SupportedPageInfo spi;
            // A zero page size is the report's own. Without page margins, the margins are given as 0 and apply to
            // the body; with page margins, they are left undefined (the report's).
            if (!settings.IncludePageMargins)
            {
                spi = new SupportedPageInfo(0, 0, 0, 0, 0, 0) { MarginsApplyMode = MarginsApplyMode.Body };
            }
            else
            {
                spi = new SupportedPageInfo(0, 0);
            }
            m_capabilities[(int)Features.FeaturePagination] = new DeviceCapabilities(true, spi);
        }

        /// <summary>
        /// Retrieves an instance of the <see cref="DeviceCapabilities" /> class for the specified <see cref="Features" />.
        /// </summary>
        /// <param name="feature">The feature to retrieve.</param>
        public DeviceCapabilities this[Features feature] => m_capabilities[(int)feature];

    }
}
