/*
 * Point data labels work out their text overflow, alignment and drawing style by walking layered
 * options, from the label's own settings out to the plot, plot-area and chart-wide settings.
 * Layout can rotate the label and move the connecting line's end onto the edge of the rotated box.
 * Drawing paints that connecting line before the label itself. Attachment agents ask a list of
 * query proxies, newest first, before falling back to the object itself. The manager hands back
 * the first agent whose type matches and whose filter accepts the object.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Basic.Drawing;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public abstract class _PointDataLabelView<TOwnerView> : _DataLabelView<TOwnerView, IPlotConfigTextOption>, IPointDataLabelView where TOwnerView : IPointView
    {
        /// <summary>
        /// Holds the same owner that the base stores as _ownerView, but typed as TOwnerView so
        /// subclasses can use point-specific members without casting.
        /// </summary>
        protected readonly TOwnerView _pointView;

        public _PointDataLabelView(TOwnerView ownerView, IDataLabelContent content, IPlotConfigTextOption option)
            : base(ownerView, content, option)
        {
            this._pointView = ownerView;
        }

        public IPointView _getPointView()
        {
            return (IPointView)this._ownerView;
        }

        /// <summary>
        /// A missing maxWidth means no limit: null gives double.MaxValue, while 120 gives 120.
        /// </summary>
        public double maxWidth => this.__option.maxWidth == null ? double.MaxValue : this.__option.maxWidth.Value;

        protected override TextOverflow _textOverflow()
        {
            // The most specific setting wins, checked as label, plot config, plot area, then chart
            // config; if all four are null the result is Clip.
            var textOverflow = this.__option.textStyle.overflow;
            if (textOverflow == null)
            {
                textOverflow = this._ownerView._getPlotView()._getDefinition()._plotConfigOption.textStyle.overflow;
            }
            if (textOverflow == null)
            {
                textOverflow = this._ownerView._getPlotView()._getDefinition()._plotAreaOption.textStyle.overflow;
            }
            if (textOverflow == null)
            {
                textOverflow = this._ownerView._getPlotView()._getDefinition()._dvConfigOption.textStyle.overflow;
            }
            return textOverflow._toNonNullEnum(TextOverflow.Clip);
        }

        protected override HAlign? _textAlignment()
        {
            // Uses the same precedence as _textOverflow, but returns null when no layer sets an
            // alignment rather than picking a default.
            var textAlignment = this.__option.textStyle.alignment;
            if (textAlignment != null)
            {
                return textAlignment;
            }
            textAlignment = this._ownerView._getPlotView()._getDefinition()._plotConfigOption.textStyle.alignment;
            if (textAlignment != null)
            {
                return textAlignment;
            }
            textAlignment = this._ownerView._getPlotView()._getDefinition()._plotAreaOption.textStyle.alignment;
            if (textAlignment != null)
            {
                return textAlignment;
            }
            textAlignment = this._ownerView._getPlotView()._getDefinition()._dvConfigOption.textStyle.alignment;
            if (textAlignment != null)
            {
                return textAlignment;
            }
            return null;
        }

        protected override IStyle _createStyle()
        {
            // Text styles are applied from broadest to narrowest, so each later call overrides the
            // one before; for example, a plot-config font size replaces a chart-wide one.
            var style = _StyleUtility._buildStyle();

            //textStyle
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getPlotView()._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._ownerView._getTextOption().textStyle);
            //style
            _StyleUtility._applyFill(style, _CssColor._none());

            _OptionUtility._applyFillOption(style, this._ownerView._getPlotView()._getDefinition()._dvConfigOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, this._ownerView._getPlotView()._getDefinition()._plotAreaOption.style.backgroundColor);
            _OptionUtility._applyFillOption(style, this._ownerView._getTextOption().style.backgroundColor);

            _StyleUtility._applyStyle(style, _ViewUtility._defaultBorderStyle());
            // The stroke defaults to the point's color; line settings from the chart, the plot
            // area and then the label option may override it.
            _StyleUtility._applyStroke(style, this._defaultStrokeColor());

            _OptionUtility._applyLineStyleFromStyleOption(style, this._ownerView._getPlotView()._getDefinition()._dvConfigOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, this._ownerView._getPlotView()._getDefinition()._plotAreaOption.style);
            _OptionUtility._applyLineStyleFromStyleOption(style, this.__option.style);

            return style;
        }

        protected override IColor _defaultStrokeColor()
        {
            return this._ownerView._getPointColor();
        }

        /// <summary>
        /// With no position set, the label defaults to Outside.
        /// </summary>
        public TextPosition _position()
        {
            return this.__option.position._toNonNullEnum(TextPosition.Outside);
        }

        public LinePosition _linePosition()
        {
            // With no line position set, the default is Auto.
            return _NativeExtension._toNonNullEnum<LinePosition>(this.__option.linePosition, LinePosition.Auto);
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The base sets _startPoint and _endPoint; if either is missing there is no connecting
            // line, so rotation is skipped as well.
            base._layout(render, rectangle, context);
            if (this._startPoint == null || this._endPoint == null)
            {
                return;
            }

            // With an angle, the text turns about the center of its rectangle (90 degrees becomes
            // π/2 radians). The line's end then moves to where the segment from the start point to
            // the box center crosses the box edge.
            if (this.__option.angle != null)
            {
                var angle = _Util.degree2Rad(this.__option.angle.Value);
                this._setTextAngle(angle);
                this._setTextLocation(this._textView()._getRectangle().center);
                var box = this._rotatedRectangle();
                var points = box.points;
                var center = box.center;
                var endPoint = default(IPoint);
                for (int i = 0; i < points.Count; i++)
                {
                    // The modulo wraps the last vertex back to the first so the closing edge is
                    // tested too; with 4 corners the edges are 0-1, 1-2, 2-3 and 3-0.
                    var end = (i + 1) % points.Count;
                    endPoint = _ShapeUtil.getSegmentsIntersection(points.get(i), points.get(end), this._startPoint, center);
                    if (endPoint != null)
                    {
                        break;
                    }
                }
                // If no edge is crossed, for example when the start point lies inside the box,
                // this becomes null and _renderConnectingLine draws nothing.
                this._endPoint = endPoint;
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The line is drawn only when there is text, and before the base draw so the label
            // paints over it.
            if (this.__text != null)
            {
                this._renderConnectingLine(render, context);
            }
            base._drawView(render, context);
        }

        protected virtual void _renderConnectingLine(IRender render, IRenderContext context)
        {
            if (this.__option.connectingLine == null) return;
            var startPoint = this._startPoint;
            var endPoint = this._endPoint;
            if (startPoint == null || endPoint == null) return;

            // The transform bracket keeps the line style from leaking into later drawing.
            render.beginTransform();
            this._applyConnectingLineStyle(render);
            render.drawGroup("gcdv-connecting-line", null, null, r =>
                r.drawLine(startPoint.x, startPoint.y, endPoint.x, endPoint.y)
            );
            render.restoreTransform();
        }

        protected void _applyConnectingLineStyle(IRender render)
        {
            var lineStyle = this.__option.connectingLine;
            if (lineStyle == null)
            {
                return;
            }

            var style = _StyleUtility._buildStyle();
            _OptionUtility._applyLineStyleOption(style, lineStyle);
            // When the connectingLine option gives no stroke color, the point's color is used.
            if (style.stroke == null)
            {
                style.stroke = this._defaultStrokeColor();
            }
            _StyleUtility._applyStyle(render, style);
        }
    }

    public abstract class AttachmentAgent : IAttachmentAgent
    {
        /// <summary>
        /// Ordered newest first, because _addProxy inserts at the front.
        /// </summary>
        private List<IQueryInterface> _proxies;

        public abstract string _type();

        public abstract void _onAttached(IOverlayItemView overlayItemView);

        public AttachmentAgent()
        {
            this._proxies = new List<IQueryInterface>();
        }

        /// <summary>
        /// The base accepts every object; subclasses narrow this to choose which objects they
        /// handle in AttachmentAgentManager._queryAttachmentAgent.
        /// </summary>
        public virtual bool _filter(IQueryInterface obj)
        {
            return true;
        }

        /// <summary>
        /// Returns the first non-null answer from the proxies in list order, and falls back to obj
        /// only when none answers. If proxies [B, A] both answer the name, B's result is returned.
        /// </summary>
        public IQueryInterface _queryInterface(IQueryInterface obj, string name)
        {
            var result = default(IQueryInterface);
            foreach (var it in this._proxies)
            {
                result = it.queryInterface(name);
                if (result != null)
                {
                    break;
                }
            }
            if (result == null)
            {
                return obj.queryInterface(name);
            }
            else
            {
                return result;
            }
        }

        public void _addProxy(IQueryInterface proxy)
        {
            this._proxies.unshift(proxy);
        }

        public void _clearAllProxy()
        {
            // Replaces the list instead of emptying it, so a list handed out earlier is left as it
            // was.
            this._proxies = new List<IQueryInterface>();
        }
    }

    public class AttachmentAgentManager : IAttachmentAgentManager
    {
        private readonly List<AttachmentAgent> _agents;

        public AttachmentAgentManager(params AttachmentAgent[] attachmentAgents)
        {
            this._agents = new List<AttachmentAgent>();
            // The order of the agents passed in decides precedence, because _queryAttachmentAgent
            // stops at the first match.
            this._agents.push(attachmentAgents);
        }

        /// <summary>
        /// An agent must both match the type and pass _filter; the first such agent in list order
        /// wins, and the result is null when none qualifies.
        /// </summary>
        public IAttachmentAgent? _queryAttachmentAgent(string type, IQueryInterface obj)
        {
            var result = default(IAttachmentAgent);
            foreach (var it in this._agents)
            {
                if (it._type() == type)
                {
                    if (it._filter(obj))
                    {
                        result = it;
                        break;
                    }
                }
            }
            return result;
        }

        public List<AttachmentAgent> _attachmentAgents()
        {
            // Returns the live list, so changes made to it affect later queries.
            return this._agents;
        }
    }
}
