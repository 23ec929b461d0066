/*
 * Builds a rendered tablix member header from its definition and creates the header's report item
 * in the member's data scope.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixHeader2 : ITablixHeader
    {
        public TablixHeader2(IReportRenderingContext renderingContext, TablixHeader headerDef, IDataScopeInternal dataMember, int spanCount, Length size)
        {
            if (headerDef == null)
                throw new ArgumentNullException(nameof(headerDef));

            // CellContents is read without a null check, so the header definition must have
            // contents.
            var reportItemDef = headerDef.CellContents.ReportItem;
            var reportItem = renderingContext.CreateReportItem(reportItemDef, dataMember);
            // A zero size passed in falls back to the definition's size; any non-zero value
            // overrides it.
            Size = size.IsZero ? headerDef.Size : size;
            CellContents = new CellContents2(headerDef.CellContents.ColSpan, headerDef.CellContents.RowSpan, reportItem);
            SpanCount = spanCount;
        }

        public ICellContents CellContents { get; private set; }

        public Length Size { get; private set; }

        public int SpanCount { get; }
    }
}
