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
            // Dynamic pagination is enabled only for the professional edition. Missing settings
            // disable it.
            m_capabilities[(int)Features.DynamicPagination] = new DeviceCapabilities(htmlSettings?.ProfessionalEdition ?? false);
            m_capabilities[(int)Features.LimitedPreCalculatedMaxPages] = new DeviceCapabilities(true, htmlSettings?.Target ?? TargetDeviceKind.Mobile);
        }


        public void SetPageInfo(IReport report, bool paginated, HtmlSettings settings, bool isMailMessageMode, bool isSnapshot)
        {
            m_capabilities[(int)Features.AsyncPostProcessLabelsPool] = new DeviceCapabilities(settings != null);
            m_capabilities[(int)Features.ReportDependant_CurrentSpooler] = new DeviceCapabilities(true);
            m_capabilities[(int)Features.ReportDependant_PageReportItems] = new DeviceCapabilities(true);

            // Anchors and toggles are enabled only in the web viewer and never for snapshots or
            // mail messages.
            var isInteractive = !isSnapshot && !isMailMessageMode && (settings?.PreviewSettings.WebViewer ?? false);
            m_capabilities[(int)Features.InteractiveNodes_AnchorableItems] = new DeviceCapabilities(isInteractive);
            m_capabilities[(int)Features.InteractiveNodes_Toggleables] = new DeviceCapabilities(isInteractive);

            // Page info is published only for paginated output with settings and outside mail
            // mode. Otherwise any earlier SupportedPageInfo is kept.
            if (!paginated || settings == null || isMailMessageMode)
                return;

            SupportedPageInfo spi;
            // Without page margins, the margins are given as 0, and the margins apply only when
            // the page has no nodes inside. With page margins, -1 is passed for every value.
            if (!settings.IncludePageMargins)
            {
                spi = new SupportedPageInfo(-1, -1, 0, 0, 0, 0) { MarginsApplyMode = MarginsApplyMode.OutputIfNoNodesInside };
            }
            else
            {
                spi = new SupportedPageInfo(-1, -1, -1, -1, -1, -1);
            }
            m_capabilities[(int)Features.SupportedPageInfo] = new DeviceCapabilities(true, spi);
        }

        /// <summary>
        /// Retrieves an instance of the <see cref="DeviceCapabilities" /> class for the specified <see cref="Features" />.
        /// </summary>
        /// <param name="feature">The feature to retrieve.</param>
        public DeviceCapabilities this[Features feature] => m_capabilities[(int)feature];

    }
}
