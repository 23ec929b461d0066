/*
 * Models one legend entry for a numeric range and derives its key and display text from that
 * range. The start and end bounds set at construction identify the entry through a generated key.
 * The title is produced by running the legend's template, or a default one, through the template
 * engine against a text proxy for the item. When the legend option defines ranges, the base title
 * is used instead.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedRangePointLegendItem : _ItemizedPointLegendItemDataModel
    {
        public double start => a;
        private readonly double a;
        public double end => b;
        private readonly double b;

        public _ItemizedRangePointLegendItem(ILegendDataModel legend, string title, double start, double end, IStringFormatting stringFormatting)
            : base(legend, title, stringFormatting)
        {
            this.a = start;
            this.b = end;
        }
        /// <summary>
        /// Entries with equal bounds get equal keys, so they match the same data point.
        /// </summary>
        public override DataValueType _dataPointKey()
        {
            return _generateKey(start, end);
        }

        protected override string _generateTitle(_ItemizedLegendItemDataModel model)
        {
            var rangeModel = model as _ItemizedRangePointLegendItem;
            var option = _legend._option;
            // The template is evaluated only when no ranges are configured on the legend option.
            if (option?.ranges == null)
            {
                var template = _getTemplate(rangeModel);
                var templateSyntax = _TemplateSyntaxEngine._defaultSyntaxEngine();
                var templateExpression = templateSyntax.parse(template);
                var proxy = new _ItemizedRangePointLegendItemTextProxy(rangeModel, rangeModel._labelFormat(), _stringFormatting);
                List<IConfigPluginOption> cxt = null;
                var plugins = model._legend._getDefinition()._plotDefinition._pluginCollection;
                var text = templateSyntax.evaluate(templateExpression, new _TemplateProxyAgent(proxy, null, proxy), cxt, plugins);
                // If evaluation yields null, the base title is used instead.
                if (text != null)
                {
                    return _parseText(text);
                }
                return _title();
            }
            else
            {
                return _title();
            }
        }

        protected override string _getTemplate(_ItemizedLegendItemDataModel model)
        {
            var option = model._legend._option;
            if (option?.template != null)
            {
                return option.template;
            }
            else
            {
                // The default template shows the bounds as "from-to", for example 0 and 10 joined
                // by a dash.
                return "{from}-{to}";
            }
        }

        public static DataValueType _generateKey(double start, double end)
        {
            // For bounds 0 and 10 the key joins "range", the formatted 0, "-" and the formatted
            // 10.
            return "range" + NumberExtension.toString(start) + "-" + NumberExtension.toString(end);
        }
    }
}
