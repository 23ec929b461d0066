/*
 * Base view for one reference line on a cartesian chart: it holds the line's current value, its
 * label and legend text, and draws the line from the protected polyline ___shape, which this class
 * only reads. Each _updateData call stores a new value and re-runs the label and legend templates
 * through the template engine, which calls back into getTokenValue and getIdentifierValue on this
 * object. _layout lays out the content, then lazily creates the label view and hands placement to
 * an injected label layouter. _drawView renders either that label or the stroked line, depending
 * on whether the context is in its label pass. Style is rebuilt on every request from a default
 * stroke, the overlay option's style, a fallback colour and this item's own style.
 */
using __OverlayLabelOption = GrapeCity.DataVisualization.Options.IOverlayLabelOption;
using __ElementType = GrapeCity.DataVisualization.Options.ElementType;
using __IsBoolean = GrapeCity.DataVisualization.TypeScript.Functions;
using __AxisType = GrapeCity.DataVisualization.Options.AxisType;
using __DataValueType = GrapeCity.DataVisualization.Options.DataValueType;
using __ArrayExtension = GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using __StringExtension = GrapeCity.DataVisualization.TypeScript.StringExtension;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseReferenceLineCartesianOverlayItemView : _CartesianOverlayItemView<IReferenceLineCartesianOverlayView>, IReferenceLineCartesianOverlayItemView, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
    {
        /// <summary>
        /// Label after template evaluation; replaced on every _updateData.
        /// </summary>
        private string labelText;

        /// <summary>
        /// Raw label template set through _label; it is never overwritten by evaluation, so it can
        /// be re-evaluated for each new value.
        /// </summary>
        private string labelTemplate;

        /// <summary>
        /// Legend text as shown, evaluated from legendText on each _updateData.
        /// </summary>
        private string legendLabel;

        /// <summary>
        /// Raw legend text; a non-null value is what makes _hasLegend true.
        /// </summary>
        private string legendText;

        /// <summary>
        /// Created on the first _layout that needs to show a label, then reused.
        /// </summary>
        private _ReferenceLineLabelView labelView = null;

        private readonly __OverlayLabelOption labelOption;

        /// <summary>
        /// A null or NaN value makes both _layout and _drawView return without doing anything.
        /// </summary>
        private double? currentValue = null;

        private readonly _CartesianOverlayDataSlice dataSlice;

        /// <summary>
        /// Assigned once; _injectLabelLayouter ignores later calls.
        /// </summary>
        private IReferenceLineLabelLayout labelLayouter = null;

        private readonly _OverlayShader shader;

        /// <summary>
        /// Read by drawing and hit testing; never assigned in this class.
        /// </summary>
        protected IPolylineShape ___shape = null;

        protected System.Collections.Generic.List<double> xValues = null;

        protected System.Collections.Generic.List<double> yValues = null;

        /// <summary>
        /// Built once in the constructor and shared by token values and the default format.
        /// </summary>
        private readonly IStringFormatting stringFormatting;

        /// <summary>
        /// The label option comes from the overlay definition and may be null, which
        /// shouldDisplayLabel treats as no label.
        /// </summary>
        public _BaseReferenceLineCartesianOverlayItemView(
            IReferenceLineCartesianOverlayView overlayView,
            ICartesianOverlayGroupView overlayGroupView,
            _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView)
        {
            this.dataSlice = slice;
            this.labelOption = overlayView._referenceLineOverlayDefinition()._option.label;
            this.shader = new _OverlayShader(overlayView);
            this.stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._cartesianReferenceLineOverlayView()._getDefinition()._pluginCollection);
        }

        /// <summary>
        /// Builds a new one-element list on each read; the element is null until ___shape has been
        /// set.
        /// </summary>
        public System.Collections.Generic.List<IShape> shapes
        {
            get
            {
                return new System.Collections.Generic.List<IShape>()
                {
                    this._shape()
                };
            }
        }

        public override void _initializeStyle()
        {
            // Sets the shader's base colour, which getDefaultStrokeColor falls back to.
            this.shader._applyPaletteColor();
        }

        public void _injectLabelLayouter(IReferenceLineLabelLayout layouter)
        {
            // The first layouter wins; any later one is dropped.
            if (this.labelLayouter != null) { return; }
            this.labelLayouter = layouter;
        }

        public override __ElementType ElementKind
        {
            get
            {
                return __ElementType.ReferenceLineOverlayItem;
            }
        }

        public _CartesianOverlayDataSlice _slice()
        {
            return this.dataSlice;
        }

        /// <summary>
        /// A non-null argument sets both the template and the current text and returns it; null
        /// only reads. Passing null therefore cannot clear the label.
        /// </summary>
        public string _label(string value = null)
        {
            if (value != null) { this.labelTemplate = value; return (this.labelText = value); }
            return this.labelText;
        }

        public string _getLegendLabel()
        {
            return this.legendLabel;
        }

        public void _setLegendText(string value)
        {
            this.legendText = value;
            // Until the next _updateData, the legend shows this raw text without template
            // evaluation.
            this.applyLegendLabel(value);
        }

        public double? _value()
        {
            return this.currentValue;
        }

        public IShape _shape()
        {
            return this.___shape;
        }

        public void _updateData(double? value)
        {
            // The value is stored before evaluation so that the "Value" token sees the new number.
            this.currentValue = value;
            // The label is always evaluated from labelTemplate, which stays untouched, so it follows
            // each new value.
            this.labelText = this.evaluateTemplate(this.labelTemplate);
            this.legendLabel = this.evaluateTemplate(this.legendText);
        }

        public _ReferenceLineLabelView _labelView()
        {
            return this.labelView;
        }

        private void applyLegendLabel(string text)
        {
            this.legendLabel = text;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (!this.currentValue.HasValue) { return; }
            if (__IsBoolean.isNaN(this.currentValue)) { return; }
            // Two passes share this method: in the label pass only the label view draws; otherwise
            // only the line does.
            if (context._renderLabel)
            {
                if (this.labelView != null)
                {
                    this.labelView._render(render, context);
                }
                return;
            }
            // The transform is saved around the style change so the line's stroke settings do not
            // leak into later drawing.
            render.beginTransform();
            _StyleUtility._applyStyle(render, this._getStyle());
            if (this.___shape != null)
            {
                // The shape's points are fetched once per coordinate list. For example, points
                // (0,5) and (10,5) give xs [0,10] and ys [5,5].
                var ___xs = __ArrayExtension.map(_ShapeUtil._getShapePoints(this.___shape), (IPoint point) => point.x);
                var ___ys = __ArrayExtension.map(_ShapeUtil._getShapePoints(this.___shape), (IPoint point) => point.y);
                // Exactly two points are drawn as a single segment; any other count goes through
                // drawLines.
                if (___xs.Count == 2)
                {
                    render.drawLine(___xs[0], ___ys[0], ___xs[1], ___ys[1], null, null);
                }
                else
                {
                    render.drawLines(___xs, ___ys, null, null);
                }
            }
            render.restoreTransform();
        }

        public override void _layout(IRender render, IRenderContext context)
        {
            if (!this.currentValue.HasValue) { return; }
            if (__IsBoolean.isNaN(this.currentValue)) { return; }
            // Content is laid out even when the label is hidden; the label additionally needs a
            // display flag and an injected layouter.
            this._layoutContent(render, context);
            if (!this.shouldDisplayLabel()) { return; }
            if (this.labelLayouter == null) { return; }
            if (this.labelView == null)
            {
                this.labelView = this.createLabelView();
            }
            this.labelLayouter.layout(render, context);
        }

        private _ReferenceLineLabelView createLabelView()
        {
            // The label view receives the label text as it is when the view is created, along with
            // the option's text and box styles.
            return new _ReferenceLineLabelView(this, this._label(null), this.labelOption.textStyle, this.labelOption.style);
        }

        public override bool _hasLegend()
        {
            // An empty string still counts as having a legend; only null does not.
            return this.legendText != null;
        }

        private bool shouldDisplayLabel()
        {
            if (this.labelOption == null) { return false; }
            // An empty or null evaluated label hides the label even when the option's display flag
            // is set.
            if (this._label(null) == null || this._label(null) == "") { return false; }
            return this.labelOption.display;
        }

        /// <summary>
        /// Parses the template, evaluates it with this object as the token and identifier source,
        /// then strips each line down to its string-object values. The lines are joined with no
        /// separator, so a result of "A\nB" becomes "AB".
        /// </summary>
        private string evaluateTemplate(string text)
        {
            if (text == null) { return null; }
            var ___engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var ___syntax = ___engine.parse(text);
            var ___plugins = this._ownerView._getDefinition()._plotConfigOption.plugins;
            var ___result = ___engine.evaluate(___syntax, this, ___plugins, this._ownerView._getDefinition()._pluginCollection);
            var ___list = this.parseTextLines(___result);
            if (___list == null) { return text; }
            return __ArrayExtension.join(___list, "");
        }

        /// <summary>
        /// A null result yields an empty list, so a template that evaluates to null ends up as ""
        /// rather than null.
        /// </summary>
        private System.Collections.Generic.List<string> parseTextLines(string text)
        {
            var ___lines = new System.Collections.Generic.List<string>();
            if (text == null)
            {
                return ___lines;
            }
            ___lines = __StringExtension.split(text, "\n");
            for (var ___index = 0; ___index < ___lines.Count; ___index++)
            {
                // Each line is split into parsed pieces and rebuilt from their plain values only.
                var ___objects = StringObject._parse(___lines[___index]);
                var ___line = "";
                foreach (var ___item in ___objects)
                {
                    ___line += ___item.value;
                }
                ___lines[___index] = ___line;
            }
            return ___lines;
        }

        public IReferenceLineCartesianOverlayView _cartesianReferenceLineOverlayView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// The series colour is used only when the slice has a series view and the item has no
        /// legend text; otherwise the shader's palette base colour is used, so an item with its own
        /// legend entry stays distinguishable.
        /// </summary>
        private IColor getDefaultStrokeColor()
        {
            if (this.dataSlice._seriesView() == null)
            {
                return this.shader._baseColor;
            }
            if (this._hasLegend())
            {
                return this.shader._baseColor;
            }
            var ___seriesView = this.dataSlice._seriesView();
            if (___seriesView == null)
            {
                return this.shader._baseColor;
            }
            return ___seriesView.color;
        }

        public double? getStrokeWidth()
        {
            return this._getStyle().strokeWidth;
        }

        /// <summary>
        /// Mirrors the stroke width, dash pattern and colour of the current style, for use as a
        /// symbol.
        /// </summary>
        public _OverlayLineSymbol getSymbol()
        {
            var ___style = this._getStyle();
            return new _OverlayLineSymbol(
                ___style.strokeWidth,
                ___style.strokeDasharray,
                ___style.stroke);
        }

        /// <summary>
        /// Built fresh on each call, in this order: a stroke style with width 1, then the overlay
        /// option's style, then a default colour if no stroke was set, then this item's own style,
        /// which overrides everything. For example, an option with no stroke, a series view and no
        /// legend text yields the series colour unless this.style sets a stroke.
        /// </summary>
        public IStyle _getStyle()
        {
            var ___style = _StyleUtility._buildStrokeStyle(null, null, 1);
            _OptionUtility._applyDataPointStyleOption(
                ___style,
                this._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.style);
            if (___style.stroke == null)
            {
                ___style.stroke = this.getDefaultStrokeColor();
            }
            _StyleUtility._applyAllStyle(___style, this.style);
            return ___style;
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Exposes this item as its own shape model.
                case "IShapeModel":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Items on another z-level never match.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            // A point off the stroke defers to the base hit test, but a hit that the prediction
            // rejects returns null without consulting the base.
            if (!_ShapeUtil._shapeStrokeContainsPoint(this.___shape, point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }

            var ___thisResult = new HitTestResult(
                point,
                this,
                this,
                __ElementType.ReferenceLineOverlayItem,
                null);

            if (prediction == null)
            {
                return ___thisResult;
            }
            if (prediction.predicate(___thisResult))
            {
                return ___thisResult;
            }
            return null;
        }

        public System.Collections.Generic.List<double> XValues()
        {
            return this.xValues;
        }

        public System.Collections.Generic.List<double> YValues()
        {
            return this.yValues;
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // Ignores the expression and always asks for the default string format.
            return this.stringFormatting.defaultFormat(GrapeCity.DataVisualization.Options.DataType.String, false);
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return this.stringFormatting;
        }

        /// <summary>
        /// True as soon as any group's encoding definition for the given axis is bound to a Date
        /// field. Three encoding kinds are checked in turn: X field, aggregate value and XY value.
        /// An axis other than X or Y yields no definition, so the result is false.
        /// </summary>
        private bool isDateAxis(ICartesianPlotView plotView, __AxisType axis)
        {
            foreach (var ___groupmodel in plotView._getCartesianPlotDataModel()._groups())
            {
                IValueEncodingDefinition ___definition = null;
                if (axis == __AxisType.X)
                {
                    ___definition = ___groupmodel._xValueDefinition();
                }
                else if (axis == __AxisType.Y)
                {
                    ___definition = ___groupmodel._yValueDefinition();
                }
                if (___definition == null)
                {
                    continue;
                }

                var ___xFieldDefinition = ___definition as IXFieldEncodingDefinition;
                if (___xFieldDefinition != null
                    && ___xFieldDefinition._getXDataFieldDefinition() != null
                    && ___xFieldDefinition._getXDataFieldDefinition()._dataField._type() == GrapeCity.DataVisualization.Options.DataType.Date)
                {
                    return true;
                }

                var ___aggregateDefinition = ___definition as IAggregateValueEncodingDefinition;
                if (___aggregateDefinition != null
                    && ___aggregateDefinition._getDataFieldDefinition() != null
                    && ___aggregateDefinition._getDataFieldDefinition()._dataField._type() == GrapeCity.DataVisualization.Options.DataType.Date)
                {
                    return true;
                }

                var ___xyDefinition = ___definition as IXyValueEncodingDefinition;
                if (___xyDefinition != null
                    && ___xyDefinition._getDataFieldDefinition() != null
                    && ___xyDefinition._getDataFieldDefinition()._dataField._type() == GrapeCity.DataVisualization.Options.DataType.Date)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Token names are matched exactly. "Field" gives the slice's value field name or "" when
        /// it has none, "Group" gives the detail key or null, and "Value" gives the current number.
        /// Unknown tokens give null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            if (token == null)
            {
                return null;
            }
            if (token == "Field")
            {
                if (this._slice()._valueField() == null)
                {
                    return new _DataValueInfo((__DataValueType)"", this.stringFormatting);
                }
                return new _DataValueInfo((__DataValueType)this._slice()._valueField(), this.stringFormatting);
            }
            if (token == "Group")
            {
                if (this._slice()._detailKey() != null)
                {
                    return new _DataValueInfo(this._slice()._detailKey(), this.stringFormatting);
                }
                return null;
            }
            if (token == "Value")
            {
                if (!this.currentValue.HasValue)
                {
                    return null;
                }
                var ___value = (__DataValueType)this.currentValue;
                // On a date axis the number is passed to the Date constructor with no time zone,
                // so the label formats it as a date instead of a plain number.
                if (this.isDateAxis(this._overlayGroupView._getCartesianGroupView()._getCartesianPlotView(), this._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.axis))
                {
                    ___value = (__DataValueType)new TypeScript.Date(this.currentValue, (System.TimeZoneInfo)null);
                }
                return new _DataValueInfo(___value, this.stringFormatting);
            }
            return null;
        }

        /// <summary>
        /// "current" returns this item. A longer identifier starting with "current." binds the
        /// remainder as a path on this item; for example, "current.value" binds "value". "current."
        /// alone and every other identifier return null.
        /// </summary>
        public object getIdentifierValue(string identifier)
        {
            switch (identifier)
            {
                case "current":
                    {
                        return this;
                    }
                default:
                    {
                        if (identifier.Length > 8 && TypeScript.StringExtension.substring(identifier, 0, 8) == "current.")
                        {
                            var current = new _AnyValueBinding(TypeScript.StringExtension.substring(identifier, 8));
                            return current._getValue(this);
                        }
                        break;
                    }
            }
            return null;
        }
    }
}
