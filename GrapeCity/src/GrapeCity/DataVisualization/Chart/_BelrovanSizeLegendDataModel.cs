/*
 * Builds a size legend for plots through a plugin. When an encoding option is of Size legend type,
 * the plugin builds a sort, a numeric field definition and a legend option, and wraps them in an
 * encoding definition that carries a data model builder. That builder later creates the data
 * model, choosing a legend option by plot name and passing on the minimum and maximum sizes. The
 * data model maps each point's aggregated value to a size by square-root interpolation over the
 * _minValue to _maxValue range, which callers set through the public setters.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using System.Text.Json;

    public class _BelrovanSizeLegendDataModel : _SingleLegendDataModel, ILinearSizeLegendDataModel, ILegendDataModel, IQueryInterface
    {
        /// <summary>
        /// _minValue and _maxValue start null; until both are set and differ, every point gets
        /// _minSize.
        /// </summary>
        private double? __minValue;
        public double? _minValue
        {
            get { return __minValue; }
            set { __minValue = value; }
        }
        private double? __maxValue;
        public double? _maxValue
        {
            get { return __maxValue; }
            set { __maxValue = value; }
        }
        /// <summary>
        /// Sizes are fixed at construction, since their setters are private.
        /// </summary>
        private double __minSize;
        public double _minSize
        {
            get { return __minSize; }
            private set { __minSize = value; }
        }
        private double __maxSize;
        public double _maxSize
        {
            get { return __maxSize; }
            private set { __maxSize = value; }
        }
        public _BelrovanSizeLegendDataModel(_BelrovanSizeLegendEncodingDefinition encodingDefinition, GrapeCity.DataVisualization.Options.ILegendOption legendOption, ILegendAdopter adopter, double minSize, double maxSize) : base(encodingDefinition, legendOption, adopter)
        {
            // Registers the encoding's label with the label builder inherited from the base class.
            this._labelBuilder._addLabel(encodingDefinition._label);
            { ; this._minSize = minSize; ; this._maxSize = maxSize; }
        }
        /// <summary>
        /// Returns _minSize whenever the range is unset or empty, which also avoids dividing by
        /// zero when min equals max.
        /// </summary>
        public double? _getSizeByPoint(IPointView pointView)
        {
            if (this._minValue == null || this._maxValue == null || this._minValue == this._maxValue)
            {
                return this._minSize;
            }
            double? value = null;
            // A value is read only for numeric definitions, using the field and aggregate they
            // hold; otherwise value stays null and the minimum size is returned.
            if (this._definition is _NumbericLegendEncodingDefinition)
            {
                value = pointView._getAggregateValue(((_NumbericLegendEncodingDefinition)this._definition)._fieldDefinition()._dataField, ((_NumbericLegendEncodingDefinition)this._definition)._aggregate(), null);
            }
            // Points with a missing or NaN aggregate fall back to the minimum size.
            if (value == null || Functions.isNaN(value))
            {
                return this._minSize;
            }
            double? upLength = value - this._minValue;
            double? downLength = this._maxValue - this._minValue;
            double? numberOfSquretsTotal = upLength / downLength;
            double distance = this._maxSize - this._minSize;
            // The square root of the value's share of the range scales the size span; e.g. range
            // 0..100, value 25, sizes 10..30 gives sqrt(0.25)=0.5, so 0.5*20+10 = 20.
            return Math.pow(numberOfSquretsTotal, 0.5) * distance + this._minSize;
        }
    }

    public class _BelrovanSizeLegendDataModelBuilder : _LegendDataModelBuilder
    {
        public _BelrovanSizeLegendDataModelBuilder(ILegendAdopter adopter, IBelrovanSizeLegendOption option) : base(adopter)
        {
            { ; this._option = option; }
        }
        private readonly IBelrovanSizeLegendOption _option;
        /// <summary>
        /// Creates a model only for this plugin's encoding definition type; a null or other
        /// definition yields null.
        /// </summary>
        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition == null)
            {
                return null;
            }
            else if (legendEncodingDefinition is _BelrovanSizeLegendEncodingDefinition)
            {
                // The legend option is looked up by the plot option's name with the Size legend
                // type, while the sizes come from the plugin option held by this builder.
                return new _BelrovanSizeLegendDataModel((_BelrovanSizeLegendEncodingDefinition)legendEncodingDefinition, legendOptionPickPolicy._getOption(((_BelrovanSizeLegendEncodingDefinition)legendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Size), base._adopter, this._option.minSize, this._option.maxSize);
            }
            else
            {
                return null;
            }
        }
    }

    public class _BelrovanSizeLegendEncodingDefinition : _NumbericLegendEncodingDefinition
    {
        /// <summary>
        /// Fixes the base legend type to Size and passes the constant "Default" as the base's third
        /// argument.
        /// </summary>
        public _BelrovanSizeLegendEncodingDefinition(IPlotDefinition plotDefinition, INumberDataFieldDefinition fieldDefinition, Aggregate aggregate, ISortDefinition sortDefinition, ILegendDataModelBuilder legendDataModelBuilder) : base(plotDefinition, LegendType.Size, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
        {
            ;
        }
    }

    public class BelrovanSizeLegendPlugin : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
    {
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        public BelrovanSizeLegendPlugin()
        {
            { this.PluginName = "BelrovanSizeLegend"; this.PluginType = "LegendDefinitionBuilder"; this.priority = 1; }
        }
        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            // Any option whose legend type is not Size produces no definition.
            if (this._legendType(option) == LegendType.Size)
            {
                var option2 = (ISizeEncodingOption)option;
                // The sort definition is built from the option's sort and field against the plot's
                // data schema before the field is checked.
                ISortDefinition sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(option2.sort, plotDefinition._dataSchema, option2.field, null);
                IDataFieldDefinition fieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(option2.field, plotDefinition._dataSchema, option2.label);
                // If no numeric field definition can be built, no legend definition is returned.
                if (fieldDefinition == null)
                {
                    return null;
                }
                else
                {
                    IBelrovanSizeLegendOption legendOption;
                    // Plugin arguments may already be a typed legend option; otherwise their JSON,
                    // or null when there are no arguments, is parsed into a new
                    // _BelrovanSizeLegendOption.
                    IOption option1 = pluginOption == null ? null : pluginOption.arguments;
                    if (option1 is IBelrovanSizeLegendOption)
                    {
                        legendOption = (IBelrovanSizeLegendOption)option1;
                    }
                    else
                    {
                        JsonElement? jsonElement = null;
                        if (option1 != null)
                        {
                            jsonElement = option1.option();
                        }
                        legendOption = new _BelrovanSizeLegendOption(jsonElement, false);
                    }
                    // The aggregate is passed through _toNonNullEnum with Aggregate.List as the
                    // fallback value.
                    return new _BelrovanSizeLegendEncodingDefinition(plotDefinition, (INumberDataFieldDefinition)fieldDefinition, _NativeExtension._toNonNullEnum<Aggregate>(option2.aggregate, Aggregate.List), sortDefinition, new _BelrovanSizeLegendDataModelBuilder(adopter, legendOption));
                }
            }
            return null;
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Answers only for these two interface names; any other name gets null.
            if (name == "ILegendEncodingDefinitionBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// Shared instance, created once by the static constructor.
        /// </summary>
        public static readonly BelrovanSizeLegendPlugin defaultPlugin;
        static BelrovanSizeLegendPlugin()
        {
            { defaultPlugin = new BelrovanSizeLegendPlugin(); }
        }
    }
}
