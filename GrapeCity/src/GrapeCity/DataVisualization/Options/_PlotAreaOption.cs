/*
 * Holds the settings for one chart plot area: its grid row and column, axes, legends, border,
 * background, padding, styles, coordinate systems, plugins, plot margins and minimum inner size.
 * The constructor first gives every field a default (an empty list, a fresh option object, or
 * null) and only then, if a JSON element is supplied, passes itself to
 * OptionSerializer.deserialize, so any property absent from the JSON keeps that default. Every
 * setter returns early when the new value is reference- or value-equal to the current one. Most
 * setters turn null into an empty list or a new default object, while backgroundColor, padding,
 * plotsMargin and innerMinSize keep null as a real value.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// One instance serves both option interfaces, and queryInterface hands back this same object
    /// for either name.
    /// </summary>
    public class _PlotAreaOption : _Option, IPlotAreaOption, IPlotAreaCustomOption
    {
        #region row
        private int? _row;
        [Validator(typeof(_NumberValidator), true, 0, null, false, true)]
        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        public int? row
        {
            get
            {
                return _row;
            }
            set
            {
                // The value that gets stored is whatever validate returns, so it can differ from
                // the value that was assigned.
                value = validate(value);
                // Comparing nullable ints treats null == null as true, so assigning null when the
                // field is already null takes this early return.
                if (_row == value)
                    return;
                this._row = value;
            }
        }
        #endregion

        #region column
        private int? _column;
        [Validator(typeof(_NumberValidator), true, 0, null, false, true)]
        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        public int? column
        {
            get
            {
                return _column;
            }
            set
            {
                value = validate(value);
                if (_column == value)
                    return;
                this._column = value;
            }
        }
        #endregion

        #region axes
        private List<IAxisOption> _axes;
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_AxisOption")]
        public List<IAxisOption> axes
        {
            get
            {
                return _axes;
            }
            set
            {
                // Reference equality: assigning the list that is already stored does nothing, and
                // a different list with the same items still replaces it.
                if ((_axes == value))
                    return;
                // A null assignment becomes a new empty list, so after any assignment the getter
                // returns a list, never null. When the field is null and value is not, the new
                // list made here is overwritten at once.
                if (this._axes == null || value == null)
                    this._axes = new List<IAxisOption>();

                if (value != null)
                    this._axes = value;
            }
        }
        #endregion

        #region legend
        private IGlobalLegendOption _legend;
        [JsonConverter(typeof(_OptionConverter), false, "_GlobalLegendOption")]
        public IGlobalLegendOption legend
        {
            get
            {
                return _legend;
            }
            set
            {
                if (_legend == value)
                    return;
                // A null legend is replaced by a fresh default legend object rather than stored as
                // null.
                if (value == null)
                    value = new _GlobalLegendOption();
                
                this._legend = value;
            }
        }
        #endregion

        #region legends
        private List<ILegendOption> _legends;

        [JsonConverter(typeof(_ArrayOptionConverter), false, "_LegendOption")]
        public List<ILegendOption> legends
        {
            get
            {
                return _legends;
            }
            set
            {
                if ((_legends == value))
                    return;
                // Same null-to-empty-list rule as axes: assigning null yields an empty legends
                // list.
                if (this._legends == null || value == null)
                    this._legends = new List<ILegendOption>();

                if (value != null)
                    this._legends = value;
            }
        }
        #endregion

        #region borderStyle
        private ILineStyleOption _borderStyle;
        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption borderStyle
        {
            get
            {
                return _borderStyle;
            }
            set
            {
                if (_borderStyle == value)
                    return;
                // A null border style becomes a new default line style, so the stored style is
                // never null after a set.
                if (value == null)
                    value = new _LineStyleOption();

                _borderStyle = value;
            }
        }
        #endregion

        #region backgroundColor
        private IColorOption _backgroundColor;
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption backgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                if (_backgroundColor == value)
                    return;

                // Unlike the style properties, null is stored as is here, leaving the plot area
                // without a background color option.
                _backgroundColor = value;
            }
        }
        #endregion

        #region padding
        private IPaddingOption _padding;
        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding
        {
            get
            {
                return _padding;
            }
            set
            {
                if (_padding == value)
                    return;
                // Null is accepted and stored, which matches the null default the constructor
                // gives padding.
                _padding = value;
            }
        }
        #endregion

        #region style
        private IPlotAreaStyleOption _style;
        [JsonConverter(typeof(_OptionConverter), false, "_PlotAreaStyleOption")]
        public IPlotAreaStyleOption style
        {
            get
            {
                return _style;
            }
            set
            {
                if (_style == value)
                    return;
                // A null style is swapped for a new default plot-area style object.
                if (value == null) value = new _PlotAreaStyleOption();
                _style = value;
            }
        }
        #endregion

        #region textStyle
        private ITextStyleOption _textStyle;
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle
        {
            get
            {
                return _textStyle;
            }
            set
            {
                if (_textStyle == value)
                    return;
                // A null text style is swapped for a new default text style object.
                if (value == null)
                    value = new _TextStyleOption();

                _textStyle = value;
            }
        }
        #endregion

        #region coordinateSystems

        private List<ICoordinateSystemOption> _coordinateSystems;
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_CoordinateSystemOption")]
        public List<ICoordinateSystemOption> coordinateSystems
        {
            get
            {
                return _coordinateSystems;
            }
            set
            {
                if ((_coordinateSystems == value))
                    return;
                // Assigning null gives an empty coordinate-system list rather than a null one.
                if (this._coordinateSystems == null || value == null)
                    this._coordinateSystems = new List<ICoordinateSystemOption>();

                if (value != null)
                    this._coordinateSystems = value;
            }
        }
        #endregion

        #region plugins

        private List<IConfigPluginOption> _plugins;
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_ConfigPluginOption")]
        public List<IConfigPluginOption> plugins
        {
            get
            {
                return _plugins;
            }
            set
            {
                if ((_plugins == value))
                    return;
                // Assigning null gives an empty plugin list rather than a null one.
                if (this._plugins == null || value == null)
                    this._plugins = new List<IConfigPluginOption>();

                if (value != null)
                    this._plugins = value;
            }
        }
        #endregion


        #region plotsMargin
        private IMarginOption _plotsMargin;
        [JsonConverter(typeof(_MarginOptionConverter), false)]
        public IMarginOption plotsMargin
        {
            get
            {
                return _plotsMargin;
            }
            set
            {
                if (_plotsMargin == value)
                    return;
                // Null clears the margin outright; no default margin object is created.
                if (value == null)
                {
                    _plotsMargin = null;
                    return;
                }

                // Top and bottom are checked as a pair: top 0.6 and bottom 0.5 add up to 1.1, so
                // both become 0, while top 0.4 and bottom 0.6 add up to exactly 1 and are kept.
                // This changes the incoming object itself, so the caller's reference sees the
                // zeroed values as well.
                if (value.top + value.bottom > 1)
                {
                    value.top = value.bottom = 0;
                }

                // Left and right get the same test on their own, so a bad horizontal pair is reset
                // without touching a valid vertical pair.
                if (value.left + value.right > 1)
                {
                    value.left = value.right = 0;
                }

                _plotsMargin = value;
            }
        }
        #endregion

        #region innerMinSize
        private ISizeOption _innerMinSize;
        [JsonConverter(typeof(_OptionConverter), false, "_SizeOption")]
        public ISizeOption innerMinSize
        {
            get
            {
                return _innerMinSize;
            }
            set
            {
                if (_innerMinSize == value)
                    return;
                // Null is accepted and stored, so no minimum inner size is set unless one is
                // assigned.
                _innerMinSize = value;
            }
        }
        #endregion

        /// <summary>
        /// The base constructor receives null in place of the JSON, and deserialization runs at the
        /// end of this body once the defaults are in place. Reversing that order would make the
        /// defaults overwrite the parsed values.
        /// </summary>
        public _PlotAreaOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Fields are set directly rather than through the properties, so these defaults skip
            // the setters' validation and null replacement.
            _row = null;
            _column = null;
            _axes = new List<IAxisOption>();
            _legend = new _GlobalLegendOption();
            _legends = new List<ILegendOption>();
            _borderStyle = new _LineStyleOption();
            _backgroundColor = null;
            _padding = null;
            _style = new _PlotAreaStyleOption();
            _textStyle = new _TextStyleOption();
            _coordinateSystems = new List<ICoordinateSystemOption>();
            _plugins = new List<IConfigPluginOption>();
            _plotsMargin = null;
            _innerMinSize = null;

            // Deserialization writes into this instance, so it sees the default lists and objects
            // created above.
            if (option != null)
                OptionSerializer.deserialize<_PlotAreaOption>(this, option);
        }

        public IQueryInterface queryInterface(string name)
        {
            // The match is an exact, case-sensitive string comparison; any other name, including
            // null, falls through and returns null.
            if (name == "IPlotAreaOption")
                return this;
            else if (name == "IPlotAreaCustomOption")
                return this;
            return null;
        }
    }

}
