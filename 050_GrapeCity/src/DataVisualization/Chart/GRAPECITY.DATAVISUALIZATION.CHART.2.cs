namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Base for value encodings: it stores the exclude-nulls flag and an optional sort definition.
    /// Each subclass supplies `_getIdentifier` and `_getLabel` and inherits equality on these
    /// shared settings.
    /// </summary>
    public abstract class _ValueEncodingDefinition : _EncodingDefinition, IValueEncodingDefinition,
        IEncodingDefinition, System.IEquatable<IEncodingDefinition> {
        public abstract string _getIdentifier();
        public abstract string _getLabel();
        /// <summary>
        /// The plot definition goes to the base class. `sortDefinition` may be null; range
        /// encodings always pass null here.
        /// </summary>
        public _ValueEncodingDefinition(IPlotDefinition plotDefinition, bool excludeNulls,
            ISortDefinition sortDefinition) : base(plotDefinition) {
            _excludeNulls = excludeNulls;
            _sortDefinition = sortDefinition;
        }
        public bool _excludeNulls {
            get;
            private set;
        }
        public ISortDefinition _sortDefinition {
            get;
            private set;
        }
        /// <summary>
        /// When `_excludeNulls` is false this returns null, so callers must read null as "no
        /// filter". Otherwise it asks the default built-in filter builders for a filter, passing
        /// null as the first argument and the plot's plugin collection.
        /// </summary>
        public virtual IFilter _getExcludeNullsFilter() {
            if (!_excludeNulls) {
                return null;
            }
            return _BuildInValueFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null,
                _plotDefinition._pluginCollection);
        }
        /// <summary>
        /// A reference-equal argument returns true at once. Any other `IValueEncodingDefinition`
        /// must match on three things: the base class comparison, the exclude-nulls flag, and the
        /// sort definition, which goes through the shared sort comparer so that null sorts are
        /// handled there. A null argument or an argument of another type falls to the default case
        /// and returns false.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition) {
            switch (definition) {
                case var _ when this == definition:
                    return true;
                case IValueEncodingDefinition valueEncodingDefinition:
                    return base.equalsWith(definition) && _excludeNulls == valueEncodingDefinition._excludeNulls &&
                        _SortDefinitionEqualityComparer._sortDefinitionEqualityComparer._equalsWith(
                            _sortDefinition, valueEncodingDefinition._sortDefinition);
                default:
                    return false;
            }
        }
    }
}


namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Builds aggregate value encodings from options whose type string is
    /// "IFieldsValueEncodingOption". The aggregate given to the constructor is the fallback for
    /// options that set none.
    /// </summary>
    public class _AggregateValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder {
        public _AggregateValueEncodingDefinitionBuilder(System.Nullable<GrapeCity.DataVisualization.Options.Aggregate>
            defaultAggregate) {
            this._defaultAggregate = defaultAggregate;
        }
        /// <summary>
        /// Fallback aggregate. It may be null, in which case an option without its own aggregate
        /// yields a definition with a null aggregate.
        /// </summary>
        private readonly System.Nullable<GrapeCity.DataVisualization.Options.Aggregate> _defaultAggregate;
        /// <summary>
        /// Returns null in four cases: the option is null, its type string differs, its field
        /// string splits into nothing, or the first field cannot be resolved against the plot's
        /// data schema. Only the first field, the first label and the first sort are used. For
        /// example, field "Sales,Profit" with label "Revenue" builds a definition for "Sales"
        /// labelled "Revenue", and "Profit" is ignored.
        /// </summary>
        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition,
            GrapeCity.DataVisualization.Options.IValueEncodingOption option) {
            switch (option) {
                // Dispatch is by the option's type discriminator string, and the cast on the next
                // line depends on that string matching the object.
                case var _ when option != null && option.type == "IFieldsValueEncodingOption":
                    var fieldsValueEncodingOption = (GrapeCity.DataVisualization.Options.IFieldsValueEncodingOption)
                        option;
                    var sorts = fieldsValueEncodingOption.sort;
                    // Fields are split on commas by the escaped-character splitter. Labels below
                    // are split by the plain string split instead.
                    var fieldStrings = _EscapedCharacterStringUtility._split(fieldsValueEncodingOption.field, ",");
                    switch (fieldStrings.Count > 0) {
                        case true:
                            var fieldString = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(fieldStrings, 0);
                            System.Collections.Generic.List<string> labels;
                            // A missing label gives an empty list, so the field definition is
                            // built with a null label.
                            switch (fieldsValueEncodingOption.label) {
                                case var _ when fieldsValueEncodingOption.label != null:
                                    labels = GrapeCity.DataVisualization.TypeScript.StringExtension.split(
                                        fieldsValueEncodingOption.label, ",");
                                    break;
                                default:
                                    labels = new System.Collections.Generic.List<string>();
                                    break;
                            }
                            var label = labels.Count > 0 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(
                                labels, 0) : null;
                            var fieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder.
                                _buildDataFieldDefinition(fieldString, plotDefinition._dataSchema, label);
                            switch (fieldDefinition) {
                                case var _ when fieldDefinition != null:
                                    System.Nullable<GrapeCity.DataVisualization.Options.Aggregate> aggregate;
                                    // The option's own aggregate takes precedence over the
                                    // builder's default.
                                    switch (fieldsValueEncodingOption.aggregate) {
                                        case var _ when fieldsValueEncodingOption.aggregate.HasValue:
                                            aggregate = fieldsValueEncodingOption.aggregate;
                                            break;
                                        default:
                                            aggregate = this._defaultAggregate;
                                            break;
                                    }
                                    // With at least one sort entry, the first one is turned into a
                                    // sort definition. That call receives the data schema, the
                                    // resolved field's data-field name and the aggregate chosen
                                    // above. Later entries are ignored, and a null or empty sort
                                    // list produces a definition with no sort.
                                    switch (sorts != null && sorts.Count > 0) {
                                        case true:
                                            return new _AggregateValueEncodingDefinition(plotDefinition,
                                                fieldDefinition, _SortDefinitionBuilder._sortDefinitionBuilder.
                                                _buildSortDefinition(GrapeCity.DataVisualization.TypeScript.ArrayExtension.
                                                @get(sorts, 0), plotDefinition._dataSchema, fieldDefinition._dataField.
                                                _name, aggregate), fieldsValueEncodingOption.excludeNulls,
                                                aggregate);
                                        default:
                                            return new _AggregateValueEncodingDefinition(plotDefinition, fieldDefinition,
                                                null, fieldsValueEncodingOption.excludeNulls, aggregate);
                                    }
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
    }
}


namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Range encoding whose bounds are both date field definitions. All behaviour comes from the
    /// range base class.
    /// </summary>
    public class _DateRangeValueEncodingDefinition : _RangeValueEncodingDefinition, IRangeValueEncodingDefinition,
        IValueEncodingDefinition, IEncodingDefinition, System.IEquatable<IEncodingDefinition> {
        public _DateRangeValueEncodingDefinition(IPlotDefinition plotDefinition,
            IDateDataFieldDefinition lowerFieldDefinition, IDateDataFieldDefinition upperFieldDefinition,
            bool excludeNulls) : base(plotDefinition, lowerFieldDefinition, upperFieldDefinition, excludeNulls) {
        }
    }
}


namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Value encoding over a pair of fields, a lower and an upper bound. It never carries a sort
    /// definition, because the base constructor is always given null.
    /// </summary>
    public abstract class _RangeValueEncodingDefinition : _ValueEncodingDefinition, IRangeValueEncodingDefinition,
        IValueEncodingDefinition, IEncodingDefinition, System.IEquatable<IEncodingDefinition> {
        public _RangeValueEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition lowerFieldDefinition,
            IDataFieldDefinition upperFieldDefinition, bool excludeNulls) : base(plotDefinition, excludeNulls, null) {
            _lowerFieldDefinition = lowerFieldDefinition;
            _upperFieldDefinition = upperFieldDefinition;
        }
        public IDataFieldDefinition _lowerFieldDefinition {
            get;
            private set;
        }
        public IDataFieldDefinition _upperFieldDefinition {
            get;
            private set;
        }
        /// <summary>
        /// Joins the two data-field names with a hyphen. For example, fields "Start" and "End" give
        /// "Start-End".
        /// </summary>
        public override string _getIdentifier() {
            return _lowerFieldDefinition._dataField._name + "-" + _upperFieldDefinition._dataField._name;
        }
        /// <summary>
        /// Built the same way from the field labels. In C#, a null label concatenates as empty
        /// text, so a missing upper label turns "Begin" into "Begin-".
        /// </summary>
        public override string _getLabel() {
            return _lowerFieldDefinition._label + "-" + _upperFieldDefinition._label;
        }
        /// <summary>
        /// A reference-equal argument returns true immediately. Otherwise the lower bounds are
        /// compared first, then the upper bounds, then the base settings (exclude-nulls flag and
        /// sort). The comparison stops at the first mismatch. Arguments that are not range
        /// encodings, including null, return false.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition) {
            switch (definition) {
                case var _ when this == definition:
                    return true;
                case IRangeValueEncodingDefinition rangeValueEncodingDefinition:
                    switch (_lowerFieldDefinition.equalsWith(rangeValueEncodingDefinition._lowerFieldDefinition)) {
                        case true:
                            return _upperFieldDefinition.equalsWith(rangeValueEncodingDefinition._upperFieldDefinition) &&
                                base.equalsWith(definition);
                        default:
                            return false;
                    }
                default:
                    return false;
            }
        }
    }
}


namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Builds date range encodings from options whose type string is
    /// "IRangeFieldValueEncodingOption". A single shared instance is exposed through the static
    /// field.
    /// </summary>
    public class _DateRangeValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder {
        public static readonly GrapeCity.DataVisualization.Chart._DateRangeValueEncodingDefinitionBuilder
            _valueEncodingDefinitionBuilder;
        /// <summary>
        /// Returns null for a null option, a different type string, or bounds that do not both
        /// resolve to date field definitions.
        /// </summary>
        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition,
            GrapeCity.DataVisualization.Options.IValueEncodingOption option) {
            switch (option) {
                case var _ when option != null && option.type == "IRangeFieldValueEncodingOption":
                    var rangeFieldValueEncoding = (GrapeCity.DataVisualization.Options.IRangeFieldValueEncodingOption)
                        option;
                    // Index 0 holds the lower label and index 1 the upper label. Either entry may
                    // itself be null. When the label object is absent the list is empty, and both
                    // bounds are built with null labels.
                    System.Collections.Generic.List<string> labels;
                    switch (rangeFieldValueEncoding.label) {
                        case var _ when rangeFieldValueEncoding.label != null:
                            labels = new System.Collections.Generic.List<string>();
                            labels.Add(rangeFieldValueEncoding.label.lower);
                            labels.Add(rangeFieldValueEncoding.label.upper);
                            break;
                        default:
                            labels = new System.Collections.Generic.List<string>();
                            break;
                    }
                    GrapeCity.DataVisualization.Chart.IDataFieldDefinition lowerFieldDefinition;
                    // Each bound is resolved through the date field builder only when its field
                    // name is non-null. Otherwise that bound stays null.
                    switch (rangeFieldValueEncoding.field.lower) {
                        case var _ when rangeFieldValueEncoding.field.lower != null:
                            lowerFieldDefinition = _DateDataFieldDefinitionBuilder._dateDataFieldDefinitionBuilder.
                                _buildDataFieldDefinition(rangeFieldValueEncoding.field.lower, plotDefinition._dataSchema,
                                labels.Count > 0 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(labels,
                                0) : null);
                            break;
                        default:
                            lowerFieldDefinition = null;
                            break;
                    }
                    GrapeCity.DataVisualization.Chart.IDataFieldDefinition upperFieldDefinition;
                    switch (rangeFieldValueEncoding.field.upper) {
                        case var _ when rangeFieldValueEncoding.field.upper != null:
                            upperFieldDefinition = _DateDataFieldDefinitionBuilder._dateDataFieldDefinitionBuilder.
                                _buildDataFieldDefinition(rangeFieldValueEncoding.field.upper, plotDefinition.
                                _dataSchema, labels.Count > 1 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.
                                @get(labels, 1) : null);
                            break;
                        default:
                            upperFieldDefinition = null;
                            break;
                    }
                    // The outer cases let execution continue when either bound exists. The inner
                    // type patterns, however, fail on null, so a definition is returned only when
                    // both bounds are present and both are date field definitions. For example,
                    // lower "Start" with upper missing passes the outer switch, fails the inner
                    // one, and ends in null.
                    switch (lowerFieldDefinition) {
                        case var _ when lowerFieldDefinition != null:
                        case var _ when upperFieldDefinition != null:
                            switch (lowerFieldDefinition) {
                                case var _ when lowerFieldDefinition is
                                    GrapeCity.DataVisualization.Chart.IDateDataFieldDefinition lowerDateFieldDefinition &&
                                        upperFieldDefinition is
                                        GrapeCity.DataVisualization.Chart.IDateDataFieldDefinition upperDateFieldDefinition:
                                    return new GrapeCity.DataVisualization.Chart._DateRangeValueEncodingDefinition(
                                        plotDefinition, lowerDateFieldDefinition, upperDateFieldDefinition,
                                        rangeFieldValueEncoding.excludeNulls);
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Creates the shared builder instance once, before the type is first used.
        /// </summary>
        static _DateRangeValueEncodingDefinitionBuilder() {
            _valueEncodingDefinitionBuilder = new GrapeCity.DataVisualization.Chart
                ._DateRangeValueEncodingDefinitionBuilder();
        }
    }
}


namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Range encoding whose bounds are both number field definitions. Identifier, label and
    /// equality are inherited from the range base class.
    /// </summary>
    public class _NumberRangeValueEncodingDefinition : _RangeValueEncodingDefinition, IRangeValueEncodingDefinition,
        IValueEncodingDefinition, IEncodingDefinition, System.IEquatable<IEncodingDefinition> {
        public _NumberRangeValueEncodingDefinition(IPlotDefinition plotDefinition,
            INumberDataFieldDefinition lowerFieldDefinition, INumberDataFieldDefinition upperFieldDefinition,
            bool excludeNulls) : base(plotDefinition, lowerFieldDefinition, upperFieldDefinition, excludeNulls) {
        }
    }
}
