/*
 * Supplies the text of a stacked cluster's label. The "Sum" token resolves to the cluster's total,
 * and "current" identifiers resolve to the cluster view or to a property of it. The default format
 * comes from the data label option or from the string formatting. queryInterface hands out this
 * same object for the identifier, token and text-format proxy names. The string formatting is
 * fixed in the constructor and shared by the token values and the default number format.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _ClusterLabelTextProxy : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        private readonly IStackClusterView _clusterView;
        private readonly IStringFormatting _stringFormatting;

        public _ClusterLabelTextProxy(IStackClusterView clusterView, IStringFormatting stringFormatting)
        {
            this._clusterView = clusterView;
            // When no formatting is passed, the built-in one is built from the plot definition's
            // plugin collection, so clusterView must be non-null here.
            this._stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, clusterView._plotView()._getDefinition()._pluginCollection);
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // The data label format is used only when both the format and its value are set;
            // otherwise the default number format applies.
            if (this._clusterView._plotView()._dataPointDataLabelOption().format != null && this._clusterView._plotView()._dataPointDataLabelOption().format.value != null)
            {
                return this._clusterView._plotView()._dataPointDataLabelOption().format.value;
            }
            return this._stringFormatting.defaultFormat(DataType.Number, false);
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return this._stringFormatting;
        }

        public IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                case null:
                    return null;
                case "Sum":
                    // The total counts only visible points, and null values count as 0.
                    return new _DataValueInfo((DataValueType)this._clusterView.SumValues(), this._stringFormatting);
                default:
                    return null;
            }
        }

        public object getIdentifierValue(string identifier)
        {
            switch (identifier)
            {
                case "current":
                    return this._clusterView;
                default:
                    // An identifier such as "current.x" has its eight-character prefix stripped,
                    // and the rest is read as a binding path on the cluster view; "current." alone
                    // returns null.
                    if (identifier.Length > 8 && identifier.Substring(0, 8) == "current." && this._clusterView != null)
                    {
                        var binding = new _AnyValueBinding(identifier.Substring(8));
                        return binding._getValue(this._clusterView);
                    }
                    return null;
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Only these three names return this object; any other name, including the
                // template proxy, gets null.
                case "IIdentifierProxy":
                case "ITokenProxy":
                case "ITextFormatProxy":
                    return this;
                default:
                    return null;
            }
        }
    }
}
