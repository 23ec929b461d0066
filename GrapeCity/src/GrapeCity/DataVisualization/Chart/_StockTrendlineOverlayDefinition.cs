using System;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Supplies token, identifier and format values to trend-line label templates on stock plots;
    /// queryInterface exposes only the three proxy roles.
    /// </summary>
    public class _StockTrendlineLabelTextProxy : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        private readonly _StockTrendlineOverlayView _context;
        private readonly string _valueFieldName;
        private readonly IStringFormatting _stringFormatting;

        public _StockTrendlineLabelTextProxy(_StockTrendlineOverlayView context, string valueFieldName, IStringFormatting stringFormatting)
        {
            _context = context;
            // A null field name is stored as an empty string, so the null check in getTokenValue
            // never fails and "Field" always yields a value.
            _valueFieldName = valueFieldName == null ? "" : valueFieldName;
            // With no formatting supplied, the built-in builders are used with the definition's
            // plugin collection, so _context must be non-null here.
            _stringFormatting = stringFormatting != null ? stringFormatting : _BuildInStringFormatBuilderCollection
            ._defaultBuildInstringFormatBuilders()
            ._stringFormating(null, _context._getDefinition()._pluginCollection);
        }

        public string _getDefaultFormat(ISyntaxExpression expression)
        {
            return _stringFormatting.defaultFormat(DataType.String, false);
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
                case "Field":
                    return _valueFieldName != null ? new _DataValueInfo((DataValueType)_valueFieldName, _stringFormatting) : null;
                default:
                    return null;
            }
        }

        public object getIdentifierValue(string identifier)
        {
            switch (identifier)
            {
                case "current":
                    return this._context;
                default:
                    // Only a "current." prefix followed by at least one character is bound; for
                    // "current.X", Substring(8) leaves "X" to resolve against the overlay view. A
                    // null identifier throws when the switch falls through to this check.
                    if (identifier.Length > 8 && identifier.StartsWith("current.", StringComparison.Ordinal) && this._context != null)
                    {
                        var binding = new _AnyValueBinding(identifier.Substring(8));
                        return binding._getValue(this._context);
                    }
                    break;
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ITokenProxy":
                case "ITextFormatProxy":
                case "IIdentifierProxy":
                    return this;
                default:
                    return null;
            }
        }
    }

    public class _StockTrendlineOverlayDefinition : _TrendlineDefinition
    {
        public _StockTrendlineOverlayDefinition(IPlotDefinition plotDefinition, ITrendlineOverlayOption option)
            : base(plotDefinition, option)
        {
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Non-stock plot views get no overlay view from this definition.
            if (plotView is IStockPlotView)
            {
                return new _StockTrendlineOverlayView(plotView as IStockPlotView, this);
            }
            return null;
        }
    }
}
