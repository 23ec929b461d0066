/*
 * Exposes a legend item's data to the template engine as tokens, so that a legend template can be
 * evaluated into the item's display text. The base proxy answers the "value" token from the item's
 * title, and the value-point subclass answers it from the item's own value, both wrapped with the
 * same string formatting. The proxy also serves as the format source, returns the format string it
 * was built with, and answers interface queries with itself.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedLegendItemTextProxy : ITokenProxy, IQueryInterface, ITextFormatProxy
    {
        private readonly string _format;
        protected readonly _ItemizedLegendItemDataModel _item;
        protected readonly IStringFormatting _stringFormatting;

        public _ItemizedLegendItemTextProxy(
            _ItemizedLegendItemDataModel item,
            string format,
            IStringFormatting stringFormatting = null
            )
        {
            _item = item;
            _format = format;
            // When no formatting is passed, the built-in default is built from the plugin
            // collection of the legend's plot definition, so the item's legend and its definition
            // must be reachable at construction.
            _stringFormatting =
                stringFormatting ??
                _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(
                    null,
                    item._legend._getDefinition()._plotDefinition._pluginCollection
                    );
        }

        public virtual IValue getTokenValue(
            string token,
            string path,
            double? index = null)
        {
            // Only "value" is recognised; any other token, and a null title, yield null.
            switch (token)
            {
                case "value":
                    var valueType = _item._title();
                    return valueType == null ? null : new _DataValueInfo((DataValueType)valueType, _stringFormatting);
            }
            return null;
        }

        /// <summary>
        /// The syntax expression is ignored, and every expression gets the format given to the
        /// constructor.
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

        public IQueryInterface queryInterface(string name)
        {
            // Both supported interface names resolve to this same object, and any other name
            // returns null.
            switch (name)
            {
                case "ITextFormatProxy":
                    return this;
                case "ITokenProxy":
                    return this;
            }
            return null;
        }
    }

    public class _ItemizedValuePointLegendItemTextProxy : _ItemizedLegendItemTextProxy
    {
        public _ItemizedValuePointLegendItemTextProxy(
            _ItemizedLegendItemDataModel item,
            string format,
            IStringFormatting stringFormatting
            ) : base(item, format, stringFormatting)
        {
        }

        public _ItemizedValuePointLegendItem _itemizedValuePointLegendItem()
        {
            return _item as _ItemizedValuePointLegendItem;
        }

        public override IValue getTokenValue(
            string token,
            string path,
            double? index = null)
        {
            switch (token)
            {
                case "value":
                    // Reads the value of the item viewed as the value-point type, instead of the
                    // title used by the base class.
                    var valueType = _itemizedValuePointLegendItem().value;
                    return valueType != null ? new _DataValueInfo(valueType, _stringFormatting) : null;
            }
            return null;
        }
    }
}
