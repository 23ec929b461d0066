/*
 * Resolves the tokens and identifiers used in a cartesian trendline's label template. The tokens
 * "Group" and "Field" become formatted data values built from the group key and the value field
 * name. The identifiers "current" and "current.<path>" resolve against the trendline overlay view.
 * queryInterface returns this object for the token, identifier and text-format roles.
 */
using GrapeCity.DataVisualization.FormatParser;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.ExpressionInfo;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 直接用token来定位valueField
    /// </summary>
    public class _CartesianTrendlineLabelTextProxy : ITemplateProxy, ITokenProxy, IQueryInterface, IIdentifierProxy, ITextFormatProxy
    {
        readonly ITrendlineCartesianOverlayView context;
        readonly DataValueType groupKey;
        readonly string valueFieldName;
        readonly IStringFormatting stringFormatting;
        public _CartesianTrendlineLabelTextProxy(ITrendlineCartesianOverlayView context, DataValueType groupKey, string valueFieldName, IStringFormatting stringFormatting)
        {
            this.context = context;
            this.groupKey = groupKey;
            this.valueFieldName = valueFieldName ?? "";
            // When no formatting is passed, the default built-in formatting is built from the
            // plugin collection of the context's definition, so context must be non-null here.
            this.stringFormatting = stringFormatting ?? _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, context._getDefinition()._pluginCollection);
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // The default format is always the one for String values, whatever the expression.
            return this.stringFormatting.defaultFormat(DataType.String, false);
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return this.stringFormatting;
        }

        /// <summary>
        /// Only the token name is used; path and index are ignored, and an unknown token or a
        /// missing group key yields null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                case "Group":
                    {
                        if (this.groupKey != null)
                        {
                            return new _DataValueInfo(this.groupKey, this.stringFormatting);
                        }
                    }
                    break;
                case "Field":
                    {
                        if (this.valueFieldName != null)
                        {
                            // The token renders the field name itself, cast to a data value, not
                            // the data held in that field.
                            return new _DataValueInfo((DataValueType)this.valueFieldName, this.stringFormatting);
                        }

                    }
                    break;
            }
            return null;
        }
        public object getIdentifierValue(string identifier)
        {
            switch (identifier)
            {
                case "current":
                    {
                        if (this.context != null)
                        {
                            return this.context;
                        }
                    }
                    break;
                default:
                    // Requires at least one character after the eight-character "current." prefix;
                    // for example "current.name" evaluates the binding path "name" against the
                    // context.
                    if (identifier.Length > 8 && identifier.Substring(0, 8) == "current.")
                    {
                        if (this.context != null)
                        {
                            var b = new _AnyValueBinding(identifier.Substring(8));
                            return b._getValue(this.context);
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Only these three interface names return this object; any other name, including the other
        /// implemented interfaces, yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ITokenProxy":
                case "ITextFormatProxy":
                case "IIdentifierProxy":
                {
                    return this;
                }
            }
            return null;
        }
    }
}
