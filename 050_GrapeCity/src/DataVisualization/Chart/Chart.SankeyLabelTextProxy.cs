/*
 * Supplies the values that a Sankey node label template can refer to. The token "value" gives the
 * node's weight and "name" gives the node's value, each wrapped with the proxy's string
 * formatting. "current" identifiers resolve to the node itself or to a path on it. The default
 * format and format type come from the label's text option.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _SankeyNodeLabelTextProxy : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        private readonly ISankeyNodeView _context;
        private readonly IStringFormatting _stringFormatting;
        private readonly IPlotConfigTextOption _textOption;

        public _SankeyNodeLabelTextProxy(ISankeyNodeView context, IPlotConfigTextOption textOption, IStringFormatting stringFormatting)
        {
            this._context = context;
            this._textOption = textOption;
            // Without a supplied formatter, one is built from the built-in format builders, using
            // the plugin collection reached through the node, its plot view and the plot
            // definition. In that case context must be non-null.
            this._stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, context._getSankeyPlotView()._getDefinition()._pluginCollection);
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // textOption must be non-null. A missing format, or a format with no value, gives
            // null.
            if (this._textOption.format != null && this._textOption.format.value != null)
                return this._textOption.format.value;

            return null;
        }

        public string _getDefaultFormatType()
        {
            if (this._textOption.format != null && this._textOption.format.type != null)
                return this._textOption.format.type;

            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return this._stringFormatting;
        }

        public IValue getTokenValue(string token, string path, double? index)
        {

            // path and index do not affect the result. Any token other than the two below returns
            // null.
            switch (token)
            {
                case "value":
                    return new _DataValueInfo(this._context._weight(), this._stringFormatting);
                case "name":
                    return new _DataValueInfo(this._context._value, this._stringFormatting);
            }

            return null;
        }

        public object getIdentifierValue(string identifier)
        {
            if (identifier == "current")
            {
                return this._context;
            }
            // The length test requires at least one character after the prefix. For example,
            // "current.weight" binds the path "weight" on the node, while "current." alone returns
            // null.
            if (identifier.Length > "current.".Length && identifier.StartsWith("current.", StringComparison.Ordinal) && this._context != null)
            {
                var result = new _AnyValueBinding(identifier.Substring("current.".Length));
                return result._getValue(this._context);
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Any other interface name returns null.
            if (name == "IIdentifierProxy" || name == "ITokenProxy" || name == "ITextFormatProxy") return this;
            return null;
        }
    }
}
