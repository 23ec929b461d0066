/*
 * Gathers a chart's settings: header, footer, palette, symbol shapes, plot areas, layout, legend,
 * selection, styling, bar, padding and plugins. The constructor first gives every field a value,
 * mostly fresh option objects built with no JSON plus a palette made from the "Office" colors, and
 * only then passes itself to OptionSerializer.deserialize when JSON is supplied, so the
 * deserializer works over those defaults. Each property carries a JsonConverter attribute naming
 * its converter and, for nested options, the concrete class name. The three list properties also
 * carry a Validator attribute and store the result of the inherited validate call. Most object
 * setters replace null with a new default instance, but backgroundColor, padding, unselectedStyle
 * and the initial header and footer can be null.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;

    public class _ConfigOption : _Option, IConfigOption, IOption
    {
        /// <summary>
        /// Backing fields for header and footer. They start null, and the setters only swap null
        /// for a default when the new value differs from the current one, so assigning null while
        /// still null leaves them null.
        /// </summary>
        private IHeaderOption _titleOption;
        private IFooterOption _captionOption;
        /// <summary>
        /// Filled by getDefaultPalette in the constructor, so an object built without JSON already
        /// holds one Index palette item per default color.
        /// </summary>
        private List<IPaletteItemOption> _paletteOption;
        private List<ISymbolItemOption> _symbolOption;
        private List<IPlotAreaOption> _plotAreasOption;
        private IPlotAreaLayoutOption _subPlotAreaLayoutOption;
        private IColorOption _backgroundColorOption;
        private IGlobalLegendOption _legendOption;

        private SelectionMode _selectionModeOption;
        private ISelectionStyleOption _selectedStyle;
        private ISelectionStyleOption _unselectedStyle;
        private ITextStyleOption _selectedTextStyle;
        private ITextStyleOption _unselectedTextStyle;

        private IStyleOption _style;
        private ITextStyleOption _textStyle;
        private ILineStyleOption _borderStyle;

        private IBarOption _barOption;
        private IPaddingOption _paddingOption;

        /// <summary>
        /// Kept non-null by both the constructor, which creates an empty list, and the plugins
        /// setter, which turns null into a new empty list.
        /// </summary>
        private List<IConfigPluginOption> _plugins;  

        /// <summary>
        /// strictMode goes to the base constructor, but the JSON does not; it is read only after
        /// all defaults below are set.
        /// </summary>
        public _ConfigOption(JsonElement? option = null, bool strictMode = false)
            : base(null, strictMode)
        {
            _titleOption = null;
            _captionOption = null;
            // The palette is built before deserialization, so JSON that has no palette still
            // leaves this default palette in place.
            _paletteOption = this.getDefaultPalette();
            _symbolOption = new List<ISymbolItemOption>();
            _plotAreasOption = new List<IPlotAreaOption>();
            // Nested defaults are always built with strictMode false, whatever strictMode this
            // object was given.
            _subPlotAreaLayoutOption = new _PlotAreaLayoutOption(null, false);
            _backgroundColorOption = null;
            _legendOption = new _GlobalLegendOption(null, false);
            _selectionModeOption = SelectionMode.None;
            _selectedStyle = new _SelectionStyleOption(null, false);
            _unselectedStyle = new _SelectionStyleOption(null, false);
            _selectedTextStyle = new _TextStyleOption(null, false);
            _unselectedTextStyle = new _TextStyleOption(null, false);

            _style = new _StyleOption(null, false);
            _textStyle = new _TextStyleOption(null, false);
            _borderStyle = new _LineStyleOption(null, false);

            _barOption = new _BarOption(null, false);
            _paddingOption = null;

            _plugins = new List<IConfigPluginOption>();  

            // Runs last so that whatever the deserializer sets replaces the defaults above, and
            // whatever it leaves alone keeps them. An explicit null settings object is passed.
            if (option.HasValue) {
                OptionSerializer.deserialize<_ConfigOption>(this, option, (GrapeCity.DataVisualization.Chart.JsonSerializerSettings)null);
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_BarOption" })]
        public IBarOption bar {
            get { return this._barOption; }
            set
            {
                // The null swap sits inside the inequality test. Null differs from the current
                // non-null bar, so assigning null stores a fresh _BarOption and the getter never
                // returns null.
                if (this._barOption != value) {
                    if (value == null) {
                        value = new _BarOption(null, false);
                    }
                    this._barOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_HeaderOption" })]
        public IHeaderOption header {
            get { return this._titleOption; }
            set
            {
                // _titleOption starts null, so the first non-null assignment is stored as given.
                // Assigning null while the field is still null fails this test and header stays
                // null.
                if (this._titleOption != value) {
                    if (value == null) {
                        value = new _HeaderOption(null, false);
                    }
                    this._titleOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_FooterOption" })]
        public IFooterOption footer {
            get { return this._captionOption; }
            set
            {
                // Same rule as header: footer stays null until a non-null value arrives, and after
                // that null is replaced by a new _FooterOption.
                if (this._captionOption != value) {
                    if (value == null) {
                        value = new _FooterOption(null, false);
                    }
                    this._captionOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._PaletteItemOptionsValidator), new object[] { true })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_PaletteItemOptionsConverter), new object[] { true })]
        public List<IPaletteItemOption> palette {
            get { return this._paletteOption; }
            set {
                // The stored list is validate's return value, not necessarily the caller's list.
                // The inequality test then compares that result with the current list by
                // reference, since List does not overload equality.
                value = this.validate(value);
                if (this._paletteOption != value) {
                    this._paletteOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._SymbolShapesValidator), new object[] { true })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_SymbolShapesConverter), new object[] { true })]
        public List<ISymbolItemOption> shapes {
            get { return this._symbolOption; }
            set {
                // As with palette, the validated list, not the caller's argument, is what gets
                // compared and stored.
                value = this.validate(value);
                if (this._symbolOption != value) {
                    this._symbolOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._PlotAreasValidator), new object[] { true })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ArrayOptionConverter), new object[] { false, "_PlotAreaOption" })]
        public List<IPlotAreaOption> plotAreas {
            get { return this._plotAreasOption; }
            set {
                // The validated list replaces the current one only when it is a different list
                // instance.
                value = this.validate(value);
                if (this._plotAreasOption != value) {
                    this._plotAreasOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_PlotAreaLayoutOption" })]
        public IPlotAreaLayoutOption plotAreaLayout {
            get { return this._subPlotAreaLayoutOption; }
            set {
                if (this._subPlotAreaLayoutOption != value) {
                    if (value == null)
                    {
                        value = new _PlotAreaLayoutOption(null, false);
                    }
                    this._subPlotAreaLayoutOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ColorOptionConverter), new object[] { true })]
        public IColorOption backgroundColor {
            get { return this._backgroundColorOption; }
            // No null swap here: the field starts null and a null assignment is stored, so readers
            // must handle a missing background color.
            set {
                if (this._backgroundColorOption != value) {
                    this._backgroundColorOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_GlobalLegendOption" })]
        public IGlobalLegendOption legend {
            get { return this._legendOption; }
            set {
                if (this._legendOption != value) {
                    if (value == null)
                    {
                        value = new _GlobalLegendOption(null, false);
                    }
                    this._legendOption = value;
                }
            }
        }

        /// <summary>
        /// The converter's default argument, SelectionMode.None, is the same value the constructor
        /// sets.
        /// </summary>
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(SelectionMode), SelectionMode.None })]
        public SelectionMode selectionMode {
            get { return this._selectionModeOption; }
            set {
                // Enum values compare by value, so assigning the current mode changes nothing.
                if (this._selectionModeOption != value) {
                    this._selectionModeOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_SelectionStyleOption" })]
        public ISelectionStyleOption selectedStyle
        {
            get { return this._selectedStyle; }
            set {
                if (this._selectedStyle != value) {
                    if (value == null) {
                        value = new _SelectionStyleOption(null, false);
                    }
                    this._selectedStyle = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_SelectionStyleOption" })]
        public ISelectionStyleOption unselectedStyle
        {
            get { return this._unselectedStyle; }
            set {
                // Null is stored as given here, unlike in selectedStyle, so this getter can return
                // null after such an assignment.
                if (this._unselectedStyle != value) {
                    this._unselectedStyle = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TextStyleOption" })]
        public ITextStyleOption selectedTextStyle
        {
            get { return this._selectedTextStyle; }
            set {
                if (this._selectedTextStyle != value) {
                    if (value == null) {
                        value = new _TextStyleOption(null, false);
                    }
                    this._selectedTextStyle = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TextStyleOption" })]
        public ITextStyleOption unselectedTextStyle
        {
            get { return this._unselectedTextStyle; }
            set
            {
                // Null becomes a new _TextStyleOption built with no JSON, so the getter keeps
                // returning an object.
                if (this._unselectedTextStyle != value) {
                    if (value == null) {
                        value = new _TextStyleOption(null, false);
                    }
                    this._unselectedTextStyle = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_StyleOption" })]
        public IStyleOption style {
            get { return this._style; }
            set
            {
                if (this._style != value) {
                    if (value == null) {
                        value = new _StyleOption(null, false);
                    }
                    this._style = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TextStyleOption" })]
        public ITextStyleOption textStyle {
            get { return this._textStyle; }
            set
            {
                if (this._textStyle != value) {
                    // Gives the same result as the other style setters, written as an if/else:
                    // null stores a new _TextStyleOption instead of null.
                    if (value != null) {
                        this._textStyle = value;
                    }
                    else {
                        this._textStyle = new _TextStyleOption(null, false);
                    }
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_LineStyleOption" })]
        public ILineStyleOption borderStyle {
            get { return this._borderStyle; }
            set
            {
                // Null is replaced by a new _LineStyleOption, so borderStyle stays non-null once
                // the constructor has run.
                if (this._borderStyle != value) {
                    if (value == null) {
                        value = new _LineStyleOption(null, false);
                    }
                    this._borderStyle = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_PaddingOptionConverter), new object[] { false })]
        public IPaddingOption padding {
            get { return this._paddingOption; }
            set {
                // Starts null and accepts null, so padding stays absent until a value is set.
                if (this._paddingOption != value) {
                    this._paddingOption = value;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ArrayOptionConverter), new object[] { false, "_ConfigPluginOption" })]
        public List<IConfigPluginOption> plugins {
            get { return this._plugins; }
            set {
                // There is no inequality check: every assignment replaces the list, and null
                // becomes a new empty list.
                if (value == null) {
                    value = new List<IConfigPluginOption>();
                }
                this._plugins = value;
            }
        }

        /// <summary>
        /// Builds one palette item per color string returned for "Office", in the returned order.
        /// For example, three colors give three items, each with type Index, null data and its
        /// converted color.
        /// </summary>
        private List<IPaletteItemOption> getDefaultPalette() {
            List<string> defaultPalette = GrapeCity.DataVisualization.Chart.PaletteColorUtility.getPaletteColors("Office");
            List<IPaletteItemOption> paletteItemOptions = new List<IPaletteItemOption>();
            foreach (string iter in defaultPalette) {
                string color = iter;
                IPaletteItemOption itemOption = new _PaletteItemOption(null, false);
                itemOption.type = PaletteItemType.Index;
                itemOption.data = null;
                // Each color string is parsed into a native color, turned back into CSS text by
                // _toCss, then wrapped as a CSS color option. The stored color is therefore that
                // CSS text, not the raw palette string.
                itemOption.color = _CssColorOption._buildColorOption(GrapeCity.DataVisualization.Chart._NativeColorUtility._buildNativeColor(color)._toCss());
                // push appends the single item, so the result keeps the source palette's order.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPaletteItemOption>(paletteItemOptions, new IPaletteItemOption[] { itemOption });
            }
            return paletteItemOptions;
        }

    }
}
