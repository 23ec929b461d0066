/*
 * Supplies values to a cartesian trendline label template: the Group and Field tokens become
 * formatted data values, and identifiers starting with current are read from the trendline view.
 * queryInterface returns this same object for three interface names, so token, identifier and
 * format lookups share one formatter and one context.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrendlineLabelTextProxy : ITemplateProxy
    {
        public _CartesianTrendlineLabelTextProxy(ITrendlineCartesianOverlayView context, GrapeCity.DataVisualization.Options.DataValueType groupKey, string valueFieldName, IStringFormatting stringFormatting)
        {
            this._context = context;
            this._groupKey = groupKey;
            this._valuefield = valueFieldName ?? "";
            // Without a supplied formatter, a default one is built from the plugins of the view's
            // definition, so a non-null context is needed here.
            this._stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, this._context._getDefinition()._pluginCollection);
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // The expression is ignored, and the default format is always the one for string data.
            return this._stringFormatting.defaultFormat(GrapeCity.DataVisualization.Options.DataType.String, false);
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
                case "Group":
                    // Group yields the group key wrapped with the shared formatter; a null key and
                    // any unknown token yield null.
                    if(this._groupKey == null) return null;
                    return new _DataValueInfo(this._groupKey, this._stringFormatting);
                case "Field":
                    if(this._valuefield == null) return null;
                    // The field name was turned into an empty string in the constructor if null,
                    // and it is converted to a data value before formatting.
                    return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)this._valuefield, this._stringFormatting);
                default:
                    return null;
            }
        }

        public object getIdentifierValue(string identifier)
        {
            if(identifier == "current")
                return this._context;
            else if(identifier.Length > 8 && identifier.substring(0, 8) == "current." && this._context != null)
            {
                var value = new _AnyValueBinding(identifier.substring(8));
                return value._getValue(this._context);
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            switch(name)
            {
                case "ITokenProxy":
                case "IIdentifierProxy":
                case "ITextFormatProxy":
                    return this;
                default:
                    return null;
            }
        }

        private readonly ITrendlineCartesianOverlayView _context;

        private readonly GrapeCity.DataVisualization.Options.DataValueType _groupKey;

        private readonly string _valuefield;

        private readonly IStringFormatting _stringFormatting;
    }
}
