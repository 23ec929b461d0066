/*
 * Data label view for one point of a radial bar plot, drawn as a shape with an optional connecting
 * polyline. The constructor starts linePoints as an empty list and builds the label shape from the
 * text content and option.shape. Size, rectangle and refresh all delegate to that shape.
 * linePoints is public and settable, so its vertices come from outside this class. Drawing renders
 * the connecting line through those points first, and only when text exists and a connectingLine
 * option is set; the label shape is then drawn on top.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EChartsDataLabelView : _DataLabelView<IBarRadialCartesianPointView, IBelrovanRadialPlotSmartDataLabelOption>, IPointDataLabelView, IEChartsDataLabelView
    {
        /// <summary>
        /// Vertices of the connecting line in drawing order. The list starts empty, so until points
        /// are assigned, drawLines receives empty coordinate lists.
        /// </summary>
        private List<IPoint> linePointsValue;
        public List<IPoint> linePoints
        {
            get
            {
                return this.linePointsValue;
            }
            set
            {
                this.linePointsValue = value;
            }
        }

        private readonly _EChartsLabelShape labelShape;

        public _EChartsDataLabelView(IBarRadialCartesianPointView pointView, IDataLabelContent content, IBelrovanRadialPlotSmartDataLabelOption option) : base(pointView, content, option)
        {
            linePoints = new List<IPoint>();
            this.labelShape = _EChartsLabelShape._from(this, content.text, option.shape);
        }

        public IPointView _getPointView()
        {
            return _ownerView;
        }

        public IBarRadialCartesianPointView _radialBarPointView()
        {
            return _ownerView;
        }

        public void _refresh(IRender render)
        {
            this.labelShape._refresh(render);
        }

        public ISize _getSize()
        {
            return this.labelShape._getShapeSize();
        }

        public IRectangle _getRectangle()
        {
            return this.labelShape._getRectangle();
        }

        protected override TextOverflow _textOverflow()
        {
            return TextOverflow.Clip;
        }

        protected override HAlign? _textAlignment()
        {
            return null;
        }

        protected override IStyle _createStyle()
        {
            // Text style layers are applied from broadest to narrowest: chart config, plot area,
            // plot config, then the point's text option. Each later layer overrides the earlier
            // ones for the settings it sets.
            var style = _StyleUtility._buildStyle();
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getTextOption().textStyle);
            // Fill is reset to none first, so the label stays transparent unless one of the
            // background colors below sets it. The plot config contributes no background layer.
            _StyleUtility._applyFill(style, _CssColor.NoneColor());
            _OptionUtility._applyFillOption(style, _ownerView._getPlotView()._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, _ownerView._getPlotView()._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, _ownerView._getTextOption().style.backgroundColor);
            // The default border and the point-color stroke come before the line style options. An
            // explicit line style in the chart config, the plot area or this label's option
            // therefore overrides the point color.
            _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
            _StyleUtility._applyStroke(style, this._defaultStrokeColor());
            _OptionUtility._applyLineStyleFromStyleOption(style, _ownerView._getPlotView()._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, _ownerView._getPlotView()._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, this.__option.style);
            return style;
        }

        protected override IColor _defaultStrokeColor()
        {
            // Borders and unstyled connecting lines take the color of the data point they label.
            return _ownerView._getPointColor();
        }

        protected void _renderConnectingLine(IRender render, IRenderContext context)
        {
            if (this.__option.connectingLine == null)
                return;
            // The line style is applied after beginTransform, and restoreTransform closes the
            // bracket once the line has been drawn.
            render.beginTransform();
            this._applyConnectingLineStyle(render);
            // x and y go to drawLines as two parallel lists projected from linePoints in the same
            // order.
            render.drawLines(this.linePoints.map(point => point.x), this.linePoints.map(point => point.y));
            render.restoreTransform();
        }

        protected void _applyConnectingLineStyle(IRender render)
        {
            var connectingLine = this.__option.connectingLine;
            if (connectingLine == null)
                return;
            var style = _StyleUtility._buildStyle();
            _OptionUtility._applyLineStyleOption(style, connectingLine);
            // A connecting line with no color of its own is stroked in the point color.
            if (style.stroke == null)
                style.stroke = this._defaultStrokeColor();
            _StyleUtility._applyStyle(render, style);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The connecting line is drawn first, so the label shape paints over its end.
            if (this.__text != null)
                this._renderConnectingLine(render, context);
            this.labelShape.Draw(render);
        }
    }
}
