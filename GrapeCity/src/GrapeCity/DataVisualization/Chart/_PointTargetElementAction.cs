/*
 * Writes rule-action values into a point view, converting each value according to the property
 * name it ends in before setting it through _AnyValueBinding. The names are tested against the
 * patterns in order, and the first match wins. Size and shape values that cannot be converted are
 * dropped rather than written, while color values are converted and then always written.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointTargetElementAction : _TargetElementAction<IPointView>
    {
        public _PointTargetElementAction(IRuleActionOption option, IModelProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) : base(option, pluginOptions, pluginCollction) { }

        protected override void _assign(IPointView target, string name, object value)
        {
            // Matched first, so a name such as "label.text.color" is written unconverted even
            // though it ends in "color".
            if (new RegExp(@"^\s*(.+\.)*(text\..+)\s*$").test(name))
            {
                new _AnyValueBinding(name)._setValue(target, value);
            }
            else if (new RegExp(@"^\s*(.+\.)*size\s*$").test(name))
            {
                var size = _parseSizeValue(value);
                // A value that cannot be read as a number leaves the existing size untouched.
                if (size.HasValue)
                {
                    new _AnyValueBinding(name)._setValue(target, size);
                }
            }
            else if (new RegExp(@"^\s*(.+\.)*shape\s*$").test(name))
            {
                var shape = _parseSymbolShape(target, value);
                if (shape != null)
                {
                    new _AnyValueBinding(name)._setValue(target, shape);
                }
            }
            else if (new RegExp(@"^\s*(.+\.)*(textStyle\.color)\s*$").test(name))
            {
                // Tested before the generic color pattern so that "textStyle.color" keeps its raw
                // value instead of going through _parseColorValue.
                new _AnyValueBinding(name)._setValue(target, value);
            }
            else if (new RegExp(@"^\s*(.+\.)*color\s*$").test(name))
            {
                var color = _parseColorValue(value);
                new _AnyValueBinding(name)._setValue(target, color);
            }
            else if (new RegExp(@"^\s*(.+\.)*(style\.((stroke)|(fill)|(backgroundColor)|(symbolStroke)|(symbolFill)))\s*$").test(name))
            {
                // Stroke, fill, background and symbol colors are converted with
                // _parseColorOptionValue rather than _parseColorValue.
                var color = _parseColorOptionValue(value);
                new _AnyValueBinding(name)._setValue(target, color);
            }
            else
            {
                new _AnyValueBinding(name)._setValue(target, value);
            }
        }

        protected string _parseSymbolShape(IPointView target, object value)
        {
            // Only string values are looked up. The name is resolved against the symbol definition
            // providers of the point's plot, and the matching definition's type is what gets
            // stored.
            if (TypeScript.Functions.TypeOf(value) == "string")
            {
                var definition = _PlotViewModelUtility._toPointView(target);

                if (definition == null)
                {
                    return null;
                }

                var shape = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithName(definition._getPlotView()._getDefinition()._getSymbolDefinitionProviderList(), value as string);

                if (shape != null)
                {
                    return shape.type;
                }
            }

            return null;
        }

        protected double? _parseSizeValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            // Non-null values are converted with _toNumberOptionOrNull, and a null result makes
            // _assign skip the size.
            return _CastExtension._toNumberOptionOrNull(value, 0d, null, true);
        }
    }
}
