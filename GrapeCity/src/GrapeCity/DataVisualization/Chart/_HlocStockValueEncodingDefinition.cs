/*
 * Describes a stock-chart value encoding made of up to four numeric fields (high, low, open and
 * close), plus a builder that creates it from option objects. The builder accepts two option
 * shapes: a comma-separated field list filled into the slots in order, or an object with named
 * high, low, open and close parts. The encoding lazily joins field names into an identifier and
 * field labels into a label, always in high, low, open, close order, and caches both. Equality
 * first checks the base encoding state, then compares the four fields pairwise, treating two
 * missing fields as equal.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Holds the four field definitions, any of which may be null; only the constructor sets them.
    /// </summary>
    public class _HlocStockValueEncodingDefinition : _ValueEncodingDefinition, IHlocStockValueEncodingDefinition
    {
        /// <summary>
        /// A null cache means the value has not been computed yet. Nothing shown changes the four
        /// fields after construction, so once a cache is set it stays valid.
        /// </summary>
        private string identifierCache;
        private string labelCache;
        private INumberDataFieldDefinition highFieldDefinition;
        private INumberDataFieldDefinition lowFieldDefinition;
        private INumberDataFieldDefinition openFieldDefinition;
        private INumberDataFieldDefinition closeFieldDefinition;
        /// <summary>
        /// The base receives the plot and the null-exclusion flag. The third base argument is
        /// always null here.
        /// </summary>
        public _HlocStockValueEncodingDefinition(IPlotDefinition plotDefinition, INumberDataFieldDefinition highField, INumberDataFieldDefinition lowField, INumberDataFieldDefinition openField, INumberDataFieldDefinition closeField, bool excludeNulls) :
            base(plotDefinition, excludeNulls, null)
        {
            this.identifierCache = null;
            this.labelCache = null;
            this._highFieldDefinition = highField;
            this._lowFieldDefinition = lowField;
            this._openFieldDefinition = openField;
            this._closeFieldDefinition = closeField;
        }
        public INumberDataFieldDefinition _highFieldDefinition { get { return this.highFieldDefinition; } private set { this.highFieldDefinition = value; } }
        public INumberDataFieldDefinition _lowFieldDefinition { get { return this.lowFieldDefinition; } private set { this.lowFieldDefinition = value; } }
        public INumberDataFieldDefinition _openFieldDefinition { get { return this.openFieldDefinition; } private set { this.openFieldDefinition = value; } }
        public INumberDataFieldDefinition _closeFieldDefinition { get { return this.closeFieldDefinition; } private set { this.closeFieldDefinition = value; } }
        /// <summary>
        /// Skips missing fields, so the identifier holds only the fields that are present. For
        /// example, with high "H", low "L", no open and close "C", the result is "H-L-C".
        /// </summary>
        public override string _getIdentifier()
        {
            // After the first call, the joined string is cached and returned unchanged.
            if (this.identifierCache == null)
            {
                var names = new List<string>();
                if (this._highFieldDefinition != null)
                {
                    names.push(this._highFieldDefinition._dataField._name);
                }
                if (this._lowFieldDefinition != null)
                {
                    names.push(this._lowFieldDefinition._dataField._name);
                }
                if (this._openFieldDefinition != null)
                {
                    names.push(this._openFieldDefinition._dataField._name);
                }
                if (this._closeFieldDefinition != null)
                {
                    names.push(this._closeFieldDefinition._dataField._name);
                }
                this.identifierCache = names.join("-");
            }
            return this.identifierCache;
        }
        /// <summary>
        /// The label is built once through JoinLabels and reused on later calls.
        /// </summary>
        public override string _getLabel()
        {
            if (this.labelCache == null)
            {
                this.labelCache = this.JoinLabels((IDataFieldDefinition)this._highFieldDefinition, (IDataFieldDefinition)this._lowFieldDefinition, (IDataFieldDefinition)this._openFieldDefinition, (IDataFieldDefinition)this._closeFieldDefinition);
            }
            return this.labelCache;
        }
        /// <summary>
        /// The filter exists only when null exclusion was requested. It comes from the default
        /// built-in filter builders, using the plugin collection of the owning plot.
        /// </summary>
        public override IFilter _getExcludeNullsFilter()
        {
            if (!this._excludeNulls)
            {
                return null;
            }
            return _BuildInFieldFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, this._plotDefinition._pluginCollection);
        }
        /// <summary>
        /// Returns true for the same instance. Otherwise the other definition must be a stock
        /// encoding whose base state and all four fields match.
        /// </summary>
        public override bool equalsWith(IEncodingDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }
            if ((object)definition is IHlocStockValueEncodingDefinition)
            {
                var d = (object)definition as IHlocStockValueEncodingDefinition;
                // The base state is compared before any field, and each check returns false at the
                // first mismatch.
                if (!base.equalsWith(definition))
                {
                    return false;
                }
                if (!this.AreFieldsEqual(this._highFieldDefinition, d._highFieldDefinition))
                {
                    return false;
                }
                if (!this.AreFieldsEqual(this._lowFieldDefinition, d._lowFieldDefinition))
                {
                    return false;
                }
                if (!this.AreFieldsEqual(this._openFieldDefinition, d._openFieldDefinition))
                {
                    return false;
                }
                return this.AreFieldsEqual(this._closeFieldDefinition, d._closeFieldDefinition);
            }
            return false;
        }
        /// <summary>
        /// Reads the instance fields rather than its parameters and joins the labels of the present
        /// fields with "-", in high, low, open, close order.
        /// </summary>
        private string JoinLabels(IDataFieldDefinition high, IDataFieldDefinition low, IDataFieldDefinition open, IDataFieldDefinition close)
        {
            var labels = new List<string>();
            if (this._highFieldDefinition != null)
            {
                labels.push(this._highFieldDefinition._label);
            }
            if (this._lowFieldDefinition != null)
            {
                labels.push(this._lowFieldDefinition._label);
            }
            if (this._openFieldDefinition != null)
            {
                labels.push(this._openFieldDefinition._label);
            }
            if (this._closeFieldDefinition != null)
            {
                labels.push(this._closeFieldDefinition._label);
            }
            return labels.join("-");
        }
        /// <summary>
        /// Null-aware field comparison. Both null counts as equal and exactly one null as unequal.
        /// The same reference is equal; any other pair is left to the field's own equalsWith.
        /// </summary>
        private bool AreFieldsEqual(INumberDataFieldDefinition first, INumberDataFieldDefinition second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }
            if (first == second)
            {
                return true;
            }
            return first.equalsWith(second);
        }
    }
    /// <summary>
    /// Turns a value-encoding option into a stock encoding, or returns null when the option cannot
    /// produce one.
    /// </summary>
    public class _HlocStockValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        /// <summary>
        /// Shared instance; the builder holds no state of its own.
        /// </summary>
        public static readonly _HlocStockValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _HlocStockValueEncodingDefinitionBuilder();
        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IValueEncodingOption option)
        {
            if (option != null)
            {
                if (option.type == "IFieldsValueEncodingOption")
                {
                    var option2 = option as GrapeCity.DataVisualization.Options.IFieldsValueEncodingOption;
                    IDataFieldDefinition highFieldDefinition = null, lowFieldDefinition = null, openFieldDefinition = null, closeFieldDefinition = null;
                    // Each piece fills the first slot that is still empty, in high, low, open,
                    // close order. For example, "a,b,c" yields high a, low b and open c, and close
                    // stays null. Once all four slots are filled, further pieces are ignored.
                    foreach (var fieldValue in _EscapedCharacterStringUtility._split(option2.@field, ","))
                    {
                        if (highFieldDefinition == null)
                        {
                            // If a piece cannot be built as a number field, the slot stays null
                            // and no continue runs. The same piece then falls through to try the
                            // next empty slot.
                            highFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(fieldValue, plotDefinition._dataSchema, null);
                            if (highFieldDefinition != null)
                            {
                                continue;
                            }
                        }
                        if (lowFieldDefinition == null)
                        {
                            lowFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(fieldValue, plotDefinition._dataSchema, null);
                            if (lowFieldDefinition != null)
                            {
                                continue;
                            }
                        }
                        if (openFieldDefinition == null)
                        {
                            openFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(fieldValue, plotDefinition._dataSchema, null);
                            if (openFieldDefinition != null)
                            {
                                continue;
                            }
                        }
                        if (closeFieldDefinition == null)
                        {
                            // This is the last slot, so a piece that fails here is simply dropped.
                            closeFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(fieldValue, plotDefinition._dataSchema, null);
                        }
                    }
                    // The list form requires high and low; open and close are optional.
                    if (highFieldDefinition == null || lowFieldDefinition == null)
                    {
                        return null;
                    }
                    // The ternaries keep missing fields as null while casting the built
                    // definitions to the number-field interface.
                    return new _HlocStockValueEncodingDefinition(plotDefinition, highFieldDefinition == null ? null : (INumberDataFieldDefinition)highFieldDefinition, lowFieldDefinition == null ? null : (INumberDataFieldDefinition)lowFieldDefinition, openFieldDefinition == null ? null : (INumberDataFieldDefinition)openFieldDefinition, closeFieldDefinition == null ? null : (INumberDataFieldDefinition)closeFieldDefinition, option2.excludeNulls);
                }
                // Named form: each part is built on its own from the plot's data schema.
                if (option.type == "IStockFieldValueEncodingOption")
                {
                    var option3 = option as GrapeCity.DataVisualization.Options.IStockFieldValueEncodingOption;
                    var highFieldDefinition2 = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option3.@field.high, plotDefinition._dataSchema, null);
                    var lowFieldDefinition2 = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option3.@field.low, plotDefinition._dataSchema, null);
                    var openFieldDefinition2 = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option3.@field.open, plotDefinition._dataSchema, null);
                    var closeFieldDefinition2 = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option3.@field.close, plotDefinition._dataSchema, null);
                    // Here no part is required; any part that fails to build is passed on as null.
                    return new _HlocStockValueEncodingDefinition(plotDefinition, highFieldDefinition2 == null ? null : (INumberDataFieldDefinition)highFieldDefinition2, lowFieldDefinition2 == null ? null : (INumberDataFieldDefinition)lowFieldDefinition2, openFieldDefinition2 == null ? null : (INumberDataFieldDefinition)openFieldDefinition2, closeFieldDefinition2 == null ? null : (INumberDataFieldDefinition)closeFieldDefinition2, option3.excludeNulls);
                }
            }
            // Reached when the option is null or its type is neither of the two handled option
            // kinds.
            return null;
        }
    }
}
