/*
 * Turns palette item options into an ordered list of color options and gives out a color for any
 * series index. The constructor filters the items once. _colorWithIndex then wraps the index
 * around that list and passes the chosen color through the _tintColor overloads, which shift its
 * tint by how many times the index has wrapped, so later laps through the palette differ from
 * earlier ones. Gradients and patterns are rebuilt with the tint applied to their inner colors,
 * and an empty list or an unconvertible option yields grey.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PaletteColorProvider : IPaletteColorProvider
    {
        static private readonly ICssColor _fallbackColor = new _CssColor("grey");
        /// <summary>
        /// Tint for each lap through the palette: lap 0 keeps the color, later laps alternate
        /// around it, and the sixth lap starts the cycle again.
        /// </summary>
        static readonly List<double> _tintSteps = new List<double>() { 0d, -0.5, 0.5, -0.25, 0.25 };
        List<IColorOption> _colorOptionsValue;

        public _PaletteColorProvider(List<IPaletteItemOption> paletteItemOptions)
        {

            _colorOptions = this._paletteColors(paletteItemOptions);
        }

        /// <summary>
        /// Only items with no data and of type Index are added, in their original order; data-bound
        /// items, Data items and any other type are left out.
        /// </summary>
        private List<IColorOption> _paletteColors(List<IPaletteItemOption> items)
        {
            var colors = new List<IColorOption>();
            foreach (var item in items)
            {
                if (item.data != null)
                {
                    continue;
                }

                switch (item.type)
                {
                    case PaletteItemType.Data:
                        continue;
                    case PaletteItemType.Index:
                        colors.push(item.color);
                        continue;

                }
            }
            return colors;
        }
        private IColor _tintColor(IColor color, double index)
        {
            // Dispatches on the concrete color class; any class not listed here becomes the grey
            // fallback.
            if (color is _CssColor)
            {
                return this._tintColor((color as _CssColor).color, index);
            }
            if (color is _LinearGradientColor)
            {
                return this._tintColor(color as _LinearGradientColor, index);
            }
            if (color is _RadialGradientColor)
            {
                return this._tintColor(color as _RadialGradientColor, index);
            }
            if (color is _PatternColor)
            {
                return this._tintColor(color as _PatternColor, index);
            }
            return _fallbackColor;
        }

        private IPatternColor _tintColor(IPatternColor color, double index)
        {
            return new _PatternColor(this._tintColor(color.backgroundColor, index), color.pattern);
        }

        private ICssColor _tintColor(string color, double index)
        {
            var _cssColor = new _CssColor(color);
            // The lap is floor(index / count): with 3 options, index 4 is lap 1 and gets tint
            // -0.5, while index 16 is lap 5, which wraps to step 0 and is left untinted.
            var tint = _PaletteColorProvider._tintSteps.get(Math.floor(index / _colorOptions.Count) % _PaletteColorProvider._tintSteps.Count);
            return _ColorUtility._buildColorByTint(_cssColor, tint) as ICssColor;
        }

        private ILinearGradientColor _tintColor(ILinearGradientColor color, double index)
        {
            var stops = new List<IColorStop>();
            foreach (var stop in color.colorStops)
            {
                // Every stop gets the same tint from the series index, so the gradient keeps its
                // stop positions and shifts as a whole.
                stops.push(new _ColorStop(this._tintColor(stop.color, index).color, stop.stop));
            }
            return _LinearGradientColor._cloneWithColorStops(color as _LinearGradientColor, stops);
        }

        private IRadialGradientColor _tintColor(IRadialGradientColor color, double index)
        {
            var stops = new List<IColorStop>();
            foreach (var stop in color.colorStops)
            {
                stops.push(new _ColorStop(this._tintColor(stop.color, index).color, stop.stop));
            }
            return new _RadialGradientColor(color.center, color.radius, color.focus, color.focusRadius, stops);
        }

        public List<IColorOption> _colorOptions { get => _colorOptionsValue; private set => _colorOptionsValue = value; }

        public IColor _defaultColor()
        {
            return _colorWithIndex(0);
        }

        public IColor _colorWithIndex(double index)
        {
            // Returning here keeps the modulo below from dividing by an empty count.
            if (_colorOptions == null || _colorOptions.Count <= 0)
            {
                return _fallbackColor;
            }
            var color = _OptionUtility._colorFromOption(_colorOptions.get(index % _colorOptions.Count));
            if (color == null)
            {
                return _fallbackColor;
            }
            return _tintColor(color, index);
        }

    }
}
