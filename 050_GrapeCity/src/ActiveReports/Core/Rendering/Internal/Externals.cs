/*
 * Declares internal contracts for the rendering and layout code, with no behavior of their own.
 * They cover an assembly key constant, document and view links, CSS values and style sheets,
 * layout items and segments, table and data-scope regions, content loading, localization, map
 * drawing and a few delegates and constants. Several types refer to each other, so implementers
 * must keep them consistent: IDocument and IDocumentView point at one another, and ILayoutSegment
 * hands out its remainder through SegmentFactory.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Holds one hexadecimal string constant; because it is const, it can be used where a
    /// compile-time value is needed, such as attribute arguments.
    /// </summary>
    static class AssemblyKeys
    {
        public const string
            PublicKey =
                "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    }

}

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Pairs a settable current layout box with a read-only page number, so code holding this
    /// interface can replace the box but not the page number.
    /// </summary>
    interface IBoxStatusTracker
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox CurrentBoxStatus { get; set; }
        int CurrentPageNumber { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A view returns its document and a document returns its default view, so code can navigate
    /// either way; nothing here requires document.DefaultView.Document to be the same document.
    /// </summary>
    interface IDocumentView
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IDocument Document { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IDocument
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IDocumentView DefaultView { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A host holds a list of style sheets, while IStyleSheetReference points at exactly one sheet.
    /// </summary>
    interface IStyleSheetHost
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IStyleSheetList StyleSheets { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IStyleSheetReference
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IStyleSheet Sheet { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Carries the parts of a CSS counter reference as plain strings: identifier, list style and
    /// separator text.
    /// </summary>
    interface ICounter
    {
        string Separator { get; }
        string ListStyle { get; }
        string Identifier { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Gives a value's CSS text together with its type tag from the SharpVectors CSS DOM, so
    /// callers can branch on the tag.
    /// </summary>
    interface ICssValueBase
    {
        string CssText { get; }
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssValueType CssValueType { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IStyledElement
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleDeclaration Style { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Names each edge of a CSS rect, so callers read edges by property rather than by the order
    /// that CSS text uses.
    /// </summary>
    interface ICssRect
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Left { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Bottom { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Right { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Top { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Offers both the three CSS channel values and a ready System.Drawing.Color, so drawing code
    /// does not have to convert channels.
    /// </summary>
    interface ICssRgbColor
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Red { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Green { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssPrimitiveValue Blue { get; }
        System.Drawing.Color Color { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The only argument is the sender, so a listener has to query the sender to learn the new
    /// value.
    /// </summary>
    interface IValueChangeListener
    {
        void ChangeValue(object sender);
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The out modifier is required because the covariant ILayoutSegment exposes Tail as this
    /// delegate type; without it, that interface would not compile.
    /// </summary>
    delegate ILayoutSegment<T> SegmentFactory<out T>(int size);
    /// <summary>
    /// Describes one piece of a layout step: Size and Body describe this piece, Tail builds the
    /// continuation for a given size, and the flags report how the step ended. The flags are
    /// independent, so nothing here prevents more than one of them from being true.
    /// </summary>
    interface ILayoutSegment<out T>
    {
        int Size { get; }
        T Body { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.SegmentFactory<T> Tail { get; }
        bool IsFailed { get; }
        bool IsSplit { get; }
        bool IsCompleted { get; }
        bool IsPageBreak { get; }
        bool IsPageBreakAfter { get; }
        GrapeCity.ActiveReports.Layout.EndSection EndSection { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Item is typed as object, so consumers cast it to the kind they expect; dimensions come both
    /// as separate ints and as a Size&lt;int&gt;.
    /// </summary>
    interface ILayoutItem
    {
        object Item { get; }
        int Width { get; }
        int Height { get; }
        GrapeCity.ActiveReports.Layout.Size<int> Size { get; }
        GrapeCity.ActiveReports.Layout.Arrangement2 Arrangement { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A container holds any number of children, while ILayoutWrapper holds exactly one; both are
    /// ILayoutItem, so layout trees can nest to any depth.
    /// </summary>
    interface ILayoutContainer : GrapeCity.ActiveReports.Core.Rendering.Internal.ILayoutItem
    {
        System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Core.Rendering.Internal.ILayoutItem> Content { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ILayoutWrapper : GrapeCity.ActiveReports.Core.Rendering.Internal.ILayoutItem
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ILayoutItem Content { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Returns a running total as a Variant for the aggregate that the AggregateInfo argument
    /// describes.
    /// </summary>
    interface ICumulativeTotalsProvider
    {
        GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant GetCumulativeTotals(GrapeCity.ActiveReports.Core.Rendering.Internal.CumulativeAggregates.AggregateInfo info);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IDumpable
    {
        System.Collections.Generic.IDictionary<string, object> Dump { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IReportItemsStatus
    {
        bool HasReportItems { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// UpdateRowSpan returns a cell instead of void, so callers should continue with the returned
    /// cell; the interface does not say whether it is the same instance.
    /// </summary>
    interface ISpanCell<out T>
    {
        int Size { get; }
        int RowSpan { get; }
        int ColSpan { get; }
        object Item { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ISpanCell<T> UpdateRowSpan(int rowSpan);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Adds a drawing offset and a page number that callers can both read and set.
    /// </summary>
    interface IPagedContentRange : GrapeCity.ActiveReports.Extensibility.Layout.IContentRange
    {
        System.Drawing.PointF Offset { get; }
        int CurrentPageNumber { get; set; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ISectionArea : GrapeCity.ActiveReports.Extensibility.Layout.ILayoutSection, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea
    {
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase ReportSection { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Joins a fixed-page layout range with a content range and links it to its rendered page.
    /// </summary>
    interface IFixedPageRange : GrapeCity.ActiveReports.Extensibility.Layout.IFixedPageLayoutRange, GrapeCity.ActiveReports.Extensibility.Layout.IContentRange
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IRenderedPage Page { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Carries page size and four margins as Length values, plus orientation and a base style.
    /// </summary>
    interface IRenderedPage : GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPage, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent, System.IServiceProvider, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItemContainer, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IToggleReceiver
    {
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style { get; }
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation PaperOrientation { get; }
        GrapeCity.ActiveReports.PageReportModel.Length Width { get; }
        GrapeCity.ActiveReports.PageReportModel.Length Height { get; }
        GrapeCity.ActiveReports.PageReportModel.Length LeftMargin { get; }
        GrapeCity.ActiveReports.PageReportModel.Length TopMargin { get; }
        GrapeCity.ActiveReports.PageReportModel.Length RightMargin { get; }
        GrapeCity.ActiveReports.PageReportModel.Length BottomMargin { get; }

        /// <summary>
        /// Unlike Style, this takes a data scope, so the returned style can differ from one scope
        /// to another.
        /// </summary>
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle GetStyleForDataScope(GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Adds three pagination settings: blank-row repetition, a per-page cap on detail rows and
    /// orphaned-header prevention.
    /// </summary>
    interface ITableDataRegion : GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITable, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IOverflowItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent, System.IServiceProvider, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDocumentMapItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISectionRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPageRegion, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IFixedSizeItem
    {
        GrapeCity.ActiveReports.PageReportModel.RepeatBlankRows RepeatBlankRows { get; }
        int MaxDetailsPerPage { get; }
        bool PreventOrphanedHeader { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ITableGroupRegion : GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table.ITableGroup, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IToggleReceiver, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDocumentMapItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISectionRegion
    {
        bool PreventOrphanedHeader { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Joins a data scope with the expression evaluator service, so one object both supplies scope
    /// data and evaluates ExpressionInfo values.
    /// </summary>
    interface IDataScopeEvaluator : GrapeCity.ActiveReports.Rendering.IDataScopeInternal, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService
    {
        bool NoRows { get; }
    }

}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Resolves a Uri to a resource rather than to a bare stream, so callers get the encoding, MIME
    /// type and redirect target along with the data.
    /// </summary>
    interface IUriContentLoader
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IContentResource GetContent(System.Uri uri);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Open is a method while the other members are properties, so callers can read the metadata
    /// without opening the stream.
    /// </summary>
    interface IContentResource
    {
        System.IO.Stream Open();
        System.Text.Encoding Encoding { get; }
        string MimeType { get; }
        System.Uri Redirect { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICellSpan
    {
        GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea Content { get; }
        int RowSpan { get; }
        int ColSpan { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A layout area that is also a span, with integer bounds and an interactivity flag added.
    /// </summary>
    interface ICellArea : GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea, GrapeCity.ActiveReports.Core.Rendering.Internal.ICellSpan
    {
        GrapeCity.ActiveReports.Layout.Rect<int> Bounds { get; }
        bool IsInteractive { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Identifiers for toggle, action and sorting events, each beginning with a period, shared as
    /// constants so that every user spells them the same way.
    /// </summary>
    static class EventIds
    {
        public const string ToggleEventId = ".toggle";
        public const string ActionEventId = ".action";
        public const string SortingEventId = ".sorting";
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Ties one rendered report item to its data scope, the program that computes its properties,
    /// its model definition and its key.
    /// </summary>
    interface IReportItemRender : GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent, System.IServiceProvider, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDocumentMapItem
    {
        GrapeCity.ActiveReports.Rendering.IDataScopeInternal DataScope { get; }
        GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> Program { get; }
        GrapeCity.ActiveReports.PageReportModel.ReportItem ReportItemDefinition { get; }
        GrapeCity.ActiveReports.Rendering.Components.ReportItemKey ReportItemKey { get; }
        bool RequiresRenderingServices { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Follows the Try pattern; C# requires implementers to assign value even when they return
    /// false.
    /// </summary>
    interface ILocalizationService
    {
        bool TryGetLocalizedValue(string propertyName, out string value);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Adds a localization service to the program services, so program code reaches localized
    /// values through the same services object.
    /// </summary>
    interface IProgramLocalizationServices : GrapeCity.ActiveReports.Rendering.Components.IProgramServices
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ILocalizationService LocalizationService { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IEvalProgram<out T> : GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<T>, GrapeCity.ActiveReports.Rendering.Components.IProgram
    {
        GrapeCity.ActiveReports.Rendering.Components.EvalFunc<string> NoRows { get; }
        GrapeCity.ActiveReports.Rendering.Components.EvalFunc<string> PageName { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Creates two BorderDrawingStyle values by casting integers; C# allows any value of the
    /// underlying type, so code compares against these named constants instead of the raw numbers.
    /// </summary>
    static class SpecialBorderStyles
    {
        internal const GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle NoValue = (GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle) 255;
        internal const GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle EmptyValue = (GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle) 254;
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    delegate T ScopeFunc<T>(GrapeCity.ActiveReports.Rendering.IDataScopeInternal scope);
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ITocEntry
    {
        string Path { get; }
        int Level { get; }
        string Label { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Measure returns a size within the given constraints using text metrics and a canvas; Render
    /// draws into the given bounds on a map render device.
    /// </summary>
    interface IMapComponent
    {
        System.Drawing.SizeF Measure(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider tm, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, System.Drawing.SizeF constraints);
        void Render(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice device, System.Drawing.RectangleF bounds);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Receives, besides the device, an IPointTransform for mapping points and the MapLayerLevel to
    /// draw.
    /// </summary>
    interface IMapLayerRenderer
    {
        void Render(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice device, GrapeCity.ActiveReports.Core.Rendering.Internal.IPointTransform transform, GrapeCity.ActiveReports.Rendering.Components.Map.MapLayerLevel level);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ITileSource
    {
        System.IO.Stream GetTileImage();
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Has the same Measure and Render shape as IMapComponent but is declared as a separate
    /// interface.
    /// </summary>
    interface IMapSizedComponent
    {
        System.Drawing.SizeF Measure(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider tm, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, System.Drawing.SizeF constaints);
        void Render(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice context, System.Drawing.RectangleF bounds);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Both methods return a fit result through isFit, so a caller gets a size or an arrangement
    /// together with whether it fitted, in one call.
    /// </summary>
    interface IFitMeasurable
    {
        System.Drawing.SizeF Measure(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider tm, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, System.Drawing.SizeF constraints, out bool isFit);
        void Arrange(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider tm, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, System.Drawing.RectangleF bounds, out bool isFit);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Maps points to points as IEnumerable, which may be produced lazily, so a caller that reads
    /// the result twice should materialize it first.
    /// </summary>
    interface IPointTransform
    {
        System.Collections.Generic.IEnumerable<System.Drawing.PointF> Transform(System.Collections.Generic.IEnumerable<System.Drawing.PointF> points);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A CSS rule that exposes a style declaration, the same member that IStyledElement has.
    /// </summary>
    interface IFontFaceRule : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleDeclaration Style { get; }
    }
}


