/*
 * Models one reference line drawn over a cartesian plot. It holds the line's numeric value, the
 * polyline that subclasses store in ___shape, ___xs and ___ys, and the label and legend texts that
 * are evaluated as templates. _updateData stores the value and then re-evaluates both texts.
 * _layout lays out the content and, if the label can be shown and a layouter was injected, creates
 * the label view once and lays it out. _drawView draws either the label or the stroked line,
 * depending on the render pass. Token and identifier lookups give the template engine the field,
 * group and value of this item.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    using O = GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Abstract base: subclasses supply _layoutContent and fill the protected shape and coordinate
    /// fields this class draws and hit-tests.
    /// </summary>
    public abstract class _BaseReferenceLineCartesianOverlayItemView : _CartesianOverlayItemView<IReferenceLineCartesianOverlayView>, IReferenceLineCartesianOverlayItemView, ICartesianOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy, IShapeModel
    {
        /// <summary>
        /// Label text. _label stores it raw, and each _updateData replaces it with the evaluated
        /// result of its current content.
        /// </summary>
        private string assignToText;
        /// <summary>
        /// Evaluated legend text returned by _getLegendLabel. _setLegendText sets it raw, and
        /// _updateData replaces it.
        /// </summary>
        private string legendLabel;
        /// <summary>
        /// Raw legend text. When it is non-null, _hasLegend is true, and _getBaseColor then stops
        /// using the bound series color.
        /// </summary>
        private string legendText;
        private _ReferenceLineLabelView ________labelView;
        private readonly O.IOverlayLabelOption labelOption;
        private double? ________value;
        private readonly _CartesianOverlayDataSlice ________slice;
        /// <summary>
        /// Set at most once by _injectLabelLayouter. While it is null, _layout never creates or
        /// lays out a label.
        /// </summary>
        private IReferenceLineLabelLayout ________labelLayouter;
        private readonly _OverlayShader ________shader;
        /// <summary>
        /// Protected geometry written by subclasses. A null ___shape means nothing is drawn or hit.
        /// </summary>
        protected IPolylineShape ___shape;
        protected List<double> ___xs;
        protected List<double> ___ys;
        private readonly IStringFormatting ________stringFormatting;

        public _BaseReferenceLineCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView)
        {
            this.________slice = slice;
            this.labelOption = overlayView._referenceLineOverlayDefinition()._option.label;

            this.________shader = new _OverlayShader(overlayView);

            // Built from the default built-in format builders plus the definition's plugins. It
            // supplies default formats and wraps every value returned by getTokenValue.
            this.________stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._cartesianReferenceLineOverlayView()._getDefinition()._pluginCollection);
        }

        /// <summary>
        /// Returns a new one-element list on each call. The element is null while ___shape is
        /// unset.
        /// </summary>
        public List<IShape> shapes
        {
            get
            {
                return new List<IShape>()
                {
                    _shape(),
                };
            }
        }

        public override void _initializeStyle()
        {
            this.________shader._applyPaletteColor();
        }

        /// <summary>
        /// Only the first non-null layouter is kept, so later injections are ignored.
        /// </summary>
        public void _injectLabelLayouter(IReferenceLineLabelLayout layouter)
        {
            if (this.________labelLayouter == null)
            {
                this.________labelLayouter = layouter;
            }
        }

        public override O.ElementType type
        {
            get
            {
                return O.ElementType.ReferenceLineOverlayItem;
            }
        }
        public _CartesianOverlayDataSlice _slice()
        {
            return this.________slice;
        }

        /// <summary>
        /// A non-null argument replaces the text, and null only reads it, so the text cannot be
        /// cleared through this method.
        /// </summary>
        public string _label(string value = null)
        {
            if (value != null)
            { 
                this.assignToText = value;
            }
            return this.assignToText;
        }

        public string _getLegendLabel()
        {
            return this.legendLabel;
        }

        /// <summary>
        /// The raw text serves as the legend label until the next _updateData evaluates it.
        /// </summary>
        public void _setLegendText(string value)
        {
            this.legendText = value;
            this.__setLabel(value);
        }

        public double? _value()
        {
            return ________value;
        }

        public IShape _shape()
        {
            return ___shape;
        }

        /// <summary>
        /// The value is stored before the texts are evaluated, because templates reading the Value
        /// token go through getTokenValue and need the new value.
        /// </summary>
        public void _updateData(double? value)
        {
            this.________value = value;

            this.assignToText = this.________getTextValue(this.assignToText);
            this.legendLabel = this.________getTextValue(this.legendText);
        }

        public _ReferenceLineLabelView _labelView()
        {
            return this.________labelView;
        }

        private void __setLabel(string label)
        {
            this.legendLabel = label;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // A missing or NaN value draws nothing, in both the label pass and the line pass.
            if (!this.________value.HasValue)
            {
                return;
            }

            if (Functions.isNaN(this.________value))
            {
                return;
            }

            // In the label pass only the label is rendered, and the line is skipped. The label
            // view may not exist yet if _layout found the label not displayable.
            if (context._renderLabel)
            {
                if (this.________labelView != null)
                {
                    this.________labelView._render(render, context);
                }
                return;
            }

            // The transform is paired with restoreTransform below, so the stroke style set here
            // does not leak to later views.
            render.beginTransform();
            _StyleUtility._applyStyle(render, this._getStyle());

            if (this.___shape != null)
            {
                var points = _ShapeUtil._getShapePoints(this.___shape);
                var xs = ArrayExtension.map<double, IPoint>(points, point => point.x);
                var ys = ArrayExtension.map<double, IPoint>(points, point => point.y);

                // Two points draw a single segment. Any other count goes to drawLines, for example
                // three points give a two-segment polyline.
                if (xs.Count == 2)
                {
                    render.drawLine(xs[0], ys[0], xs[1], ys[1]);
                }
                else
                {
                    render.drawLines(xs, ys);
                }
            }

            render.restoreTransform();
        }

        public override void _layout(IRender render, IRenderContext context)
        {
            if (!this.________value.HasValue)
            {
                return;
            }

            if (Functions.isNaN(this.________value))
            {
                return;
            }

            // Content layout runs before the label checks, so geometry is laid out even when no
            // label will show.
            this._layoutContent(render, context);

            if (!this.________verifyValueStatus())
            {
                return;
            }

            if (this.________labelLayouter == null)
            {
                return;
            }

            // The label view is created once, using the label text current at that moment.
            if (this.________labelView == null)
            {
                this.________labelView = this.________createLabelView();
            }

            this.________labelLayouter.layout(render, context);
        }

        private _ReferenceLineLabelView ________createLabelView()
        {
            return new _ReferenceLineLabelView(this, this._label(), this.labelOption.textStyle, this.labelOption.style);
        }

        /// <summary>
        /// True only after _setLegendText was given a non-null value.
        /// </summary>
        public override bool _hasLegend()
        {
            return this.legendText != null;
        }
        /// <summary>
        /// The label is displayable only when a label option exists, the label text is neither null
        /// nor empty, and the option's display flag is set.
        /// </summary>
        private bool ________verifyValueStatus()
        {
            if (this.labelOption == null)
            {
                return false;
            }

            if (this._label() == null)
            {
                return false;
            }

            if (this._label() == "")
            {
                return false;
            }

            return this.labelOption.display;
        }

        /// <summary>
        /// Parses the text as a template and evaluates it with this item as context. The result is
        /// split on newlines, each line is flattened and the lines are joined with no separator.
        /// For example, an evaluated "A\nB" becomes "AB".
        /// </summary>
        private string ________getTextValue(string text)
        {
            if (text == null)
            {
                return null;
            }

            var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();

            var syntaxExpression = syntaxEngine.parse(text);

            var plugins = this._ownerView._getDefinition()._plotConfigOption.plugins;

            var evaluatedText = syntaxEngine.evaluate(syntaxExpression, this, plugins, this._ownerView._getDefinition()._pluginCollection);
            // The split helper returns an empty list rather than null, so an evaluated null text
            // ends up as an empty string.
            var splitByNewLine = this.________splitTextByNewLine(evaluatedText);

            if (splitByNewLine == null)
            {
                return text;
            }

            return ArrayExtension.join<string>(splitByNewLine, "");
        }

        private List<string> ________splitTextByNewLine(string text)
        {
            List<string> splittedTexts = new List<string>();

            if (text == null)
            {
                return splittedTexts;
            }

            splittedTexts = StringExtension.split(text, "\n");

            for (var count = 0; count < splittedTexts.Count; count++)
            {
                var processedValue = "";

                // Each line is parsed into parts, and only the parts' value strings are
                // concatenated into the stored line.
                foreach (var item in StringObject._parse(splittedTexts[count]))
                {
                    processedValue += item.value;
                }

                splittedTexts[count] = processedValue;
            }

            return splittedTexts;
        }

        public IReferenceLineCartesianOverlayView _cartesianReferenceLineOverlayView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// The bound series color is used only when the slice has a series view and this item has
        /// no legend text. Otherwise the shader's palette base color is used.
        /// </summary>
        private IColor ________getBaseColor()
        {
            if (this.________slice._seriesView() != null && !this._hasLegend())
            {
                var bindedSeriesView = this.________slice._seriesView();

                if (bindedSeriesView != null)
                {
                    return bindedSeriesView.color;
                }
            }

            return this.________shader._baseColor;
        }

        public double? getStrokeWidth()
        {
            return this._getStyle().strokeWidth;
        }

        public _OverlayLineSymbol getSymbol()
        {
            var style = this._getStyle();
            return new _OverlayLineSymbol(style.strokeWidth, style.strokeDasharray, style.stroke);
        }

        /// <summary>
        /// Builds a new style on each call. The stroke width defaults to 1, and the overlay
        /// option's style is applied over it. The base color fills the stroke only if no stroke was
        /// set, and the item's own style is applied last so it overrides everything.
        /// </summary>
        public IStyle _getStyle()
        {
            var style = _StyleUtility._buildStrokeStyle(null, null, 1, null);

            _OptionUtility._applyDataPointStyleOption(style, this._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.style);

            if (style.stroke == null)
            {
                style.stroke = this.________getBaseColor();
            }

            _StyleUtility._applyAllStyle(style, this.style);

            return style;
        }

        /// <summary>
        /// Answers "IShapeModel" with this item and passes every other name to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IShapeModel")
            {
                return this;
            }

            return base.queryInterface(name);
        }

        /// <summary>
        /// Hit-testing is limited to this item's own z level.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (!(this._zLevel == currentZLevel))
            {
                return null;
            }

            if (_ShapeUtil._shapeStrokeContainsPoint(this.___shape, point))
            {
                HitTestResult result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.ReferenceLineOverlayItem);

                // A hit on the stroke that the prediction rejects returns null and does not fall
                // back to the base class test.
                if (prediction == null || prediction.predicate(result))
                {
                    return result;
                }

                return null;
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        public List<double> _xs()
        {
            return ___xs;
        }

        public List<double> _ys()
        {
            return ___ys;
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            return this.________stringFormatting.defaultFormat(O.DataType.String, false);
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return this.________stringFormatting;
        }

        /// <summary>
        /// Scans every axis group of the plot and checks the X or the Y value definition, depending
        /// on axisType. Any other axis type leaves the definition null, so that group is skipped.
        /// It returns true as soon as any of the three definition kinds is bound to a Date field.
        /// </summary>
        private bool ________checkIsAxisDateTimeType(ICartesianPlotView plotView, O.AxisType axisType)
        {
            foreach (var axisGroup in plotView._getCartesianPlotDataModel()._groups())
            {
                IValueEncodingDefinition valueDefinition = null;

                if (axisType == O.AxisType.X)
                {
                    valueDefinition = axisGroup._xValueDefinition();
                }
                else if (axisType == O.AxisType.Y)
                {
                    valueDefinition = axisGroup._yValueDefinition();
                }

                if (valueDefinition == null)
                {
                    continue;
                }

                var xDef = valueDefinition as IXFieldEncodingDefinition;
                if (xDef != null && xDef._getXDataFieldDefinition() != null)
                {
                    if (xDef._getXDataFieldDefinition()._dataField._type() == O.DataType.Date)
                    {
                        return true;
                    }
                }

                var aggregateDef = valueDefinition as IAggregateValueEncodingDefinition;
                if (aggregateDef != null && aggregateDef._getDataFieldDefinition() != null)
                {
                    if (aggregateDef._getDataFieldDefinition()._dataField._type() == O.DataType.Date)
                    {
                        return true;
                    }
                }

                var encodingDef = valueDefinition as IXyValueEncodingDefinition;
                if (encodingDef != null && encodingDef._getDataFieldDefinition() != null)
                {
                    if (encodingDef._getDataFieldDefinition()._dataField._type() == O.DataType.Date)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves template tokens. "Field" gives the slice's value field, or an empty value when
        /// there is none. "Group" gives the detail key. "Value" gives the number, or a date when
        /// the reference axis holds date data. Every other case returns null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                case "Field":
                    if (this._slice()._valueField() != null)
                    {
                        return new _DataValueInfo((O.DataValueType)this._slice()._valueField(), this.________stringFormatting);
                    }
                    return new _DataValueInfo((O.DataValueType)"", this.________stringFormatting);
                case "Group":
                    if (this._slice()._detailKey() != null)
                    {
                        return new _DataValueInfo(this._slice()._detailKey(), this.________stringFormatting);
                    }
                    break;
                case "Value":
                    if (this.________value.HasValue)
                    {
                        O.DataValueType dataValue = (O.DataValueType)this.________value;

                        if (this.________checkIsAxisDateTimeType(_overlayGroupView._getCartesianGroupView()._getCartesianPlotView(), _cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.axis))
                        {
                            // The numeric value is wrapped as a date so that date formatting
                            // applies when the axis is date-typed.
                            var datetime = new GrapeCity.DataVisualization.TypeScript.Date(________value, null);
                            dataValue = (O.DataValueType)datetime;
                        }

                        return new _DataValueInfo(dataValue, this.________stringFormatting);
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// "current" returns this item. A name such as "current.value" evaluates the binding path
        /// "value" against this item. "current." alone, or any other name, returns null, because
        /// the length check requires at least one character after the prefix.
        /// </summary>
        public object getIdentifierValue(string identifier)
        {
            if (identifier == "current")
            {
                return this;
            }
            else if (identifier.Length > 8)
            {
                if (identifier.Substring(0, 8) == "current.")
                {
                    return new _AnyValueBinding(identifier.Substring(8))._getValue(this);
                }
            }

            return null;
        }
    }
}
