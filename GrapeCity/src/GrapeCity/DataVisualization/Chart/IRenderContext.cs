/*
 * Declares the mutable state carried alongside IRender through layout and drawing; the _layout
 * methods of ISeriesView, ISankeyXyNodeView and ISankeyNodeLabelView take both. Every property has
 * a getter and a setter. Together they hold collected label rectangles, plot area and margin
 * rectangles, temporary layout lists, hover, selection and overlap flags, and z-level bookkeeping.
 * _pushContext and _popContext keep a stack of IQueryInterface contexts beside these properties.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRenderContext :IQueryInterface
    {
        void _pushContext(IQueryInterface context);
        /// <summary>
        /// Returns the removed entry typed only as IQueryInterface, so callers must query it for
        /// the interface they need.
        /// </summary>
        IQueryInterface _popContext();

        /// <summary>
        /// Data labels and axis labels are kept as _RectangleShape lists, while legend, header and
        /// footer labels use plain IRectangle lists.
        /// </summary>
        List<_RectangleShape> _labels
        {
            get;set;
        }

        IRectangle _dataLabelClipRectangle
        {
            get;set;
        }

        bool _renderLabel
        {
            get;set;
        }

        List<_RectangleShape> _axisLabels
        {
            get;set;
        }

        List<IRectangle> _legendsLabels
        {
            get;set;
        }

        List<IRectangle> _headerLabels
        {
            get;set;
        }

        List<IRectangle> _footerLabels
        {
            get;set;
        }

        IRectangle _innerPlotAreaRect
        {
            get;set;
        }

        IRectangle _plotsMarginRectangle
        {
            get;set;
        }

        IRectangle _textAnnotationSymbolRect
        {
            get;set;
        }

        ISize _originalLegendSize
        {
            get;set;
        }

        List<_RectangleShape> _tmpAxisLabels
        {
            get;set;
        }

        ISize _legendSymbolSize
        {
            get;set;
        }

        IRectangle _lineCartesianCoordinateSystemContent
        {
            get;set;
        }

        bool _checkOverlap
        {
            get;set;
        }

        IRectangle _otherSideRect
        {
            get;set;
        }

        List<double> _tmpGroupGridLinePositions
        {
            get;set;
        }

        bool _hovered
        {
            get;set;
        }

        bool _altStyle
        {
            get;set;
        }

        _BaseLine _areaBaseLine
        {
            get;set;
        }

        bool _fTextOverlay
        {
            get;set;
        }

        /// <summary>
        /// Nullable, so the absence of a radial angle can be told apart from an angle of zero.
        /// </summary>
        double? _radialAngle
        {
            get;set;
        }

        double _scrollableViewZIndex
        {
            get;set;
        }

        bool _ignoreWrap
        {
            get; set;
        }

        bool _ignored
        {
            get; set;
        }

        Options.ISelectionStyleOption apiSelectedStyle
        {
            get;
            set;
        }

        bool hasSelectionInPlotArea
        {
            get;
            set;
        }

        bool selected
        {
            get;
            set;
        }

        /// <summary>
        /// Holds an int level, whereas _scrollableViewZIndex is a double; _zLevels holds values of
        /// this same int type.
        /// </summary>
        int _currentZLevel
        {
            get;
            set;
        }

        List<int> _zLevels
        {
            get;
            set;
        }

        /// <summary>
        /// The kind of image being rendered; null when no kind is set.
        /// </summary>
        RenderImageType? _imageType
        {
            get;
            set;
        }
    }
}
