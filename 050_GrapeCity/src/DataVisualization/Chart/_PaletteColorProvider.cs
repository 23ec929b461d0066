/*
 * Turns a list of palette items into an ordered set of color options and returns a color for any
 * numeric index. It cycles through the options and applies a different tint on each full pass. The
 * constructor filters the items once. _colorWithIndex then picks an option by index modulo the
 * option count, converts it, and passes it to the TintColor overloads. Those overloads tint solid
 * CSS colors directly, tint gradients stop by stop, and tint patterns through their background.
 * Grey is returned when there are no options, when the option yields no color, or when the color
 * is of an unrecognized kind.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PaletteColorProvider : IPaletteColorProvider
    {
        /// <summary>
        /// Shared grey returned in every case where no palette color can be produced.
        /// </summary>
        private static readonly ICssColor fallbackColor;

        /// <summary>
        /// Tint factors applied per full pass through the options, in this order.
        /// </summary>
        private static readonly List<double> tintFactors;

        private List<IColorOption> colorOptions;

        public _PaletteColorProvider(List<IPaletteItemOption> paletteItemOptions)
        {
            _colorOptions = this.CreateColorOptions(paletteItemOptions);
        }

        /// <summary>
        /// Keeps only items with a null data value and the Index type, preserving their order;
        /// other items are skipped.
        /// </summary>
        private List<IColorOption> CreateColorOptions(List<IPaletteItemOption> paletteItemOptions)
        {
            List<IColorOption> result = new List<IColorOption>();
            foreach (IPaletteItemOption current in paletteItemOptions)
            {
                if (!(current.data == null))
                {
                    continue;
                }
                if (current.type == PaletteItemType.Index)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(result, current.color);
                }
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the runtime color class so each overload gets the concrete type it needs;
        /// the casts inside the gradient overloads rely on this check having passed.
        /// </summary>
        private IColor TintColor(IColor color, double index)
        {
            if (color is _CssColor)
            {
                return this.TintColor(((_CssColor)color).color, index);
            }
            if (color is _LinearGradientColor)
            {
                return this.TintColor((ILinearGradientColor)(_LinearGradientColor)color, index);
            }
            if (color is _RadialGradientColor)
            {
                return this.TintColor((IRadialGradientColor)(_RadialGradientColor)color, index);
            }
            if (color is _PatternColor)
            {
                return this.TintColor((IPatternColor)(_PatternColor)color, index);
            }
            return _PaletteColorProvider.fallbackColor;
        }

        private IPatternColor TintColor(IPatternColor color, double index)
        {
            // Only the background color is tinted; the pattern itself is reused unchanged.
            return new _PatternColor(this.TintColor(color.backgroundColor, index), color.pattern);
        }

        private ICssColor TintColor(string color, double index)
        {
            _CssColor cssColor = new _CssColor(color);
            // The tint changes once per complete cycle. With 3 options, indices 0–2 use 0.0 and
            // 3–5 use -0.5, while index 7 gives floor(7/3)=2 and factor 0.5. After five cycles the
            // factors wrap back to 0.0. Count is nonzero here because _colorWithIndex returns
            // early on an empty list.
            double tint = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(_PaletteColorProvider.tintFactors, GrapeCity.DataVisualization.TypeScript.Math.floor(new double?(index / (double)_colorOptions.Count)) % (double)_PaletteColorProvider.tintFactors.Count);
            return _ColorUtility._buildColorByTint(cssColor, tint) as ICssColor;
        }

        private ILinearGradientColor TintColor(ILinearGradientColor color, double index)
        {
            List<IColorStop> colorStops = new List<IColorStop>();
            foreach (IColorStop current in color.colorStops)
            {
                // Each stop keeps its position and gets the same tint a solid color at this index
                // would get.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(colorStops, new _ColorStop(this.TintColor(current.color, index).color, current.stop));
            }
            return _LinearGradientColor._cloneWithColorStops((_LinearGradientColor)color, colorStops);
        }

        private IRadialGradientColor TintColor(IRadialGradientColor color, double index)
        {
            List<IColorStop> colorStops = new List<IColorStop>();
            foreach (IColorStop current in color.colorStops)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(colorStops, new _ColorStop(this.TintColor(current.color, index).color, current.stop));
            }
            return new _RadialGradientColor(color.center, color.radius, color.focus, color.focusRadius, colorStops);
        }

        public List<IColorOption> _colorOptions
        {
            get
            {
                return this.colorOptions;
            }
            private set
            {
                this.colorOptions = value;
            }
        }

        public IColor _defaultColor()
        {
            // Index 0 selects the first option in its first cycle, so its tint factor is 0.0.
            return this._colorWithIndex(0.0);
        }

        public IColor _colorWithIndex(double index)
        {
            if (_colorOptions == null)
            {
                return _PaletteColorProvider.fallbackColor;
            }
            if (_colorOptions.Count == 0)
            {
                return _PaletteColorProvider.fallbackColor;
            }
            // Index modulo count picks the option; for example, index 7 with 3 options picks
            // option 1. The full index is still passed to TintColor to select the cycle's tint.
            IColor color = _OptionUtility._colorFromOption(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(_colorOptions, index % (double)_colorOptions.Count));
            if (color != null)
            {
                return this.TintColor(color, index);
            }
            return _PaletteColorProvider.fallbackColor;
        }

        static _PaletteColorProvider()
        {
            fallbackColor = new _CssColor("grey");
            tintFactors = new List<double>
            {
                0.0,
                -0.5,
                0.5,
                -0.25,
                0.25
            };
        }
    }
}
