/*
 * Holds the mutable state shared across a chart render: label and axis-label rectangle lists,
 * layout rectangles and sizes, rendering flags and z-level data, all settable properties starting
 * empty, null, false or zero. It also keeps a stack of query contexts. Callers push a context
 * before work that needs it and pop it afterward, and queryInterface searches that stack for the
 * pushed context that answers a given interface name.
 */
#nullable disable
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RenderContext : IRenderContext, IQueryInterface
    {
        public  _RenderContext()
        {
        }
        /// <summary>
        /// Callers must pair each push with a pop, because queryInterface sees whatever is still on
        /// the list; a missed pop leaves a stale context visible to later lookups.
        /// </summary>
        private readonly System.Collections.Generic.List<IQueryInterface> _contextStack = new  List<IQueryInterface>();
        public void _pushContext(IQueryInterface context)
        {
            this._contextStack.push(context);
        }
        public IQueryInterface _popContext()
        {
            return this._contextStack.pop();
        }
        public System.Collections.Generic.List<_RectangleShape> _labels { get; set; } = new System.Collections.Generic.List<_RectangleShape>();
        public System.Collections.Generic.List<_RectangleShape> _axisLabels { get; set; } = new System.Collections.Generic.List<_RectangleShape>();
        public System.Collections.Generic.List<IRectangle> _legendsLabels { get; set; } = new System.Collections.Generic.List<IRectangle>();
        public System.Collections.Generic.List<IRectangle> _headerLabels { get; set; } = new System.Collections.Generic.List<IRectangle>();
        public System.Collections.Generic.List<IRectangle> _footerLabels { get; set; } = new System.Collections.Generic.List<IRectangle>();
        public System.Collections.Generic.List<_RectangleShape> _tmpAxisLabels { get; set; } = new System.Collections.Generic.List<_RectangleShape>();
        public System.Collections.Generic.List<double> _tmpGroupGridLinePositions { get; set; } = new System.Collections.Generic.List<double>();
        public GrapeCity.DataVisualization.Options.ISelectionStyleOption apiSelectedStyle { get; set; } = null;
        public IRectangle _dataLabelClipRectangle { get; set; } = null;
        public IRectangle _innerPlotAreaRect { get; set; } = null;
        public IRectangle _plotsMarginRectangle { get; set; } = null;
        public IRectangle _textAnnotationSymbolRect { get; set; } = null;
        public ISize _originalLegendSize { get; set; } = null;
        public ISize _legendSymbolSize { get; set; } = null;
        public IRectangle _lineCartesianCoordinateSystemContent { get; set; } = null;
        public IRectangle _otherSideRect { get; set; } = null;
        public _BaseLine _areaBaseLine { get; set; } = null;
        /// <summary>
        /// Being nullable, null here means no angle has been set, which is distinct from an angle
        /// of zero.
        /// </summary>
        public double? _radialAngle { get; set; }
        public bool _ignored { get; set; } = false;
        public bool _renderLabel { get; set; } = false;
        public bool hasSelectionInPlotArea { get; set; } = false;
        public bool _checkOverlap { get; set; } = false;
        public bool _hovered { get; set; } = false;
        public bool selected { get; set; } = false;
        public bool _altStyle { get; set; } = false;
        public bool _fTextOverlay { get; set; } = false;
        public bool _ignoreWrap { get; set; } = false;
        public double _scrollableViewZIndex { get; set; } = 0;
        public int _currentZLevel { get; set; } = 0;
        public List<int> _zLevels { get; set; } = new List<int>();
        /// <summary>
        /// Null means no image type has been set, as distinct from any enum member.
        /// </summary>
        public RenderImageType? _imageType { get; set; }
        /// <summary>
        /// Resolves a name by iterating the stack through reverse() and asking each context in
        /// turn. The first context whose own queryInterface(name) is non-null is returned, and it
        /// is the context itself rather than that result. An empty stack or no match gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            foreach (var item in this._contextStack.reverse())
            {
                if (item.queryInterface(name) != null)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
