/*
 * An axis label for a Cartesian chart axis that remembers the numeric tick it stands for and, on
 * ordinal axes, can replace its text with the result of the axis label template. Reading label
 * checks that the tick matches a dimension value, then parses and evaluates the template through
 * the default template engine, passing this object as the source of tokens, identifiers and
 * formats. During evaluation getTokenValue finds the dimension group whose first value equals the
 * tick, aggregates the named field and stores the value's type. _getDefaultFormat later uses that
 * type to pick a number or date format.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{

    public class _CartesianAxisLabelView : _BaseAxisLabelView
    , ITemplateProxy
    , ITokenProxy
    , IQueryInterface
    , IIdentifierProxy
    , ITextFormatProxy
    {
        /// <summary>
        /// Built once in the constructor from the default formatting builders and the definition's
        /// plugin collection, and shared by every value this label returns and by the format
        /// fallback.
        /// </summary>
        private readonly IStringFormatting stringFormatting;
        /// <summary>
        /// Set only as a side effect of getTokenValue, so _getDefaultFormat sees a meaningful type
        /// only after a value token has resolved.
        /// </summary>
        private DataValueType labelValueType;
        private string templateLabel;
        private double tickValue;

        public _CartesianAxisLabelView(IAxisView axisView, string label, double tick, DataValueType value, List<string> wordSeparators = null)
        : base(axisView, label, value, wordSeparators)
        {
            this.tick = tick;

            // Requires the axis view given to the base constructor to already reach a coordinate
            // system definition.
            this.stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _getAxisView()._getCoordinateSystemView()._getDefinition()._pluginCollection);
        }

        public double tick
        {
            get { return this.tickValue; }
            private set { this.tickValue = value; }
        }

        /// <summary>
        /// Empty or null text forces the label hidden; the flag is not set back here if the text
        /// later becomes non-empty.
        /// </summary>
        public override bool _isVisible()
        {
            if ((this._label == "") || (this._label == null))
            {
                this._visible = false;
            }
            return base._isVisible();
        }

        public override string label
        {
            get
            {
                var b = this._getAxisView();
                // Templates apply only on ordinal scales and only to ticks that equal some
                // dimension value, so other ticks keep their plain text.
                if (b._getScaleType() == ValueScaleType.Ordinal && this.hasDimensionValue(this.tick, b))
                {
                    var c = b._getDefinition()._option.labelTemplate;
                    // A non-null templateLabel means evaluation already produced text, so later
                    // reads skip it; a null result is evaluated again on the next read.
                    if (c != null && this.templateLabel == null)
                    {
                        this.templateLabel = this.evaluateTemplate(c);
                        this._label = this.templateLabel;
                    }
                }
                return this._label;
            }
        }

        /// <summary>
        /// Scans the dimensions from last to first with exact double equality and returns true at
        /// the first match. It returns false when there are no dimensions or no values.
        /// </summary>
        private bool hasDimensionValue(double a, IAxisView b)
        {
            var c = b._getDimensions();
            for (var d = c.Count - 1; d >= 0; d--)
            {
                var values = c[d]._dimensionValues();
                for (var e = 0; e < values.Length; e++)
                {
                    var f = values[e]._value();
                    if (f == a)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private string evaluateTemplate(string a)
        {
            var b = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var c = b.parse(a);
            // No config plugin options are passed, only the plugin collection.
            var d = (System.Collections.Generic.List<IConfigPluginOption>)null;
            var e = _getAxisView()._getCoordinateSystemView()._getDefinition()._pluginCollection;
            return b.evaluate(c, this, d, e);
        }

        /// <summary>
        /// The "name" path wraps the token string itself as a value, and "value" looks up field
        /// data for the tick. A null token or any other path yields null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index = null)
        {
            if (token == null)
            {
                return null;
            }
            if (path == "name")
            {
                return new _DataValueInfo((DataValueType)token, stringFormatting);
            }
            if (path != "value")
            {
                return null;
            }
            // Walks a reversed copy of the dimensions, so a match in a later dimension is returned
            // before one in an earlier dimension.
            foreach (var dimension in _getAxisView()._getDimensions().slice().reverse())
            {
                var collector = new GroupCollector();
                collector.CollectedGroups = new List<IDimensionValueGroup>();
                if (dimension is ICategoryDimension)
                {
                    // Category dimensions are trees, and the depth-first walk keeps only leaf
                    // groups; ordinal groups are taken as they are.
                    _TreeNodeUtility._traverseDFS<IDimensionValueGroup>((dimension as ICategoryDimension)._dimensionValueGroups(), collector.CollectGroup);
                }
                else if (dimension is IOrdinalDimension)
                {
                    var dimensionValueGroups = (dimension as IOrdinalDimension)._dimensionValueGroups1();
                    foreach (var dimensionValueGroup in dimensionValueGroups)
                    {
                        collector.CollectedGroups.Add(dimensionValueGroup);
                    }
                }
                foreach (var dimensionValueGroup in collector.CollectedGroups)
                {
                    var dimensionValues = dimensionValueGroup._dimensionValues();
                    // A group matches when its first dimension value equals the tick; for example,
                    // tick 3 matches a group whose values start with 3.
                    if (dimensionValues.Count > 0 && dimensionValues[0]._value() == tick)
                    {
                        var dataField = DictionaryExtension.get(dimensionValueGroup._dataSlices._dataSource._schema._fields, token);
                        if (dataField != null)
                        {
                            var a = _DataSlicesAggregate._defaultAggregate._aggregate(dimensionValueGroup._dataSlices, dataField, Aggregate.List, 1);
                            if (a != null)
                            {
                                this.labelValueType = a;
                                return new _DataValueInfo(a, stringFormatting);
                            }
                        }
                    }
                }
            }
            return null;
        }

        public object getIdentifierValue(string identifier)
        {
            if (identifier == "current")
            {
                return this;
            }
            else if (identifier.Length > 8 && identifier.StartsWith("current.", StringComparison.Ordinal))
            {
                var dataValueBinding = new _AnyValueBinding(identifier.Substring(8));
                return dataValueBinding._getValue(this);
            }
            return null;
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            var axisView = _getAxisView();
            // The axis label builder's format wins; the number or date default is used only when
            // it returns null, and other value types give null.
            var ret = _AxisLabelBuilder.defaultAxisLabelBuilder().getLabelFormat(this.labelValueType, axisView, axisView._getDimensions(), null);
            if (ret == null && stringFormatting != null)
            {
                if (_DataValueTypeExtension._isNumber(this.labelValueType))
                {
                    ret = stringFormatting.defaultFormat(DataType.Number, false);
                }
                else if (_DataValueTypeExtension._isDate(this.labelValueType))
                {
                    ret = stringFormatting.defaultFormat(DataType.Date, false);
                }
            }

            return ret;
        }

        public string _getDefaultFormatType()
        {
            // The format type comes from the axis option, or null when no format is set.
            if (!(_getAxisView()._getDefinition()._option.format == null))
            {
                return _getAxisView()._getDefinition()._option.format.type;
            }

            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return stringFormatting;
        }

        private sealed class GroupCollector
        {
            public List<IDimensionValueGroup> CollectedGroups;

            /// <summary>
            /// Adds only groups without children, so a tree walk collects just its leaves.
            /// </summary>
            internal void CollectGroup(IDimensionValueGroup group, int index)
            {
                if (group.children.Count == 0)
                {
                    CollectedGroups.Add(group);
                }
            }
        }
    }
}
