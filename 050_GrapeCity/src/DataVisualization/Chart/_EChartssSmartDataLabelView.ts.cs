/*
 * Provides the label view for one radial bar point. It keeps a label shape, built from the label
 * text and the option's shape setting, and hands size, rectangle, refresh and the final drawing to
 * that shape. The label style is built in layers from the chart, plot area, plot and text options,
 * with later layers overriding earlier ones. When the option defines a connecting line, a polyline
 * through `linePoints` is drawn before the shape, so the shape paints over the line's end.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.Enterprise.Data.Common;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartsDataLabelView : _DataLabelView<IBarRadialCartesianPointView, IBelrovanRadialPlotSmartDataLabelOption>, IPointDataLabelView, IDataLabelView, IOverlapLabelView, ILabelView, IView, IQueryInterface, IViewModel, IModel, IEChartsDataLabelView
    {
        private readonly _EChartsLabelShape _shape;
        public _EChartsDataLabelView(IBarRadialCartesianPointView pointView, IDataLabelContent content, IBelrovanRadialPlotSmartDataLabelOption option):
            base(pointView,content, option)
        {
            linePoints = new List<IPoint>();
            // The shape is created once here, so later changes to the content text do not reach
            // it.
            _shape = _EChartsLabelShape._from(this, content.text,option.shape);
        }

        public IPointView _getPointView()
        {
            return _ownerView;
        }

        public IBarRadialCartesianPointView _radialBarPointView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Starts empty and is drawn in list order. The public setter lets the list be replaced
        /// from outside this class.
        /// </summary>
        public List<IPoint> linePoints { get; set; }

        public void _refresh(IRender render) {
            _shape._refresh(render);
        }

        public ISize _getSize()
        {
            return _shape._getShapeSize();
        }

        public IRectangle _getRectangle()
        {
            return _shape._getRectangle();
        }

        protected override TextOverflow _textOverflow()
        {
            return TextOverflow.Clip;
        }

        protected override HAlign? _textAlignment()
        {
            return null;
        }

        /// <summary>
        /// Text styles are applied from the chart config, then the plot area, then the plot config,
        /// then this point's text option, so the most specific setting wins. Background fill uses
        /// the chart, plot area and text option, but not the plot config.
        /// </summary>
        protected override IStyle _createStyle()
        {
            var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            _OptionUtility._applyTextStyleOption(style, _ownerView._getPlotView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, _ownerView._getPlotView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, _ownerView._getPlotView()._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, _ownerView._getTextOption().textStyle);
            // The fill is reset to none first, so the label has no background unless one of the
            // following options sets it.
            _StyleUtility._applyFill(style, _CssColor._none());
            _OptionUtility._applyFillOption(style, _ownerView._getPlotView()._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, _ownerView._getPlotView()._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, _ownerView._getTextOption().style.backgroundColor);
            _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
            // The stroke defaults to the point's colour before any line-style options can override
            // it.
            _StyleUtility._applyStroke(style, _defaultStrokeColor());
            _OptionUtility._applyLineStyleFromStyleOption(style, _ownerView._getPlotView()._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, _ownerView._getPlotView()._getDefinition()._plotAreaOption.style);
            // The label option's own style is applied last, so its line settings override those of
            // the chart and the plot area.
            _OptionUtility._applyLineStyleFromStyleOption(style, __option.style);
            return style;
        }

        protected override IColor _defaultStrokeColor()
        {
            return _ownerView._getPointColor();
        }

        protected void _renderConnectingLine(IRender render, IRenderContext context) {
            if (__option.connectingLine == null)
                return;
            render.beginTransform();
            _applyConnectingLineStyle(render);
            // The point list is split into parallel x and y arrays that keep the same index order.
            render.drawLines(ArrayExtension.map(linePoints, (a) => a.x), ArrayExtension.map(linePoints, (a) => a.y),null,null);
            render.restoreTransform();
        }
        protected void _applyConnectingLineStyle(IRender render) {
            ILineStyleOption connectingLine = __option.connectingLine;
            if (connectingLine == null)
                return;
            IStyle pointStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            _OptionUtility._applyLineStyleOption(pointStyle, connectingLine);
            // A connecting line with no stroke colour falls back to the point's colour, so the
            // line matches its bar.
            if (pointStyle.stroke == null)
                pointStyle.stroke = _defaultStrokeColor();
            _StyleUtility._applyStyle(render, pointStyle);
        }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The connecting line is drawn only when there is label text, while the shape is drawn
            // every time.
            if(__text != null)
                _renderConnectingLine( render, context);
            _shape._draw(render);
        }

    }
}
