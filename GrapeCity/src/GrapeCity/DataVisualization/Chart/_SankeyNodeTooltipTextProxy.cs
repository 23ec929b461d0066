/*
 * Resolves tooltip text for a Sankey plot node: it holds a node view and a string formatter,
 * answers identifier lookups on the node, and supplies default format strings taken from the
 * plot's encodings. Subclasses supply getTokenValue for their own node and flow view types.
 * queryInterface lets a caller get the token, identifier and text-format roles from this one
 * instance.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public abstract class _SankeyNodeTooltipTextProxy<TNodeView> : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
        where TNodeView : ISankeyNodeView
    {
        protected readonly TNodeView _nodeView;
        protected readonly IStringFormatting _stringFormatting;

        public _SankeyNodeTooltipTextProxy(TNodeView nodeView, IStringFormatting stringFormatting) {
            this._nodeView = nodeView;
            // When no formatter is passed, a default one is built from the plot definition's
            // plugin collection, so nodeView must be non-null in that case.
            this._stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, nodeView._getSankeyPlotView()._getDefinition()._pluginCollection);
        }

        public abstract IValue getTokenValue(string token, string path, double? index);

        /// <summary>
        /// Only token expressions get a format. Path "value" uses the data field format of the
        /// first value encoding. Path "name" with token "income" or "outcome" uses the from or to
        /// field format. Every other combination yields null.
        /// </summary>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression) {
            if (syntaxExpression is ITokenSyntaxExpression) {
                var token = (syntaxExpression as ITokenSyntaxExpression).token;
                var path = (syntaxExpression as ITokenSyntaxExpression).path;
                var nodeView = this._nodeView;
                var encodingsDefinition = nodeView._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition;
                switch (path) {
                    case "value": {
                            return ((ArrayExtension.get(encodingsDefinition._valueEncodingDefinitions, 0)) as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._format;
                        }
                    case "name": {
                            switch (token) {
                                case "income": {
                                        return encodingsDefinition._getSankeyCategoryEncodingDefinition()._fromFieldDefinition._format;
                                    }
                                case "outcome": {
                                        return encodingsDefinition._getSankeyCategoryEncodingDefinition()._toFieldDefinition._format;
                                    }
                            }
                            break;
                        }
                }
            }
            return null;
        }
        public string _getDefaultFormatType() {
            return null;
        }
        public IStringFormatting _getStringFormatting() {
            return this._stringFormatting;
        }
        public object getIdentifierValue(string identifier) {
            if (identifier == "current") {
                return this._nodeView;
            }
            // An identifier with the prefix "current." and a non-empty remainder, for example
            // "current.name", passes "name" to _AnyValueBinding against the node view. The bare
            // "current." and any other identifier return null.
            if (identifier.Length > 8 && identifier.substring(0, 8) == "current." && this._nodeView != null) {
                var path = identifier.substring(8);
                return new _AnyValueBinding(path)._getValue(this._nodeView);
            }

            return null;
        }

        public IQueryInterface queryInterface(string name) {
            if (name == "ITokenProxy" || name == "IIdentifierProxy" || name == "ITextFormatProxy") {
                return this;
            }
            return null;
        }
    }
}
