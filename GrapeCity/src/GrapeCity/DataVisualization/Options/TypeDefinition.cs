/*
 * Declares the option contracts for chart configuration: legends, headers, plots, plot areas,
 * overlays, trendlines, gradients, padding, rules, Sankey settings and related parts. IOption has
 * a single option() method that returns an optional JsonElement, and most contracts here extend it
 * directly or through a parent. Options nest by reference: IPlotOption holds IPlotEncodingsOption
 * and IPlotConfigOption, and IPlotPointsOption holds a further list of IPlotOption, so a plot tree
 * can recurse. The IInternal* contracts carry similar settings as underscore-named get/set method
 * pairs instead of properties. Many value-typed settings are System.Nullable and can hold null,
 * which is distinct from zero or false.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {
    #region typeDefinition
    /// <summary>
    /// Combines legend appearance settings with the group placement members inherited from
    /// ILegendsOption. Compared with ILegendOption, it adds wrapping but has no title, type,
    /// ranges, items, template or size limits.
    /// </summary>
    public interface IGlobalLegendOption : IOption, ILegendsOption {
        IMarginOption margin { get; set; }
        /// <summary>
        /// Nullable, so null is a state of its own and not any Orientation value.
        /// </summary>
        System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> orientation { get; set; }
        System.Nullable<Position> titlePosition { get; set; }
        /// <summary>
        /// Tri-state: true, false, or null for no value given.
        /// </summary>
        System.Nullable<bool> wrapping { get; set; }
        ILegendStyleOption style { get; set; }
        ITextStyleOption textStyle { get; set; }
        ILineStyleOption borderStyle { get; set; }
        ITextStyleOption titleStyle { get; set; }
        ITextStyleOption hoverStyle { get; set; }
        IPaddingOption padding { get; set; }
        IPaddingOption itemPadding { get; set; }
        /// <summary>
        /// Item spacing is an IValueOption and not a plain number, like the padding sides.
        /// </summary>
        IValueOption itemSpace { get; set; }
        System.Nullable<Position> labelPosition { get; set; }
    }

    /// <summary>
    /// Describes one entry in IRadialGradientOption.position. Both members are non-nullable, so an
    /// implementation holds some keyword and a numeric offset (0 by default for a double).
    /// </summary>
    public interface IGradientPositionOption : IOption {
        GradientPositionKeyword keyword { get; set; }
        double offset { get; set; }
    }

    /// <summary>
    /// Header settings. Here hAlign and vAlign are non-nullable enums, while ILegendOption declares
    /// them as nullable.
    /// </summary>
    public interface IHeaderOption : IOption {
        string title { get; set; }
        IValueOption height { get; set; }
        IValueOption maxHeight { get; set; }
        IPaddingOption padding { get; set; }
        HAlign hAlign { get; set; }
        VAlign vAlign { get; set; }
        IStyleOption style { get; set; }
        ITextStyleOption textStyle { get; set; }
        ILineStyleOption borderStyle { get; set; }
        IValueOption width { get; set; }
    }

    /// <summary>
    /// Extends the animation contract with a scale value. IOverlayOption and IPlotConfigOption both
    /// use this type for hoverAnimation.
    /// </summary>
    public interface IHoverAnimationOption : IAnimationOption {
        IValueOption scale { get; set; }
    }

    /// <summary>
    /// Image annotation. Width, height and angle are nullable doubles, and the image is referenced
    /// through the source string.
    /// </summary>
    public interface IImageOverlayOption : IAnnotationOverlayOption {
        System.Nullable<double> width { get; set; }
        System.Nullable<double> height { get; set; }
        System.Nullable<double> angle { get; set; }
        string source { get; set; }
    }

    /// <summary>
    /// Exposes data-label settings (scope, template, format, overlapping labels, style, text style)
    /// as accessor pairs. IInternalPlotConfigTextOption extends it with position and line settings.
    /// </summary>
    public interface IInternalDataLabelOption : IOption {
        /// <summary>
        /// In each _get/_set pair, the setter takes the same type that the getter returns, so a
        /// value read can be written back unchanged.
        /// </summary>
        string _getScope();
        void _setScope(string value);
        string _getTemplate();
        void _setTemplate(string value);
        IFormatOption _getFormat();
        void _setFormat(IFormatOption value);
        OverlappingLabels _getOverlappingLabels();
        void _setOverlappingLabels(OverlappingLabels value);
        IStyleOption _getStyle();
        void _setStyle(IStyleOption value);
        ITextStyleOption _getTextStyle();
        void _setTextStyle(ITextStyleOption value);
    }

    /// <summary>
    /// Accessor pairs for data point styling. They cover the element's own opacity, fill,
    /// background and stroke, plus a parallel symbol-only set and a border radius.
    /// </summary>
    public interface IInternalDataPointStyleOption : IOption {
        double? _getOpacity();
        void _setOpacity(double? value);
        double? _getStrokeOpacity();
        void _setStrokeOpacity(double? value);
        IColorOption _getFill();
        void _setFill(IColorOption value);
        IColorOption _getBackgroundColor();
        void _setBackgroundColor(IColorOption value);
        IColorOption _getStroke();
        void _setStroke(IColorOption value);
        /// <summary>
        /// The element's stroke width uses IStrokeWidthOption, while _getSymbolStrokeWidth and
        /// IInternalStyleOption._getStrokeWidth use double?.
        /// </summary>
        IStrokeWidthOption _getStrokeWidth();
        void _setStrokeWidth(IStrokeWidthOption value);
        string _getStrokeDasharray();
        void _setStrokeDasharray(string value);
        string _getSymbolShape();
        void _setSymbolShape(string value);
        double? _getSymbolOpacity();
        void _setSymbolOpacity(double? value);
        double? _getSymbolStrokeOpacity();
        void _setSymbolStrokeOpacity(double? value);
        IColorOption _getSymbolFill();
        void _setSymbolFill(IColorOption value);
        IColorOption _getSymbolStroke();
        void _setSymbolStroke(IColorOption value);
        double? _getSymbolStrokeWidth();
        void _setSymbolStrokeWidth(double? value);
        string _getSymbolStrokeDasharray();
        void _setSymbolStrokeDasharray(string value);
        double? _getSymbolSize();
        void _setSymbolSize(double? value);
        IBorderRadiusOption _getBorderRadius();
        void _setBorderRadius(IBorderRadiusOption value);
    }

    /// <summary>
    /// Carries the same settings as IPlotConfigTextOption's properties (position, placement,
    /// offset, linePosition, maxWidth, angle, connectingLine) as accessor pairs, along with the
    /// inherited label accessors.
    /// </summary>
    public interface IInternalPlotConfigTextOption : IInternalDataLabelOption {
        System.Nullable<TextPosition> _getPosition();
        void _setPosition(System.Nullable<TextPosition> value);
        Placement _getPlacement();
        void _setPlacement(Placement value);
        /// <summary>
        /// Offset is a non-nullable double, matching IPlotConfigTextOption.offset. By contrast,
        /// IMultiFunctionalDataLabelOption declares offset as a string.
        /// </summary>
        double _getOffset();
        void _setOffset(double value);
        LinePosition _getLinePosition();
        void _setLinePosition(LinePosition value);
        System.Nullable<double> _getMaxWidth();
        void _setMaxWidth(System.Nullable<double> value);
        System.Nullable<double> _getAngle();
        void _setAngle(System.Nullable<double> value);
        ILineStyleOption _getConnectingLine();
        void _setConnectingLine(ILineStyleOption value);
    }

    /// <summary>
    /// Adds accessors for the adorners flag that ISelectionStyleOption exposes as a property, on
    /// top of all data point style accessors.
    /// </summary>
    public interface IInternalSelectionStyleOption : IInternalDataPointStyleOption {
        bool _getAdorners();
        void _setAdorners(bool value);
    }

    /// <summary>
    /// Adds accessors for valueField, key and symbols, the same three members that
    /// ISeriesStyleOption adds as properties.
    /// </summary>
    public interface IInternalSeriesStyleOption : IInternalDataPointStyleOption {
        string _getValueField();
        void _setValueField(string value);
        DataValueType _getKey();
        void _setKey(DataValueType value);
        System.Nullable<bool> _getSymbols();
        void _setSymbols(System.Nullable<bool> value);
    }

    /// <summary>
    /// A smaller style set with background, stroke, fill and dash pattern. Stroke width here is
    /// double?, and there is no opacity accessor.
    /// </summary>
    public interface IInternalStyleOption : IOption {
        IColorOption _getBackgroundColor();
        void _setBackgroundColor(IColorOption value);
        IColorOption _getStroke();
        void _setStroke(IColorOption value);
        System.Nullable<double> _getStrokeWidth();
        void _setStrokeWidth(System.Nullable<double> value);
        string _getStrokeDasharray();
        void _setStrokeDasharray(string value);
        IColorOption _getFill();
        void _setFill(IColorOption value);
    }

    /// <summary>
    /// Font size and weight are strings, so values pass through as text. Font style, overflow,
    /// writing mode and alignment are nullable enums.
    /// </summary>
    public interface IInternalTextStyleOption : IOption {
        string _getColor();
        void _setColor(string value);
        double? _getOpacity();
        void _setOpacity(double? value);
        string _getFontSize();
        void _setFontSize(string value);
        string _getFontFamily();
        void _setFontFamily(string value);
        string _getFontWeight();
        void _setFontWeight(string value);
        System.Nullable<GrapeCity.DataVisualization.Chart.FontStyle> _getFontStyle();
        void _setFontStyle(System.Nullable<GrapeCity.DataVisualization.Chart.FontStyle> value);
        ITextDecorationOption _getTextDecoration();
        void _setTextDecoration(ITextDecorationOption value);
        System.Nullable<TextOverflow> _getOverflow();
        void _setOverflow(System.Nullable<TextOverflow> value);
        System.Nullable<GrapeCity.DataVisualization.Chart.TextWritingMode> _getWritingMode();
        void _setWritingMode(System.Nullable<GrapeCity.DataVisualization.Chart.TextWritingMode> value);
        System.Nullable<HAlign> _getAlignment();
        void _setAlignment(System.Nullable<HAlign> value);
    }

    public interface IJsonOption : IOption {
        /// <summary>
        /// Has only a getter, unlike most members in this namespace. A null JsonElement? means no
        /// element is present.
        /// </summary>
        System.Text.Json.JsonElement? json { get; }
    }

    /// <summary>
    /// The offset is held as a string and not as a number.
    /// </summary>
    public interface IKrewRadarReferenceLineLabelOffsetOption : IOption {
        string offset { get; set; }
    }

    public interface ILabelStyleOption : ITextStyleOption {
        IPaddingOption padding { get; set; }
    }

    public interface ILayoutEncodingOption : IEncodingOption {
        string type { get; set; }
    }

    /// <summary>
    /// Legend gradient settings. Enabled is a plain bool, while min, max and unit are nullable
    /// doubles.
    /// </summary>
    public interface ILegendGradientOption : IOption {
        bool enabled { get; set; }
        System.Nullable<double> min { get; set; }
        System.Nullable<double> max { get; set; }
        System.Nullable<double> unit { get; set; }
        /// <summary>
        /// Palette entries are plain strings. As a reference-typed List, the property itself may
        /// also be null.
        /// </summary>
        System.Collections.Generic.List<string> palette { get; set; }
    }

    public interface ILegendItemEncodingOption : IOption {
        string title { get; set; }
        string ruleType { get; set; }
    }

    /// <summary>
    /// One explicit legend entry with its own text style. ILegendOption.items holds a list of
    /// these.
    /// </summary>
    public interface ILegendItemOption : IOption {
        string text { get; set; }
        ITextStyleOption textStyle { get; set; }
    }

    /// <summary>
    /// Settings for one legend. Group placement comes from ILegendsOption. IPlotAreaOption holds a
    /// single IGlobalLegendOption and a list of ILegendOption.
    /// </summary>
    public interface ILegendOption : IOption, ILegendsOption {
        System.Nullable<LegendType> type { get; set; }
        System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> orientation { get; set; }
        string title { get; set; }
        System.Nullable<Position> titlePosition { get; set; }
        ILegendStyleOption style { get; set; }
        ITextStyleOption textStyle { get; set; }
        ILineStyleOption borderStyle { get; set; }
        ITextStyleOption titleStyle { get; set; }
        ITextStyleOption hoverStyle { get; set; }
        /// <summary>
        /// Ranges hold only a title and an upper bound each; ILegendRangeOption declares no lower
        /// bound.
        /// </summary>
        System.Collections.Generic.List<ILegendRangeOption> ranges { get; set; }
        ILegendGradientOption gradient { get; set; }
        IPaddingOption padding { get; set; }
        IPaddingOption itemPadding { get; set; }
        IValueOption itemSpace { get; set; }
        IValueOption width { get; set; }
        IValueOption height { get; set; }
        IValueOption maxWidth { get; set; }
        IValueOption maxHeight { get; set; }
        /// <summary>
        /// Non-nullable, unlike most other enum settings on this legend.
        /// </summary>
        SortOrder sortOrder { get; set; }
        System.Collections.Generic.List<ILegendItemOption> items { get; set; }
        string template { get; set; }
        System.Nullable<HAlign> hAlign { get; set; }
        System.Nullable<VAlign> vAlign { get; set; }
        System.Nullable<Position> labelPosition { get; set; }
        /// <summary>
        /// Each merge entry pairs a plotName with a nullable legend type.
        /// </summary>
        System.Collections.Generic.List<IMergeLegendTypeOption> merge { get; set; }
        IMarginOption margin { get; set; }
    }

    public interface ILegendRangeOption : IOption {
        string title { get; set; }
        System.Nullable<double> to { get; set; }
    }

    public interface ILegendStyleOption : IStyleOption {
        IColorOption iconColor { get; set; }
    }

    /// <summary>
    /// Does not extend IOption, so it adds no option() method. Both legend contracts that use it
    /// also list IOption on their own.
    /// </summary>
    public interface ILegendsOption {
        IPaddingOption groupPadding { get; set; }
        System.Nullable<LegendPosition> position { get; set; }
        System.Nullable<HAlign> groupHAlign { get; set; }
        System.Nullable<VAlign> groupVAlign { get; set; }
        /// <summary>
        /// Absolute legend offsets as nullable doubles. Null is distinct from 0.
        /// </summary>
        System.Nullable<double> left { get; set; }
        System.Nullable<double> top { get; set; }
        System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> groupOrientation { get; set; }
    }

    public interface ILightnessEncodingOption : IEncodingOption {
        System.Nullable<Aggregate> aggregate { get; set; }
    }

    public interface ILightnessLegendArgumentsOption : IOption {
        /// <summary>
        /// Non-nullable bounds, so an implementation holds numeric values for both (0 by default).
        /// </summary>
        double minLightness { get; set; }
        double maxLightness { get; set; }
    }

    /// <summary>
    /// Line annotation endpoints are strings. INeedleOverlayOption extends this contract with width
    /// and endOffset.
    /// </summary>
    public interface ILineOverlayOption : IAnnotationOverlayOption {
        string start { get; set; }
        string end { get; set; }
    }

    /// <summary>
    /// Stroke styling with both strokeOpacity and opacity. Numeric members are nullable, and the
    /// dash pattern is a string.
    /// </summary>
    public interface ILineStyleOption : IOption {
        System.Nullable<double> strokeOpacity { get; set; }
        System.Nullable<double> opacity { get; set; }
        IColorOption stroke { get; set; }
        System.Nullable<double> strokeWidth { get; set; }
        string strokeDasharray { get; set; }
    }

    /// <summary>
    /// Since it extends IColorOption, a linear gradient can be assigned to any IColorOption member,
    /// such as fill, stroke or backgroundColor. It adds an angle and a list of color stops.
    /// </summary>
    public interface ILinearGradientOption : IColorOption {
        double angle { get; set; }
        System.Collections.Generic.List<IColorStopOption> colorStops { get; set; }
    }

    /// <summary>
    /// The linear and polynomial trendlines carry a nullable intercept. The logarithmic and power
    /// ones carry only a forecast, and the moving-average ones carry only a period.
    /// </summary>
    public interface ILinearTrendlineOverlayOption : ITrendlineOverlayOption {
        System.Nullable<double> intercept { get; set; }
        ITrendlineForecastOption forecast { get; set; }
    }

    public interface ILogarithmicTrendlineOverlayOption : ITrendlineOverlayOption {
        ITrendlineForecastOption forecast { get; set; }
    }

    /// <summary>
    /// Margins are four plain doubles, while IPaddingOption uses an IValueOption per side.
    /// </summary>
    public interface IMarginOption : IOption {
        double left { get; set; }
        double top { get; set; }
        double right { get; set; }
        double bottom { get; set; }
    }

    /// <summary>
    /// Like ILegendsOption, this contract does not extend IOption, so it has no option() method.
    /// </summary>
    public interface IMergeLegendTypeOption {
        string plotName { get; set; }
        System.Nullable<LegendType> type { get; set; }
    }

    public interface IMovingAnnualTotalTrendlineOverlayOption : ITrendlineOverlayOption {
        System.Nullable<double> period { get; set; }
    }

    /// <summary>
    /// Position is a non-nullable AnnotationPosition, and offset is a string. Both the absolute
    /// angle and relativeAngle are nullable.
    /// </summary>
    public interface IMultiFunctionalDataLabelOption : IDataLabelOption {
        AnnotationPosition position { get; set; }
        Placement placement { get; set; }
        string offset { get; set; }
        System.Nullable<double> angle { get; set; }
        System.Nullable<double> relativeAngle { get; set; }
        System.Nullable<DataLabelShapeType> shape { get; set; }
        ILineStyleOption connectingLine { get; set; }
    }

    public interface IMultiRowTickLabelLayoutPluginOption : IOption {
        /// <summary>
        /// Row is a non-nullable int.
        /// </summary>
        int row { get; set; }
    }

    public interface INeedleOverlayOption : ILineOverlayOption {
        double width { get; set; }
        double endOffset { get; set; }
    }

    public interface INullValueTextInfoPolicyPluginArgumentsOption : IOption {
        DataValueType value { get; set; }
    }

    /// <summary>
    /// Root contract. Its only member returns an optional JsonElement, and nearly every other
    /// contract here inherits it.
    /// </summary>
    public interface IOption {
        System.Text.Json.JsonElement? option();
    }

    public interface IOverlayLabelOption : IOption {
        string text { get; set; }
        bool display { get; set; }
        OverlayLabelPosition position { get; set; }
        ITextStyleOption textStyle { get; set; }
        IStyleOption style { get; set; }
    }

    /// <summary>
    /// Base for overlays: a string type, a nullable display mode, a rule list, and load, update and
    /// hover animations. The reference band and reference line contracts extend it.
    /// </summary>
    public interface IOverlayOption : IOption {
        string type { get; set; }
        System.Nullable<OverlayDisplay> display { get; set; }
        System.Collections.Generic.List<IRuleOption> rules { get; set; }
        IAnimationOption loadAnimation { get; set; }
        IAnimationOption updateAnimation { get; set; }
        IHoverAnimationOption hoverAnimation { get; set; }
    }

    public interface IOverlayStyleOption : IOption {
        System.Nullable<double> opacity { get; set; }
        System.Nullable<double> strokeOpacity { get; set; }
        IColorOption fill { get; set; }
        IColorOption backgroundColor { get; set; }
        IColorOption stroke { get; set; }
        System.Nullable<double> strokeWidth { get; set; }
        string strokeDasharray { get; set; }
    }

    /// <summary>
    /// Each side is an IValueOption, so sides are not tied to a single number type.
    /// </summary>
    public interface IPaddingOption : IOption {
        IValueOption left { get; set; }
        IValueOption top { get; set; }
        IValueOption right { get; set; }
        IValueOption bottom { get; set; }
    }

    /// <summary>
    /// A palette entry binds a color to a data key, with a PaletteItemType that is not nullable.
    /// </summary>
    public interface IPaletteItemOption : IOption {
        PaletteItemType type { get; set; }
        IColorOption color { get; set; }
        DataValueType data { get; set; }
    }

    public interface IParallelAxisOption : IAxisOption {
        /// <summary>
        /// Nullable view size, while titlePosition is a non-nullable TitlePosition.
        /// </summary>
        System.Nullable<double> xDirectionViewSize { get; set; }
        TitlePosition titlePosition { get; set; }
        System.Nullable<double> titleGap { get; set; }
    }

    public interface IParallelConfigOption : IOption {
        IParallelAxisOption axis { get; set; }
    }

    /// <summary>
    /// Adds parallel-coordinate settings to the plot area contract.
    /// </summary>
    public interface IParallelPlotAreaOption : IPlotAreaOption, GrapeCity.DataVisualization.Chart.IQueryInterface {
        IParallelConfigOption parallel { get; set;}
    }

    public interface IParallelPlotConfigOption : IPlotConfigOption, GrapeCity.DataVisualization.Chart.IQueryInterface {
        IParallelOption parallel { get; set; }
    }

    /// <summary>
    /// Path annotation. The path is a list of strings. Width and height are non-nullable, and angle
    /// is nullable. Fill type, line cap and line join are enums, and join is a separate string.
    /// </summary>
    public interface IPathAnnotationOption : IAnnotationOverlayOption {
        System.Collections.Generic.List<string> path { get; set; }
        double width { get; set; }
        double height { get; set; }
        System.Nullable<double> angle { get; set; }
        PathFillType fillType { get; set; }
        LineCap lineCap { get; set; }
        LineJoin lineJoin { get; set; }
        string join { get; set; }
    }

    public interface IPathWithStyleOption : IOption {
        IStyleOption style { get; set; }
        string content { get; set; }
    }

    /// <summary>
    /// Also an IColorOption, so a pattern can stand wherever a color is accepted. Each pattern
    /// entry pairs an IStyleOption with a content string.
    /// </summary>
    public interface IPatternOption : IColorOption, IOption {
        IColorOption color { get; set; }
        System.Collections.Generic.List<IPathWithStyleOption> pattern { get; set; }
    }

    public interface IPictorialBarPluginArgumentsOption : IOption {
        string symbolShape { get; set; }
        /// <summary>
        /// Symbol size is a list of IValueOption values and not a single number.
        /// </summary>
        System.Collections.Generic.List<IValueOption> symbolSize { get; set; }
        bool symbolRepeat { get; set; }
        System.Nullable<double> symbolMargin { get; set; }
        System.Nullable<double> symbolRotate { get; set; }
    }

    /// <summary>
    /// Range-based coloring with a separate color for values outside all ranges.
    /// </summary>
    public interface IPiecewisePlotColorOption : IOption {
        System.Collections.Generic.List<IColorRangeOption> ranges { get; set; }
        IColorOption outOfRangeColor { get; set; }
    }

    public interface IPlotAreaCustomOption : IOption, GrapeCity.DataVisualization.Chart.IQueryInterface {
        System.Collections.Generic.List<ICoordinateSystemOption> coordinateSystems { get; set; }
    }

    public interface IPlotAreaLayoutOption : IOption {
        System.Collections.Generic.List<IValueOption> columnWidths { get; set; }
        System.Collections.Generic.List<IValueOption> rowHeights { get; set; }
    }

    /// <summary>
    /// Row and column are nullable ints. Here, legend is the single global legend and legends is
    /// the per-legend list.
    /// </summary>
    public interface IPlotAreaOption : IOption, GrapeCity.DataVisualization.Chart.IQueryInterface {
        System.Nullable<int> row { get; set; }
        System.Nullable<int> column { get; set; }
        System.Collections.Generic.List<IAxisOption> axes { get; set; }
        IGlobalLegendOption legend { get; set; }
        System.Collections.Generic.List<ILegendOption> legends { get; set; }
        ILineStyleOption borderStyle { get; set; }
        IColorOption backgroundColor { get; set; }
        IPaddingOption padding { get; set; }
        IPlotAreaStyleOption style { get; set; }
        ITextStyleOption textStyle { get; set; }
        System.Collections.Generic.List<IConfigPluginOption> plugins { get; set; }
        IMarginOption plotsMargin { get; set; }
        /// <summary>
        /// Minimum inner size through ISizeOption, whose width and height are IValueOption.
        /// </summary>
        ISizeOption innerMinSize { get; set; }
    }

    public interface IPlotAreaStyleOption : IStyleOption {
        IColorOption innerStroke { get; set; }
        System.Nullable<double> innerStrokeWidth { get; set; }
        string innerStrokeDasharray { get; set; }
    }

    public interface IPlotBarOption : IOption {
        System.Nullable<double> bottomWidth { get; set; }
        System.Nullable<double> topWidth { get; set; }
        System.Nullable<double> neckHeight { get; set; }
        System.Nullable<double> width { get; set; }
        System.Nullable<double> overlap { get; set; }
        System.Collections.Generic.List<IBarGroupOption> groups { get; set; }
        bool connectorLines { get; set; }
        ILineStyleOption connectorLineStyle { get; set; }
        IWaterfallOption waterfall { get; set; }
    }

    /// <summary>
    /// Main plot configuration, covering layout, null handling, styles, text and tooltip lists,
    /// overlays, selection styles, palette, shapes, series styles, bars, plugins and zoom.
    /// </summary>
    public interface IPlotConfigOption : GrapeCity.DataVisualization.Chart.IQueryInterface, IOption {
        AxisMode axisMode { get; set; }
        System.Nullable<bool> symbols { get; set; }
        bool swapAxes { get; set; }
        ClippingMode clippingMode { get; set; }
        ShowNulls showNulls { get; set; }
        /// <summary>
        /// Uses the ShowNulls enum, so NaN handling offers the same choices as null handling.
        /// </summary>
        ShowNulls showNaNs { get; set; }
        LineAspect lineAspect { get; set; }
        /// <summary>
        /// Offset is a list of IValueOption and not a single number.
        /// </summary>
        System.Collections.Generic.List<IValueOption> offset { get; set; }
        System.Nullable<double> innerRadius { get; set; }
        /// <summary>
        /// Sweep and startAngle are non-nullable doubles, while innerRadius is nullable.
        /// </summary>
        double sweep { get; set; }
        double startAngle { get; set; }
        System.Collections.Generic.List<IRuleOption> rules { get; set; }
        IDataPointStyleOption style { get; set; }
        IDataPointStyleOption altStyle { get; set; }
        ITextStyleOption textStyle { get; set; }
        IDataPointStyleOption hoverStyle { get; set; }
        /// <summary>
        /// Text and tooltip are lists, so one plot can carry several label and tooltip definitions.
        /// </summary>
        System.Collections.Generic.List<IPlotConfigTextOption> text { get; set; }
        System.Collections.Generic.List<IPlotConfigTooltipOption> tooltip { get; set; }
        System.Collections.Generic.List<ITrackerOption> trackers { get; set; }
        IAnimationOption loadAnimation { get; set; }
        IAnimationOption updateAnimation { get; set; }
        IHoverAnimationOption hoverAnimation { get; set; }
        System.Collections.Generic.List<IOverlayOption> overlays { get; set; }
        ITextPlotConfigOption textConfig { get; set; }
        ISelectionStyleOption selectedStyle { get; set; }
        ISelectionStyleOption unselectedStyle { get; set; }
        ITextStyleOption selectedTextStyle { get; set; }
        ITextStyleOption unselectedTextStyle { get; set; }
        System.Nullable<HAlign> hAlign { get; set; }
        System.Nullable<VAlign> vAlign { get; set; }
        System.Collections.Generic.List<IPaletteItemOption> palette { get; set; }
        System.Collections.Generic.List<ISymbolItemOption> shapes { get; set; }
        System.Collections.Generic.List<ISeriesStyleOption> seriesStyles { get; set; }
        IPlotBarOption bar { get; set; }
        System.Nullable<GradientFillDirection> gradientFillDirection { get; set; }
        System.Collections.Generic.List<IConfigPluginOption> plugins { get; set; }
        IZoomConfigOption zoom { get; set; }
        System.Nullable<double> space { get; set; }
    }

    /// <summary>
    /// Public property form of the settings in IInternalPlotConfigTextOption. Position is nullable,
    /// and placement and linePosition are not.
    /// </summary>
    public interface IPlotConfigTextOption : IDataLabelOption {
        System.Nullable<TextPosition> position { get; set; }
        Placement placement { get; set; }
        double offset { get; set; }
        LinePosition linePosition { get; set; }
        System.Nullable<double> maxWidth { get; set; }
        System.Nullable<double> angle { get; set; }
        ILineStyleOption connectingLine { get; set; }
    }

    public interface IPlotConfigTooltipOption : IOption {
        string scope { get; set; }
        string template { get; set; }
        IStyleOption style { get; set; }
        ITextStyleOption textStyle { get; set; }
    }

    /// <summary>
    /// Values, details, text and tooltip are lists. Category, color, size, shape, background color,
    /// lightness and layout are single encodings.
    /// </summary>
    public interface IPlotEncodingsOption : IOption {
        System.Collections.Generic.List<IValueEncodingOption> values { get; set; }
        ICategoryEncodingOption category { get; set; }
        System.Collections.Generic.List<IDetailEncodingOption> details { get; set; }
        IColorEncodingOption color { get; set; }
        ISizeEncodingOption size { get; set; }
        IShapeEncodingOption shape { get; set; }
        IBackgroundColorEncodingOption backgroundColor { get; set; }
        ILightnessEncodingOption lightness { get; set; }
        System.Collections.Generic.List<IContentEncodingOption> text { get; set; }
        System.Collections.Generic.List<IContentEncodingOption> tooltip { get; set; }
        ILayoutEncodingOption layout { get; set; }
    }

    /// <summary>
    /// Data is referenced by a string. Points holds an IPlotPointsOption, whose plots list contains
    /// further IPlotOption entries.
    /// </summary>
    public interface IPlotOption : IOption {
        string name { get; set; }
        string type { get; set; }
        IPlotEncodingsOption encodings { get; set; }
        IPlotConfigOption config { get; set; }
        string data { get; set; }
        IPlotPointsOption points { get; set; }
    }

    public interface IPlotPointsConfigOption : IOption {
        /// <summary>
        /// Axis list for point-level plots.
        /// </summary>
        System.Collections.Generic.List<IAxisOption> axes { get; set; }
    }

    public interface IPlotPointsOption : IOption {
        System.Collections.Generic.List<IPlotOption> plots { get; set; }
        IPlotPointsConfigOption config { get; set; }
    }

    public interface IPointSpacePolicyPluginArgumentsOption : IOption {
        double space { get; set; }
    }

    public interface IPolynomialTrendlineOverlayOption : ITrendlineOverlayOption {
        /// <summary>
        /// Order is a non-nullable double, and intercept is nullable.
        /// </summary>
        double order { get; set; }
        System.Nullable<double> intercept { get; set; }
        ITrendlineForecastOption forecast { get; set; }
    }

    public interface IPowerTrendlineOverlayOption : ITrendlineOverlayOption {
        ITrendlineForecastOption forecast { get; set; }
    }

    public interface IRadialCartesianCoordinateSystemLayoutPluginArgumentsOption : IOption {
        double radius { get; set; }
    }

    /// <summary>
    /// Radial gradient as an IColorOption, built from an extent keyword, a list of positions and a
    /// list of color stops.
    /// </summary>
    public interface IRadialGradientOption : IColorOption {
        GradientExtentKeyword extentKeyword { get; set; }
        System.Collections.Generic.List<IGradientPositionOption> position { get; set; }
        System.Collections.Generic.List<IColorStopOption> colorStops { get; set; }
    }

    /// <summary>
    /// Lower and upper are field names given as strings. IRangeFieldValueEncodingOption uses this
    /// type for both field and label.
    /// </summary>
    public interface IRangeFieldOption : IOption {
        string lower { get; set; }
        string upper { get; set; }
    }

    public interface IRangeFieldValueEncodingOption : IValueEncodingOption {
        IRangeFieldOption field { get; set; }
        IRangeFieldOption label { get; set; }
        System.Nullable<Aggregate> aggregate { get; set; }
        /// <summary>
        /// A plain bool, so it is never null.
        /// </summary>
        bool excludeNulls { get; set; }
    }

    public interface IRectangleOverlayOption : IAnnotationOverlayOption {
        double width { get; set; }
        double height { get; set; }
        System.Nullable<double> angle { get; set; }
    }

    /// <summary>
    /// Band along a given axis between nullable start and end values, with its own data point
    /// style.
    /// </summary>
    public interface IReferenceBandOverlayOption : IOverlayOption {
        AxisType axis { get; set; }
        IDataPointStyleOption style { get; set; }
        System.Nullable<double> start { get; set; }
        System.Nullable<double> end { get; set; }
    }

    public interface IReferenceLineOverlayArgumentsOption : IOption {
        /// <summary>
        /// Percentile is a non-nullable double, named with a capital letter as it stands.
        /// </summary>
        double Percentile { get; set; }
        PercentileType percentileType { get; set; }
    }

    /// <summary>
    /// Reference line settings: axis, aggregate or fixed value, label, legend text, detail level,
    /// fields, detail keys and extra percentile arguments.
    /// </summary>
    public interface IReferenceLineOverlayOption : IOverlayOption {
        AxisType axis { get; set; }
        IDataPointStyleOption style { get; set; }
        System.Nullable<ReferenceLineAggregate> aggregate { get; set; }
        /// <summary>
        /// Typed as object, so any value, including a boxed number, can be stored. Readers have to
        /// check the runtime type.
        /// </summary>
        object value { get; set; }
        IOverlayLabelOption label { get; set; }
        string legendText { get; set; }
        DetailLevel detailLevel { get; set; }
        System.Collections.Generic.List<string> field { get; set; }
        /// <summary>
        /// A list of DataValueType keys, alongside the field name list above.
        /// </summary>
        System.Collections.Generic.List<DataValueType> detailKey { get; set; }
        IReferenceLineOverlayArgumentsOption arguments { get; set; }
    }

    /// <summary>
    /// A rule action names a target element and a list of name/value properties to apply to it.
    /// </summary>
    public interface IRuleActionOption : IOption {
        string targetElement { get; set; }
        System.Collections.Generic.List<IRuleActionPropertyOption> properties { get; set; }
    }

    public interface IRuleActionPropertyOption : IOption {
        string name { get; set; }
        /// <summary>
        /// Typed as object, like IReferenceLineOverlayOption.value.
        /// </summary>
        object value { get; set; }
    }

    /// <summary>
    /// Rules chain as condition, then actions, then properties. Both condition and type are
    /// strings.
    /// </summary>
    public interface IRuleOption : IOption {
        string condition { get; set; }
        string type { get; set; }
        System.Collections.Generic.List<IRuleActionOption> actions { get; set; }
    }

    /// <summary>
    /// Sankey flow styling with a palette, a color mode and hover and selection styles.
    /// </summary>
    public interface ISankeyFlowOption : IOption {
        IDataPointStyleOption style { get; set; }
        System.Collections.Generic.List<IPaletteItemOption> palette { get; set; }
        SankeyColorMode colorMode { get; set; }
        IDataPointStyleOption hoverStyle { get; set; }
        ISelectionStyleOption selectedStyle { get; set; }
        ISelectionStyleOption unselectedStyle { get; set; }
    }

    /// <summary>
    /// Sankey node styling. Gap, pad angle and width are non-nullable doubles, and borderRadius
    /// uses IBorderRadiusOption.
    /// </summary>
    public interface ISankeyNodeOption : IOption {
        IDataPointStyleOption style { get; set; }
        System.Collections.Generic.List<IPaletteItemOption> palette { get; set; }
        IDataPointStyleOption hoverStyle { get; set; }
        ISelectionStyleOption selectedStyle { get; set; }
        ISelectionStyleOption unselectedStyle { get; set; }
        double nodeGap { get; set; }
        double padAngle { get; set; }
        double width { get; set; }
        IBorderRadiusOption borderRadius { get; set; }
    }

    /// <summary>
    /// Adds node and flow settings to the general plot configuration.
    /// </summary>
    public interface ISankeyPlotConfigOption : IPlotConfigOption, GrapeCity.DataVisualization.Chart.IQueryInterface {
        ISankeyNodeOption node { get; set; }
        ISankeyFlowOption flow { get; set; }
    }

    public interface ISelectionStyleOption : IDataPointStyleOption {
        /// <summary>
        /// A plain bool, so it cannot be null, unlike the nullable symbols flag on
        /// ISeriesStyleOption.
        /// </summary>
        bool adorners { get; set; }
    }

    public interface ISeriesStyleOption : IDataPointStyleOption {
        string valueField { get; set; }
        /// <summary>
        /// Key is a DataValueType, and valueField is a string.
        /// </summary>
        DataValueType key { get; set; }
        System.Nullable<bool> symbols { get; set; }
    }

    public interface IShapeEncodingOption : IEncodingOption {
        System.Nullable<Aggregate> aggregate { get; set; }
        ISortEncodingOption sort { get; set; }
    }

    public interface ISimpleMovingAverageTrendlineOverlayOption : ITrendlineOverlayOption {
        System.Nullable<double> period { get; set; }
    }

    public interface ISizeEncodingOption : IEncodingOption {
        System.Nullable<Aggregate> aggregate { get; set; }
        ISortEncodingOption sort { get; set; }
    }

    public interface ISizeOption : IOption {
        IValueOption width { get; set; }
        IValueOption height { get; set; }
    }

    /// <summary>
    /// Width and height are nullable doubles.
    /// </summary>
    public interface ISjsLegendSymbolSizeOption : IOption {
        System.Nullable<double> width { get; set; }
        System.Nullable<double> height { get; set; }
    }

    public interface ISjsLegendViewManagerOption : IOption {
        bool showLegendWithoutOverlappingChart { get; set; }
        /// <summary>
        /// A nullable enum, while showLegendWithoutOverlappingChart is a plain bool.
        /// </summary>
        System.Nullable<SjsLegendPosition> excelPosition { get; set; }
        ISjsLegendSymbolSizeOption symbolSize { get; set; }
    }
    #endregion
}
