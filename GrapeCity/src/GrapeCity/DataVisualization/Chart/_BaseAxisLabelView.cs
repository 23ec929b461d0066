/*
 * Represents one axis label, both as a drawable view and as a model that hit testing and
 * conditional formatting can query. The label's text style is built once from the axis options,
 * and its overflow and alignment fall back to plot-area and config settings. Measuring, layout,
 * rendering and hover are handed to a lazily created text view. Rotation angle, anchor point and
 * the rotated bounding rectangle are set through public setters; drawing then uses them to rotate
 * the text and record the label's footprint. Changing the automatic overflow marks the label so
 * its text view is rebuilt on the next measure.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Acts as its own axis-label and shape model, so queryInterface and the model members return
    /// this instance or data derived from its rotated rectangle.
    /// </summary>
    public class _BaseAxisLabelView : _BaseView<IAxisView>, IAxisLabelView, ILabelView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IAxisLabelModel, IViewModel, IModel, IShapeModel
    {
        private string _idCache;
        private bool _hover;
        private ITextStyleOption _labelTextStyle;

        private TextOverflow? _textOverflowOption = null;
        // text and position
        private ITextView _textViewInstance;
        private bool _needRemeasureMark = false; //Some rules will change overflow to Wrap, but the text has no multi words to split, then we will measure twice, please use this mark to re-measure again.

        // clipping, rotating
        private double? _textAngle;
        private IPoint _textLocation;
        /// <summary>
        /// Starts as a zero-sized rectangle, so _shape and _hitTest have a rectangle to use before
        /// any real one is assigned.
        /// </summary>
        private _RectangleShape _rotatedRectangle = new _RectangleShape(0, 0, 0, 0, 0);

        protected string _label;

        // measure, layout, draw
        private IStyle _style = null;
        private IStyle _hoverStyle = null;

        // word wrapping
        protected List<string> _wordSeparators = null;

        private DataValueType _dataValue;

        /// <summary>
        /// The label style is initialised last because _initLabelTextStyle reads the axis
        /// definition through the owner view given to the base constructor.
        /// </summary>
        public _BaseAxisLabelView(IAxisView axisView, string label, DataValueType value, List<string> wordSeparators = null) : base(axisView)
        {
            this._value = value;
            this._label = label;
            this._wordSeparators = wordSeparators;
            this._initLabelTextStyle();
        }

        protected void _onHoverChanged()
        {
            var me = this;

            // Passes the new hover flag on to the text view, creating the text view first if it
            // does not exist yet.
            me._textView()._updateHover(me._isHover());
        }

        protected virtual string _createIdentityContent()
        {
            // Two labels with the same value text and the same label text produce the same
            // content; _id prefixes it with the axis id.
            return _Util.HashCode("axis-label" + this.value.toString() + this.label);
        }

        /// <summary>AxisLabelView compatible with IHoverView interface.</summary>
        /// <remarks>AxisLabelView compatible with IHoverView interface. IHoverView provide hover callback.</remarks>
        public bool hover
        {
            get
            {
                return this._isHover();
            }
            set
            {
                this._updateHover(value);
            }
        }

        /// <summary>Axis label value.</summary>
        public DataValueType _value
        {
            get
            {
                return this._dataValue;
            }
            private set
            {
                this._dataValue = value;
            }
        }

        /// <summary>Axis label content.</summary>
        public virtual string label
        {
            get
            {
                return this._label;
            }
        }

        /// <summary>Rotate angle.</summary>
        /// <remarks>Rotate angle.</remarks>
        public double? _getTextAngle()
        {
            return this._textAngle;
        }

        /// <summary>Rotate angle.</summary>
        /// <remarks>Rotate angle.</remarks>
        public void _setTextAngle(double? value)
        {
            this._textAngle = value;
        }

        /// <summary>Text location.</summary>
        /// <remarks>Text location.</remarks>
        public IPoint _getTextLocation()
        {
            return this._textLocation;
        }

        /// <summary>Text location.</summary>
        /// <remarks>Text location.</remarks>
        public void _setTextLocation(IPoint value)
        {
            this._textLocation = value;
        }

        /// <summary>Rotated rectangle.</summary>
        /// <remarks>Rotated rectangle.</remarks>
        public _RectangleShape _getRotatedRectangle()
        {
            return this._rotatedRectangle;
        }

        /// <summary>Rotated rectangle.</summary>
        /// <remarks>Rotated rectangle.</remarks>
        public void _setRotatedRectangle(_RectangleShape value)
        {
            // The stored instance is replaced only when the new rectangle differs, so an equal
            // rectangle keeps the existing object.
            if (!this._rotatedRectangle.equalsWith(value))
            {
                this._rotatedRectangle = value;
            }
        }

        /// <summary>
        /// Built on the first call and cached in _style, so later changes to _labelTextStyle or to
        /// the options do not reach it. Each apply call overrides the earlier ones: the label text
        /// style wins over the plot-area text style, which wins over the config text style.
        /// </summary>
        private IStyle _getLabelTextStyle()
        {
            if (this._style == null)
            {
                IStyle style = _StyleUtility._buildStyle();

                // the priority of the ConfigOption.textStyle and PlotAreaOption.textStyle will be high than AxisOption.style 
                _OptionUtility._applyTextStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, this._labelTextStyle);

                // legacy
                _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.backgroundColor);
                _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.style.backgroundColor);
                _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.backgroundColor);
                _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.style.backgroundColor);

                _OptionUtility._applyFillOption(style, this._getAxisView()._getDefinition()._option.style.backgroundColor);
                _OptionUtility._applyLineStyleFromStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.style);
                _OptionUtility._applyLineStyleFromStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.style);
                _OptionUtility._applyLineStyleFromStyleOption(style, this._getAxisView()._getDefinition()._option.style);

                this._style = style;
            }

            return this._style;
        }

        private IStyle _getLabelTextHoverStyle()
        {
            if (this._hoverStyle == null)
            {
                // The base style is cloned so that applying the axis hover text style does not
                // change the normal style shared through _style.
                IStyle style = _StyleCloneMaker._styleCloneMaker._cloneOf(this._getLabelTextStyle());
                _OptionUtility._applyTextStyleOption(style, this._getAxisView()._getDefinition()._option.hoverStyle);
                this._hoverStyle = style;
            }
            return this._hoverStyle;
        }

        public TextOverflow _textOverflow()
        {
            var me = this;
            // The first non-null value wins, in this order: label style, automatic overflow,
            // plot-area text style, config text style. For example, if the label style has no
            // overflow and the automatic value is Wrap, the result is Wrap. If all four are null,
            // the result is Clip.
            TextOverflow? result = me._labelTextStyle.overflow
                ?? me._textOverflowOption
                ?? me._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.overflow
                ?? me._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.overflow;

            return _NativeExtension._toNonNullEnum<TextOverflow>(result, TextOverflow.Clip);
        }

        private HAlign? _getLabelTextAlign()
        {
            var me = this;
            // Uses the same precedence as overflow but without the automatic value, and may return
            // null when no level sets an alignment.
            HAlign? result = me._labelTextStyle.alignment
                ?? me._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.alignment
                ?? me._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.alignment;

            return result;
        }

        public ITextView _textView()
        {
            var me = this;
            // The overflow, styles and alignment are read only when the text view is created. A
            // later overflow change therefore takes effect only after _measure discards this
            // instance.
            if (me._textViewInstance == null)
            {
                me._textViewInstance = new _TextView(
                    me,
                    me.label,
                    me._textOverflow(),
                    null,
                    HAlign.Left,
                    VAlign.Middle,
                    me._getLabelTextStyle(),
                    me._getLabelTextHoverStyle(),
                    me._getLabelTextAlign(),
                    me._wordSeparators
                );
            }

            return me._textViewInstance;
        }

        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // Dropping the cached text view makes _textView rebuild it with the overflow currently
            // returned by _textOverflow. The mark is cleared so that later measures reuse the new
            // instance.
            if (this._needRemeasureMark)
            {
                this._textViewInstance = null;
                this._needRemeasureMark = false;
            }
            return this._textView()._measure(render, suggestedSize);
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._textView()._layout(render, rectangle, context);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            var me = this;

            double? textAngle = me._getTextAngle();
            IPoint textLocation = me._getTextLocation();

            // Rotation is applied only when both the angle and the anchor are set and the angle is
            // non-zero. For example, 45 degrees is converted to radians and rotated around
            // textLocation. Otherwise the transform is cleared so an earlier rotation does not
            // remain.
            if (textAngle != null && textLocation != null && textAngle != 0)
            {
                me._textView()._transform = _MatrixUtility._buildRotateMatrix(_Util.degree2Rad(textAngle.Value), textLocation);
            }
            else
            {
                me._textView()._transform = null;
            }

            me._textView()._render(render, context);

            // After rendering, the label's rotated rectangle is added to the context's list of
            // axis label rectangles.
            ArrayExtension.push<_RectangleShape>(context._axisLabels, new _RectangleShape[] { me._getRotatedRectangle() });
        }

        public override IQueryInterface queryInterface(string name)
        {
            var me = this;

            // Only the two model interface names resolve to this instance; every other name is
            // handled by the base class.
            switch (name)
            {
                case "IAxisLabelModel":
                    {
                        return me;
                    }
                case "IShapeModel":
                    {
                        return me;
                    }
                default:
                    {
                        return base.queryInterface(name);
                    }
            }
        }

        private void _initLabelTextStyle()
        {
            var me = this;

            // The axis text style is cloned before labelStyle is merged into it, so the merge does
            // not change the axis option object. The cast assumes the clone is a _TextStyleOption.
            _TextStyleOption labelTextStyle = (_TextStyleOption)_TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(
                me._getAxisView()._getDefinition()._option.textStyle // axis text style basic
            );
            _TextStyleOptionExtension._mergeToInternalTextStyleOption(
                labelTextStyle,
                me._getAxisView()._getDefinition()._option.labelStyle // axis text style for labels
            );

            me._labelTextStyle = labelTextStyle;
        }

        public bool _canLabelWrap(IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
        {
            var me = this;

            // The loop body returns immediately, so this is a single check: it returns false if
            // the policy says the label cannot wrap within the suggested width, and true
            // otherwise. The suggested height is not used.
            while (!axisLabelLayoutPolicy._canWordWrap(
                me.label, suggestedSize.width, render))
            {

                return false;
            }

            return true;
        }

        public TextOverflow? _getAutoOverflow()
        {
            return this._textOverflowOption;
        }

        public void _setAutoOverflow(TextOverflow? value)
        {
            var me = this;
            // The re-measure mark is set only on an actual change, so assigning the same overflow
            // keeps the current text view.
            if (me._textOverflowOption != value)
            {
                me._textOverflowOption = value;
                me._needRemeasureMark = true;
            }
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var me = this;

            // A label on a different z level returns null without consulting the base hit test.
            if (me._zLevel != currentZLevel)
            {
                return null;
            }

            _RectangleShape rect = me._getRotatedRectangle();

            // A visible label whose rotated rectangle contains the point produces a hit. If a
            // prediction rejects that hit, null is returned rather than falling back to the base
            // hit test.
            if (rect != null && _ShapeUtil._shapeContainsPoint(rect, point) && me._visible)
            {
                HitTestResult result = new HitTestResult(point, me, me, ElementType.AxisLabel, null);

                if (prediction != null)
                {
                    return prediction.predicate(result) ? result : null;
                }
                else
                {
                    return result;
                }
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Get axis view.
        /// </summary>
        public IAxisView _getAxisView()
        {
            var me = this;
            return me._ownerView;
        }

        public bool _isHover()
        {
            return this._hover;
        }

        public void _updateHover(bool value)
        {
            var me = this;

            if (this._hover != value)
            {
                me._hover = value;
                me._onHoverChanged();
            }
        }

        public string _id()
        {
            var me = this;

            // The id is computed on the first call and then reused, so later changes to the axis
            // id or label are not reflected.
            if (me._idCache == null)
            {
                //ID of axis/axis-label is not unique
                me._idCache = me._getAxisView()._id() + me._createIdentityContent();
            }
            return me._idCache;
        }

        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule evaluates this label directly. _afterApplyConditionFormattingRules has no
            // follow-up work to do.
            rule._evaluate(this);
        }

        public void _afterApplyConditionFormattingRules()
        {

        }

        public void _translate(double dx, double dy)
        {

            var me = this;

            // Shifts the text view's rectangle in place. The text location and the rotated
            // rectangle are not moved.
            IRectangle rect = me._textView()._getRectangle();

            rect.left = rect.left + dx;
            rect.top = rect.top + dy;
        }

        public IShape _shape()
        {
            // A clone is returned so that callers changing the shape do not alter the stored
            // rectangle.
            return this._getRotatedRectangle().clone();
        }

        public DataValueType value
        {
            get
            {
                return this._value;
            }
        }

        public ITextStyleOption textStyle
        {
            get
            {
                var me = this;

                return me._labelTextStyle;
            }
            set
            {
                var me = this;

                // Replacing the style affects _textOverflow and _getLabelTextAlign on their next
                // call. Any cached _style or text view built earlier keeps the old values.
                me._labelTextStyle = value;
            }
        }

        public virtual List<IViewModel> relatedModels()
        {
            List<IViewModel> result = new List<IViewModel>();
            // The category index is one-based: the third label in the axis gives index 2, which
            // becomes 3. A label not found in the axis gives 0.
            int categoryIndex = ArrayExtension.indexOf<IAxisLabelView>(this._getAxisView()._labelViews(), this) + 1;
            DataValueType value = this._value;
            IPlotView[] allPlotViews = this._getAxisView()._getCoordinateSystemView()._getPlotViews();

            foreach (IPlotView plotView in allPlotViews)
            {
                // Only cartesian plot views are searched; any other kind of plot view is skipped.
                if (!(plotView is ICartesianPlotView)) continue;

                List<ICartesianGroupView> groupViews = (plotView as ICartesianPlotView)._getCartesianGroupViews();

                foreach (ICartesianGroupView groupView in groupViews)
                {
                    List<ICartesianSeriesView> seriesViews = groupView._getCartesianSeriesViews();

                    foreach (ICartesianSeriesView seriesView in seriesViews)
                    {
                        List<ICartesianPointView> pointViews = seriesView._getCartesianPointViews();

                        foreach (ICartesianPointView pointView in pointViews)
                        {
                            double? xValueIndex = pointView._getXValueIndex();

                            // A point matches only when both its x value equals this label's value
                            // and its x value index equals the category index. A point with a null
                            // index never matches.
                            if (_Util.sameValue(pointView._getXValue(), value) && xValueIndex == categoryIndex)
                            {
                                ArrayExtension.push<IViewModel>(result, new IViewModel[] { pointView });
                            }
                        }
                    }
                }
            }

            return result;
        }

        public List<IShape> shapes
        {
            get
            {
                var me = this;
                // Each access builds a new list holding a fresh clone of the rotated rectangle.
                return new List<IShape>() { me._shape() };
            }
        }

        public ElementType ElementKind
        {
            get
            {
                return ElementType.AxisLabel;
            }
        }

        public IViewModel parent
        {
            get
            {
                var me = this;
                // The parent model is the owning axis view.
                return me._getAxisView();
            }
        }
    }
}
