/*
 * Maps a report item type to a new preview renderer, giving it the default style it falls back to
 * for fonts; any other type throws NotSupportedException naming the type.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class RendererFactory
    {
        public static IReportItemRenderer GetRenderer(ReportItemType type, StyleValueSet defaultStyle)
        {
            switch (type)
            {
                case ReportItemType.Chart:
                    return new ChartRenderer2(defaultStyle);
                case ReportItemType.Tablix:
                    return new TablixImageRenderer(defaultStyle);
                case ReportItemType.Table:
                    return new TableRenderer(defaultStyle);
                default:
                    throw new NotSupportedException($"Not supported type \"{type}\"");
            }
        }
    }
}
