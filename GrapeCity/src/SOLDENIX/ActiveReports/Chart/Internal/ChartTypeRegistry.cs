/*
 * Builds two static lookup tables the first time the registry is touched, then only reads them.
 * One table maps each CustomPropertyType value to its enum member name, and the other maps chart
 * types to a ChartTypeConfig. Each config bundles a series type, a flag, a count, a style type,
 * the custom properties that chart accepts (name, value type, sometimes a numeric validator and a
 * flag) and a palette handler. The name table is filled first because every config entry asks
 * GetPropertyName for its keys. The nested palette handlers use a palette color to fill one
 * color-bearing custom property (a backdrop, a line or a marker) only while that property is still
 * empty, except one handler that ignores the color.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Sealed and with only a private constructor, so it is never instantiated or subclassed. All
  /// state lives in the two static Hashtables, which are written only inside the static constructor
  /// and only read afterwards. The CLR runs a static constructor once and finishes it before any
  /// other static member is reached, so every reader sees both tables fully built.
  /// </summary>
  internal sealed class ChartTypeRegistry
  {
    /// <summary>
    /// Keyed by boxed ChartType and valued by ChartTypeConfig. It is filled with Add, so a second
    /// entry for the same ChartType throws ArgumentException inside the static constructor. That
    /// failure then surfaces as TypeInitializationException on every later use of this class.
    /// </summary>
    private static Hashtable chartConfigs;
    /// <summary>
    /// Keyed by boxed CustomPropertyType and valued by the enum member name as a string. It is the
    /// single source of the property-name keys stored in every config entry and written by the
    /// palette handlers.
    /// </summary>
    private static Hashtable propertyNames;

    /// <summary>
    /// Looks the enum value up in propertyNames. Because the table holds every value that
    /// Enum.GetValues returned, any declared member yields its name; for example,
    /// CustomPropertyType.Backdrop gives "Backdrop". An integer cast to the enum that matches no
    /// member is not a key, and the Hashtable indexer returns null for it.
    /// </summary>
    public static string GetPropertyName(CustomPropertyType propertyType)
    {
      // The cast to string cannot fail for a found entry, because every value stored in this table
      // comes from ToString.
      return (string) propertyNames[(object) propertyType];
    }

    /// <summary>
    /// Only the 45 chart types added in the static constructor are keys. The Hashtable indexer
    /// finds nothing for any other ChartType, so callers must expect that case for types not
    /// registered below.
    /// </summary>
    public static ChartTypeConfig GetChartTypeConfig(ChartType chartType)
    {
      // The table only ever receives ChartTypeConfig values, so a found entry always passes this
      // cast.
      return (ChartTypeConfig) chartConfigs[(object) chartType];
    }

    /// <summary>
    /// Private and empty so no instance can be created; every member the class offers is static.
    /// </summary>
    private ChartTypeRegistry() { }

    /// <summary>
    /// Runs once, before the first access to any static member. The order of steps inside matters:
    /// each config entry calls GetPropertyName, which would dereference a null propertyNames if the
    /// name table were built after the first chartConfigs.Add. Any exception thrown here, such as a
    /// duplicate chart type, makes the whole class unusable for the life of the AppDomain.
    /// </summary>
    static ChartTypeRegistry()
    {
      // Built completely before any config entry is created, since every entry below reads from
      // it.
      ChartTypeRegistry.propertyNames = new Hashtable();
      // Uses indexer assignment rather than Add. If two enum members share one underlying value,
      // they land on the same boxed key, and the second write replaces the first instead of
      // throwing.
      foreach ( CustomPropertyType key in Enum.GetValues(typeof (CustomPropertyType)) )
        ChartTypeRegistry.propertyNames[(object) key] = (object) key.ToString();
      // Created only after propertyNames is complete. From here on, every entry's property names
      // and palette-handler targets come from GetPropertyName, so renaming a CustomPropertyType
      // member changes the string keys used in CustomProperties.
      ChartTypeRegistry.chartConfigs = new Hashtable();
      // Area uses AreaSeries, flag true, count 1 and style LineStyle2. The size in new
      // KeyValuePair[4] must equal the number of initializers or the code does not compile, so
      // adding a property to any entry means raising that number too. The palette handler fills
      // Backdrop, which is also this entry's first declared property.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Area, (object) new ChartTypeConfig(typeof (AreaSeries), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Area3D maps to StepAreaSeries with OutlineStyle and seven properties. Thickness and Width
      // are both float-typed and validated from 0.0, but with different flags: true for Thickness,
      // false for Width. Line3D below passes true to both, so the two entries do not validate
      // Width the same way.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Area3D, (object) new ChartTypeConfig(typeof (StepAreaSeries), true, 1, typeof (OutlineStyle), new KeyValuePair[7]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Thickness), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Line maps to ConnectedBarSeries and uses LinePaletteHandler, which writes the Line key
      // declared first here. A palette color becomes the line only when no Line value was stored
      // beforehand. Line and LineXY are the only entries that declare LineJoin.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Line, (object) new ChartTypeConfig(typeof (ConnectedBarSeries), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineJoin), (object) typeof (LineJoin))
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // Line3D maps to AreaSeries2 with OutlineStyle. Its backdrop handler targets LineBackdrop
      // instead of Backdrop, and Backdrop is absent from its six properties while LineBackdrop
      // comes first. So the palette color goes to the only backdrop this chart declares.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Line3D, (object) new ChartTypeConfig(typeof (AreaSeries2), true, 1, typeof (OutlineStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Thickness), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineBackdrop))));
      // Bezier maps to LineSeriesRenderer with DonutStyle and adds a float Tension, validated with
      // 0.0 and 1.0. This three-argument NumericRangeValidator form takes two numbers and a flag,
      // while the two-argument form used elsewhere takes one number and a flag.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Bezier, (object) new ChartTypeConfig(typeof (LineSeriesRenderer), true, 1, typeof (DonutStyle), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tension), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // Bezier3D maps to AreaSeriesRenderer with OutlineDonutStyle and, like Line3D, colors
      // LineBackdrop rather than Backdrop. Its Width entry passes false to its validator, as
      // Area3D does, whereas BezierXY3D further down passes true for the same property.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Bezier3D, (object) new ChartTypeConfig(typeof (AreaSeriesRenderer), true, 1, typeof (OutlineDonutStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tension), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineBackdrop))));
      // Bar2D maps to LineSeries with LineStyle2. Here Backdrop and BorderLine use the
      // two-argument KeyValuePair form, while the area entries above add a trailing false to them.
      // Gap is the only numeric property, validated from 0.0 and passed with a trailing false.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Bar2D, (object) new ChartTypeConfig(typeof (LineSeries), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Bar3D maps to ShapedBarSeries with BarElementStyle and ten properties. VertexNumber is the
      // only int-typed property here and is validated with 3.0. BarTopPercent and PointBarDepth
      // use two-number validators built with 0.0 and 100.0 and with 0.0 and 1000.0. RotationAngle
      // is a float with no validator.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Bar3D, (object) new ChartTypeConfig(typeof (ShapedBarSeries), true, 1, typeof (BarElementStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarType), (object) typeof (BarType)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarTopPercent), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.VertexNumber), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.RotationAngle), (object) typeof (float)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointBarDepth), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1000.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // HorizontalBar shares LineSeries, count 1, LineStyle2 and the same five property names with
      // Bar2D. The one difference is its Gap entry, which uses the three-argument KeyValuePair
      // form without the trailing false that Bar2D passes.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.HorizontalBar, (object) new ChartTypeConfig(typeof (LineSeries), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // HorizontalBar3D repeats Bar3D's series type, style and ten properties; again, only Gap
      // lacks the trailing false. Each entry is written out separately rather than shared, so a
      // change meant for every bar variant has to be copied by hand into each matching entry.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.HorizontalBar3D, (object) new ChartTypeConfig(typeof (ShapedBarSeries), true, 1, typeof (BarElementStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarType), (object) typeof (BarType)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarTopPercent), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.VertexNumber), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.RotationAngle), (object) typeof (float)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointBarDepth), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1000.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // ClusteredBar also uses ShapedBarSeries and BarElementStyle but declares nine properties,
      // leaving PointBarDepth out of the Bar3D list, so the array size is 9 rather than 10. Its
      // Gap entry, like HorizontalBar3D's, has no trailing false.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.ClusteredBar, (object) new ChartTypeConfig(typeof (ShapedBarSeries), true, 1, typeof (BarElementStyle), new KeyValuePair[9]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarType), (object) typeof (BarType)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarTopPercent), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.VertexNumber), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.RotationAngle), (object) typeof (float)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Gantt maps to ValueBarLayout and is the first entry to pass 2 instead of 1 as the count
      // argument. Its five properties otherwise mirror Bar2D's, including Gap with the trailing
      // false.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Gantt, (object) new ChartTypeConfig(typeof (ValueBarLayout), true, 2, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Gantt3D maps to BarStyleLayout with count 2 and carries the full ten-property Bar3D list,
      // Gap's trailing false included. Its properties match Bar3D exactly, while its series type
      // and count differ.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Gantt3D, (object) new ChartTypeConfig(typeof (BarStyleLayout), true, 2, typeof (BarElementStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarType), (object) typeof (BarType)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarTopPercent), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.VertexNumber), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.RotationAngle), (object) typeof (float)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointBarDepth), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1000.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Bubble maps to ColumnLegendRenderer with MarkerStyle2 and count 2. Its MinValue and
      // MaxValue, together with BubbleXY's, are the only double-typed properties in the registry,
      // each validated from 0.0. MaxSizeFactor is a float validated with 0.0 and 1.0, and Shape
      // holds a MarkerStyle value.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Bubble, (object) new ChartTypeConfig(typeof (ColumnLegendRenderer), true, 2, typeof (MarkerStyle2), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Shape), (object) typeof (MarkerStyle)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MaxSizeFactor), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MinValue), (object) typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MaxValue), (object) typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // BubbleXY maps to MarkerLegendRenderer and passes false as the second argument, as every
      // entry whose chart type name ends in XY or XY3D does. It is the only config with count 3,
      // and its eight properties are identical to Bubble's.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.BubbleXY, (object) new ChartTypeConfig(typeof (MarkerLegendRenderer), false, 3, typeof (MarkerStyle2), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Shape), (object) typeof (MarkerStyle)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MaxSizeFactor), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MinValue), (object) typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MaxValue), (object) typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // Doughnut maps to PieLegendRenderer with SliceStyle and is the first entry with a trailing
      // true after its palette handler. That seventh argument appears only on the doughnut,
      // funnel, pyramid, Renko and three-line-break entries. Clockwise and OutsideLabels are
      // bool-typed. Radius is validated with 0.0 and 2.0, while ExplodeFactor and HoleSize use 0.0
      // and 1.0.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Doughnut, (object) new ChartTypeConfig(typeof (PieLegendRenderer), true, 1, typeof (SliceStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.ExplodeFactor), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Clockwise), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabels), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.HoleSize), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.StartAngle), (object) typeof (float), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Radius), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 2.0, true))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop)), true));
      // Doughnut3D differs from Doughnut only in its series type, DonutLegendRenderer. The style,
      // the ten properties with their validators, the Backdrop handler and the trailing true are
      // all the same.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Doughnut3D, (object) new ChartTypeConfig(typeof (DonutLegendRenderer), true, 1, typeof (SliceStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.ExplodeFactor), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Clockwise), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabels), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.HoleSize), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.StartAngle), (object) typeof (float), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Radius), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 2.0, true))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop)), true));
      // Funnel maps to BarSeriesRoot with FunnelSeriesStyle and twelve properties. CalloutLine is
      // a Line-typed property that the palette never fills, since this entry's handler writes only
      // Backdrop. MinPointHeight, PointGapPct, NeckWidth and NeckHeight each get their own
      // validator built with 0.0 and 100.0.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Funnel, (object) new ChartTypeConfig(typeof (BarSeriesRoot), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[12]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabels), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabelsPlacement), (object) typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.CalloutLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MinPointHeight), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointGapPct), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.FunnelStyle), (object) typeof (FunnelStyle), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.NeckWidth), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.NeckHeight), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop)), true));
      // Funnel3D maps to BarLayout and extends Funnel's list to fourteen by adding BaseStyle and a
      // RotationAngle passed with false. BaseStyle, here and in Pyramid3D, is the only
      // KeyValuePair in the registry whose third argument is true.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Funnel3D, (object) new ChartTypeConfig(typeof (BarLayout), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[14]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabels), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabelsPlacement), (object) typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.CalloutLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MinPointHeight), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointGapPct), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BaseStyle), (object) typeof (BaseStyle), true),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.FunnelStyle), (object) typeof (FunnelStyle), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.NeckWidth), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.NeckHeight), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.RotationAngle), (object) typeof (float), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop)), true));
      // Pyramid maps to BarSeriesRenderer with FunnelSeriesStyle. It keeps Funnel's label, callout
      // and spacing properties but leaves out FunnelStyle, NeckWidth and NeckHeight, so nine
      // remain.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Pyramid, (object) new ChartTypeConfig(typeof (BarSeriesRenderer), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[9]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabels), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabelsPlacement), (object) typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.CalloutLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MinPointHeight), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointGapPct), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop)), true));
      // Pyramid3D maps to SortedBarRenderer and adds BaseStyle and RotationAngle to Pyramid's
      // list, giving eleven properties, just as Funnel3D adds the same two to Funnel.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Pyramid3D, (object) new ChartTypeConfig(typeof (SortedBarRenderer), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[11]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabels), (object) typeof (bool), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OutsideLabelsPlacement), (object) typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.CalloutLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.MinPointHeight), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.PointGapPct), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BaseStyle), (object) typeof (BaseStyle), true),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.RotationAngle), (object) typeof (float), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop)), true));
      // Kagi maps to SwingSeries with ReversalStyle. ReversalAmount is declared here as a string
      // with no validator, whereas PointAndFigure below declares the same key as an int with a
      // validator. So the value type registered under that one name depends on the chart type.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Kagi, (object) new ChartTypeConfig(typeof (SwingSeries), true, 1, typeof (ReversalStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.ReversalAmount), (object) typeof (string), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.UpswingLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.DownswingLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // Kagi3D maps to BackdropSwingSeries with ReversalBackdropStyle and adds upswing and
      // downswing body backdrops plus a Width validated from 0.0 with false. It still uses
      // LinePaletteHandler, which writes the Line key, not either of these backdrops.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Kagi3D, (object) new ChartTypeConfig(typeof (BackdropSwingSeries), true, 1, typeof (ReversalBackdropStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.ReversalAmount), (object) typeof (string), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.UpswingLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.DownswingLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyUpswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // Renko maps to UpDownBarRenderer2 with PlotAreaStyle. Its palette handler targets
      // BodyDownswingBackdrop, so a palette color fills only the downswing body and leaves
      // BodyUpswingBackdrop as the caller set it. BoxSize is a float validated from 0.0 with the
      // false flag.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Renko, (object) new ChartTypeConfig(typeof (UpDownBarRenderer2), true, 1, typeof (PlotAreaStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BoxSize), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyUpswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop)), true));
      // Renko3D repeats Renko's style, properties, handler target and trailing true, with
      // UpDownLineRenderer as its series type.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Renko3D, (object) new ChartTypeConfig(typeof (UpDownLineRenderer), true, 1, typeof (PlotAreaStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BoxSize), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyUpswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop)), true));
      // ThreeLineBreak maps to BarRenderer with GridStyle. NewLineBreak is an int property
      // validated from 0.0 with false. As with Renko, the backdrop handler colors only
      // BodyDownswingBackdrop.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.ThreeLineBreak, (object) new ChartTypeConfig(typeof (BarRenderer), true, 1, typeof (GridStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.NewLineBreak), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyUpswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop)), true));
      // ThreeLineBreak3D is identical to ThreeLineBreak except for its series type,
      // BackdropBarRenderer.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.ThreeLineBreak3D, (object) new ChartTypeConfig(typeof (BackdropBarRenderer), true, 1, typeof (GridStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.NewLineBreak), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyUpswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop)), true));
      // PointAndFigure maps to UpDownBarRenderer with ErrorBarStyle and count 2. BoxSize and the
      // int ReversalAmount are both validated from 0.0 with the false flag. Its LinePaletteHandler
      // writes the Line key.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.PointAndFigure, (object) new ChartTypeConfig(typeof (UpDownBarRenderer), true, 2, typeof (ErrorBarStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BoxSize), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.ReversalAmount), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.UpswingLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.DownswingLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // Candle maps to CandlestickLegendRenderer with ConnectorStyle and count 4.
      // NullPaletteHandler ignores the palette color, so the two body backdrops and the wick line
      // are never filled from the palette. BodyWidth is a float validated from 0.0 with false, and
      // all seven entries use the shorter KeyValuePair forms.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Candle, (object) new ChartTypeConfig(typeof (CandlestickLegendRenderer), true, 4, typeof (ConnectorStyle), new KeyValuePair[7]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyDownswingBackdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyUpswingBackdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.WickLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BodyWidth), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.NullPaletteHandler()));
      // HiLo maps to PointSeriesLayout with LeaderStyle and count 2, and declares only HiLoLine
      // besides Marker and Tooltip. Through NullPaletteHandler, palette colors leave its
      // properties untouched.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.HiLo, (object) new ChartTypeConfig(typeof (PointSeriesLayout), true, 2, typeof (LeaderStyle), new KeyValuePair[3]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.HiLoLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.NullPaletteHandler()));
      // HiLoOpenClose maps to FinancialSeries with count 4, the same count as Candle. It declares
      // close, high-low and open lines plus a TickLen validated from 0.0 with true, and it also
      // ignores palette colors.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.HiLoOpenClose, (object) new ChartTypeConfig(typeof (FinancialSeries), true, 4, typeof (LeaderStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.CloseLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.HiLoLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.OpenLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.TickLen), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.NullPaletteHandler()));
      // LineXY maps to LineSeries2 with second argument false and count 2. Its four properties and
      // LinePaletteHandler match Line's, including the LineJoin entry.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.LineXY, (object) new ChartTypeConfig(typeof (LineSeries2), false, 2, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineJoin), (object) typeof (LineJoin))
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // LineXY3D maps to FilledLineSeries with second argument false and count 2. It lists the
      // same seven properties with the same validators as Area3D, and like Area3D its handler
      // colors Backdrop.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.LineXY3D, (object) new ChartTypeConfig(typeof (FilledLineSeries), false, 2, typeof (OutlineStyle), new KeyValuePair[7]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.LineBackdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Thickness), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // PlotXY maps to NullLineSeries and, together with Scatter, is one of two entries that pass
      // null as the style type; every other entry names a style class. It declares only Marker and
      // Tooltip and uses MarkerPaletteHandler, so a palette color becomes a marker backdrop.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.PlotXY, (object) new ChartTypeConfig(typeof (NullLineSeries), false, 2, (Type) null, new KeyValuePair[2]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.MarkerPaletteHandler()));
      // Scatter maps to EmptyLegendRenderer. Unlike PlotXY it passes true and count 1, but it has
      // the same null style, the same two properties and the same marker handler.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.Scatter, (object) new ChartTypeConfig(typeof (EmptyLegendRenderer), true, 1, (Type) null, new KeyValuePair[2]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.MarkerPaletteHandler()));
      // BezierXY maps to PolylineRenderer and mirrors Bezier's DonutStyle, Tension validator,
      // Line, Marker, Tooltip and line palette handler. It differs only in passing false and count
      // 2.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.BezierXY, (object) new ChartTypeConfig(typeof (PolylineRenderer), false, 2, typeof (DonutStyle), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tension), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.LinePaletteHandler()));
      // BezierXY3D maps to FillSeriesRenderer with OutlineDonutStyle and five properties. Its
      // Width validator passes true where Bezier3D passes false, and its handler targets Backdrop
      // rather than Bezier3D's LineBackdrop.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.BezierXY3D, (object) new ChartTypeConfig(typeof (FillSeriesRenderer), false, 2, typeof (OutlineDonutStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tension), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedArea maps to AreaRenderer and has the same flag, count, style, four properties and
      // Backdrop handler as Area.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedArea, (object) new ChartTypeConfig(typeof (AreaRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedArea3D maps to StackedAreaRenderer2 with OutlineStyle. Compared with Area3D it
      // leaves out LineBackdrop and Thickness and keeps Width with the false flag.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedArea3D, (object) new ChartTypeConfig(typeof (StackedAreaRenderer2), true, 1, typeof (OutlineStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedArea3D100Pct maps to StackedAreaRendererSealed and otherwise matches StackedArea3D
      // entry for entry.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedArea3D100Pct, (object) new ChartTypeConfig(typeof (StackedAreaRendererSealed), true, 1, typeof (OutlineStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Width), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedBar maps to ColumnRenderer and copies Bar2D's five properties, including Gap with
      // the trailing false, and its Backdrop handler.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedBar, (object) new ChartTypeConfig(typeof (ColumnRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedBar3D maps to StyledBarRenderer with BarElementStyle and eight properties: the
      // Bar3D list without RotationAngle and PointBarDepth, with Gap keeping the trailing false.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedBar3D, (object) new ChartTypeConfig(typeof (StyledBarRenderer), true, 1, typeof (BarElementStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarType), (object) typeof (BarType)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarTopPercent), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.VertexNumber), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedArea100Pct maps to StackedAreaRenderer and matches StackedArea apart from the
      // series type.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedArea100Pct, (object) new ChartTypeConfig(typeof (StackedAreaRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line), false),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedBar100Pct maps to ClusteredColumnRenderer and matches StackedBar apart from the
      // series type.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedBar100Pct, (object) new ChartTypeConfig(typeof (ClusteredColumnRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
      // StackedBar3D100Pct maps to StyledBarRendererSealed and matches StackedBar3D apart from the
      // series type. This is the last Add, so once it returns the table is complete and is not
      // written again.
      ChartTypeRegistry.chartConfigs.Add((object) ChartType.StackedBar3D100Pct, (object) new ChartTypeConfig(typeof (StyledBarRendererSealed), true, 1, typeof (BarElementStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop), (object) typeof (Backdrop)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BorderLine), (object) typeof (Line)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarType), (object) typeof (BarType)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.BarTopPercent), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.VertexNumber), (object) typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker), (object) typeof (Marker)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Tooltip), (object) typeof (LabelInfo)),
        new KeyValuePair(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Gap), (object) typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeRegistry.BackdropPaletteHandler(ChartTypeRegistry.GetPropertyName(CustomPropertyType.Backdrop))));
    }

    /// <summary>
    /// Fills whichever backdrop property it was built for from a palette color. It is marked
    /// Serializable, so a serializer that honors the attribute stores its propName along with it.
    /// </summary>
    [System.Serializable]
    internal sealed class BackdropPaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// Key of the custom property this handler fills: "Backdrop" for most charts, "LineBackdrop"
      /// for Line3D and Bezier3D, and "BodyDownswingBackdrop" for Renko and the three-line-break
      /// types. It is set once in the constructor and never changed.
      /// </summary>
      private string propName;
      /// <summary>
      /// Private, so no code outside this class can create an instance without a property name.
      /// </summary>
      private BackdropPaletteHandler() { }

      /// <summary>
      /// Stores the key as given. The registry always passes a GetPropertyName result, so the key
      /// matches the names the config entries declare.
      /// </summary>
      public BackdropPaletteHandler(string propertyName)
      {
        this.propName = propertyName;
      }

      /// <summary>
      /// Fills the configured property from a palette color only while it is empty. With propName
      /// "Backdrop", properties whose Backdrop is null receive CreateBackdrop(color), while
      /// properties that already hold a backdrop are left unchanged. So values set explicitly take
      /// precedence over the palette, and calling this twice keeps the first color.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color)
      {
        // A non-null value is the only early exit; unlike MarkerPaletteHandler, this handler does
        // not check for Color.Transparent, so a transparent color still produces a backdrop.
        if ( properties[this.propName] != null )
          return ;
        // Writes the same key that was just checked, so any later call on these properties returns
        // at the check above.
        properties[this.propName] = (object) CreateBackdrop(color);
      }
    }

    /// <summary>
    /// Colors the Line custom property for the line-style and reversal charts. It holds no state,
    /// since its key always comes from CustomPropertyType.Line.
    /// </summary>
    [System.Serializable]
    internal sealed class LinePaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// Leaves an existing Line untouched and otherwise stores new Line(color). For example,
      /// applying red to properties with no Line yields a red line; applying blue afterwards
      /// changes nothing, because the key is now set.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color)
      {
        // GetPropertyName is called on each use rather than cached. It resolves to the same string
        // every time, because propertyNames does not change after the static constructor.
        if ( properties[ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line)] != null )
          return ;
        properties[ChartTypeRegistry.GetPropertyName(CustomPropertyType.Line)] = (object) new Line(color);
      }
    }

    /// <summary>
    /// Colors the Marker custom property; PlotXY and Scatter are the charts registered with it.
    /// </summary>
    [System.Serializable]
    internal sealed class MarkerPaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// Returns early in two cases: a marker is already set, or the color is Color.Transparent.
      /// Otherwise it builds a new Marker whose Backdrop is a backdrop of the color and stores it
      /// under the Marker key.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color)
      {
        // Uses Color equality, which also compares known-color identity and name.
        // Color.Transparent matches, but Color.FromArgb(0, 255, 255, 255), though fully
        // transparent too, does not match and still produces a marker.
        if ( properties[ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker)] != null || color == Color.Transparent )
          return ;
        // A fresh Marker on each call, so the markers stored in different property sets are never
        // one shared instance.
        Marker marker = new Marker();
        // Only Backdrop is set; every other Marker setting stays as the parameterless constructor
        // left it.
        marker.Backdrop = new Backdrop(color);
        // After this write, a later call on the same properties returns at the first check above.
        properties[ChartTypeRegistry.GetPropertyName(CustomPropertyType.Marker)] = (object) marker;
      }
    }

    /// <summary>
    /// Registered for Candle, HiLo and HiLoOpenClose, whose custom properties are never filled from
    /// the palette.
    /// </summary>
    [System.Serializable]
    internal sealed class NullPaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// Ignores both arguments, so the properties stay exactly as they were whatever color is
      /// passed.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color) { }
    }
  }
}
