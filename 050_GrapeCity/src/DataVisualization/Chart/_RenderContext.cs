/*
 * Holds the mutable state that chart rendering code shares while drawing, such as collected label
 * rectangles, layout rectangles and sizes, and per-element flags, plus a private stack of context
 * objects. Callers push a context before rendering a part of the chart and pop it afterwards, so
 * pushes and pops must stay paired. While a context is on the stack, queryInterface can find it by
 * the name of an interface it answers to.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;


namespace GrapeCity.DataVisualization.Chart
{
	public class _RenderContext : IRenderContext, IQueryInterface
	{
		/// <summary>
		/// Filled only through _pushContext and _popContext, and read by queryInterface; code
		/// outside this class never sees the list itself.
		/// </summary>
		private readonly List<IQueryInterface> _contextesStack = new List<IQueryInterface>();

		/// <summary>
		/// Lists start empty so rendering code can append to them at once. Rectangles, sizes, the
		/// base line and the radial angle start null, so readers must handle null until some step
		/// assigns them. Flags start false and z values start at zero.
		/// </summary>
		public _RenderContext()
		{
			_labels = new List<_RectangleShape>();
			_axisLabels = new List<_RectangleShape>();
			_legendsLabels = new List<IRectangle>();
			_headerLabels = new List<IRectangle>();
			_footerLabels = new List<IRectangle>();
			_tmpAxisLabels = new List<_RectangleShape>();
			_tmpGroupGridLinePositions = new List<double>();
			apiSelectedStyle = null;
			_dataLabelClipRectangle = null;
			_innerPlotAreaRect = null;
			_plotsMarginRectangle = null;
			_textAnnotationSymbolRect = null;
			_originalLegendSize = null;
			_legendSymbolSize = null;
			_lineCartesianCoordinateSystemContent = null;
			_otherSideRect = null;
			_areaBaseLine = null;
			_radialAngle = null;
			_renderLabel = false;
			hasSelectionInPlotArea = false;
			_checkOverlap = false;
			_hovered = false;
			selected = false;
			_altStyle = false;
			_fTextOverlay = false;
			_ignoreWrap = false;
			_scrollableViewZIndex = 0d;
			_ignored = false;
			_currentZLevel = 0;
			_zLevels = new List<int>();
		}

		public List<_RectangleShape> _labels
		{
			get;
			set;
		}

		public List<_RectangleShape> _axisLabels
		{
			get;
			set;
		}

		public List<IRectangle> _legendsLabels
		{
			get;
			set;
		}

		public List<IRectangle> _headerLabels
		{
			get;
			set;
		}

		public List<IRectangle> _footerLabels
		{
			get;
			set;
		}

		public List<_RectangleShape> _tmpAxisLabels
		{
			get;
			set;
		}

		public List<double> _tmpGroupGridLinePositions
		{
			get;
			set;
		}

		public ISelectionStyleOption apiSelectedStyle
		{
			get;
			set;
		}

		public IRectangle _dataLabelClipRectangle
		{
			get;
			set;
		}

		public IRectangle _innerPlotAreaRect
		{
			get;
			set;
		}

		public IRectangle _plotsMarginRectangle
		{
			get;
			set;
		}

		public IRectangle _textAnnotationSymbolRect
		{
			get;
			set;
		}

		public ISize _originalLegendSize
		{
			get;
			set;
		}

		public ISize _legendSymbolSize
		{
			get;
			set;
		}

		public IRectangle _lineCartesianCoordinateSystemContent
		{
			get;
			set;
		}

		public IRectangle _otherSideRect
		{
			get;
			set;
		}

		public _BaseLine _areaBaseLine
		{
			get;
			set;
		}

		public double? _radialAngle
		{
			get;
			set;
		}

		public bool _ignored
		{
			get;
			set;
		}

		public bool _renderLabel
		{
			get;
			set;
		}

		public bool hasSelectionInPlotArea
		{
			get;
			set;
		}

		public bool _checkOverlap
		{
			get;
			set;
		}

		public bool _hovered
		{
			get;
			set;
		}

		public bool selected
		{
			get;
			set;
		}

		public bool _altStyle
		{
			get;
			set;
		}

		public bool _fTextOverlay
		{
			get;
			set;
		}

		public bool _ignoreWrap
		{
			get;
			set;
		}

		public double _scrollableViewZIndex
		{
			get;
			set;
		}

		public int _currentZLevel
		{
			get;
			set;
		}

		public List<int> _zLevels
		{
			get;
			set;
		}

		/// <summary>
		/// Each push should be matched by a later _popContext, or the context stays visible to
		/// queryInterface for the rest of the render.
		/// </summary>
		public void _pushContext(IQueryInterface context)
		{
			_contextesStack.push(context);
		}

		public IQueryInterface _popContext()
		{
			return _contextesStack.pop();
		}

		/// <summary>
		/// Asks each stacked context, in the order reverse() yields them, whether it answers to
		/// name. It returns the first context that gives a non-null answer, not the answer itself,
		/// and null when the stack is empty or no context answers.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			foreach (IQueryInterface item in _contextesStack.reverse())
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
