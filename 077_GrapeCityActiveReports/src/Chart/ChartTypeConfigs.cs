using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
  /// <summary>
  /// Maps each ChartType to its ChartTypeConfig, and each CustomPropertyType to the string key that
  /// custom properties are stored under. All data is built once in the static constructor. The
  /// class holds no instance state. Written from Series' calls: the property lists are those of
  /// 007's ChartTypeRegistry (the older generation's same table), the renderer and style classes
  /// are this generation's (Chart.Internal).
  /// </summary>
  internal sealed class ChartTypeConfigs
  {
    /// <summary>
    /// Keyed by ChartType. This table is written only in the static constructor, so after type
    /// initialization every lookup sees the same fixed set of registrations.
    /// </summary>
    private static Hashtable chartConfigs;
    /// <summary>
    /// Keyed by CustomPropertyType. Every value is the enum member's name as returned by ToString.
    /// </summary>
    private static Hashtable propertyNames;

    /// <summary>
    /// Returns the key a custom property is stored under, for example "Backdrop" for
    /// CustomPropertyType.Backdrop. The key is the member name, so renaming a member changes the
    /// key used by every registration and palette handler below. A value cast from an integer the
    /// enum does not define is not in the table, and the Hashtable indexer then returns null rather
    /// than throwing.
    /// </summary>
    public static string pn(CustomPropertyType propertyType)
    {
      return (string) propertyNames[propertyType];
    }

    /// <summary>
    /// Returns null for a chart type with no registration, because the Hashtable indexer yields
    /// null for a missing key and casting null succeeds. Callers must check for null before using
    /// the result.
    /// </summary>
    public static ChartTypeConfig GetConfig(ChartType chartType)
    {
      return (ChartTypeConfig) chartConfigs[chartType];
    }

    /// <summary>
    /// Private, so the class cannot be instantiated. All access goes through the static members.
    /// </summary>
    private ChartTypeConfigs() { }

    /// <summary>
    /// Runs once, before the first use of any static member. If any statement here throws, the type
    /// fails to initialize, and every later call to pn or GetConfig throws
    /// TypeInitializationException. A duplicate key passed to Hashtable.Add is one way this can
    /// happen.
    /// </summary>
    static ChartTypeConfigs()
    {
      // The name table must be filled before the first registration below, because every
      // KeyValuePair and several palette handlers ask pn for their key. If this step
      // were moved later, propertyNames would still be null and the first lookup would throw
      // NullReferenceException.
      ChartTypeConfigs.propertyNames = new Hashtable();
      // Enum.GetValues also returns members that share a numeric value. The indexer assignment
      // overwrites such repeats instead of throwing, and ToString gives one name for all of them.
      foreach ( CustomPropertyType key in Enum.GetValues(typeof (CustomPropertyType)) )
        ChartTypeConfigs.propertyNames[key] = key.ToString();
      // Each Add below passes, in order: the series class, a flag, the number of values a data
      // point takes, the style class, the custom properties the type accepts, and the palette
      // handler. Some types pass one more trailing flag. Hashtable.Add throws on a repeated
      // ChartType, so each type may be registered only once.
      ChartTypeConfigs.chartConfigs = new Hashtable();
      // Area takes one value per point. Its palette color becomes the default Backdrop when none
      // is set. In every registration the explicit array length must equal the number of entries
      // listed, or the compiler rejects the initializer.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Area, new ChartTypeConfig(typeof (AreaSeries), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Area3D adds LineBackdrop, Thickness and Width to the Area set, yet its palette color still
      // goes to Backdrop.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Area3D, new ChartTypeConfig(typeof (StepAreaSeries), true, 1, typeof (ExtendedLineStyle), new KeyValuePair[7]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.LineBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Thickness), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Line has no Backdrop entry, so its palette color becomes the default Line instead.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Line, new ChartTypeConfig(typeof (LineSeriesLayer), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.LineJoin), typeof (GrapeCity.ActiveReports.Drawing.LineJoin))
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // Line3D lists LineBackdrop but no Backdrop, and its palette handler fills LineBackdrop.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Line3D, new ChartTypeConfig(typeof (AreaLayer), true, 1, typeof (ExtendedLineStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.LineBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Thickness), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.LineBackdrop))));
      // Bezier has the Line properties plus Tension. As with Line, the palette fills Line.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Bezier, new ChartTypeConfig(typeof (LineSeriesView), true, 1, typeof (SplineStyle), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tension), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // Bezier3D, like Line3D, sends its palette color to LineBackdrop.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Bezier3D, new ChartTypeConfig(typeof (AreaSeriesView), true, 1, typeof (ExtendedSplineStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.LineBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tension), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.LineBackdrop))));
      // Bar2D uses the same series class, style class and property names as HorizontalBar. The two
      // differ only in the trailing argument of the Gap entry.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Bar2D, new ChartTypeConfig(typeof (BarBorderRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Bar3D, HorizontalBar3D and Gantt3D register the same ten properties. ClusteredBar has nine
      // because it omits PointBarDepth. StackedBar3D and StackedBar3D100Pct have eight because
      // they also omit RotationAngle.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Bar3D, new ChartTypeConfig(typeof (BarRenderer), true, 1, typeof (ThreeDBarStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarType), typeof (BarType)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarTopPercent), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.VertexNumber), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.RotationAngle), typeof (float)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointBarDepth), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1000.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      ChartTypeConfigs.chartConfigs.Add(ChartType.HorizontalBar, new ChartTypeConfig(typeof (BarBorderRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      ChartTypeConfigs.chartConfigs.Add(ChartType.HorizontalBar3D, new ChartTypeConfig(typeof (BarRenderer), true, 1, typeof (ThreeDBarStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarType), typeof (BarType)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarTopPercent), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.VertexNumber), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.RotationAngle), typeof (float)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointBarDepth), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1000.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // ClusteredBar uses the same series and style classes as Bar3D but has no PointBarDepth
      // entry.
      ChartTypeConfigs.chartConfigs.Add(ChartType.ClusteredBar, new ChartTypeConfig(typeof (BarRenderer), true, 1, typeof (ThreeDBarStyle), new KeyValuePair[9]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarType), typeof (BarType)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarTopPercent), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.VertexNumber), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.RotationAngle), typeof (float)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Gantt takes two values per point, where the other two-dimensional bar types take one.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Gantt, new ChartTypeConfig(typeof (FunnelRangeLayer), true, 2, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Gantt3D takes two values per point and has the same ten properties as Bar3D.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Gantt3D, new ChartTypeConfig(typeof (Bar3DLayer), true, 2, typeof (ThreeDBarStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarType), typeof (BarType)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarTopPercent), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.VertexNumber), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.RotationAngle), typeof (float)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointBarDepth), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1000.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Bubble takes two values per point and BubbleXY takes three. Both share the same eight
      // properties and the BubbleStyle style class. Here Shape is typed as MarkerStyle.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Bubble, new ChartTypeConfig(typeof (XYBubbleSeriesView), true, 2, typeof (BubbleStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Shape), typeof (MarkerStyle)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MaxSizeFactor), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MinValue), typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MaxValue), typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // BubbleXY is registered with false as the second argument, as are LineXY, LineXY3D, PlotXY,
      // BezierXY and BezierXY3D. Every type registered with false takes at least two values per
      // point.
      ChartTypeConfigs.chartConfigs.Add(ChartType.BubbleXY, new ChartTypeConfig(typeof (BubbleSeriesView), false, 3, typeof (BubbleStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Shape), typeof (MarkerStyle)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MaxSizeFactor), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MinValue), typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MaxValue), typeof (double), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // Doughnut passes true as the trailing ChartTypeConfig argument. So do Doughnut3D, Funnel,
      // Funnel3D, Pyramid, Pyramid3D, Renko, Renko3D, ThreeLineBreak and ThreeLineBreak3D. All
      // other registrations use the shorter overload.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Doughnut, new ChartTypeConfig(typeof (FillRenderer), true, 1, typeof (PieStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.ExplodeFactor), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Clockwise), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabels), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.HoleSize), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.StartAngle), typeof (float), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Radius), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 2.0, true))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop)), true));
      // Doughnut3D has the same ten properties as Doughnut and differs only in its series class.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Doughnut3D, new ChartTypeConfig(typeof (DonutRenderer), true, 1, typeof (PieStyle), new KeyValuePair[10]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.ExplodeFactor), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Clockwise), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabels), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.HoleSize), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.StartAngle), typeof (float), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Radius), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 2.0, true))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop)), true));
      // Funnel has twelve properties. Funnel3D adds BaseStyle and RotationAngle to these. Pyramid
      // drops FunnelStyle, NeckWidth and NeckHeight. All four funnel and pyramid types use
      // FunnelSeriesStyle.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Funnel, new ChartTypeConfig(typeof (BarFunnelLayer), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[12]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabels), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabelsPlacement), typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.CalloutLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MinPointHeight), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointGapPct), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.FunnelStyle), typeof (FunnelStyle), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.NeckWidth), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.NeckHeight), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop)), true));
      // BaseStyle is the only entry in the registry that passes true as its trailing KeyValuePair
      // argument. Pyramid3D's entry does the same.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Funnel3D, new ChartTypeConfig(typeof (FunnelSolidLayer), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[14]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabels), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabelsPlacement), typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.CalloutLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MinPointHeight), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointGapPct), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BaseStyle), typeof (BaseStyle), true),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.FunnelStyle), typeof (FunnelStyle), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.NeckWidth), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.NeckHeight), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.RotationAngle), typeof (float), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop)), true));
      // Pyramid takes one value per point and has nine properties, the Funnel set minus the three
      // neck and style entries.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Pyramid, new ChartTypeConfig(typeof (BarRendererBase), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[9]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabels), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabelsPlacement), typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.CalloutLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MinPointHeight), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointGapPct), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop)), true));
      // Pyramid3D is the Pyramid set plus BaseStyle and RotationAngle, eleven entries in all.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Pyramid3D, new ChartTypeConfig(typeof (Column3DRenderer), true, 1, typeof (FunnelSeriesStyle), new KeyValuePair[11]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabels), typeof (bool), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OutsideLabelsPlacement), typeof (LabelsPlacement), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.CalloutLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.MinPointHeight), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.PointGapPct), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BaseStyle), typeof (BaseStyle), true),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.RotationAngle), typeof (float), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop)), true));
      // Kagi registers ReversalAmount as a string with no validator, while PointAndFigure
      // registers the same name as an int with a validator. The type expected for that key
      // therefore depends on the chart type.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Kagi, new ChartTypeConfig(typeof (UpDownLayer), true, 1, typeof (StockStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.ReversalAmount), typeof (string), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.UpswingLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.DownswingLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // Kagi3D adds the two body backdrops and Width to the Kagi set. Its palette color still goes
      // to Line rather than to a backdrop.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Kagi3D, new ChartTypeConfig(typeof (UpDownBoxLayer), true, 1, typeof (StockBoxStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.ReversalAmount), typeof (string), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.UpswingLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.DownswingLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyUpswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // Renko's palette color becomes the default BodyDownswingBackdrop only. BodyUpswingBackdrop
      // gets no default from the palette.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Renko, new ChartTypeConfig(typeof (CandlestickRenderer), true, 1, typeof (RenkoStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BoxSize), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyUpswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop)), true));
      // Renko3D matches Renko except for the series class.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Renko3D, new ChartTypeConfig(typeof (Candlestick3DRenderer), true, 1, typeof (RenkoStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BoxSize), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyUpswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop)), true));
      // ThreeLineBreak registers NewLineBreak as an int. As with Renko, the palette fills only
      // BodyDownswingBackdrop.
      ChartTypeConfigs.chartConfigs.Add(ChartType.ThreeLineBreak, new ChartTypeConfig(typeof (UpDownBoxRenderer), true, 1, typeof (LineBreakStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.NewLineBreak), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyUpswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop)), true));
      // ThreeLineBreak3D matches ThreeLineBreak except for the series class.
      ChartTypeConfigs.chartConfigs.Add(ChartType.ThreeLineBreak3D, new ChartTypeConfig(typeof (UpDownBoxRenderer), true, 1, typeof (LineBreakStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.NewLineBreak), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyUpswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop)), true));
      // PointAndFigure takes two values per point. Like Kagi, it sets upswing and downswing lines
      // separately.
      ChartTypeConfigs.chartConfigs.Add(ChartType.PointAndFigure, new ChartTypeConfig(typeof (OpenCloseRenderer), true, 2, typeof (PointFigureStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BoxSize), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.ReversalAmount), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.UpswingLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.DownswingLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // Candle takes four values per point. Its NullPaletteHandler leaves every property as it is,
      // so a candle series gets no default from the palette.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Candle, new ChartTypeConfig(typeof (CandlestickLayer), true, 4, typeof (CandleStyle), new KeyValuePair[7]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyDownswingBackdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyUpswingBackdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.WickLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BodyWidth), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.NullPaletteHandler()));
      // HiLo takes two values per point and gets no palette default.
      ChartTypeConfigs.chartConfigs.Add(ChartType.HiLo, new ChartTypeConfig(typeof (RangeBarLayer), true, 2, typeof (OhlcStyle), new KeyValuePair[3]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.HiLoLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.NullPaletteHandler()));
      // HiLoOpenClose takes four values per point, with separate Open, Close and HiLo lines, and
      // gets no palette default.
      ChartTypeConfigs.chartConfigs.Add(ChartType.HiLoOpenClose, new ChartTypeConfig(typeof (StockLayer), true, 4, typeof (OhlcStyle), new KeyValuePair[6]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.CloseLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.HiLoLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.OpenLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.TickLen), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.NullPaletteHandler()));
      // LineXY has the same properties and handler as Line, but takes two values per point and
      // passes false as the second argument.
      ChartTypeConfigs.chartConfigs.Add(ChartType.LineXY, new ChartTypeConfig(typeof (LineLayer), false, 2, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.LineJoin), typeof (GrapeCity.ActiveReports.Drawing.LineJoin))
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // LineXY3D has the same seven properties and Backdrop handler as Area3D, but takes two
      // values per point.
      ChartTypeConfigs.chartConfigs.Add(ChartType.LineXY3D, new ChartTypeConfig(typeof (FilledLineLayer), false, 2, typeof (ExtendedLineStyle), new KeyValuePair[7]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.LineBackdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Thickness), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // PlotXY and Scatter pass a null style class and list only Marker and Tooltip. Their palette
      // color becomes a Marker whose Backdrop is that color.
      ChartTypeConfigs.chartConfigs.Add(ChartType.PlotXY, new ChartTypeConfig(typeof (EmptyLineLayer), false, 2, (Type) null, new KeyValuePair[2]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.MarkerPaletteHandler()));
      // Scatter differs from PlotXY in taking one value per point and in passing true as the
      // second argument.
      ChartTypeConfigs.chartConfigs.Add(ChartType.Scatter, new ChartTypeConfig(typeof (PlainRenderer), true, 1, (Type) null, new KeyValuePair[2]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.MarkerPaletteHandler()));
      // BezierXY has the same properties and handler as Bezier, but takes two values per point.
      ChartTypeConfigs.chartConfigs.Add(ChartType.BezierXY, new ChartTypeConfig(typeof (PolylineSeriesView), false, 2, typeof (SplineStyle), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tension), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Line), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.LinePaletteHandler()));
      // BezierXY3D takes two values per point.
      ChartTypeConfigs.chartConfigs.Add(ChartType.BezierXY3D, new ChartTypeConfig(typeof (SplineSeriesView), false, 2, typeof (ExtendedSplineStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tension), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 1.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // StackedArea and StackedArea100Pct register the same four properties and handler as Area.
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedArea, new ChartTypeConfig(typeof (AreaRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // StackedArea3D and StackedArea3D100Pct add Width to the Area set.
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedArea3D, new ChartTypeConfig(typeof (StackedAreaRenderer), true, 1, typeof (ExtendedLineStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedArea3D100Pct, new ChartTypeConfig(typeof (PercentStackedAreaRenderer), true, 1, typeof (ExtendedLineStyle), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Width), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, false), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // StackedBar and StackedBar100Pct register the same five properties as Bar2D.
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedBar, new ChartTypeConfig(typeof (BarRenderer2), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      // StackedBar3D has eight properties; see the note at Bar3D.
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedBar3D, new ChartTypeConfig(typeof (Bar3DRenderer), true, 1, typeof (ThreeDBarStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarType), typeof (BarType)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarTopPercent), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.VertexNumber), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedArea100Pct, new ChartTypeConfig(typeof (PercentAreaRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[4]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line), false),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo))
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedBar100Pct, new ChartTypeConfig(typeof (PercentBarRenderer), true, 1, typeof (LineStyle2), new KeyValuePair[5]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
      ChartTypeConfigs.chartConfigs.Add(ChartType.StackedBar3D100Pct, new ChartTypeConfig(typeof (PercentBar3DRenderer), true, 1, typeof (ThreeDBarStyle), new KeyValuePair[8]
      {
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Backdrop), typeof (Backdrop)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BorderLine), typeof (Line)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarType), typeof (BarType)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.BarTopPercent), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, 100.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.VertexNumber), typeof (int), (ICustomPropertyValueValidator) new NumericRangeValidator(3.0, true)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Marker), typeof (Marker)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Tooltip), typeof (LabelInfo)),
        new KeyValuePair(ChartTypeConfigs.pn(CustomPropertyType.Gap), typeof (float), (ICustomPropertyValueValidator) new NumericRangeValidator(0.0, true), false)
      }, (ColorPaletteHandler) new ChartTypeConfigs.BackdropPaletteHandler(ChartTypeConfigs.pn(CustomPropertyType.Backdrop))));
    }

    /// <summary>
    /// Turns a palette color into a default Backdrop under the property name given at construction.
    /// One class serves Backdrop, LineBackdrop and BodyDownswingBackdrop, depending on the
    /// registration.
    /// </summary>
    [System.Serializable]
    internal sealed class BackdropPaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// The key this handler fills in the custom properties. It is set only by the public
      /// constructor.
      /// </summary>
      private string propName;
      /// <summary>
      /// Private, so outside code cannot create a handler without a property name.
      /// </summary>
      private BackdropPaletteHandler() { }

      public BackdropPaletteHandler(string propertyName)
      {
        this.propName = propertyName;
      }

      /// <summary>
      /// Writes a Backdrop built from the color only while the property is still null. A value that
      /// is already set is never replaced, and calling this twice with different colors keeps the
      /// first one.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color)
      {
        if ( properties[this.propName] != null )
          return ;
        properties[this.propName] = CreateBackdrop(color);
      }
    }

    /// <summary>
    /// Writes a default Line from the palette color under the Line key, whichever chart type the
    /// handler is registered for.
    /// </summary>
    [System.Serializable]
    internal sealed class LinePaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// Fills Line only when it is null, so an existing Line keeps its color.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color)
      {
        if ( properties[ChartTypeConfigs.pn(CustomPropertyType.Line)] != null )
          return ;
        properties[ChartTypeConfigs.pn(CustomPropertyType.Line)] = new Line(color);
      }
    }

    /// <summary>
    /// Gives marker-only types a default Marker filled with the palette color.
    /// </summary>
    [System.Serializable]
    internal sealed class MarkerPaletteHandler : ColorPaletteHandler
    {
      public override void ApplyColor(CustomProperties properties, Color color)
      {
        // Returns early when a Marker is already set. Color equality in System.Drawing compares
        // the name and known-color state as well as the ARGB value. So only Color.Transparent
        // itself skips the marker. Color.FromArgb(0, 255, 255, 255), which has the same ARGB
        // value, does not match and still produces a marker.
        if ( properties[ChartTypeConfigs.pn(CustomPropertyType.Marker)] != null || color == Color.Transparent )
          return ;
        Marker marker = new Marker();
        // Only the marker's Backdrop is set here. All other marker settings keep Marker's
        // defaults.
        marker.Backdrop = new Backdrop(color);
        properties[ChartTypeConfigs.pn(CustomPropertyType.Marker)] = marker;
      }
    }

    /// <summary>
    /// Used by Candle, HiLo and HiLoOpenClose. These types get no defaults from the palette, while
    /// their config still holds a non-null handler.
    /// </summary>
    [System.Serializable]
    internal sealed class NullPaletteHandler : ColorPaletteHandler
    {
      /// <summary>
      /// Leaves the properties unchanged for every color.
      /// </summary>
      public override void ApplyColor(CustomProperties properties, Color color) { }
    }
  }
}
