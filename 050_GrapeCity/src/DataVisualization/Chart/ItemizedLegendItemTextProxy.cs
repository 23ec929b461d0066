/*
 * Supplies the token values and default format that the template engine needs when it builds
 * legend item text. For the "value" token, the base proxy returns the item's current title and the
 * value-point subclass returns the item's value, each wrapped in a _DataValueInfo with the proxy's
 * string formatting. Every other token, and a null title or value, yields null. queryInterface
 * hands the proxy back for its token and format roles.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedLegendItemTextProxy : ITokenProxy, IQueryInterface, ITextFormatProxy
    {
        private readonly string _format;
        protected readonly _ItemizedLegendItemDataModel _item;
        protected readonly IStringFormatting _stringFormatting;

        public _ItemizedLegendItemTextProxy(_ItemizedLegendItemDataModel item, string format, IStringFormatting stringFormatting = null)
        {
            _item = item;
            _format = format;
            // With no formatting passed in, one is built from the default built-in builders and
            // the plugin collection of the legend's plot definition, so item._legend and its
            // definition must already be set.
            _stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, item._legend._getDefinition()._plotDefinition._pluginCollection);
        }

        public virtual IValue getTokenValue(string token, string path, double? index = null)
        {
            switch (token)
            {
                case null:
                    return null;
                case "value":
                    var value = _item._title();
                    // A null title gives null instead of a value wrapping null.
                    if (value == null) return null;
                    return new _DataValueInfo(value, _stringFormatting);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The expression is ignored, so every call returns the format given at construction, which
        /// _generateTitle takes from the legend definition.
        /// </summary>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            return _format;
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return _stringFormatting;
        }


        /// <summary>
        /// Only these two names return the proxy; any other name returns null, including
        /// "IQueryInterface".
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ITokenProxy":
                case "ITextFormatProxy":
                    return this;
                default:
                    return null;
            }
        }
    }

    public class _ItemizedValuePointLegendItemTextProxy : _ItemizedLegendItemTextProxy
    {
        public _ItemizedValuePointLegendItemTextProxy(_ItemizedLegendItemDataModel item, string format, IStringFormatting stringFormatting) : base(item, format, stringFormatting)
        {
        }

        public _ItemizedValuePointLegendItem _itemizedValuePointLegendItem()
        {
            return _item as _ItemizedValuePointLegendItem;
        }

        public override IValue getTokenValue(string token, string path, double? index = null)
        {
            switch (token)
            {
                case null:
                    return null;
                case "value":
                    // Reads the value-point item's value in place of its title, so the same
                    // template gives the point's value.
                    var value = _itemizedValuePointLegendItem().value;
                    if (value == null) return null;
                    return new _DataValueInfo(value, _stringFormatting);
                default:
                    return null;
            }
        }
    }
}
