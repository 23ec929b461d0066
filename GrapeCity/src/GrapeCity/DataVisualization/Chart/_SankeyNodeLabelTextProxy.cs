/*
 * Answers template lookups for one Sankey node's label. The "name" and "value" tokens map to the
 * node's value and weight. The "current" identifiers reach the node itself or a path beneath it.
 * Default format value and type come from the text option. queryInterface exposes the token,
 * identifier and format roles, with every value wrapped using the same string formatting.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeLabelTextProxy : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        private readonly ISankeyNodeView _context;
        private readonly IPlotConfigTextOption _textOption;
        private readonly IStringFormatting _stringFormatting;

        public _SankeyNodeLabelTextProxy(ISankeyNodeView context, IPlotConfigTextOption textOption, IStringFormatting stringFormatting)
        {
            _context = context;
            _textOption = textOption;
            // When no formatting is passed in, a default is built from the plugin collection of
            // the node's plot definition. In that case context must be non-null.
            _stringFormatting = stringFormatting != null ? stringFormatting : _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, context._getSankeyPlotView()._getDefinition()._pluginCollection);
        }

        /// <summary>
        /// syntaxExpression is ignored. Every expression gets the same format.value, or null when
        /// format or its value is missing.
        /// </summary>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            if (_textOption.format != null) {
                if (_textOption.format.value != null) {
                    return _textOption.format.value;
                }
            }
            return null;
        }

        public string _getDefaultFormatType()
        {
            if (_textOption.format != null) {
                if (_textOption.format.type != null) {
                    return _textOption.format.type;
                }
            }
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return _stringFormatting;
        }

        /// <summary>
        /// path and index are ignored. Token names other than these two return null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            switch (token) {
                case
			"name":
                    return new _DataValueInfo(_context._value, _stringFormatting);
                case
			"value":
                    return new _DataValueInfo((DataValueType)_context._weight(), _stringFormatting);
            }
            return null;
        }

        public object getIdentifierValue(string identifier)
        {
            if (identifier == "current")
            {
                return _context;
            }
            // The length check requires at least one character after the prefix. For example,
            // "current.name" gives the binding path "name", while "current." alone returns null.
            if (identifier.Length > 8 && identifier.Substring(0, 8) == "current." && _context != null)
            {
                _AnyValueBinding bindingInfo = new _AnyValueBinding(identifier.Substring(8));
                return bindingInfo._getValue(_context);
            }
            return null;
        }

        #region IQueryInterface

        /// <summary>
        /// Matching is exact on three names. Any other name returns null, including ones this class
        /// also implements, such as ITemplateProxy.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name) {
                case
			"ITokenProxy":
                case
			"IIdentifierProxy":
                case
			"ITextFormatProxy":
                    return this;
            }
            return null;
        }

        #endregion
    }
}
