/*
 * Picks the tagger for a layout area from the kind of report item that owns it. When the innermost
 * open tag is a table or row, it wraps that choice in a TableCellRenderer bound to the nearest
 * open table's layout area. Sections short-circuit with a Sect tagger and are never wrapped. The
 * area's ContentRange is read first, so it must be non-null even for sections.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Documents.Pdf;
using System;
using System.Linq;
using ILayoutArea = GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.Documents.Pdf.Structure;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
    static class TagFactory
    {
        internal static LayoutTagger Create(ILayoutArea area, TaggingState pageState)
        {
            LayoutTagger preRenderer = null;
            IReportItem item = area.ContentRange.Owner;

            if (area is ILayoutSection)
                return new LayoutTagger(pageState, TagType.Sect);
            // Checks run in order, so an item matching several interfaces gets the first listed
            // tagger.
            if (item is ITocList)
                preRenderer = new TocRenderer(pageState);
            else if (item is ITocItem)
                preRenderer = new TocItemRenderer(pageState);
            else if (item is ITable)
                preRenderer = new TableRenderer(pageState);
            else if (item is ITextItem)
            {
                var type = TagType.P;
                // Levels 1 to 6 map to H1 to H6; any other value, such as 0 or 7, leaves a
                // paragraph.
                switch (item.Style.HeadingLevel)
                {
                    case 1:
                        type = TagType.H1;
                        break;
                    case 2:
                        type = TagType.H2;
                        break;
                    case 3:
                        type = TagType.H3;
                        break;
                    case 4:
                        type = TagType.H4;
                        break;
                    case 5:
                        type = TagType.H5;
                        break;
                    case 6:
                        type = TagType.H6;
                        break;
                    default:
                        type = TagType.P;
                        break;
                }
                preRenderer = new LayoutTagger(pageState, type);
            }
            else if (item is IFormattedText)
                preRenderer = new LayoutTagger(pageState, TagType.Div);
            else if (item is IAccessibleItem)
                preRenderer = new FigureTagRenderer(pageState);
            else
                preRenderer = new LayoutTagger(pageState, TagType.Div);


            // With no open tag, the plain tagger is returned unwrapped.
            if (pageState.Contents.Count > 0)
            {
                ContentEntry parent = pageState.Contents.Peek();
                if (parent.StructElement.Type == TagType.Table.ToString() ||
                    parent.StructElement.Type == TagType.TR.ToString()
                )
                {
                    // Stack enumeration runs from top to bottom, so this finds the innermost open
                    // table even when a row sits above it.
                    var table = pageState.Contents.First(c => c.StructElement.Type == TagType.Table.ToString());
                    var layoutTable = table.LayoutArea;
                    return new TableCellRenderer(pageState, preRenderer, layoutTable);
                }
            }

            return preRenderer;
        }
    }
}
