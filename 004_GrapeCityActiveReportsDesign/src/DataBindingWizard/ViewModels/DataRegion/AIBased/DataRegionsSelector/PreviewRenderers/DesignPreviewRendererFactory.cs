/*
 * Picks the preview renderer for a report item type. Every renderer it creates shares the one
 * IRendererCore given to the constructor, so all previews go through that core's lock and designer
 * host.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.ControlRenderers;
using System;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers
{
    internal class DesignPreviewRendererFactory : IPreviewRendererFactory
    {
        private IRendererCore _rendererCore;

        public DesignPreviewRendererFactory(IRendererCore RendererCore)
        {
            _rendererCore = RendererCore;
        }

        public IPreviewRenderer GetRenderer(ReportItemType itemType, StyleValues defaultStyle)
        {
            switch (itemType)
            {
                case ReportItemType.Chart:
                    return new ChartDesignRenderer(defaultStyle, _rendererCore);
                case ReportItemType.Tablix:
                    return new TablixDesignRenderer(defaultStyle, _rendererCore);
                case ReportItemType.Table:
                    return new TableDesignRenderer(defaultStyle, _rendererCore);
                default:
                    // Any type other than Chart, Tablix or Table throws NotSupportedException,
                    // with the type named in the message.
                    throw new NotSupportedException(string.Format("Not supported type \"{0}\"", (object)itemType));
            }
        }
    }
}
