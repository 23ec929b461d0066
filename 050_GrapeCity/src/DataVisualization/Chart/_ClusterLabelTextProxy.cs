/*
 * Supplies the text of a stacked cluster's label: the default number format, the value of the
 * "Sum" token, and values for the identifiers "current" and "current.<path>", all read from the
 * cluster view it wraps. Callers reach these roles through queryInterface, which hands back the
 * same instance for each. If no string formatting is passed in, one is built from the built-in
 * format builders and is then used both for default formats and for wrapping token values.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    public class _ClusterLabelTextProxy : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        private readonly IStackClusterView _clusterView;
        private readonly IStringFormatting _stringFormatting;

        public _ClusterLabelTextProxy(IStackClusterView clusterView, IStringFormatting stringFormatting)
        {
            _clusterView = clusterView;
            // The fallback reads the plugin collection through clusterView's plot definition, so
            // clusterView must be non-null whenever stringFormatting is null.
            _stringFormatting = stringFormatting ??
                _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, clusterView._plotView()._getDefinition()._pluginCollection);
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // A format value set in the plot's data point label option takes precedence; without
            // one, the formatting's default for Number (with false passed) is used.
            if (_clusterView._plotView()._dataPointDataLabelOption().format != null)
            {
                if (_clusterView._plotView()._dataPointDataLabelOption().format.value != null)
                {
                    return _clusterView._plotView()._dataPointDataLabelOption().format.value;
                }
            }

            return _stringFormatting.defaultFormat(GrapeCity.DataVisualization.Options.DataType.Number, false);
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return _stringFormatting;
        }

        public IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                // Only "Sum" is resolved, from the sum of the visible points' values; path and
                // index are ignored and every other token yields null.
                case "Sum":
                    return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)_clusterView._sum(), _stringFormatting);
                default:
                    return null;
            }
        }

        public object getIdentifierValue(string identifier)
        {
            if (identifier == "current")
            {
                return _clusterView;
            }

            // "current." is 8 characters long, so requiring more than 8 leaves a non-empty path;
            // for example "current.name" evaluates "name" against the cluster view.
            if (identifier.Length > 8)
            {
                if (TypeScript.StringExtension.substring(identifier, 0, 8) == "current." && _clusterView != null)
                {
                    var identifierExpression = new _AnyValueBinding(TypeScript.StringExtension.substring(identifier, 8));
                    return identifierExpression._getValue(_clusterView);
                }
            }

            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // ITemplateProxy is not among the answered names, so querying it returns null.
            if (name == nameof(ITokenProxy) || name == nameof(ITextFormatProxy) || name == nameof(IIdentifierProxy))
            {
                return this;
            }

            return null;
        }
    }
}
