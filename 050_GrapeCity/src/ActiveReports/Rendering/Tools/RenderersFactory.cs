/*
 * Chooses the renderer for a report item through one shared instance. Wrapper items are unwrapped
 * to the item they hold, and an item that supplies its own renderer wins. Graphics renderers are
 * then picked by item type, and anything left over goes to ReportItemsFactories. Bullet and
 * sparkline graphics are served through wrappers built from factory delegates held in static
 * fields.
 */
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
    using GrapeCity.ActiveReports.FormattedText;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.BandedList;
    using GrapeCity.ActiveReports.Rendering.Components.Barcode;
    using GrapeCity.ActiveReports.Rendering.Components.Bullet;
    using GrapeCity.ActiveReports.Rendering.Components.Matrix;
    using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
    using GrapeCity.ActiveReports.Rendering.Components.Table;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.InputField;
    using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix;

    using IGraphicsRenderer = GrapeCity.ActiveReports.Drawing.IGraphicsRenderer;

    public sealed class RenderersFactory : IRenderersFactory
    {
        private RenderersFactory()
        {
        }

        public T GetRenderer<T>(IReportItem item) where T : class, IRenderer
        {
            // Proxies, adapters and wrappers recurse on the item they hold, so several layers of
            // wrapping are peeled, one per call, before any other rule applies.
            if (item is TextboxProxy proxy)
                return GetRenderer<T>(proxy.Prototype);

            if (item is CustomReportItemAdapter adapter)
                return GetRenderer<T>(adapter.OriginalReportItem);

            if (item is TextBoxWrapper wrapper)
                return GetRenderer<T>(wrapper.Original);

            if (item is IReportItemRenderersFactory itemFactory)
            {
                // A null answer from the item's own factory is not final, and the lookup continues
                // with the type rules below.
                var itemRenderer = itemFactory.GetRenderer<T>();
                if (itemRenderer != null)
                    return itemRenderer;
            }

            if (typeof(T) == typeof(IGraphicsRenderer))
            {
                IGraphicsRenderer renderer;
                // The checks run top to bottom and the first match wins, so an item that
                // implements more than one listed type gets the renderer of the earliest matching
                // branch.
                if (item is FormattedTextReportItem)
                    renderer = FormattedTextRenderer.Instance;
                else if (item is Barcode)
                    renderer = BarcodeGraphicalRenderer.Instance;
                else if (item is IMap)
                    renderer = MapAreaRenderer.Instance;
                else if (item is IBulletChart)
                    renderer = BulletGraphicalRenderer;
                else if (item is ISparklineChart)
                    renderer = SparklineGraphicalRenderer;
                else if (item is InputReportItem)
                    renderer = InputFieldRenderer.Instance;
                else if (item is Band || item is BandedList || item is CheckBox || item is TextBox
                    || item is ContentPlaceHolder || item is Image || item is Tablix || item is Table
                    || item is Matrix || item is List || item is ListContent || item is IChart
                    || item is ITocList || item is ILine || item is FixedPage || item is ShapeReportItem
                    || item is Subreport || item is MemoryImage || item is IRectangle)
                    renderer = GraphicalRenderer.Instance;
                else
                    renderer = ReportItemsFactories.GetRenderer<IGraphicsRenderer>(item);

                // The round trip through object is needed because the compiler cannot convert
                // IGraphicsRenderer to the open type T. The typeof check above guarantees the cast
                // succeeds.
                return (T)(object)renderer;
            }

            // Text renderers are chosen here only for ITextItem items, and other requests for
            // ITextRenderer fall through to ReportItemsFactories.
            if (typeof(T) == typeof(ITextRenderer) && item is ITextItem)
                return (T)(object)TextRenderer.Instance;

            return ReportItemsFactories.GetRenderer<T>(item);
        }

        #region Graphical renderers

        /// <summary>
        /// Each of these two fields is given a delegate that builds the implementation, not an
        /// implementation object itself.
        /// </summary>
        static readonly IGraphicsRenderer BulletGraphicalRenderer =
            new GrapeCity.ActiveReports.Core.Rendering.Internal.LazyGraphicalRenderer(() => new GrapeCity.ActiveReports.Core.Rendering.Internal.BulletGraphicalRendererImpl());

        static readonly IGraphicsRenderer SparklineGraphicalRenderer =
            new GrapeCity.ActiveReports.Core.Rendering.Internal.LazyGraphicalRenderer(() => new GrapeCity.ActiveReports.Core.Rendering.Internal.SparklineGraphicalRendererImpl());

        #endregion

        public static readonly RenderersFactory Instance = new RenderersFactory();
    }
}
