/*
 * Builds tooltip text values for one node of a Sankey chart, either from the node's own name and
 * weight or from one of its incoming or outgoing flows. The abstract generic base holds the node
 * view and a string formatter. It resolves "current" identifiers against the node view, picks a
 * default format per token from the plot's encoding definitions, and answers queryInterface for
 * three proxy names. Two subclasses, one for radial node views and one for xy node views,
 * implement getTokenValue. A caller passes a token such as "income", a path such as "name", and an
 * index that selects which flow.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _SankeyNodeTooltipTextProxy
    /// </summary>
    /// <typeparam name="TNodeView">TNodeView</typeparam>
    public abstract class _SankeyNodeTooltipTextProxy<TNodeView> : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy where TNodeView : ISankeyNodeView
    {
        /// <summary>
        /// _nodeView
        /// </summary>
        protected readonly TNodeView _nodeView;

        /// <summary>
        /// _stringFormatting
        /// </summary>
        protected readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// _SankeyNodeTooltipTextProxy
        /// </summary>
        /// <param name="nodeView">nodeView</param>
        /// <param name="stringFormatting">stringFormatting</param>
        public _SankeyNodeTooltipTextProxy(TNodeView nodeView, IStringFormatting stringFormatting)
        {
            _nodeView = nodeView;

            // When stringFormatting is null, a default formatter is built from the built-in format
            // builders and the plot definition's plugin collection. This reaches through nodeView,
            // so nodeView must be non-null whenever no formatter is passed in.
            _stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, nodeView._getSankeyPlotView()._getDefinition()._pluginCollection);
        }

        /// <summary>
        /// getTokenValue
        /// </summary>
        /// <param name="token">token</param>
        /// <param name="path">path</param>
        /// <param name="index">index</param>
        public abstract IValue getTokenValue(string token, string path, double? index);

        /// <summary>
        /// _getDefaultFormat
        /// </summary>
        /// <param name="syntaxExpression">syntaxExpression</param>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // Only token expressions get a default format; any other kind of expression falls
            // through to null.
            if (syntaxExpression is ITokenSyntaxExpression)
            {
                string token = (syntaxExpression as ITokenSyntaxExpression).token;
                string path = (syntaxExpression as ITokenSyntaxExpression).path;

                var nodeView = (TNodeView)_nodeView;
                ISankeyEncodingsDefinition encodingsDefinition = nodeView._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition;
                // Path "value" uses the same format whatever the token is. Path "name" depends on
                // the token: "income" maps to the category encoding's from field and "outcome" to
                // its to field. For example, token "outcome" with path "name" returns
                // _toFieldDefinition._format. Any other pairing ends at the final return null.
                switch (path)
                {
                    case "value":
                        // Assumes the first value encoding is an aggregate value encoding. The
                        // `as` cast yields null otherwise, and reading its data field would then
                        // throw.
                        return (ArrayExtension.get(encodingsDefinition._valueEncodingDefinitions, 0) as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._format;
                    case "name":
                        switch (token)
                        {
                            case "income":
                                return encodingsDefinition._getSankeyCategoryEncodingDefinition()._fromFieldDefinition._format;
                            case "outcome":
                                return encodingsDefinition._getSankeyCategoryEncodingDefinition()._toFieldDefinition._format;
                        }
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// _getDefaultFormatType
        /// </summary>
        public string _getDefaultFormatType()
        {
            // No default format type is supplied for node tooltips.
            return null;
        }

        /// <summary>
        /// _getStringFormatting
        /// </summary>
        public IStringFormatting _getStringFormatting()
        {
            return this._stringFormatting;
        }

        /// <summary>
        /// getIdentifierValue
        /// </summary>
        /// <param name="identifier">identifier</param>
        public object getIdentifierValue(string identifier)
        {
            // With no node view, every identifier resolves to null.
            if (_nodeView != null)
            {
                if (identifier == "current")
                {
                    return _nodeView;
                }
                else if (identifier.Length > 8 && StringExtension.substring(identifier, 0, 8) == "current.")
                {
                    var path = StringExtension.substring(identifier, 8);
                    return new _AnyValueBinding(path)._getValue(_nodeView);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// queryInterface
        /// </summary>
        /// <param name="name">name</param>
        public IQueryInterface queryInterface(string name)
        {
            // Only these three names return the proxy itself. Any other name, including the
            // template proxy interface, returns null.
            if (name == "ITokenProxy" || name == "IIdentifierProxy" || name == "ITextFormatProxy")
            {
                return this;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// _SankeyRadialNodeTooltipTextProxy
    /// </summary>
    public class _SankeyRadialNodeTooltipTextProxy : _SankeyNodeTooltipTextProxy<ISankeyRadialNodeView>
    {
        /// <summary>
        /// _SankeyRadialNodeTooltipTextProxy
        /// </summary>
        /// <param name="nodeView">nodeView</param>
        /// <param name="stringFormatting">stringFormatting</param>
        public _SankeyRadialNodeTooltipTextProxy(ISankeyRadialNodeView nodeView, IStringFormatting stringFormatting) : base(nodeView, stringFormatting)
        {
        }

        /// <summary>
        /// getTokenValue
        /// </summary>
        /// <param name="token">token</param>
        /// <param name="path">path</param>
        /// <param name="index">index</param>
        public override IValue getTokenValue(string token, string path, double? index)
        {
            // "name" and "value" describe the node itself, its raw value and its weight. "income"
            // and "outcome" describe one flow picked by index, and an unknown token gives null.
            switch (token)
            {
                case "name":
                    return new _DataValueInfo(this._nodeView._value, this._stringFormatting);

                case "value":
                    return new _DataValueInfo(this._nodeView._weight()._toDataValueType(), this._stringFormatting);

                case "income":
                    if (index != null)
                    {
                        // The index is truncated toward zero, so 2.9 selects the flow at position
                        // 2.
                        int numberIndex = (int)(double)index;

                        // Whatever the lookup returns is handed on, and a null flow becomes a null
                        // value in getKeyTokenValue.
                        return this.getKeyTokenValue(ArrayExtension.get(_nodeView._incomes, numberIndex), path, true, this._stringFormatting);
                    }
                    else
                    {
                        return null;
                    }

                case "outcome":
                    if (index != null)
                    {
                        int numberIndex = (int)(double)index;

                        // Outgoing flows are looked up the same way; the false flag makes "name"
                        // resolve to the flow's target.
                        return this.getKeyTokenValue(ArrayExtension.get(_nodeView._outcomes, numberIndex), path, false, this._stringFormatting);
                    }
                    else
                    {
                        return null;
                    }
            }

            return null;
        }


        /// <summary>
        /// For "name", the method returns the node at the other end of the flow. For example, with
        /// a flow A→B seen from node B as an income, the source A's value is returned. "value"
        /// casts the flow weight to DataValueType, and other paths yield null.
        /// </summary>
        private IValue getKeyTokenValue(ISankeyRadialFlowView linkView, string path, bool isIncome, IStringFormatting stringFormatting)
        {
            if (linkView == null)
            {
                return null;
            }

            switch (path)
            {
                case "name":
                    return new _DataValueInfo(isIncome ? linkView._source._value : linkView._target._value, stringFormatting);

                case "value":
                    return new _DataValueInfo((DataValueType)linkView._weight, stringFormatting);

                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// _SankeyXyNodeTooltipTextProxy
    /// </summary>
    public class _SankeyXyNodeTooltipTextProxy : _SankeyNodeTooltipTextProxy<ISankeyXyNodeView>
    {
        /// <summary>
        /// _SankeyXyNodeTooltipTextProxy
        /// </summary>
        /// <param name="nodeView">nodeView</param>
        /// <param name="stringFormatting">stringFormatting</param>
        public _SankeyXyNodeTooltipTextProxy(ISankeyXyNodeView nodeView, IStringFormatting stringFormatting) : base(nodeView, stringFormatting)
        {
        }

        /// <summary>
        /// getTokenValue
        /// </summary>
        /// <param name="token">token</param>
        /// <param name="path">path</param>
        /// <param name="index">index</param>
        public override IValue getTokenValue(string token, string path, double? index)
        {
            // A null token returns null here explicitly, which is the same result the switch would
            // give, since a null string matches no case.
            if (token == null)
            {
                return null;
            }

            switch (token)
            {
                case "name":
                    return new _DataValueInfo(this._nodeView._value, this._stringFormatting);

                case "value":
                    // The weight is converted with _toDataValueType, while flow weights below use
                    // a direct cast.
                    return new _DataValueInfo(this._nodeView._weight()._toDataValueType(), this._stringFormatting);

                case "income":
                    if (index != null)
                    {
                        // The index is truncated toward zero, as in the radial version, before it
                        // picks from _incomes.
                        int numberIndex = (int)(double)index;

                        return this.getKeyTokenValue(ArrayExtension.get(_nodeView._incomes, numberIndex), path, true, this._stringFormatting);
                    }
                    else
                    {
                        return null;
                    }

                case "outcome":
                    if (index != null)
                    {
                        int numberIndex = (int)(double)index;

                        // The false flag routes "name" to the flow's target node.
                        return this.getKeyTokenValue(ArrayExtension.get(_nodeView._outcomes, numberIndex), path, false, this._stringFormatting);
                    }
                    else
                    {
                        return null;
                    }
            }

            return null;
        }

        /// <summary>
        /// Follows the same name and value rules as the radial version. The difference is in
        /// handling a missing target node.
        /// </summary>
        private IValue getKeyTokenValue(ISankeyXyFlowView linkView, string path, bool isIncome, IStringFormatting stringFormatting)
        {
            if (linkView == null)
            {
                return null;
            }

            switch (path)
            {
                case "name":
                    if (isIncome)
                    {
                        return new _DataValueInfo(linkView._source._value, stringFormatting);
                    }

                    // A flow whose target is null gives a data value wrapping null instead of
                    // reading through it. The source of an income flow is read without such a
                    // check.
                    return new _DataValueInfo(linkView._target == null ? null : linkView._target._value, stringFormatting);

                case "value":
                    // The weight is cast straight to DataValueType and formatted with the same
                    // formatter as the node's own values.
                    return new _DataValueInfo((DataValueType)linkView._weight, stringFormatting);

                default:
                    return null;
            }
        }
    }
}
