/*
 * Provides a cartesian axis label whose text can be replaced by the axis label template when its
 * tick falls exactly on a dimension value of a linear axis. The label getter checks the tick and
 * evaluates the template once through the template syntax engine, passing this object as the proxy
 * that resolves tokens, identifiers and formats. For a "value" token, the lookup walks the axis
 * dimensions from last to first and finds a leaf group whose first value equals the tick. It then
 * aggregates the named field over that group's data slices and stores the result in _tokenValue,
 * which _getDefaultFormat later reads to pick a format.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianAxisLabelView : _BaseAxisLabelView, ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        /// <summary>
        /// Built once in the constructor from the default built-in builders and the coordinate
        /// system's plugins, and shared by every _DataValueInfo this label returns.
        /// </summary>
        private readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// Holds the last aggregate found by getTokenValue for a "value" token; it stays unset
        /// until such a token resolves, and until then _getDefaultFormat has nothing to format.
        /// </summary>
        private DataValueType _tokenValue;

        /// <summary>
        /// Caches the evaluated template so it is evaluated at most once; if evaluation yields
        /// null, the next read evaluates it again.
        /// </summary>
        private string _templateLabel;

        private double _tick;
        public double tick
        {
            get
            {
                return ((this._tick));
            }

            private set
            {
                this._tick = value;
            }
        }
        /// <summary>
        /// A null or empty label forces the view hidden before the base check; any other label
        /// leaves the decision to the base.
        /// </summary>
        public override bool _isVisible()
        {
            if (_label == null || _label == "")
            {
                _visible = false;
            }

            return base._isVisible();
        }

        public override string label
        {
            get
            {
                IAxisView axisView = _getAxisView();

                // The template applies only on linear scales and only when the tick lands exactly
                // on a dimension value; for example, with dimension values 1, 2 and 3, tick 3
                // qualifies while tick 2.5 keeps the original label.
                if ((axisView._getScaleType() == ScaleType.linear) && (this.IsDimensionValue(tick, axisView)))
                {
                    string labelTemplate = axisView._getDefinition()._option.labelTemplate;
                    if ((labelTemplate != null) && (this._templateLabel == null))
                    {
                        // During evaluation the engine can call back into getTokenValue,
                        // getIdentifierValue and the format methods of this object.
                        this._templateLabel = this.EvaluateTemplate(labelTemplate);
                        _label = this._templateLabel;
                    }

                }

                return _label;
            }
        }

        public _CartesianAxisLabelView(IAxisView axisView, string label, double tick, DataValueType value, System.Collections.Generic.List<string> wordSeparators = null) : base(axisView, label, value, wordSeparators)
        {
            this.tick = tick;
            this._stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _getAxisView()._getCoordinateSystemView()._getDefinition()._pluginCollection);
        }

        /// <summary>
        /// Uses exact double equality against every dimension value and returns on the first match;
        /// null values never match because HasValue is also required.
        /// </summary>
        private bool IsDimensionValue(double value, IAxisView axisView)
        {
            IDimensionValue[] dimensionValues;

            System.Collections.Generic.List<IDimension> dimensions = axisView._getDimensions();
            for (int dimensionIndex = dimensions.Count - 1; dimensionIndex >= 0; dimensionIndex--)
            {
                dimensionValues = dimensions[dimensionIndex]._dimensionValues();
                for (int i = 0; i < dimensionValues.Length; i++)
                {
                    double? dimensionValue = dimensionValues[i]._value();
                    double expected = value;
                    if (((dimensionValue.GetValueOrDefault() == expected) && dimensionValue.HasValue))
                    {
                        return true;
                    }

                }

            }

            return false;
        }

        private string EvaluateTemplate(string template)
        {
            ITemplateSyntaxExpression expression;

            System.Collections.Generic.List<IConfigPluginOption> pluginOptions;

            PluginCollection plugins;

            // No plugin options are passed, while the plugins come from the coordinate system
            // definition.
            _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            expression = engine.parse(template);
            pluginOptions = null;
            plugins = _getAxisView()._getCoordinateSystemView()._getDefinition()._pluginCollection;
            return ((engine.evaluate(expression, this, pluginOptions, plugins)));
        }

        /// <summary>
        /// A null token, or any path other than "name" or "value", yields null; "name" wraps the
        /// token string itself as the value.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index = default(double?))
        {
            if ((token == null))
            {
                return null;
            }

            if ((path == "name"))
            {
                return new _DataValueInfo(((DataValueType)token), _stringFormatting);
            }

            if ((path != "value"))
            {
                return null;
            }

            // Dimensions are searched in reverse order, so a match in a later dimension wins over
            // one in an earlier dimension.
            System.Collections.Generic.List<IDimension>.Enumerator dimensions = ((_getAxisView()._getDimensions()).slice().reverse()).GetEnumerator();
            try
            {
                while (dimensions.MoveNext())
                {
                    IDimension dimension = dimensions.Current;
                    LeafGroupCollector collector = new LeafGroupCollector();
                    collector.leaves = new System.Collections.Generic.List<IDimensionValueGroup>();
                    // Category dimensions are flattened depth-first, keeping only leaf groups;
                    // each top-level group of an ordinal dimension is taken directly, and any
                    // other dimension kind contributes no groups.
                    if ((dimension is ICategoryDimension))
                    {
                        _TreeNodeUtility._traverseDFS<IDimensionValueGroup>(((dimension as ICategoryDimension)._dimensionValueGroups()), collector.AddLeaf, 0);
                    }

                    else if ((dimension is IOrdinalDimension))
                    {
                        foreach (IDimensionValueGroup ordinalGroup in ((dimension as IOrdinalDimension))._dimensionValueGroups1())
                        {
                            collector.leaves.push(new IDimensionValueGroup[1]{ordinalGroup});
                        }

                    }

                    System.Collections.Generic.List<IDimensionValueGroup>.Enumerator groups = collector.leaves.GetEnumerator();
                    try
                    {
                        while (groups.MoveNext())
                        {
                            IDimensionValueGroup group = groups.Current;
                            // Groups without values are skipped, and only the group's first value
                            // is compared with the tick.
                            if ((group._dimensionValues().Count > 0))
                            {
                                double? groupValue = ((group._dimensionValues()).get(0)._value());
                                double currentTick = tick;
                                if (((groupValue.GetValueOrDefault() == currentTick) && groupValue.HasValue))
                                {
                                    // The token names a field in the group's data source schema;
                                    // if the field is absent or the aggregate is null, the search
                                    // moves on to the next group and dimension.
                                    IDataField field = (group._dataSlices._dataSource._schema._fields).get(token);
                                    if (((field) != null))
                                    {
                                        int level = 1;
                                        // Aggregates the field over the group's data slices with
                                        // Aggregate.List at level 1.
                                        DataValueType aggregated = _DataSlicesAggregate._defaultAggregate._aggregate(group._dataSlices, field, Aggregate.List, level);
                                        if ((aggregated != (DataValueType)null))
                                        {
                                            this._tokenValue = aggregated;
                                            return ((IValue)(new _DataValueInfo(aggregated, _stringFormatting)));
                                        }

                                    }

                                }

                            }

                        }

                    }

                    finally
                    {
                        groups.Dispose();
                    }

                }

            }

            finally
            {
                dimensions.Dispose();
            }

            return null;
        }

        /// <summary>
        /// "current" returns this label, and "current.x" binds the remainder against it, so
        /// "current.tick" binds "tick"; the length check keeps the remainder non-empty, and any
        /// other identifier yields null.
        /// </summary>
        public object getIdentifierValue(string identifier)
        {
            if ((identifier == "current"))
            {
                return this;
            }

            else if (((identifier.Length > 8) && ((identifier.Substring(0, 8) == "current."))))
            {
                _AnyValueBinding binding = new _AnyValueBinding(identifier.Substring(8));
                return binding._getValue(this);
            }

            return null;
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            IAxisView axisView = _getAxisView();
            // The axis label builder format for the resolved token value takes precedence.
            string format = _AxisLabelBuilder.defaultAxisLabelBuilder().getLabelFormat(this._tokenValue, (axisView), (axisView._getDimensions()), null);
            if ((format != null))
            {
                return format;
            }

            // Otherwise falls back to the default number or date format, depending on the token
            // value's type; any other value leaves the result null.
            if ((this._stringFormatting != null))
            {
                if ((_DataValueTypeExtension._isNumber(this._tokenValue)))
                {
                    format = ((this._stringFormatting.defaultFormat(DataType.Number, false)));
                }

                else if ((_DataValueTypeExtension._isDate(this._tokenValue)))
                {
                    format = ((this._stringFormatting.defaultFormat(DataType.Date, false)));
                }

            }

            return format;
        }

        /// <summary>
        /// Returns null when the axis option has no format object; otherwise it returns that
        /// format's type.
        /// </summary>
        public string _getDefaultFormatType()
        {
            if (((_getAxisView()._getDefinition()._option.format) == null))
            {
                return null;
            }

            return _getAxisView()._getDefinition()._option.format.type;
        }

        public IStringFormatting _getStringFormatting()
        {
            return ((this._stringFormatting));
        }

        /// <summary>
        /// Gathers leaf groups for getTokenValue; leaves must be assigned before AddLeaf is used as
        /// the traversal callback.
        /// </summary>
        private sealed class LeafGroupCollector
        {
            public System.Collections.Generic.List<IDimensionValueGroup> leaves;

            internal void AddLeaf(IDimensionValueGroup group, int depth)
            {
                // Only groups with no children count as leaves, and the depth argument is ignored.
                if ((group.children.Count == 0))
                {
                    leaves.push(new IDimensionValueGroup[1]{group});
                }

            }

        }

    }
}
