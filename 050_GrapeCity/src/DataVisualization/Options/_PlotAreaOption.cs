/*
 * Holds the settings for one chart plot area: its grid cell, axes, legends, border, background,
 * padding, text and area styles, coordinate systems, plugins, inner margins and minimum inner
 * size. The constructor first gives every field a default, which is an empty list, a freshly built
 * option object or null. When a JSON element is supplied, it then hands itself to OptionSerializer
 * to fill in values. Most setters normalise what they receive: list setters and several object
 * setters turn null into a new default instance, row and column go through validate, and
 * plotsMargin clears margin pairs that overflow. queryInterface returns the object itself when
 * asked by one of two interface names.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options
{
    public class _PlotAreaOption : _Option, IPlotAreaOption, IOption, IQueryInterface, IPlotAreaCustomOption
    {
        private int? _row;
        private int? _column;
        private List<IAxisOption> _axes;
        private IGlobalLegendOption _legend;
        private List<ILegendOption> _legends;
        private ILineStyleOption _borderStyle;
        private IColorOption _backgroundColor;
        private IPaddingOption _padding;
        private IPlotAreaStyleOption _style;
        private ITextStyleOption _textStyle;
        private List<ICoordinateSystemOption> _coordinateSystems;
        private List<IConfigPluginOption> _plugins;
        private IMarginOption _plotsMargin;
        private ISizeOption _innerMinSize;

        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        [Validator(typeof(_NumberValidator), true, 0, null, false, true)]
        public int? row
        {

            get
            {
                   return this._row; 
            }
             set
            {
                // The field receives whatever the inherited validate returns, not necessarily the
                // raw value passed in. Assigning a value equal to the current one leaves the field
                // untouched.
                value =  validate(value);
                if(this._row != value)
                {
                   this._row = value;
                }
            }
        }


        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        [Validator(typeof(_NumberValidator), true, 0, null, false, true)]
        public int? column
        {

            get
            {
                   return this._column; 
            }
             set
            {
                // Follows the same rule as row: the field stores the validated value, and an
                // unchanged value is skipped.
                value =  validate(value);
                if(this._column != value)
                {
                   this._column = value;
                }
            }
        }


        [JsonConverter(typeof(_ArrayOptionConverter), false, "_AxisOption")]
        public List<IAxisOption> axes
        {

            get
            {
                   return this._axes; 
            }
             set
            {
                // Because of the null check, a null field is always replaced. After any assignment
                // the getter returns a list, never null. The list is kept by reference, so later
                // changes the caller makes to it show up here.
                if(this._axes == null || this._axes != value)
                {
                   if(value == null)
                   {
                       this._axes = new List<IAxisOption>();
                   }
                   else
                   {
                       this._axes = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_OptionConverter), false, "_GlobalLegendOption")]
        public IGlobalLegendOption legend
        {

            get
            {
                   return this._legend; 
            }
             set
            {
                if(this._legend != value)
                {
                   // Null is not stored; it becomes a new default global legend. Assigning null
                   // therefore always builds a fresh object and drops any earlier settings.
                   if(value == null)
                   {
                       this._legend = new _GlobalLegendOption(null);
                   }
                   else
                   {
                       this._legend = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_ArrayOptionConverter), false, "_LegendOption")]
        public List<ILegendOption> legends
        {

            get
            {
                   return this._legends; 
            }
             set
            {
                if(this._legends == null || this._legends != value)
                {
                   if(value == null)
                   {
                       this._legends = new List<ILegendOption>();
                   }
                   else
                   {
                       this._legends = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption borderStyle
        {

            get
            {
                   return this._borderStyle; 
            }
             set
            {
                if(this._borderStyle != value)
                {
                   // Null becomes a new default line style, the same instance the constructor
                   // creates, so the getter stays non-null.
                   if(value == null)
                   {
                       this._borderStyle = new _LineStyleOption(null);
                   }
                   else
                   {
                       this._borderStyle = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption backgroundColor
        {

            get
            {
                   return this._backgroundColor; 
            }
             set
            {
                // Unlike the style setters, null is stored as given. Callers must expect the
                // getter to return null, which is also the constructor's default.
                if(this._backgroundColor != value)
                {
                   this._backgroundColor = value;
                }
            }
        }


        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding
        {

            get
            {
                   return this._padding; 
            }
             set
            {
                // Null is kept as is here too, so padding may be null when read.
                if(this._padding != value)
                {
                   this._padding = value;
                }
            }
        }


        [JsonConverter(typeof(_OptionConverter), false, "_PlotAreaStyleOption")]
        public IPlotAreaStyleOption style
        {

            get
            {
                   return this._style; 
            }
             set
            {
                if(this._style != value)
                {
                   // Assigning null swaps in a new default plot-area style instead of storing
                   // null.
                   if(value == null)
                   {
                       this._style = new _PlotAreaStyleOption(null);
                   }
                   else
                   {
                       this._style = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle
        {

            get
            {
                   return this._textStyle; 
            }
             set
            {
                if(this._textStyle != value)
                {
                   // Null is replaced by a new default text style, which keeps the getter
                   // non-null.
                   if(value == null)
                   {
                       this._textStyle = new _TextStyleOption(null);
                   }
                   else
                   {
                       this._textStyle = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_ArrayOptionConverter), false, "_CoordinateSystemOption")]
        public List<ICoordinateSystemOption> coordinateSystems
        {

            get
            {
                   return this._coordinateSystems; 
            }
             set
            {
                // Follows the same null-to-empty-list rule as axes. An identical list instance is
                // a no-op.
                if(this._coordinateSystems == null || this._coordinateSystems != value)
                {
                   if(value == null)
                   {
                       this._coordinateSystems = new List<ICoordinateSystemOption>();
                   }
                   else
                   {
                       this._coordinateSystems = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_ArrayOptionConverter), false, "_ConfigPluginOption")]
        public List<IConfigPluginOption> plugins
        {

            get
            {
                   return this._plugins; 
            }
             set
            {
                // Null becomes an empty plugin list; any other list is shared by reference.
                if(this._plugins == null || this._plugins != value)
                {
                   if(value == null)
                   {
                       this._plugins = new List<IConfigPluginOption>();
                   }
                   else
                   {
                       this._plugins = value;
                   }
                }
            }
        }


        [JsonConverter(typeof(_MarginOptionConverter), false)]
        public IMarginOption plotsMargin
        {

            get
            {
                   return this._plotsMargin; 
            }
             set
            {
                if(this._plotsMargin != value)
                {
                   // The object passed in is stored and then modified in place. Each opposing pair
                   // is checked on its own. For example, left 0.6 plus right 0.5 gives 1.1, so
                   // both are set to 0. Left 0.5 plus right 0.5 gives exactly 1 and is kept.
                   // Reassigning the same instance skips this block, so values edited on it later
                   // are not rechecked.
                   this._plotsMargin = value;
                   if(this._plotsMargin != null)
                   {
                       if(this._plotsMargin.left + this._plotsMargin.right > 1d)
                       {
                           this._plotsMargin.left = 0d;
                           this._plotsMargin.right = 0d;
                       }
                       if(this._plotsMargin.top + this._plotsMargin.bottom > 1d)
                       {
                           this._plotsMargin.top = 0d;
                           this._plotsMargin.bottom = 0d;
                       }
                   }
                }
            }
        }


        [JsonConverter(typeof(_OptionConverter), false, "_SizeOption")]
        public ISizeOption innerMinSize
        {

            get
            {
                   return this._innerMinSize; 
            }
             set
            {
                // Null is accepted and stored, which is also the constructor's default.
                if(this._innerMinSize != value)
                {
                   this._innerMinSize = value;
                }
            }
        }


        /// <summary>
        /// The base constructor receives null rather than the JSON element, so this class does its
        /// own loading below. Fields are set directly here, which bypasses setter validation and
        /// the margin check.
        /// </summary>
        public _PlotAreaOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            this._row = null;
            this._column = null;
            this._axes = new List<IAxisOption>();
            this._legend = new _GlobalLegendOption(null);
            this._legends = new List<ILegendOption>();
            this._borderStyle = new _LineStyleOption(null);
            this._backgroundColor = null;
            this._padding = null;
            this._style = new _PlotAreaStyleOption(null);
            this._textStyle = new _TextStyleOption(null);
            this._coordinateSystems = new List<ICoordinateSystemOption>();
            this._plugins = new List<IConfigPluginOption>();
            this._plotsMargin = null;
            this._innerMinSize = null;
            // Deserialising runs only after every default is in place, so values from JSON
            // override the defaults. Properties absent from the JSON keep them.
            if(option.HasValue)
            {
                OptionSerializer.deserialize<_PlotAreaOption>(this, option, null);
            }
        }


        public IQueryInterface queryInterface(string name)
        {
            // The comparison is an exact, case-sensitive string match. Any other name, including
            // null, returns null.
            if(name == "IPlotAreaCustomOption" || name == "IPlotAreaOption")
            {
                return this;
            }
            return null;
        }
    }
}
