using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Defines the border skin of a map.
    /// </summary>
    public sealed class MapBorderSkin
    {
        /// <summary>
        /// Defines the possible skin types for a map border.
        /// </summary>
        public enum BorderSkinType
        {
            /// <summary>
            /// No border skin.
            /// </summary>
            None,

            /// <summary>
            /// A border that looks like a page lifting away from the background.
            /// </summary>
            Emboss,

            /// <summary>
            /// A border that extends from the body of the map.
            /// </summary>
            Raised,

            /// <summary>
            /// A border that is depressed into the background.
            /// </summary>
            Sunken,

            /// <summary>
            /// A thin border.
            /// </summary>
            FrameThin1,

            /// <summary>
            /// A thin border.
            /// </summary>
            FrameThin2,

            /// <summary>
            /// A thin border.
            /// </summary>
            FrameThin3,

            /// <summary>
            /// A thin border.
            /// </summary>
            FrameThin4,

            /// <summary>
            /// A thin border.
            /// </summary>
            FrameThin5,

            /// <summary>
            /// A thin border.
            /// </summary>
            FrameThin6,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle1,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle2,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle3,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle4,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle5,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle6,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle7,

            /// <summary>
            /// A border with an inner border for a tile.
            /// </summary>
            FrameTitle8
        }

        /// <summary>
        /// Creates an instance of MapBorderSkin.
        /// </summary>
        public MapBorderSkin()
        {
        }

        /// <summary>
        /// A <see cref="Style"/> for the border.
        /// </summary>
        public Style? Style { get; set; }

        /// <summary>
        /// An expression specifying the <see cref="BorderSkinType"/>. 
        /// </summary>
        public ExpressionInfo? MapBorderSkinType { get; set; }
    }

    /// <summary>
    /// Represents a bucket in a categorized map view.
    /// </summary>
    public sealed class MapBucket
    {
        /// <summary>
        /// The start point that is identified in Runtime when comparing map analytical data values to the view.
        /// </summary>
        public ExpressionInfo? StartValue { get; set; }

        /// <summary>
        /// The end point for this region in Runtime.
        /// </summary>
        public ExpressionInfo? EndValue { get; set; }
    }

    /// <summary>
    /// Defines a palette rule used with color scales.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class MapColorPaletteRule : MapColorRule
    {
        /// <summary>
        /// Default value of the <see cref="Palette"/> property.
        /// </summary>
        public const string PaletteDefaultValue = nameof(MapColorPalette.Random);

        /// <summary>
        /// Ceates an instance of MapColorPaletteRule.
        /// </summary>
        public MapColorPaletteRule()
        {
            // The palette is stored as the text of the enum member name, so this initial value and
            // PaletteDefaultValue stay equal as long as both use nameof of the same member.
            // Renaming MapColorPalette.Random changes both at once rather than leaving a stale
            // literal.
            Palette = ExpressionInfo.Parse(nameof(MapColorPalette.Random));
        }

        /// <summary>
        /// Specifies the name of the palette to use.
        /// </summary>
        [ExpressionBaseType(typeof(MapColorPalette))]
        [DefaultValue(PaletteDefaultValue)]
        public ExpressionInfo? Palette { get; set; }
    }

    /// <summary>
    /// Defines a minimum and maximum color range rule used with color scales.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class MapColorRangeRule : MapColorRule
    {
        /// <summary>
        /// Defines the default values for MapColorRangeRule members.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// The default value for StartColor.
            /// </summary>
            public const string StartColor = "Green";

            /// <summary>
            /// The default value for MiddleColor.
            /// </summary>
            public const string MiddleColor = "Yellow";

            /// <summary>
            /// The default value for EndColor.
            /// </summary>
            public const string EndColor = "Red";
        }

        /// <summary>
        /// Ceates an instance of MapColorRangeRule.
        /// </summary>
        public MapColorRangeRule()
        {
            // Each initial color is parsed from the same Defaults constant its DefaultValue
            // attribute names. A new rule therefore starts at Green, Yellow and Red, which are the
            // values property grids and designer serialization compare against. Change a default
            // only in Defaults so that both places move together.
            StartColor = ExpressionInfo.Parse(Defaults.StartColor);
            MiddleColor = ExpressionInfo.Parse(Defaults.MiddleColor);
            EndColor = ExpressionInfo.Parse(Defaults.EndColor);
        }

        /// <summary>
        /// Specifies the color to use for the min value in the range.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.StartColor)]
        public ExpressionInfo? StartColor { get; set; }

        /// <summary>
        /// Specifies the color to use for the middle value in the range.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.MiddleColor)]
        public ExpressionInfo? MiddleColor { get; set; }

        /// <summary>
        /// Specifies the color to use for the max value in the range.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.EndColor)]
        public ExpressionInfo? EndColor { get; set; }
    }

    /// <summary>
    /// Defines an abstract color rule.
    /// </summary>
    public abstract class MapColorRule : MapAppearanceRule
    {
        /// <summary>
        /// Creates an instance of MapColorRule.
        /// </summary>
        protected MapColorRule()
        {
            // true.ToString() yields "True", and it is parsed with a Boolean result type so the
            // expression evaluates as a bool rather than as text. This must agree with the
            // DefaultValue(true) attribute below.
            ShowInColorScale = ExpressionInfo.Parse(true.ToString(), ExpressionResultType.Boolean);
        }

        /// <summary>
        /// Hides or shows the color rule in the map color scale.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(true)]
        public ExpressionInfo? ShowInColorScale { get; set; }

        /// <inheritdoc/>
        public override IEnumerable<ExpressionInfo> GetExpressions()
            => base.GetExpressions().Concat(new[] { ShowInColorScale! });
    }

    /// <summary>
    /// Defines a color scale in a map view.
    /// </summary>
    public sealed class MapColorScale : MapDockableSubItem
    {
        /// <summary>
        /// Defines the default values for MapColorScale members.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Default value for the <see cref="RangeGapColor" /> property.
            /// </summary>
            public const string RangeGapColor = nameof(System.Drawing.Color.White);

            /// <summary>
            /// Default value for the <see cref="TickMarkLength" /> property.
            /// </summary>
            public const string TickMarkLength = "2.25pt";

            /// <summary>
            /// Default value for the <see cref="LabelInterval" /> property.
            /// </summary>
            public const int LabelInterval = 1;

            /// <summary>
            /// Default value for the <see cref="LabelFormat" /> property.
            /// </summary>
            public const string LabelFormat = "#,##0.##";

            /// <summary>
            /// Default value for the <see cref="LabelPlacement" /> property.
            /// </summary>
            public const MapLabelPlacement LabelPlacement = MapLabelPlacement.Alternate;

            /// <summary>
            /// Default value for the <see cref="ColorBarBorderColor" /> property.
            /// </summary>
            public const string ColorBarBorderColor = nameof(System.Drawing.Color.Black);

            /// <summary>
            /// Default value for the <see cref="LabelBehavior" /> property.
            /// </summary>
            public const MapLabelBehavior LabelBehavior = MapLabelBehavior.Auto;

            /// <summary>
            /// Default location unit.
            /// </summary>
            public const MapUnit LocationUnit = MapUnit.Percentage;

            /// <summary>
            /// Default value for the <see cref="HideEndLabels" /> property.
            /// </summary>
            public const string HideEndLabels = "False";

            /// <summary>
            /// Default value for the <see cref="FontSize" /> property.
            /// </summary>
            public static readonly string FontSize = "8pt";

            /// <summary>
            /// Default value for the <see cref="NoDataText" /> property.
            /// </summary>
            public static readonly string NoDataText = string.Empty;

            /// <summary>
            /// Default value for the <see cref="MapDockableSubItem.Width" /> property.
            /// </summary>
            public static readonly string Width = "160";

            /// <summary>
            /// Default value for the <see cref="MapDockableSubItem.Height" /> property.
            /// </summary>
            public static readonly string HeightDefaultValue = "70";

            /// <summary>
            /// Default value for the <see cref="MapDockableSubItem.SizeUnit" /> property.
            /// </summary>
            public static readonly MapUnit SizeUnitDefaultValue = MapUnit.Point;
        }

        /// <summary>
        /// Specifies possible label placement.
        /// </summary>
        public enum MapLabelPlacement
        {
            /// <summary>
            /// Places the label in a left-to-right fashion.
            /// </summary>
            Alternate,

            /// <summary>
            /// Places the labels above the color scale.
            /// </summary>
            Top,

            /// <summary>
            /// Places the labels below the color scale.
            /// </summary>
            Bottom
        }

        /// <summary>
        /// Specifies possible label behaviors.
        /// </summary>
        public enum MapLabelBehavior
        {
            /// <summary>
            /// Automatically shows labels.
            /// </summary>
            Auto,

            /// <summary>
            /// Shows middle values.
            /// </summary>
            ShowMiddleValue,

            /// <summary>
            /// Shows border values.
            /// </summary>
            ShowBorderValue
        }

        /// <summary>
        /// This backing field exists only because the LabelPlacement setter validates before
        /// storing. The other properties have no such check and can stay auto-properties.
        /// </summary>
        private ExpressionInfo? _labelPlacement;

        /// <summary>
        /// Creates an instance of MapColorScale.
        /// </summary>
        public MapColorScale()
        {
            // Every value set here comes from Defaults, so a new scale matches the DefaultValue
            // attributes on its properties. Most of them go through FromString and are kept as
            // literal text instead of parsed expressions.
            RangeGapColor = ExpressionInfo.FromString(Defaults.RangeGapColor);
            TickMarkLength = ExpressionInfo.FromString(Defaults.TickMarkLength);
            // Invariant culture makes the text always "1" whatever the thread culture is. The
            // Integer result type makes the expression evaluate to a number rather than to the
            // string "1".
            LabelInterval = ExpressionInfo.Parse(Defaults.LabelInterval.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Integer);
            ColorBarBorderColor = ExpressionInfo.FromString(Defaults.ColorBarBorderColor);
            // The enum member name becomes the stored text, so the default is "Alternate".
            // Renaming that member changes what new scales store.
            LabelPlacement = ExpressionInfo.FromString(Defaults.LabelPlacement.ToString());
            LabelBehavior = ExpressionInfo.FromString(Defaults.LabelBehavior.ToString());
            // HideEndLabels is kept as the literal text "False" through FromString, unlike
            // ShowInColorScale, which is parsed with a Boolean result type.
            HideEndLabels = ExpressionInfo.FromString(Defaults.HideEndLabels);
            LabelFormat = ExpressionInfo.FromString(Defaults.LabelFormat);
            // NoDataText starts as an empty expression and, unlike its siblings, has no
            // DefaultValue attribute.
            NoDataText = ExpressionInfo.FromString(Defaults.NoDataText);
            // A title is always created here, so a new scale contributes the title's caption and
            // style expressions. Setting MapColorScaleTitle to null later simply drops them from
            // GetExpressions.
            MapColorScaleTitle = new MapColorScaleTitle();
            // This uses Style from the base type without creating it. Base constructors run before
            // this body, so Style must already exist by then, or this line throws a
            // NullReferenceException.
            Style.FontSize = ExpressionInfo.FromString(Defaults.FontSize);
        }

        /// <summary>
        /// Represents the title for the color scale.
        /// </summary>
        public MapColorScaleTitle? MapColorScaleTitle { get; set; }

        /// <summary>
        /// Specifies the length of ticks between labels on the color scale.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(Defaults.TickMarkLength)]
        public ExpressionInfo? TickMarkLength { get; set; }

        /// <summary>
        /// Specifies the color for the color bar border. 
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.ColorBarBorderColor)]
        public ExpressionInfo? ColorBarBorderColor { get; set; }

        /// <summary>
        /// Specifies the frequency of data labels that are displayed.
        /// </summary>
        [ExpressionBaseType(typeof(int))]
        [DefaultValue(Defaults.LabelInterval)]
        public ExpressionInfo? LabelInterval { get; set; }

        /// <summary>
        /// Specifies the format for all data labels in the context of the color scale.
        /// </summary>
        [DefaultValue(Defaults.LabelFormat)]
        public ExpressionInfo? LabelFormat { get; set; }

        /// <summary>
        /// Specifies where data labels are displayed on the color scale.
        /// </summary>
        [ExpressionBaseType(typeof(MapLabelPlacement))]
        [DefaultValue(Defaults.LabelPlacement)]
        public ExpressionInfo? LabelPlacement
        {
            get => _labelPlacement;
            set
            {
                // The value is checked against MapLabelPlacement before it is stored. If
                // validation rejects it, the field keeps its previous value.
                ReportValidator.ValidateEnum(value, typeof(MapLabelPlacement));
                _labelPlacement = value;
            }
        }

        /// <summary>
        /// Specifies whether <see cref="MapLabelBehavior.Auto"/> or custom labeling behavior is used for the color scale.
        /// </summary>
        [ExpressionBaseType(typeof(MapLabelBehavior))]
        [DefaultValue(Defaults.LabelBehavior)]
        public ExpressionInfo? LabelBehavior { get; set; }

        /// <summary>
        /// Hides or shows the leftmost and rightmost labels.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(Defaults.HideEndLabels)]
        public ExpressionInfo? HideEndLabels { get; set; }

        /// <summary>
        /// Specifies the color that is displayed between ranges on the color scale. 
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.RangeGapColor)]
        public ExpressionInfo? RangeGapColor { get; set; }

        /// <summary>
        /// Specifies their caption for the value or group of values that are not in the rules list.
        /// </summary>
        public ExpressionInfo? NoDataText { get; set; }

        /// <summary>
        /// This lists every expression of the scale: the base item's first, then the title's if
        /// there is one, then this class's own properties. A null title is skipped, but a null
        /// property is not. The ! operators only silence nullable warnings, so a property set to
        /// null still appears as a null entry.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            IEnumerable<ExpressionInfo> expressions = base.GetExpressions();
            if (MapColorScaleTitle != null)
            {
                // The title is read when this line runs. If the title is replaced afterwards, an
                // already returned sequence still holds the old title's expressions.
                expressions = expressions.Concat(MapColorScaleTitle.GetExpressions());
            }

            // The order of this array is the order callers see. Keep it unchanged if anything
            // downstream matches entries by position.
            return expressions.Concat(new[]
            {
                NoDataText!,
                RangeGapColor!,
                HideEndLabels!,
                LabelBehavior!,
                LabelPlacement!,
                LabelFormat!,
                LabelInterval!,
                ColorBarBorderColor!,
                TickMarkLength!
            });
        }
    }

    /// <summary>
    /// Defines the title for a map color scale.
    /// </summary>
    public sealed class MapColorScaleTitle
    {
        /// <summary>
        /// The default font size.
        /// </summary>
        public static readonly string FontSizeDefaultValue = "8pt";

        /// <summary>
        /// The default font weight.
        /// </summary>
        public static readonly string FontWeightDefaultValue = FontWeight.Bold.ToString();

        /// <summary>
        /// Creates an instance of a MapColorScaleTitle.
        /// </summary>
        public MapColorScaleTitle()
        {
            // The caption starts as an empty literal rather than null, so GetExpressions yields a
            // real entry for a new title.
            Caption = ExpressionInfo.FromString(string.Empty);
            // A new title gets its own Style with 8pt bold text, taken from the static defaults
            // above. Replacing the whole Style discards these defaults.
            Style = new Style
            {
                FontSize = FontSizeDefaultValue,
                FontWeight = FontWeightDefaultValue
            };
        }

        /// <summary>
        /// An expression that specifies the caption for the title.
        /// </summary>
        public ExpressionInfo? Caption { get; set; }

        /// <summary>
        /// A <see cref="Style"/> for the title.
        /// </summary>
        public Style? Style { get; set; }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated. Caption and Style
        /// are read at enumeration time, not at the time of the call.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Caption!;
            if (Style != null)
            {
                // The cast reaches GetExpressions through IExpressionSource, which Style exposes
                // on that interface. If Style is null, only the caption is yielded.
                foreach (var itemProperty in ((IExpressionSource)Style).GetExpressions())
                {
                    yield return itemProperty;
                }
            }
        }
    }

    /// <summary>
    /// Defines a custom color rule.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class MapCustomColorRule : MapColorRule
    {
        /// <summary>
        /// The list is created once and exposed without a setter. Callers may add or remove colors
        /// but cannot replace the list, and it may hold null entries.
        /// </summary>
        private readonly IList<ExpressionInfo?> _customColors = new Collection<ExpressionInfo?>();

        /// <summary>
        /// Creates an instance of MapCustomColorRule.
        /// </summary>
        public MapCustomColorRule()
        {
        }

        /// <summary>
        /// Specifies a list of custom colors.
        /// </summary>
        public IList<ExpressionInfo?> MapCustomColors => _customColors;
    }

    /// <summary>
    /// Represents a map view customized by a user..
    /// </summary>
    public sealed class MapCustomView : MapView
    {
        /// <summary>
        /// Default value for the <see cref="CenterX" /> property.
        /// </summary>
        public const double CenterXDefaultValue = 50D;

        /// <summary>
        /// Default value for the <see cref="CenterY" /> property.
        /// </summary>
        public const double CenterYDefaultValue = 50D;

        /// <summary>
        /// Creates an instance of MapCustomView.
        /// </summary>
        public MapCustomView()
        {
            // Invariant culture keeps the decimal separator a period, so 50D becomes "50". A
            // default such as 50.5 would otherwise become "50,5" under a culture that uses comma
            // decimals and fail to parse as a Float. Both centers default to 50, the midpoint of
            // the view.
            CenterX = ExpressionInfo.Parse(CenterXDefaultValue.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            CenterY = ExpressionInfo.Parse(CenterYDefaultValue.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
        }

        /// <summary>
        /// Specifies the horizontal center of a custom map view.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(CenterXDefaultValue)]
        public ExpressionInfo? CenterX { get; set; }

        /// <summary>
        /// Specifies the vertical center of a custom map view.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        [DefaultValue(CenterYDefaultValue)]
        public ExpressionInfo? CenterY { get; set; }

        /// <inheritdoc/>
        internal override IEnumerable<ExpressionInfo> GetExpressions() => base.GetExpressions().Concat(new[] { CenterX!, CenterY! });
    }

    /// <summary>
    /// Defines a map view bound to a data set.
    /// </summary>
    public sealed class MapDataBoundView : MapView
    {
        /// <summary>
        /// Creates an instance of MapDataBoundView.
        /// </summary>
        public MapDataBoundView()
        {
        }
    }

    /// <summary>
    /// Defines a region of a map that repeats for each member of a data set.
    /// </summary>
    public sealed class MapDataRegion
    {
        /// <summary>
        /// Filters is a read-only property over this one list. Callers change its contents in
        /// place, and the list is never null.
        /// </summary>
        private readonly IList<Filter> _filters = new List<Filter>();

        /// <summary>
        /// Creates an instance of MapDataRegion.
        /// </summary>
        public MapDataRegion()
        {
        }

        /// <summary>
        /// The name of this data region.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The data set used when populating the data region.
        /// </summary>
        public string? DataSetName { get; set; }

        /// <summary>
        /// A list of filters to apply to the data set used to populate the page report before any
        /// grouping occurs.
        /// </summary>
        public IList<Filter> Filters => _filters;

        /// <summary>
        /// Defines how the map data set should be parsed.
        /// </summary>
        public MapMember? MapMember { get; set; }
    }

    /// <summary>
    /// Defines the distance scale for a map view.
    /// </summary>
    public sealed class MapDistanceScale : MapDockableSubItem
    {
        /// <summary>
        /// Defines the default values for MapDistanceScale members.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Default value for the <see cref="ScaleColor" /> property.
            /// </summary>
            public const string ScaleColor = nameof(System.Drawing.Color.White);

            /// <summary>
            /// Default value for the <see cref="ScaleBorderColor" /> property.
            /// </summary>
            public const string ScaleBorderColor = nameof(System.Drawing.Color.DarkGray);

            /// <summary>
            /// The default font size for the scale.
            /// </summary>
            public static readonly string FontSize = "8pt";

            /// <summary>
            /// Default value for the <see cref="MapDockableSubItem.Width" /> property.
            /// </summary>
            public static readonly string Width = "80";

            /// <summary>
            /// Default value for the <see cref="MapDockableSubItem.Height" /> property.
            /// </summary>
            public static readonly string Height = "40";

            /// <summary>
            /// Default value for the <see cref="MapDockableSubItem.SizeUnit" /> property.
            /// </summary>
            public static readonly string SizeUnit = MapUnit.Point.ToString();
        }

        /// <summary>
        /// Creates an instance of MapDistanceScale.
        /// </summary>
        public MapDistanceScale()
        {
            // The colors are kept as literal text from Defaults, so they match the DefaultValue
            // attributes: a white fill with a dark gray border.
            ScaleColor = ExpressionInfo.FromString(Defaults.ScaleColor);
            ScaleBorderColor = ExpressionInfo.FromString(Defaults.ScaleBorderColor);
            // A new MapSize replaces whatever the base constructor set. The distance scale starts
            // at 80 by 40 in points, while the color scale defines 160 by 70 for the same purpose.
            MapSize = new MapSize
            {
                Width = Defaults.Width,
                Height = Defaults.Height,
                Unit = Defaults.SizeUnit,
            };
            // As in MapColorScale, this relies on the base constructor having already created
            // Style. Here the font size is assigned as plain text, not through
            // ExpressionInfo.FromString.
            Style.FontSize = Defaults.FontSize;
        }

        /// <summary>
        /// The background color of the distance scale.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.ScaleColor)]
        public ExpressionInfo? ScaleColor { get; set; }

        /// <summary>
        /// The border color of the distance scale.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue(Defaults.ScaleBorderColor)]
        public ExpressionInfo? ScaleBorderColor { get; set; }

        /// <inheritdoc/>
        internal override IEnumerable<ExpressionInfo> GetExpressions() => base.GetExpressions().Concat(new[] { ScaleColor!, ScaleBorderColor! });
    }

    /// <summary>
    /// Defines an abstract dockable subitem for a map view.
    /// </summary>
    public abstract class MapDockableSubItem : MapSubItem
    {
        /// <summary>
        /// Defines the possible map positions for dockable subitems.
        /// </summary>
        public enum MapPosition
        {
            /// <summary>
            /// Top center alignment.
            /// </summary>
            TopCenter,

            /// <summary>
            /// Top left alignment.
            /// </summary>
            TopLeft,

            /// <summary>
            /// Top right alignment.
            /// </summary>
            TopRight,

            /// <summary>
            /// Left top alignment.
            /// </summary>
            LeftTop,

            /// <summary>
            /// Left center alignment.
            /// </summary>
            LeftCenter,

            /// <summary>
            /// Left bottom alignment.
            /// </summary>
            LeftBottom,

            /// <summary>
            /// Right top alignment.
            /// </summary>
            RightTop,

            /// <summary>
            /// Right center alignment.
            /// </summary>
            RightCenter,

            /// <summary>
            /// Right bottom alignment.
            /// </summary>
            RightBottom,

            /// <summary>
            /// Bottom right alignment.
            /// </summary>
            BottomRight,

            /// <summary>
            /// Bottom center alignment.
            /// </summary>
            BottomCenter,

            /// <summary>
            /// Bottom left alignment.
            /// </summary>
            BottomLeft
        }

        /// <summary>
        /// Defines the default values for members of dockable subitems.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Default value for the <see cref="Position"/> property.
            /// </summary>
            public const MapPosition Position = MapPosition.TopCenter;

            /// <summary>
            /// Default value for the <see cref="DockOutsideViewport"/> property.
            /// </summary>
            public const bool DockOutsideViewport = false;

            /// <summary>
            /// Default value for the <see cref="Hidden"/> property.
            /// </summary>
            public const bool Hidden = false;

            /// <summary>
            /// Default value for the <see cref="ToolTip"/> property.
            /// </summary>
            public const string Tooltip = "";
        }

        /// <summary>
        /// Creates an instance of MapDockableSubItem.
        /// </summary>
        protected MapDockableSubItem()
        {
            // These literals repeat the values in Defaults rather than reading from it. If a
            // default changes in Defaults, change it here as well, or new items will stop matching
            // their DefaultValue attributes.
            Position = ExpressionInfo.FromString(MapPosition.TopCenter.ToString());
            // false.ToString() gives "False", and it is stored as literal text rather than parsed
            // as a Boolean expression.
            Hidden = ExpressionInfo.FromString(false.ToString());
            DockOutsideViewport = ExpressionInfo.FromString(false.ToString());
            // The tooltip starts as an empty expression, which matches Defaults.Tooltip.
            ToolTip = ExpressionInfo.FromString("");
        }

        /// <summary>
        /// The action to execute as a result of clicking on the item.
        /// </summary>
        public ActionInfo? ActionInfo { get; set; }

        /// <summary>
        /// Specifies the <see cref="MapPosition"/> on a <see cref="MapView" /> to display the scale.
        /// </summary>
        [ExpressionBaseType(typeof(MapPosition))]
        [DefaultValue(Defaults.Position)]
        public ExpressionInfo? Position { get; set; }

        /// <summary>
        /// Specifies whether to allow the item to dock outside of the viewport of the visual map tile.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(Defaults.DockOutsideViewport)]
        public ExpressionInfo? DockOutsideViewport { get; set; }

        /// <summary>
        /// Specifies whether to hide or show the item.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(Defaults.Hidden)]
        public ExpressionInfo? Hidden { get; set; }

        /// <summary>
        /// Specifies an expression that determines the content of a floating list displayed when a person
        /// hovers over the item.
        /// </summary>
        [ExpressionBaseType(typeof(string))]
        [DefaultValue(typeof(ExpressionInfo), Defaults.Tooltip)]
        public ExpressionInfo? ToolTip { get; set; }

        /// <summary>
        /// This gathers the base item's expressions, then the action's if one is set, then this
        /// item's own. Derived scales append theirs after these, so the full order runs from the
        /// most basic type to the most derived. A null ActionInfo is skipped, but null properties
        /// are still yielded because the ! operators do not filter them.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            IEnumerable<ExpressionInfo> expressions = base.GetExpressions();
            if (ActionInfo != null)
            {
                expressions = expressions.Concat(ActionInfo.GetExpressions());
            }

            // Keep this array in step with the properties declared above. A property left out here
            // is never reached by whatever checks report expressions.
            return expressions.Concat(new[]
            {
                ToolTip!,
                Hidden!,
                DockOutsideViewport!,
                Position!
            });
        }
    }
}
