/*
 * Describes one legend entry for a numeric range of points, holding fixed start and end bounds.
 * Its data-point key is built from both bounds by the static _generateKey, so entries with equal
 * bounds get equal keys. Its title is the stored title when the legend option lists ranges.
 * Otherwise a template is parsed and evaluated by the default template syntax engine against a
 * text proxy over the item and its label format; the template is the option's own or
 * "{from}-{to}".
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _ItemizedRangePointLegendItem class
    /// </summary>
    public class _ItemizedRangePointLegendItem : _ItemizedPointLegendItemDataModel
    {
        /// <summary>
        /// Set only in the constructor and exposed through the start property; _end below follows
        /// the same rule.
        /// </summary>
        private readonly double _start;
        /// <summary>
        /// start value of range, readonly
        /// </summary>
        public double start
        {
            get
            {
                return this._start;
            }
        }

        private readonly double _end;
        /// <summary>
        /// end value of range, readonly
        /// </summary>
        public double end
        {
            get
            {
                return this._end;
            }
        }

        /// <summary>
        /// constructor of _ItemizedRangePointLegendItem
        /// </summary>
        public _ItemizedRangePointLegendItem(ILegendDataModel legend, string title, double start, double end, IStringFormatting stringFormatting) : base(legend, title, stringFormatting)
        {
            this._start = start;
            this._end = end;
        }

        /// <summary>
        /// key of data point of range item
        /// </summary>
        public override DataValueType _dataPointKey()
        {
            // Delegates to the static generator so other code can build the same key from the
            // bounds alone.
            return _generateKey(start, end);
        }

        /// <summary>
        /// Generate title for _ItemizedLegendItemDataModel
        /// </summary>
        protected override string _generateTitle(_ItemizedLegendItemDataModel model)
        {
            var m = model as _ItemizedRangePointLegendItem;
            var option = _legend._option;
            // Explicit ranges in the legend option skip template evaluation and keep the title
            // given at construction.
            if (option != null && option.ranges != null)
            {
                return this._title();
            }
            var template = _getTemplate(m);
            var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var expr = syntaxEngine.parse(template);
            var combinedProxy = new _ItemizedRangePointLegendItemTextProxy(m, m._labelFormat(), this._stringFormatting);
            List<IConfigPluginOption> plugins = null;
            var pluginCollection = model._legend._getDefinition()._plotDefinition._pluginCollection;
            // The plugin list is passed as null, so the template can use only the plot
            // definition's plugin collection.
            var mergedString = syntaxEngine.evaluate(expr, new _TemplateProxyAgent(combinedProxy, null, combinedProxy), plugins, pluginCollection);
            if (mergedString == null)
            {
                // A template that evaluates to null falls back to the stored title.
                return this._title();
            }
            return this._parseText(mergedString);
        }

        /// <summary>
        /// Get text template of _ItemizedLegendItemDataModel
        /// </summary>
        protected override string _getTemplate(_ItemizedLegendItemDataModel model)
        {
            var option = model._legend._option;
            if (option != null && option.template != null)
            {
                return option.template;
            }

            return "{from}-{to}";
        }

        /// <summary>
        /// _generate key for _ItemizedRangePointLegendItem
        /// </summary>
        public static DataValueType _generateKey(double start, double end)
        {
            // The key joins "range", the text of start, "-" and the text of end; for example,
            // bounds 5 and 10 give "range" + "5" + "-" + "10".
            return "range" + start.toString() + "-" + end.toString();
        }
    }
}
