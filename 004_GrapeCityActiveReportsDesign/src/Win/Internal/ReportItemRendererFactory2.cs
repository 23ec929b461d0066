/*
 * Maps a report item type to a new preview renderer built with the given default style. Chart,
 * Tablix and Table each get their own renderer, and any other type throws NotSupportedException
 * naming it.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IPreviewRendererFactory = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.IPreviewRendererFactory;
    internal class ReportItemRendererFactory2 : IPreviewRendererFactory
    {
        /// <summary>
        /// Creates a new renderer on every call; nothing is cached.
        /// </summary>
        public PreviewRenderer2 GetRenderer(ReportItemType itemType, StyleCollection defaultStyle)
        {
            switch (itemType)
            {
                case ReportItemType.Chart:
                    return new ChartRenderer2(defaultStyle);
                case ReportItemType.Tablix:
                    return new TablixStylePreview(defaultStyle);
                case ReportItemType.Table:
                    return new TableStylePreview(defaultStyle);
                default:
                    throw new NotSupportedException($"Not supported type \"{itemType}\"");
            }
        }
    }
}
