/*
 * Reads and writes a Chart report item as RDL XML, in both directions. On read, ReadProperties2
 * clears ChartValueAxes and hands every child element to the static Read dispatcher, which passes
 * nested elements to the private Read* helpers that build axes, groupings, series, data points,
 * legend, titles and 3D settings. After the children are read, a series grouping with one
 * empty-labelled static member per series is added when no grouping has static series, and
 * FixPostDeserialization moves the single ValueAxis into ChartValueAxes as "Y1" when no ChartAreas
 * were read. On write, WriteProperties2 emits the Chart element in a fixed child order, and the
 * Is*Default checks drop any part that still holds its default values. ReadRdl2008Enum and the
 * Legend and ProjectionMode writers map between model enums and the nested RDL2008_* enums when
 * the base format is 2008.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl;
using System.Xml;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
  /// <summary>
  /// Serializer for the Chart element, built on the shared data region reader and writer. Reading
  /// and writing use separate private helpers that mirror each other's element names, so a change
  /// to an element name must be made on both sides.
  /// </summary>
  internal sealed class ChartSerializer : DataRegionSerializer<Chart>
  {
    /// <summary>
    /// Second enum passed to ReadRdl2008Enum for the chart Type element. When IsBaseRdl2008 holds,
    /// a name listed here that is not also a ChartType name is read as ChartType.Column instead of
    /// raising a data type error.
    /// </summary>
    enum RDL2008_ChartType
    {
      Column,
      Bar,
      Line,
      Shape,
      Scatter,
      Area,
      Range,
      Polar,
    }

    #region Constructor
    /// <summary>
    /// Passes a context made by Fork2005 and the element name "Chart" to the base serializer, which
    /// uses them for every element this class reads or writes.
    /// </summary>
    public ChartSerializer(RdlSerializationContext manager)
      : base(manager.Fork2005(), "Chart")
    {
    }
    #endregion

    #region Reading
    /// <summary>
    /// Reads one Chart element into parentObj and then adjusts it. The synthetic series grouping
    /// and FixPostDeserialization run only after all children are read, because both depend on the
    /// final ChartData, Type, Subtype, ValueAxis and ReferenceLine values.
    /// </summary>
    protected override void ReadProperties2(RdlXmlReader reader, Chart parentObj)
    {
      // Cleared before the empty-element check so axes left over from earlier use of the instance
      // cannot survive. The ChartAreas case appends with AddRange, and FixPostDeserialization
      // decides from this count whether ChartAreas were present.
      parentObj.ChartValueAxes.Clear();

      // Return if reader was positioned on a self closed element
      if (reader.IsEmptyElement)
        return;

      // Each child element goes to Read. ReadReportItemName handles the item's name.
      ReadItemProperties(reader, parentObj, Read, ReadReportItemName);

      // The chart needs a grouping with static series whenever it has series data. The loop stops
      // at the first grouping that has at least one StaticSeries member, and a grouping with only
      // DynamicSeries does not count.
      bool isStaticGroupingAdded = false;

      foreach (var grouping in parentObj.SeriesGroupings)
      {
        if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0)
        {
          isStaticGroupingAdded = true;
          break;
        }
      }

      // Adds a grouping with one empty-labelled StaticMember per ChartSeries. For example, three
      // ChartSeries and no static members give a new SeriesGrouping holding three StaticMembers.
      // The writer later emits these members with empty Label elements. When ChartData is empty,
      // nothing is added.
      if (!isStaticGroupingAdded && parentObj.ChartData.Count > 0)
      {
        var grouping = new SeriesGrouping();

        for (var i = 0; i < parentObj.ChartData.Count; i++)
        {
          var staticSeries1 = new StaticMember();
          staticSeries1.Label = ExpressionInfo.EmptyString;
          grouping.StaticSeries.Add(staticSeries1);
        }

        parentObj.SeriesGroupings.Add(grouping);
      }

      // Runs last so that it sees the chart-level Type, Subtype, ReferenceLine and ValueAxis as
      // they were finally read, whatever order the elements came in.
      FixPostDeserialization(parentObj);
    }

    /// <summary>
    /// Dispatcher for the chart's direct children. It returns true when it consumed the element and
    /// false for elements it leaves to the caller. Shared data region elements are tried first, so
    /// their handling takes precedence over the cases below. The casts of baseRead to
    /// ChartSerializer depend on the callback being invoked with this serializer.
    /// </summary>
    static bool Read(Chart parentObj, RdlXmlReader reader, ReportElementSerializer<Chart> baseRead)
    {
      if (TryReadDataRegionElement(parentObj, reader, baseRead))
        return true;

      switch (reader.LocalName)
      {
        case "Properties":
          // Custom name/value properties, read by the hand-written ReadProperties loop.
          parentObj.Properties.AddRange(((ChartSerializer)baseRead).ReadProperties(reader));
          break;

        case "ChartAreas":
          // Multi-axis definitions. A non-empty result here makes FixPostDeserialization return at
          // once, so the legacy ValueAxis and the chart ReferenceLine are then left as read.
          parentObj.ChartValueAxes.AddRange(((ChartSerializer)baseRead).ReadChartAreas(reader));
          break;

        case "PointWidth":
          // Accepts values from 0 up to int.MaxValue, and the result is nullable. The writer emits
          // PointWidth only when it has a value.
          parentObj.PointWidth = reader.ReadNullableInt(0, int.MaxValue);
          break;

        case "LayerName":
          parentObj.LayerName = reader.ReadString();
          break;

        case "ChartData":
          parentObj.ChartData.AddRange(((ChartSerializer)baseRead).ReadChartData(reader));
          break;

        case "ValueAxis":
          // ValueAxis and CategoryAxis share ReadValueCategoryAxis, and so does each ChartAxis
          // inside ChartAreas.
          parentObj.ValueAxis = ((ChartSerializer)baseRead).ReadValueCategoryAxis(reader);
          break;

        case "ChartPalette":
          // Free-form palette name kept as a string, separate from the Palette enum. The writer
          // compares the two to choose which element to emit.
          parentObj.ChartPalette = reader.ReadString();
          break;

        case "CategoryAxis":
          parentObj.CategoryAxis = ((ChartSerializer)baseRead).ReadValueCategoryAxis(reader);
          break;

        case "KeepTogether":
          parentObj.KeepTogether = reader.Read(parentObj.KeepTogether);
          break;

        case "NewPage":
          parentObj.NewPage = reader.ReadEnum(
            parentObj.NewPage, false);
          break;

        case "Filters":
          parentObj.Filters.AddRange(baseRead.ReadSurrogateNamed<IList<Filter>>("Filters", reader));
          break;

        case "Palette":
          // The arguments are in the opposite order from the other ReadRdl2008Enum calls. When the
          // base is 2008, a name that exists only in RDL2008_ChartPalette keeps the current
          // Palette, and a value that fails to parse sets ChartPalette.Default.
          parentObj.Palette = ReadRdl2008Enum<RDL2008_ChartPalette, ChartPalette>(
            baseRead,
            reader,
            parentObj.Palette,
            ChartPalette.Default);
          break;

        case "Subtype":
          // When the base is 2008, a name that exists only in RDL2008_ChartSubtype becomes
          // ChartSubtype.Plain. An unparsable value keeps the current Subtype and reports a data
          // type error.
          parentObj.Subtype = ReadRdl2008Enum<RDL2008_ChartSubtype, ChartSubtype>(
            baseRead,
            reader,
            ChartSubtype.Plain,
            parentObj.Subtype);
          break;

        case "Action": // Chart does not support element Action. At least not build-in into Chart.
          // Reports the element as not consumed, the same result as the default case.
          return false;

        case "Legend":
          parentObj.Legend = ((ChartSerializer)baseRead).ReadLegend(reader);
          break;

        case "NoRows":
          // NoRows text is parsed as an expression. The writer omits it when it equals
          // ExpressionInfo.EmptyString.
          parentObj.NoRows = ExpressionInfo.Parse(reader.ReadString());
          break;

        case "DataSetName":
          parentObj.DataSetName = reader.ReadString();
          break;

        case "LinkToChild":
          parentObj.LinkToChild = reader.ReadString();
          break;

        case "PageBreakAtStart":
          parentObj.PageBreakAtStart = reader.Read(parentObj.PageBreakAtStart);
          break;

        case "ThreeDProperties":
          // 3D settings replace the whole ThreeDProperties object with a newly read instance.
          parentObj.ThreeDProperties = ((ChartSerializer)baseRead).ReadThreeDProperties(reader);
          break;

        case "ChartCustomPaletteColors":
          // Colors are appended in document order. An empty container adds nothing.
          parentObj.ChartCustomPaletteColors.AddRange(((ChartSerializer)baseRead).ReadChartCustomPaletteColor(reader));
          break;

        case "ReferenceLine":
          // Chart-level reference line. FixPostDeserialization may move it onto the Y1 axis and
          // replace it with a new ReferenceLine.
          parentObj.ReferenceLine = ((ChartSerializer)baseRead).ReadReferenceLine(reader);
          break;

        case "CategoryGroupings":
          parentObj.CategoryGroupings.AddRange(((ChartSerializer)baseRead).ReadCategoryGroupings(reader));
          break;

        case "ChartElementOutput":
          parentObj.ChartElementOutput = reader.ReadEnum(parentObj.ChartElementOutput, false);
          break;

        case "PageBreakAtEnd":
          parentObj.PageBreakAtEnd = reader.Read(parentObj.PageBreakAtEnd);
          break;
        
        case "PlotArea":
          parentObj.PlotArea = ((ChartSerializer)baseRead).ReadPlotArea(reader);
          break;
        
        case "SeriesGroupings":
          parentObj.SeriesGroupings.AddRange(((ChartSerializer)baseRead).ReadSeriesGroupings(reader));
          break;
        
        case "Title":
          parentObj.Title = ((ChartSerializer)baseRead).ReadTitle(reader);
          break;

        case "Type":
          // When the base is 2008, a name that exists only in RDL2008_ChartType becomes
          // ChartType.Column. The final Type is copied into every series when
          // FixPostDeserialization runs its legacy path.
          parentObj.Type = ReadRdl2008Enum<RDL2008_ChartType, ChartType>(
            baseRead,
            reader,
            ChartType.Column,
            parentObj.Type);
          break;

        #region ERdl accessibility
        case "AccessibleDescription":
          // Accessibility extension element read as an expression.
          parentObj.AccessibleDescription = ReadExpression(reader);
          break;
        #endregion

        // Unknown elements are not consumed here, so the caller decides what to do with them.
        default: return false;
      }
      return true;
    }

    /// <summary>
    /// Reads the element text and turns it into TResult. When the base is 2008 and the text is not
    /// a TResult name but is a T1 name, def is returned without parsing. Otherwise Enum.Parse is
    /// used, which is case-sensitive for names and also accepts numeric strings. An empty or
    /// unknown name throws ArgumentException, which is reported through ValueValidator, and then
    /// current is returned. For example, a Marker Type "Star10" under a 2008 base gives
    /// MarkerType.None if MarkerType has no Star10 member.
    /// </summary>
    static TResult ReadRdl2008Enum<T1, TResult>(ReportElementSerializer<Chart> baseRead, RdlXmlReader reader, TResult def, TResult current)
    {
      var value = reader.ReadString();

      // Enum.IsDefined with a string compares names case-sensitively, so "column" matches neither
      // enum and goes on to Enum.Parse.
      if (baseRead.IsBaseRdl2008)
      {
        // check that value for TResult does not exist
        if (!Enum.IsDefined(typeof(TResult), value))
        {
          // check that value for T1 does exist
          if (Enum.IsDefined(typeof(T1), value))
          {
            return def;
          }
        }
      }

      // Position and element name are taken once the text has been read and are passed to the
      // error report if parsing fails.
      var (lineNumber, linePosition, localName) = (reader.LineNumber, reader.LinePosition, reader.LocalName);

      try
      {
        return (TResult)Enum.Parse(typeof(TResult), value);
      }
      catch (ArgumentException)
      {
        // If this call returns instead of throwing, the current value is kept unchanged.
        ValueValidator.ProcessInvalidDataTypeError(localName, lineNumber, linePosition);
      }

      return current;
    }

    /// <summary>
    /// Fixes Chart object after deserialization
    /// </summary>
    /// <param name="parentObj">Chart instance</param>
    private static void FixPostDeserialization(Chart parentObj)
    {
      // Converts the single-axis layout into the multi-axis form, but only when ChartAreas
      // supplied no axes. The ValueAxis definition becomes axis "Y1" and takes the chart's
      // ReferenceLine. Every series is bound to Y1 and given the chart Type and Subtype,
      // overwriting any series-level Type or Subtype that was read. For example, a Line/Smooth
      // chart with two series ends with both series set to Line, Smooth and "Y1", and with one
      // entry in ChartValueAxes.
      if (parentObj.ChartValueAxes.Count > 0)
        return;

      // Uses whatever ValueAxis the chart holds, even when no ValueAxis element was read.
      Axis valueAxisDefinition = parentObj.ValueAxis.Axis;
      valueAxisDefinition.ReferenceLine = parentObj.ReferenceLine;
      // Because the axis now has a Name, IsAxisDefault never treats it as default, and the writer
      // emits it together with its ReferenceLine under ChartAreas.
      valueAxisDefinition.Name = "Y1";

      foreach (var series in parentObj.ChartData)
      {
        series.ValueAxisName = "Y1";
        series.Type = parentObj.Type;
        series.Subtype = parentObj.Subtype;
      }

      // Fresh instances replace the moved objects, so the definition lives only in ChartValueAxes
      // and the shared ReferenceLine is not also held at chart level.
      parentObj.ValueAxis = new ValueCategoryAxis();

      parentObj.ReferenceLine = new ReferenceLine();
      parentObj.ChartValueAxes.Add(new ValueCategoryAxis { Axis = valueAxisDefinition });
    }

    /// <summary>
    /// Scans forward to the first ChartArea child and returns its axes. If the closing ChartAreas
    /// tag or the end of input comes first, an empty array is returned. End tags of nested elements
    /// with other names are passed over.
    /// </summary>
    private IEnumerable<ValueCategoryAxis> ReadChartAreas(RdlXmlReader reader)
    {
      var entryName = reader.LocalName;
      while (reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.EndElement:
            if (reader.LocalName == entryName)
              return new ValueCategoryAxis[0];
            continue;

          case XmlNodeType.Element:
            switch (reader.LocalName)
            {
              case "ChartArea":
                return ReadChartArea(reader);
            }
            continue;
        }
      }

      return new ValueCategoryAxis[0];
    }

    /// <summary>
    /// Works like ReadChartAreas one level deeper: it returns the axes of the first ChartValueAxes
    /// child, or an empty array.
    /// </summary>
    private IEnumerable<ValueCategoryAxis> ReadChartArea(RdlXmlReader reader)
    {
      var entryName = reader.LocalName;
      while (reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.EndElement:
            if (reader.LocalName == entryName)
              return new ValueCategoryAxis[0];
            continue;

          case XmlNodeType.Element:
            switch (reader.LocalName)
            {
              case "ChartValueAxes":
                return ReadChartValueAxes(reader);
            }
            continue;
        }
      }

      return new ValueCategoryAxis[0];
    }

    /// <summary>
    /// Reads all axis inside ChartValueAxes
    /// </summary>
    /// <param name="reader">Reader instance</param>
    /// <returns>Collection of read axis</returns>
    private IEnumerable<ValueCategoryAxis> ReadChartValueAxes(RdlXmlReader reader)
    {
      // Each ChartAxis item is read by ReadValueCategoryAxis. This mirrors WriteValueAxes, which
      // writes ChartAreas, then one ChartArea, then ChartValueAxes, then each axis as ChartAxis.
      return ReadCollectionItems<ValueCategoryAxis>(reader, new List<ValueCategoryAxis>(), "ChartAxis", (r, b) => ((ChartSerializer)b).ReadValueCategoryAxis(r), false);
    }

    /// <summary>
    /// Handles only the Axis child. Any other child is reported as not consumed, so the result
    /// keeps its default Axis unless an Axis element is present.
    /// </summary>
    private ValueCategoryAxis ReadValueCategoryAxis(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new ValueCategoryAxis(), (p, r, b) =>
      {
        if (r.LocalName != "Axis")
        {
          return false;
        }

        p.Axis = ((ChartSerializer)b).ReadAxis(r);
        return true;
      }, null);
    }

    /// <summary>
    /// Builds an Axis from its children. Intervals, Min, Max and CrossAt are parsed as Variant
    /// expressions and EndCap as a String expression. Name and Interlaced are extension properties
    /// that the writer emits only when they differ from their defaults.
    /// </summary>
    private Axis ReadAxis(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new Axis(), (p, r, b) =>
        {
          switch (r.LocalName)
          {
            case "EndCap":
              p.EndCap = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.String);
              break;

            case "Offset":
              // The current Offset is passed in, presumably as the fallback value for ReadLength.
              p.Offset = r.ReadLength(p.Offset);
              break;

            case "Margin":
              p.Margin = r.Read(p.Margin);
              break;

            case "Scalar":
              p.Scalar = r.Read(p.Scalar);
              break;

            case "Location":
              // Maps the text "Default" or "Opposite" to Left or Right through ReadLocationEnum.
              p.Location = ((ChartSerializer)b).ReadLocationEnum(r, p.Location);
              break;

            case "LogScale":
              p.LogScale = r.Read(p.LogScale);
              break;

            case "ReferenceLine":
              // The axis-level reference line. The writer emits it only when the axis has a Name.
              p.ReferenceLine = ((ChartSerializer)b).ReadReferenceLine(r);
              break;

            case "MajorInterval":
              p.MajorInterval = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
              break;

            case "MinorInterval":
              p.MinorInterval = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
              break;

            case "CrossAt":
              p.CrossAt = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
              break;

            case "Reverse":
              p.Reverse = r.Read(p.Reverse);
              break;

            case "Visible":
              p.Visible = r.Read(p.Visible);
              break;

            case "MajorGridLines":
              p.MajorGridLines = ((ChartSerializer)b).ReadGridLines(r);
              break;

            case "MajorTickMarks":
              p.MajorTickMarks = r.ReadEnum(p.MajorTickMarks, false);
              break;

            case "MinorGridLines":
              p.MinorGridLines = ((ChartSerializer)b).ReadGridLines(r);
              break;

            case "MinorTickMarks":
              p.MinorTickMarks = r.ReadEnum(p.MinorTickMarks, false);
              break;

            case "Max":
              p.Max = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
              break;

            case "Min":
              p.Min = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
              break;

            case "Style":
              p.Style = b.ReadSurrogate<Style>(r);
              break;

            case "Title":
              p.Title = ((ChartSerializer)b).ReadAxisTitle(r);
              break;

            case "AngledLabels":
              // Older boolean form of LabelsTextOrientation: true gives Angled and false gives
              // Horizontal. If both AngledLabels and LabelsTextOrientation appear, whichever comes
              // later wins.
              p.LabelsTextOrientation = r.ReadBool()
                ? AxisLabelOrientation.Angled
                : AxisLabelOrientation.Horizontal;
              break;

            case "LabelsTextOrientation":
              p.LabelsTextOrientation = r.ReadEnum(p.LabelsTextOrientation, false);
              break;

            //extended properties
            case "Name":
              // A null Name marks an unnamed axis. Any Name, even an empty one, makes
              // IsAxisDefault return false.
              p.Name = r.ReadString();
              break;

            case "Interlaced":
              p.Interlaced = r.Read(p.Interlaced);
              break;

            default: return false;
          }
          return true;
        }, null);
    }

    /// <summary>
    /// Reads a MajorGridLines or MinorGridLines element. Both tags share this method and the
    /// GridLines defaults in IsStyleDefault.
    /// </summary>
    private GridLines ReadGridLines(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new GridLines(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "ShowGridLines":
            p.ShowGridLines = r.Read(p.ShowGridLines);
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    /// <summary>
    /// Each CategoryGrouping can hold a dynamic grouping and a list of static members. The same
    /// helpers read the series groupings.
    /// </summary>
    private ICollection<CategoryGrouping> ReadCategoryGroupings(RdlXmlReader reader)
    {
      return ReadNewItemCollection<CategoryGrouping>(reader, new CategoryGroupingCollection(), "CategoryGrouping", (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "DynamicCategories":
            p.DynamicCategories = ((ChartSerializer)b).ReadDynamicCategoriesSeries(r);
            break;

          case "StaticCategories":
            p.StaticCategories.AddRange(((ChartSerializer)b).ReadStaticCategories(r));
            break;

          default: return false;
        }
        return true;
      }, null, false);
    }

    /// <summary>
    /// Shared by DynamicCategories and DynamicSeries. Both Grouping and Group fill the same
    /// Grouping property, so if both appear, the later one wins.
    /// </summary>
    private DynamicCategoriesSeries ReadDynamicCategoriesSeries(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new DynamicCategoriesSeries(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Grouping":
          case "Group": // 2008 post data parsing: Grouping element was mistakenly spelled as Group
            p.Grouping = b.ReadSurrogate<Grouping>(r);
            break;

          case "Label":
            p.Label = ReadExpression(r);
            break;

          case "Sorting":
            // Sort expressions are appended to the existing Sorting collection rather than
            // replacing it.
            p.Sorting.AddRange(b.ReadSurrogateNamed<SortByCollection>("Sorting", r));
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    /// <summary>
    /// Shared by StaticCategories and StaticSeries. Each StaticMember reads only its Label, so
    /// empty Label elements still produce one member each.
    /// </summary>
    private ICollection<StaticMember> ReadStaticCategories(RdlXmlReader reader)
    {
      return ReadNewItemCollection<StaticMember>(reader, new StaticMemberCollection(), "StaticMember", (p, r, b) =>
      {
        if (r.LocalName != "Label")
        {
          return false;
        }

        p.Label = ReadExpression(r);
        return true;
      }, null, false);
    }

    /// <summary>
    /// Reads each ChartSeries. The Type, Subtype and ValueAxisName read here are overwritten by
    /// FixPostDeserialization when the chart has no ChartAreas.
    /// </summary>
    private ICollection<ChartSeries> ReadChartData(RdlXmlReader reader)
    {
      return ReadNewItemCollection<ChartSeries>(reader, new ChartSeriesCollection(), "ChartSeries", (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "DataPoints":
            p.DataPoints.AddRange(((ChartSerializer)b).ReadDataPoints(r));
            break;

          case "PlotType":
            p.PlotType = r.ReadEnum(p.PlotType, false);
            break;

          case "Type":
            p.Type = r.ReadEnum(p.Type, false);
            break;

          case "Subtype":
            p.Subtype = r.ReadEnum(p.Subtype, false);
            break;

          case "ValueAxisName":
            p.ValueAxisName = r.ReadString();
            break;

          default: return false;
        }
        return true;
      }, null, true);
    }

    /// <summary>
    /// Reads each DataPoint, giving each one its own styleElementExists flag. When a point has no
    /// Style element, or its Style came through a StyleSerializer that reports
    /// DefaultBorderColorMissing, the point's default border color is set to an empty expression.
    /// </summary>
    private ICollection<DataPoint> ReadDataPoints(RdlXmlReader reader)
    {
      return ReadCollectionItems<DataPoint>(reader, new DataPointCollection(), "DataPoint", (reader1, serializer) =>
      {
        var styleElementExists = false;
        var dataPoint = serializer.ReadItemProperties(reader1, new DataPoint(), (p, r, b) =>
        {
          switch (r.LocalName)
          {
            case "Action":
              p.Action = b.ReadSurrogate<GrapeCity.ActiveReports.PageReportModel.Action>(r);
              break;

            case "DataElementName":
              p.DataElementName = r.ReadString();
              break;

            case "DataElementOutput":
              p.DataElementOutput = r.ReadEnum(p.DataElementOutput, false);
              break;

            case "DataLabel":
              p.DataLabel = ((ChartSerializer)b).ReadDataLabel(r);
              break;

            case "DataValues":
              p.DataValues.AddRange(b.ReadSurrogateNamed<DataValueCollection>("DataValues", reader));
              break;

            case "Marker":
              p.Marker = ((ChartSerializer)b).ReadMarker(r);
              break;

            // Accepted only in the extension namespace. In any other namespace the element falls
            // to the default case, and the flag keeps its default.
            case "ShowBeginEndMarkersOnly" when r.IsDDRdlExtensionNamespace():
              p.ShowBeginEndMarkersOnly = r.ReadBool();
              break;

            case "Style":
              styleElementExists = true;
              // The flag is set before the surrogate lookup. If no Style surrogate is found, the
              // element still counts as present, and neither Style nor its border color is
              // changed.
              var surrogateStyle = Manager2.Surrogates.GetSurrogate("Style", Manager2.NamespaceUri, true);
              if(surrogateStyle != null)
              {
                var styleValue = surrogateStyle.Read(r) as Style;
                var surrogate = surrogateStyle as StyleSerializer;
                if(surrogate != null && surrogate.DefaultBorderColorMissing)
                {
                  // Done only when the surrogate reports DefaultBorderColorMissing, so a border
                  // color written in the document is kept.
                  styleValue.BorderColor.Default = ExpressionInfo.FromString(string.Empty);
                }
                p.Style = styleValue;
              }
              break;

            case "ToolTip":
              p.ToolTip = ReadExpression(r);
              break;

            default: return false;
          }
          return true;
        }, null);
        // This point had no Style element, so the border-color default is cleared on its
        // pre-existing Style.
        if (!styleElementExists)
          dataPoint.Style.BorderColor.Default = ExpressionInfo.FromString(string.Empty);
        return dataPoint;
      }, false);
    }

    /// <summary>
    /// Reads a data label. When the base is 2008, a Position name that exists only in
    /// RDL2008_DataLabelPosition becomes Position.Auto. Rotation accepts any int.
    /// </summary>
    private DataLabel ReadDataLabel(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new DataLabel(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Position":
            p.Position = ReadRdl2008Enum<RDL2008_DataLabelPosition, Position>(
              b,
              r,
              Position.Auto,
              p.Position);
            break;

          case "Rotation":
            p.Rotation = r.ReadNullableInt(int.MinValue, int.MaxValue);
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          case "Value":
            p.Value = ReadExpression(r);
            break;

          case "Visible":
            p.Visible = r.Read(p.Visible);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    private Marker ReadMarker(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new Marker(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Size":
            // Marker size is read as a length bounded by 0 and 160, the limits passed to
            // ReadLength.
            p.Size = ReadLength(r, 0, 160);
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          case "Type":
            // When the base is 2008, a Type name that exists only in RDL2008_MarkerType becomes
            // MarkerType.None.
            p.Type = ReadRdl2008Enum<RDL2008_MarkerType, MarkerType>(
              b,
              r,
              MarkerType.None,
              p.Type);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    private Legend ReadLegend(RdlXmlReader reader)
    {
      // Starts from UseSmartSettings = false, so a legend read from a document has smart settings
      // off unless the extension UseSmartSettings element turns them on.
      return ReadItemProperties(reader, new Legend { UseSmartSettings = false }, (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "InsidePlotArea":
            p.InsidePlotArea = r.Read(p.InsidePlotArea);
            break;

          case "Layout":
            // When the base is 2008, a Layout name that exists only in RDL2008_LegendLayout
            // becomes LegendLayout.Column. WriteLegend maps the other way, turning unknown names
            // into AutoTable.
            p.Layout = ReadRdl2008Enum<RDL2008_LegendLayout, LegendLayout>(
              b,
              r,
              LegendLayout.Column,
              p.Layout);
            break;

          case "Position":
            p.Position = r.ReadEnum(p.Position, false);
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          case "UseSmartSettings" when r.IsDDRdlExtensionNamespace():
            p.UseSmartSettings = r.ReadBool();
            break;

          case "Visible":
            p.Visible = r.Read(p.Visible);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    private PlotArea ReadPlotArea(RdlXmlReader reader)
    {
      // Both styles are read through the named Style surrogate, under their own element names.
      return ReadItemProperties(reader, new PlotArea(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Style":
            p.Style = b.ReadSurrogateNamed<Style>("Style", r);
            break;

          case "SeriesLineStyle":
            p.SeriesLineStyle = b.ReadSurrogateNamed<Style>("SeriesLineStyle", r);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    private ICollection<SeriesGrouping> ReadSeriesGroupings(RdlXmlReader reader)
    {
      // Same structure as the category groupings, plus a grouping-level Style. These groupings are
      // what ReadProperties2 checks for static series.
      return ReadNewItemCollection<SeriesGrouping>(reader, new SeriesGroupingCollection(), "SeriesGrouping", (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "DynamicSeries":
            p.DynamicSeries = ((ChartSerializer)b).ReadDynamicCategoriesSeries(r);
            break;

          case "StaticSeries":
            p.StaticSeries.AddRange(((ChartSerializer)b).ReadStaticCategories(r));
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          default: return false;
        }
        return true;
      }, null, false);
    }

    private ThreeDProperties ReadThreeDProperties(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new ThreeDProperties(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Clustered":
            p.Clustered = r.Read(p.Clustered);
            break;

          case "DrawingStyle":
            p.DrawingStyle = r.ReadEnum(p.DrawingStyle, false);
            break;

          case "Enabled":
            p.Enabled = r.Read(p.Enabled);
            break;

          case "Inclination":
            // Inclination and Perspective go through ReadZIndex with the full int range. A missing
            // element leaves them null, which the writer treats as default.
            p.Inclination = ReadZIndex(r, int.MinValue, int.MaxValue);
            break;

          case "Perspective":
            p.Perspective = ReadZIndex(r, int.MinValue, int.MaxValue);
            break;

          case "ProjectionMode":
            // When the base is 2008, a ProjectionMode name that exists only in
            // RDL2008_ThreeDPropertiesProjectionMode becomes Orthographic. WriteThreeDProperties
            // turns unknown names into Oblique.
            p.ProjectionMode = ReadRdl2008Enum<RDL2008_ThreeDPropertiesProjectionMode, ThreeDPropertiesProjectionMode>(
              b,
              r,
              ThreeDPropertiesProjectionMode.Orthographic,
              p.ProjectionMode);
            break;

          case "Rotation":
            p.Rotation = r.ReadNullableInt(int.MinValue, int.MaxValue);
            break;

          case "Shading":
            p.Shading = r.ReadEnum(p.Shading, false);
            break;

          case "WallThickness":
            p.WallThickness = r.ReadNullableInt(int.MinValue, int.MaxValue);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    private ChartAxisTitle ReadAxisTitle(RdlXmlReader reader)
    {
      // Axis titles also carry TextOrientation. Vertical is honoured only from the extension
      // namespace.
      return ReadItemProperties(reader, new ChartAxisTitle(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Caption":
            p.Caption = ReadExpression(r);
            break;

          case "Position":
            p.Position = r.ReadEnum(p.Position, false);
            break;

          case "TextOrientation":
            p.TextOrientation = r.ReadEnum(p.TextOrientation, false);
            break;

          case "Vertical" when r.IsDDRdlExtensionNamespace():
            p.Vertical = r.ReadBool();
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          default: return false;
        }
        return true;
      }, null);
    }

    private Title ReadTitle(RdlXmlReader reader)
    {
      // Chart title. As with axis titles, Vertical is read only from the extension namespace.
      return ReadItemProperties(reader, new Title(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Caption":
            p.Caption = ReadExpression(r);
            break;

          case "Position":
            p.Position = r.ReadEnum(p.Position, false);
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          case "Vertical" when r.IsDDRdlExtensionNamespace():
            p.Vertical = r.ReadBool();
            break;

          default: return false;
        }

        return true;
      }, null);
    }

    /// <summary>
    /// Reads custom properties by hand instead of through a surrogate. Child elements count only
    /// when they are in the extension or AR RDL namespace. The Name attribute is looked up in the
    /// RdlExtension namespace, and the value comes from text up to the next Property end tag. For
    /// example, Property Name="Key" with the text "Blue" adds ("Key", Blue), while a self-closing
    /// element adds an entry with an empty name and ExpressionInfo.EmptyString.
    /// </summary>
    private PropertyCollection ReadProperties(RdlXmlReader reader)
    {
      PropertyCollection list = new PropertyCollection();
      var entryName = reader.LocalName;

      while (reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.EndElement:
            if (reader.LocalName == entryName)
            {
              return list;
            }
            break;
          case XmlNodeType.Element:
            if (Manager2.IsDDRdlExtensionNamespace(reader.NamespaceURI) || Manager2.IsArRdlNamespace(reader.NamespaceURI))
            {
              var name = string.Empty;
              // These defaults are what the entry keeps when the element has no attributes or no
              // text.
              ExpressionInfo value = ExpressionInfo.EmptyString;

              if (reader.AttributeCount > 0)
              {
                name = reader.GetAttribute("Name", Manager2.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension));
                reader.MoveToElement();
              }

              // A self-closing Property has no end tag to wait for, so its inner loop is skipped.
              if (!reader.IsEmptyElement)
              while (reader.Read())
              {
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "Property")
                  break;

                // When more than one text node appears before the end tag, the last one is the one
                // kept.
                if (reader.NodeType == XmlNodeType.Text)
                  value = ExpressionInfo.Parse(reader.Value);
              }

              // An entry is added for every matching element, even one without text, unlike
              // ReadChartCustomPaletteColor.
              list.Add(new Property(name, value));
            }
            break;
        }
      }
      return list;
    }

    /// <summary>
    /// Reads the extension list of custom palette colors. Each text node inside a
    /// ChartCustomPaletteColor element becomes a Variant expression, kept in document order. Empty
    /// child elements are skipped and add nothing, so two colors written as text read back as
    /// exactly two entries.
    /// </summary>
    private CustomPaletteColorsCollection ReadChartCustomPaletteColor(RdlXmlReader reader)
    {
      var list = new CustomPaletteColorsCollection();
      var entryName = reader.LocalName;
      // A self-closing container has no end tag, so it returns before the loop.
      if (reader.IsEmptyElement)
        return list;

      while (reader.Read())
      {
        if (reader.IsEmptyElement)
          continue;

        switch (reader.NodeType)
        {
          case XmlNodeType.EndElement:
            if (reader.LocalName == entryName)
            {
              return list;
            }
            break;

          case XmlNodeType.Element:
            // Children in other namespaces are passed over, but the outer loop keeps reading
            // inside them.
            if (!Manager2.IsDDRdlExtensionNamespace(reader.NamespaceURI) && !Manager2.IsArRdlNamespace(reader.NamespaceURI))
              break;

            while (reader.Read())
            {
              if (reader.NodeType == XmlNodeType.EndElement
                  && reader.LocalName == "ChartCustomPaletteColor")
              {
                break;
              }

              if (reader.NodeType == XmlNodeType.Text)
              {
                var expr = ExpressionInfo.Parse(reader.Value, ExpressionResultType.Variant);
                list.Add(expr);
              }
            }
            break;
        }
      }
      return list;
    }

    /// <summary>
    /// Shared by the chart-level and axis-level reference lines. Value is parsed as a Variant
    /// expression, and LegendLabel is kept as plain text.
    /// </summary>
    private ReferenceLine ReadReferenceLine(RdlXmlReader reader)
    {
      return ReadItemProperties(reader, new ReferenceLine(), (p, r, b) =>
      {
        switch (r.LocalName)
        {
          case "Value":
            p.Value = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
            break;

          case "Style":
            p.Style = b.ReadSurrogate<Style>(r);
            break;

          case "LegendLabel":
            p.LegendLabel = r.ReadString();
            break;

          default: return false;
        }

        return true;
      }, null);
    }
    #endregion

    #region Writing
    /// <summary>
    /// Writes the Chart element. Each optional child is emitted only when it differs from its
    /// default, so a model read and written again with no changes yields only the elements that
    /// carry information. Standard elements are written first, mostly in alphabetical order, and
    /// the extension collections, ValueAxis, ChartAreas and AccessibleDescription follow Type.
    /// </summary>
    protected override void WriteProperties2(XmlWriter writer, Chart instance)
    {
      // A null chart, or a chart whose Name is empty, writes nothing at all, not even an empty
      // Chart element.
      if (instance == null || instance.Name.Length == 0)
        return;

      // this is RDL root element
      writer.WriteStartElement("Chart");
      writer.WriteAttributeString("Name", instance.Name);

      // See if Action exists
      WriteNonEmpty(writer, instance.Action);

      // writer CategoryAxis
      WriteValueAxis(instance.CategoryAxis, writer, "CategoryAxis");

      WriteCategoryGroupings(instance.CategoryGroupings, writer);

      WriteChartData(instance.ChartData, writer);

      if (instance.ChartElementOutput != DataElementOutput.Output)
      {
        // Written by enum name, which ReadEnum reads back on the read side.
        writer.WriteElementString("ChartElementOutput", instance.ChartElementOutput.ToString());
      }

      // Custom appears early in the report item definitions
      if (instance.Custom.InnerXML.Length > 0)
      {
        // Custom is emitted only when it has inner XML.
        WriteNonEmpty(writer, instance.Custom);
      }

      // write DataElementName
      if (instance.DataElementName.Length > 0 && instance.DataElementName != instance.Name)
        writer.WriteElementString("DataElementName", instance.DataElementName);

      // write DataElementOutput
      if (instance.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
        writer.WriteElementString("DataElementOutput", instance.DataElementOutput.ToString());

      WriteReportItemAttributes(writer, instance);
      
      WriteDataRegion(writer, instance);

      // write filters
      if (instance.Filters != null && instance.Filters.Count > 0)
        WriteSurrogateNamed(instance.Filters, "Filters", writer);

      // write KeepTogether
      if (instance.KeepTogether != Manager2.Defaults.KeepTogetherDefault)
        writer.WriteElementString("KeepTogether", XmlConvert.ToString(instance.KeepTogether));


      // write Label
      if (instance.Label != null && instance.Label != ExpressionInfo.EmptyString)
        writer.WriteElementString("Label", instance.Label);

      WriteLegend(instance.Legend, writer);

      // write LinkToChild 
      if (instance.LinkToChild.Length > 0)
        writer.WriteElementString("LinkToChild", instance.LinkToChild);

      // write NoRows
      if (instance.NoRows != ExpressionInfo.EmptyString)
        writer.WriteElementString("NoRows", instance.NoRows);

      // write PageBreakAtEnd 
      if (instance.PageBreakAtEnd != Manager2.Defaults.PageBreakAtEndDefault)
        writer.WriteElementString("PageBreakAtEnd", XmlConvert.ToString(instance.PageBreakAtEnd));

      // write PageBreakAtStart 
      if (instance.PageBreakAtStart != Manager2.Defaults.PageBreakAtStartDefault)
        writer.WriteElementString("PageBreakAtStart", XmlConvert.ToString(instance.PageBreakAtStart));

      //NewPage
      if (instance.NewPage != StartNewPage.None)
        writer.WriteDDElementString("NewPage", instance.NewPage.ToString(), Manager2);

      // Chooses between the standard and the extension element. When the Palette enum name equals
      // the ChartPalette string, only Palette is written, for example both "Default". Otherwise
      // only the extension ChartPalette is written, for example a custom name, and Palette is left
      // out.
      if (instance.Palette.ToString() == instance.ChartPalette)
        writer.WriteElementString("Palette", instance.Palette.ToString());
      else
        writer.WriteDDElementString("ChartPalette", instance.ChartPalette, Manager2);

      WritePlotArea(instance.PlotArea, writer);

      if (instance.PointWidth.HasValue)
      {
        // XmlConvert writes the integer without culture formatting.
        writer.WriteElementString("PointWidth", XmlConvert.ToString(instance.PointWidth.Value));
      }

      // After a read through FixPostDeserialization this is a fresh ReferenceLine and is normally
      // skipped as default, because the real one moved onto axis Y1.
      WriteReferenceLine(instance.ReferenceLine, writer);

      // Includes any grouping that ReadProperties2 added, so a chart read without static series is
      // written back with an explicit SeriesGroupings element.
      WriteSeriesGrouping(instance.SeriesGroupings, writer);

      var rdl2008ChartSubtype = instance.Subtype;

      // Subtype is written for every named chart, even when it holds the Plain value.
      writer.WriteElementString("Subtype", rdl2008ChartSubtype.ToString());

      WriteThreeDProperties(instance.ThreeDProperties, writer);

      WriteTitle(instance.Title, writer);

      // ToolTip
      if (instance.ToolTip != ExpressionInfo.EmptyString)
        writer.WriteElementString("ToolTip", instance.ToolTip);

      ChartType rdl2008ChartType = instance.Type;

      // Type is written for every named chart, by enum name, with no default check.
      writer.WriteElementString("Type", rdl2008ChartType.ToString());


      // The extension Properties and ChartCustomPaletteColors containers are skipped when their
      // collections are empty.
      if (instance.Properties.Count > 0)
        WriteProperties(instance.Properties, writer);

      if (instance.ChartCustomPaletteColors.Count > 0)
        WriteChartCustomPaletteColors(instance.ChartCustomPaletteColors, writer);

      // writer ValueAxis
      WriteValueAxis(instance.ValueAxis, writer, "ValueAxis");

      // write additional Value axis
      WriteValueAxes(instance.ChartValueAxes, writer);

      #region ERdl accessibility
      // Skipped unless IsNotNullOrEmptyExpression accepts the value.
      WriteValue(writer, "AccessibleDescription",
        instance.AccessibleDescription,
        new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression }
      );
      #endregion

      writer.WriteEndElement();
    }

    /// <summary>
    /// Wraps every additional axis in ChartAreas, then one ChartArea, then ChartValueAxes, which is
    /// the single-area shape that ReadChartAreas reads back. Axes that IsAxisDefault accepts are
    /// left out, but an axis with a Name is never default, so the Y1 axis from
    /// FixPostDeserialization is always kept.
    /// </summary>
    void WriteValueAxes(ICollection<ValueCategoryAxis> axes, XmlWriter writer)
    {
      if (axes.Count == 0)
        return;

      writer.WriteDDStartElement("ChartAreas", Manager2);

      writer.WriteStartElement("ChartArea");
      writer.WriteStartElement("ChartValueAxes");
      foreach (var axis in axes)
      {
        WriteValueAxis(axis, writer, "ChartAxis");
      }

      // The three end elements close ChartValueAxes, then ChartArea, then ChartAreas, the reverse
      // of the start order.
      writer.WriteEndElement();

      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the tag only when the axis and its definition exist and are not default, so a default
    /// axis leaves no empty tag behind.
    /// </summary>
    void WriteValueAxis(ValueCategoryAxis axis, XmlWriter writer, string tag)
    {
      if (axis == null || axis.Axis == null)
        return;

      if (IsAxisDefault(axis.Axis))
        return;

      writer.WriteStartElement(tag);
      WriteAxisDefinition(axis.Axis, writer);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Checks a style against the plain defaults, with every checked property inherited.
    /// </summary>
    private static bool IsStyleDefault(Style style)
    {
      return IsStyleDefault(style, null);
    }

    /// <summary>
    /// Returns true only when every checked style property matches the default for its owner. Most
    /// properties must be inherited, while FontSize and the Default parts of border color, style
    /// and width are compared as strings with owner-specific values. For example, an Axis style is
    /// default with FontSize "8pt", BorderColor "DarkGray", BorderStyle "Solid", BorderWidth
    /// "0.25pt" and everything else inherited. Without a parent, all four must be "Inherit".
    /// </summary>
    private static bool IsStyleDefault(Style style, object parent)
    {
      #region Defaults
      string dfBorderStyle = "Inherit";
      string dfBorderColor = "Inherit";
      string dfFontSize = "Inherit";
      string dfBorderWidth = "Inherit";

      // The parent's runtime type selects the expected values, and the first matching branch wins.
      // Any other parent type keeps the "Inherit" strings.
      if (parent != null)
      {
        if (parent is Title)
        {
          dfFontSize = "8pt";
        }
        else if (parent is Axis)
        {
          dfFontSize = "8pt";
          dfBorderColor = "DarkGray";
          dfBorderStyle = "Solid";
          dfBorderWidth = "0.25pt";
        }
        else if (parent is GridLines)
        {
          dfBorderColor = "Gainsboro";
          dfBorderStyle = "Solid";
          dfBorderWidth = "0.25pt";
        }
        else if (parent is ReferenceLine)
        {
          dfBorderColor = "DarkGray";
          dfBorderStyle = "Dotted";
          dfBorderWidth = "0.25pt";
        }
      }
      #endregion

      // The checks end at the first mismatch. Each one needs the property and its sub-objects to
      // be non-null.
      if (!style.FontFamily.IsInheritedValue())
        return false;
      if (style.FontSize.ToString() != dfFontSize)
        return false;
      if (!style.FontStyle.IsInheritedValue())
        return false;
      if (!style.BackgroundColor.IsInheritedValue())
        return false;
      if (!style.BackgroundGradientEndColor.IsInheritedValue())
        return false;
      if (!style.BackgroundGradientType.IsInheritedValue())
        return false;
      if (!style.PaddingBottom.IsInheritedValue())
        return false;
      if (!style.PaddingLeft.IsInheritedValue())
        return false;
      if (!style.PaddingRight.IsInheritedValue())
        return false;
      if (!style.PaddingTop.IsInheritedValue())
        return false;
      if (!style.TextAlign.IsInheritedValue())
        return false;
      if (!style.TextDecoration.IsInheritedValue())
        return false;
      if (!style.BackgroundImage.MIMEType.IsInheritedValue())
        return false;

      // For the four border settings, only the Default part is compared with the expected string.
      // Top, Right, Left and Bottom must still be inherited.
      if (style.BorderColor.Default.ToString() != dfBorderColor
          || !style.BorderColor.Top.IsInheritedValue()
          || !style.BorderColor.Right.IsInheritedValue()
          || !style.BorderColor.Left.IsInheritedValue()
          || !style.BorderColor.Bottom.IsInheritedValue())
        return false;
      if (style.BorderStyle.Default.ToString() != dfBorderStyle
          || !style.BorderStyle.Top.IsInheritedValue()
          || !style.BorderStyle.Right.IsInheritedValue()
          || !style.BorderStyle.Left.IsInheritedValue()
          || !style.BorderStyle.Bottom.IsInheritedValue())
        return false;
      if (style.BorderWidth.Default.ToString() != dfBorderWidth
          || !style.BorderWidth.Top.IsInheritedValue()
          || !style.BorderWidth.Right.IsInheritedValue()
          || !style.BorderWidth.Left.IsInheritedValue()
          || !style.BorderWidth.Bottom.IsInheritedValue())
        return false;

      if (!style.Calendar.IsInheritedValue())
        return false;
      if (!style.Color.IsInheritedValue())
        return false;
      if (!style.Direction.IsInheritedValue())
        return false;
      if (!style.FontWeight.IsInheritedValue())
        return false;
      if (!style.Format.IsInheritedValue())
        return false;
      if (!style.Language.IsInheritedValue())
        return false;
      if (!style.LineHeight.IsInheritedValue())
        return false;
      if (!style.NumeralLanguage.IsInheritedValue())
        return false;
      if (!style.NumeralVariant.IsInheritedValue())
        return false;
      if (!style.UnicodeBiDi.IsInheritedValue())
        return false;
      if (!style.VerticalAlign.IsInheritedValue())
        return false;
      if (!style.WritingMode.IsInheritedValue())
        return false;
      return true;
    }

    /// <summary>
    /// Gridlines are default only when hidden and styled with the GridLines defaults of Gainsboro,
    /// Solid and 0.25pt.
    /// </summary>
    private bool IsGridLinesDefault(GridLines gridLines)
    {
      if (gridLines.ShowGridLines)
        return false;
      if (!IsStyleDefault(gridLines.Style, gridLines))
        return false;
      return true;
    }

    /// <summary>
    /// A title is default only when Vertical is true. This matches the writers, which emit Vertical
    /// only when it is false.
    /// </summary>
    private bool IsTitleDefault(Title title)
    {
      if (title.Caption != ExpressionInfo.EmptyString) return false;
      if (title.Position != TitlePosition.Center) return false;
      if (!IsStyleDefault(title.Style, title)) return false;
      if (!title.Vertical) return false;
      return true;
    }

    /// <summary>
    /// An axis counts as default only when it is hidden, unnamed, at Left with its default Offset,
    /// and every other checked setting is at its default. Both WriteValueAxis and
    /// WriteAxisDefinition use this check to decide whether to write the axis at all.
    /// </summary>
    private bool IsAxisDefault(Axis axis)
    {
      if (axis.Visible) return false;
      if (!IsTitleDefault(axis.Title)) return false;
      //Reference line not checked because it negatively influences on IsAxisDefault
      if (!IsGridLinesDefault(axis.MajorGridLines)) return false;
      if (!IsGridLinesDefault(axis.MinorGridLines)) return false;
      if (!IsStyleDefault(axis.Style, axis)) return false;

      if (!axis.CrossAt.IsEmptyString) return false;
      if (axis.Interlaced) return false;
      if (axis.LogScale) return false;
      if (!axis.MajorInterval.IsEmptyString) return false;
      if (axis.MajorTickMarks != TickMark.None) return false;
      if (axis.Margin) return false;
      if (!axis.Max.IsEmptyString) return false;
      if (!axis.Min.IsEmptyString) return false;
      if (!axis.MinorInterval.IsEmptyString) return false;
      if (axis.MinorTickMarks != TickMark.None) return false;
      if (axis.Reverse) return false;
      if(axis.Scalar) return false;
      // EndCap is compared with an expression built from "None", so an empty EndCap is not
      // default.
      if (axis.EndCap != ExpressionInfo.FromString("None")) return false;

      // 2008
      if (axis.Location != Axis.AxisLocation.Left
        || axis.Name != null
        || axis.Offset != axis.DefaultOffset)
        return false;
      return true;
    }

    /// <summary>
    /// Writes the standard axis elements in order first, each only when it differs from its
    /// default, and then the extension elements EndCap, LabelsTextOrientation, Location, Name,
    /// Offset and ReferenceLine.
    /// </summary>
    private void WriteAxisDefinition(Axis axis, XmlWriter writer)
    {
      if (axis == null || IsAxisDefault(axis))
        return;

      writer.WriteStartElement("Axis");

      if (!axis.CrossAt.IsEmptyString)
        writer.WriteElementString("CrossAt", axis.CrossAt);
      // Boolean flags are written only when true, through XmlConvert, so false values are left to
      // the reader's defaults.
      if (axis.Interlaced) writer.WriteElementString("Interlaced", XmlConvert.ToString(axis.Interlaced));
      if (axis.LogScale) writer.WriteElementString("LogScale", XmlConvert.ToString(axis.LogScale));

      // WriteGridLines skips default gridlines, so no empty MajorGridLines or MinorGridLines tag
      // is written.
      WriteGridLines(axis.MajorGridLines, writer, "MajorGridLines");

      if (!axis.MajorInterval.IsEmptyString) writer.WriteElementString("MajorInterval", axis.MajorInterval);
      if (axis.MajorTickMarks != TickMark.None) writer.WriteElementString("MajorTickMarks", axis.MajorTickMarks.ToString());
      if (axis.Margin) writer.WriteElementString("Margin", XmlConvert.ToString(axis.Margin));

      if (!axis.Max.IsEmptyString) writer.WriteElementString("Max", axis.Max);
      if (!axis.Min.IsEmptyString) writer.WriteElementString("Min", axis.Min);

      WriteGridLines(axis.MinorGridLines, writer, "MinorGridLines");

      if (!axis.MinorInterval.IsEmptyString) writer.WriteElementString("MinorInterval", axis.MinorInterval);
      if (axis.MinorTickMarks != TickMark.None) writer.WriteElementString("MinorTickMarks", axis.MinorTickMarks.ToString());

      if (axis.Reverse) writer.WriteElementString("Reverse", XmlConvert.ToString(axis.Reverse));

      if (axis.Scalar) writer.WriteElementString("Scalar", XmlConvert.ToString(axis.Scalar));

      // The Axis defaults are passed through the axis parent, so a DarkGray 0.25pt solid border is
      // not written.
      if (!IsStyleDefault(axis.Style, axis))
        WriteNonEmpty(writer, axis.Style);

      // The Title element is written for any non-null axis title, even one that holds default
      // values.
      WriteAxisTitle(axis.Title, writer);

      if (axis.Visible) writer.WriteElementString("Visible", XmlConvert.ToString(axis.Visible));

      // 2008
      // EndCap (Only for linear axis)
      if (axis.EndCap != ExpressionInfo.FromString("None"))
        writer.WriteDDElementString("EndCap", axis.EndCap, Manager2);

      // LabelsTextOrientation
      if (axis.LabelsTextOrientation != AxisLabelOrientation.Horizontal)
        writer.WriteDDElementString("LabelsTextOrientation", axis.LabelsTextOrientation.ToString(), Manager2);

      // Location
      if (axis.Location != Axis.AxisLocation.Left)
        writer.WriteDDElementString("Location", SerializeAxisLocation(axis.Location), Manager2);

      // Name
      if (axis.Name != null)
        writer.WriteDDElementString("Name", axis.Name, Manager2);
      
      // Offset
      if (axis.Offset != axis.DefaultOffset)
        writer.WriteDDElementString("Offset", axis.Offset.ToString(CultureInfo.InvariantCulture), Manager2);

      // ReferenceLine
      if (axis.Name != null)
        WriteReferenceLine(axis.ReferenceLine, writer);

      // Closes the Axis element. The axis ReferenceLine, written just before, is emitted only for
      // named axes, so for unnamed axes the chart-level reference line stands in.
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes a gridlines element only when it is not default. ShowGridLines appears only when
    /// true.
    /// </summary>
    void WriteGridLines(GridLines gridLines, XmlWriter writer, string tag)
    {
      if (gridLines == null || IsGridLinesDefault(gridLines))
        return;

      writer.WriteStartElement(tag);
      if (gridLines.ShowGridLines)
        writer.WriteElementString("ShowGridLines", XmlConvert.ToString(gridLines.ShowGridLines));
      WriteNonEmpty(writer, gridLines.Style);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Caption is written only when IsNotNullOrEmptyExpression accepts it. Vertical goes to the
    /// extension namespace and only when false, the opposite of the default that IsTitleDefault
    /// expects.
    /// </summary>
    private void WriteAxisTitle(ChartAxisTitle title, XmlWriter writer)
    {
      if (title == null)
        return;
      writer.WriteStartElement("Title");
      WriteValue(writer, "Caption", title.Caption, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });
      writer.Write("Position", title.Position, TitlePosition.Center);
      writer.Write("TextOrientation", title.TextOrientation, AxisTextOrientation.Auto);
      if (!IsStyleDefault(title.Style, title))
        WriteNonEmpty(writer, title.Style);
      if (!title.Vertical)
        writer.WriteDDElementString("Vertical", XmlConvert.ToString(title.Vertical), Manager2);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Same layout as WriteAxisTitle but without TextOrientation. The caption is compared directly
    /// with ExpressionInfo.EmptyString.
    /// </summary>
    private void WriteTitle(Title title, XmlWriter writer)
    {
      if (title == null)
        return;
      writer.WriteStartElement("Title");
      if (title.Caption != ExpressionInfo.EmptyString)
        writer.WriteElementString("Caption", title.Caption);
      writer.Write("Position", title.Position, TitlePosition.Center);
      
      if (!IsStyleDefault(title.Style, title))
        WriteNonEmpty(writer, title.Style);
      if (!title.Vertical)
        writer.WriteDDElementString("Vertical", XmlConvert.ToString(title.Vertical), Manager2);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Every CategoryGrouping element is written, even when both its dynamic and its static parts
    /// are skipped as default or empty.
    /// </summary>
    void WriteCategoryGroupings(CategoryGroupingCollection categoryGroupings, XmlWriter writer)
    {
      if (categoryGroupings == null || categoryGroupings.Count == 0)
        return;
      writer.WriteStartElement("CategoryGroupings");
      foreach (var catGroup in categoryGroupings)
      {
        writer.WriteStartElement("CategoryGrouping");
        WriteDynamicCategoriesSeries(catGroup.DynamicCategories, writer, "DynamicCategories");
        WriteStaticCategories(catGroup.StaticCategories, writer, "StaticCategories");
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// A dynamic part is default when it has an empty Label, no named Grouping and no sort
    /// expressions. A Grouping whose Name is empty does not count as set.
    /// </summary>
    private bool IsDynamicCategoryDefault(DynamicCategoriesSeries category)
    {
      if (category.Label != ExpressionInfo.EmptyString)
        return false;
      if (category.Grouping != null && category.Grouping.Name.Length > 0)
        return false;
      if (category.Sorting != null && category.Sorting.Count > 0)
        return false;
      return true;
    }

    /// <summary>
    /// Writes Grouping, Label and Sorting in that order. The Sorting surrogate is found by name in
    /// this serializer's NamespaceURI and receives the collection even when it is empty, so whether
    /// anything is written is left to the surrogate.
    /// </summary>
    void WriteDynamicCategoriesSeries(DynamicCategoriesSeries instance, XmlWriter writer, string tag)
    {
      if (instance == null || IsDynamicCategoryDefault(instance))
        return;
      writer.WriteStartElement(tag);

      if (instance.Grouping != null && instance.Grouping.Name.Length > 0)
        WriteNonEmpty(writer, instance.Grouping);

      if (instance.Label != ExpressionInfo.EmptyString)
        writer.WriteElementString("Label", instance.Label);

      if (instance.Sorting != null)
      {
        var surrogate = Manager2.Surrogates.GetSurrogate("Sorting", NamespaceURI, true);
        if (surrogate != null)
          surrogate.Write(instance.Sorting, writer);
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// An empty label is written as an empty Label element instead of being left out. Reading back
    /// creates one StaticMember per element either way, so the member count survives a round trip.
    /// </summary>
    void WriteStaticCategories(StaticMemberCollection instance, XmlWriter writer, string tag)
    {
      if (instance == null || instance.Count == 0)
        return;
      writer.WriteStartElement(tag);
      foreach (var staticMember in instance)
      {
        writer.WriteStartElement("StaticMember");
        if (staticMember.Label != ExpressionInfo.EmptyString)
          writer.WriteElementString("Label", staticMember.Label);
        else
        {
          writer.WriteStartElement("Label");
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Series Type and Subtype are compared with each series' own DefaultType and DefaultSubtype.
    /// They, and ValueAxisName when it is non-null, go to the extension namespace.
    /// </summary>
    private void WriteChartData(ChartSeriesCollection data, XmlWriter writer)
    {
      if (data == null || data.Count == 0)
        return;

      writer.WriteStartElement("ChartData");

      foreach (var chartSeries in data)
      {
        writer.WriteStartElement("ChartSeries");

        WriteDataPoints(chartSeries.DataPoints, writer);

        if (chartSeries.PlotType != ChartSeriesPlotType.Auto)
          writer.WriteElementString("PlotType", chartSeries.PlotType.ToString());
        if (chartSeries.Type != chartSeries.DefaultType)
          writer.WriteDDElementString("Type", chartSeries.Type.ToString(), Manager2);
        if (chartSeries.Subtype != chartSeries.DefaultSubtype)
          writer.WriteDDElementString("Subtype", chartSeries.Subtype.ToString(), Manager2);
        if (chartSeries.ValueAxisName != null)
          writer.WriteDDElementString("ValueAxisName", chartSeries.ValueAxisName, Manager2);

        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    /// <summary>
    /// Each point's children are written in the same order as the reader's cases. The Style
    /// surrogate receives the whole point rather than point.Style, so it decides what style output,
    /// if any, to produce.
    /// </summary>
    void WriteDataPoints(DataPointCollection data, XmlWriter writer)
    {
      if (data == null || data.Count == 0)
        return;

      writer.WriteStartElement("DataPoints");
      foreach (var point in data)
      {
        writer.WriteStartElement("DataPoint");

        WriteNonEmpty(writer, point.Action);
        if (point.DataElementName.Length > 0)
          writer.WriteElementString("DataElementName", point.DataElementName);
        if (point.DataElementOutput != DataElementOutput.Output)
          writer.WriteElementString("DataElementOutput", point.DataElementOutput.ToString());
        WriteDataLabel(point.DataLabel, writer);

        if (point.DataValues != null && point.DataValues.Count > 0)
        {
          var surrogate = Manager2.Surrogates.GetSurrogate("DataValues", NamespaceURI, true);
          if (surrogate != null)
            surrogate.Write(point.DataValues, writer);
        }

        WriteMarker(point.Marker, writer);

        if (point.ShowBeginEndMarkersOnly)
          writer.WriteDDElementString("ShowBeginEndMarkersOnly", XmlConvert.ToString(point.ShowBeginEndMarkersOnly), Manager2);

        {
          // The block gives this second surrogate variable its own scope, separate from the
          // DataValues one.
          var surrogate = Manager2.Surrogates.GetSurrogate("Style", NamespaceURI, true);
          if (surrogate != null)
            surrogate.Write(point, writer);
        }

        if (point.ToolTip != ExpressionInfo.EmptyString)
          writer.WriteElementString("ToolTip", point.ToolTip);

        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the DataLabel element for any non-null label. Position is written only when it is not
    /// Auto, Rotation only when it has a value, and Visible only when true.
    /// </summary>
    void WriteDataLabel(DataLabel label, XmlWriter writer)
    {
      if (label == null)
        return;
      writer.WriteStartElement("DataLabel");
      if (label.Position != Position.Auto)
        writer.WriteElementString("Position", label.Position.ToString());
      if (label.Rotation.HasValue)
      {
        writer.WriteElementString("Rotation", XmlConvert.ToString(label.Rotation.Value));
      }

      WriteNonEmpty(writer, label.Style);

      if (label.Value != ExpressionInfo.EmptyString)
        writer.WriteElementString("Value", label.Value);
      if (label.Visible)
        writer.WriteElementString("Visible", XmlConvert.ToString(label.Visible));
      writer.WriteEndElement();
    }

    /// <summary>
    /// The Size is left out when it is undefined or exactly the string "0in". Because this is a
    /// string comparison, a zero size in other units, such as "0pt", is still written.
    /// </summary>
    void WriteMarker(Marker marker, XmlWriter writer)
    {
      if (marker == null)
        return;

      writer.WriteStartElement("Marker");

      if (!marker.Size.IsUndefined)
      {
        if((string)marker.Size != "0in")
        {
          writer.WriteElementString("Size", (string)marker.Size);
        }
      }

      WriteNonEmpty(writer, marker.Style);

      if (marker.Type != MarkerType.None) writer.WriteElementString("Type", marker.Type.ToString());

      writer.WriteEndElement();
    }

    /// <summary>
    /// A legend is default only when it is hidden, has smart settings off, sits outside the plot
    /// area in a Column layout at RightCenter, and has a fully inherited style.
    /// </summary>
    private bool IsLegendDefault(Legend legend)
    {
      if (legend.Visible) return false;
      if (legend.UseSmartSettings) return false;
      if (legend.InsidePlotArea) return false;
      if (legend.Layout != LegendLayout.Column) return false;
      if (legend.Position != LegendPosition.RightCenter) return false;
      if (!IsStyleDefault(legend.Style)) return false;
      return true;
    }

    void WriteLegend(Legend legend, XmlWriter writer)
    {
      if (legend == null || IsLegendDefault(legend))
        return;

      writer.WriteStartElement("Legend");
      if (legend.InsidePlotArea) writer.WriteElementString("InsidePlotArea", XmlConvert.ToString(legend.InsidePlotArea));

      // When the base is 2008, a LegendLayout name missing from RDL2008_LegendLayout is written as
      // AutoTable. For example, a layout name outside the five listed members comes out as
      // "AutoTable".
      if (legend.Layout != LegendLayout.Column)
      {
        var rdl2008ChartLegendLayout = legend.Layout.ToString();
        if (IsBaseRdl2008)
        {
          if (!Enum.IsDefined(typeof(RDL2008_LegendLayout), rdl2008ChartLegendLayout))
          {
            rdl2008ChartLegendLayout = RDL2008_LegendLayout.AutoTable.ToString();
          }
        }
        writer.WriteElementString("Layout", rdl2008ChartLegendLayout);
      }

      if (legend.Position != LegendPosition.RightCenter) writer.WriteElementString("Position", legend.Position.ToString());
      WriteNonEmpty(writer, legend.Style);

      // Written only when true and in the extension namespace, matching the reader, which accepts
      // it only from there.
      if (legend.UseSmartSettings)
        writer.WriteDDElementString("UseSmartSettings", XmlConvert.ToString(legend.UseSmartSettings), Manager2);

      if (legend.Visible) writer.WriteElementString("Visible", XmlConvert.ToString(legend.Visible));
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes nothing when both styles are fully inherited. Otherwise only the non-default ones are
    /// written, SeriesLineStyle under its own element name.
    /// </summary>
    void WritePlotArea(PlotArea plotAreaStyle, XmlWriter writer)
    {
      if (plotAreaStyle == null)
        return;
      var bStyle = IsStyleDefault(plotAreaStyle.Style);
      var bLineStyle = IsStyleDefault(plotAreaStyle.SeriesLineStyle);
      if (bStyle && bLineStyle)
        return;

      writer.WriteStartElement("PlotArea");
      if (!bStyle)
      {
        WriteNonEmpty(writer, plotAreaStyle.Style);
      }

      if (!bLineStyle)
      {
        WriteSurrogateNamed(plotAreaStyle.SeriesLineStyle, "SeriesLineStyle", writer);
      }
      writer.WriteEndElement();
    }


    /// <summary>
    /// Every grouping is written. The grouping-level Style is written only when it is not fully
    /// inherited.
    /// </summary>
    void WriteSeriesGrouping(SeriesGroupingCollection instance, XmlWriter writer)
    {
      if (instance == null || instance.Count == 0)
        return;
      writer.WriteStartElement("SeriesGroupings");
      foreach (var seriesGrouping in instance)
      {
        writer.WriteStartElement("SeriesGrouping");
        WriteDynamicCategoriesSeries(seriesGrouping.DynamicSeries, writer, "DynamicSeries");
        WriteStaticCategories(seriesGrouping.StaticSeries, writer, "StaticSeries");
        if (!IsStyleDefault(seriesGrouping.Style)) WriteNonEmpty(writer, seriesGrouping.Style);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Unset nullable angles and thickness count as default. Any value, even 0, makes the
    /// properties non-default.
    /// </summary>
    private bool IsThreeDPropertiesDefault(ThreeDProperties props)
    {
      if (props.Enabled) return false;
      if (props.ProjectionMode != ThreeDPropertiesProjectionMode.Orthographic) return false;
      if (props.Perspective != null) return false;
      if (props.Clustered) return false;
      if (props.DrawingStyle != ThreeDPropertiesDrawingStyle.Cube) return false;
      if (props.Inclination != null) return false;
      if (props.Rotation != null) return false;
      if (props.Shading != ThreeDPropertiesShading.Simple) return false;
      if (props.WallThickness != null) return false;
      return true;
    }

    void WriteThreeDProperties(ThreeDProperties props, XmlWriter writer)
    {
      if (props == null || IsThreeDPropertiesDefault(props))
        return;
      writer.WriteStartElement("ThreeDProperties");
      if (props.Clustered) writer.WriteElementString("Clustered", XmlConvert.ToString(props.Clustered));
      if (props.DrawingStyle != ThreeDPropertiesDrawingStyle.Cube) writer.WriteElementString("DrawingStyle", props.DrawingStyle.ToString());
      if (props.Enabled) writer.WriteElementString("Enabled", XmlConvert.ToString(props.Enabled));
      if (props.Inclination != null) writer.WriteElementString("Inclination", XmlConvert.ToString(props.Inclination.Value));
      if (props.Perspective != null) writer.WriteElementString("Perspective", XmlConvert.ToString(props.Perspective.Value));

      // When the base is 2008, a ProjectionMode name missing from
      // RDL2008_ThreeDPropertiesProjectionMode is written as Oblique. Orthographic itself is never
      // written, because it is the default.
      if(props.ProjectionMode != ThreeDPropertiesProjectionMode.Orthographic)
      {
        var rdl2008ThreeDPropertiesProjectionMode = props.ProjectionMode.ToString();
        if (IsBaseRdl2008)
        {
          if (!Enum.IsDefined(typeof(RDL2008_ThreeDPropertiesProjectionMode), rdl2008ThreeDPropertiesProjectionMode))
          {
            rdl2008ThreeDPropertiesProjectionMode = RDL2008_ThreeDPropertiesProjectionMode.Oblique.ToString();
          }
        }

        writer.WriteElementString("ProjectionMode", rdl2008ThreeDPropertiesProjectionMode);
      }

      if (props.Rotation != null) writer.WriteElementString("Rotation", XmlConvert.ToString(props.Rotation.Value));
      if (props.Shading != ThreeDPropertiesShading.Simple) writer.WriteElementString("Shading", props.Shading.ToString());
      if (props.WallThickness != null) writer.WriteElementString("WallThickness", XmlConvert.ToString(props.WallThickness.Value));
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the Properties container in the extension namespace, with each Property in the
    /// RdlExtension namespace. The Name attribute and the text are left out when empty, which reads
    /// back as an empty name and ExpressionInfo.EmptyString.
    /// </summary>
    void WriteProperties(PropertyCollection properties, XmlWriter writer)
    {
      if (properties == null || properties.Count == 0)
        return;

      writer.WriteDDStartElement("Properties", Manager2);
      foreach (var property in properties)
      {
        writer.WriteStartElement("Property", Manager2.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension));

        if (property.Name.Length > 0)
          writer.WriteAttributeString("Name", Manager2.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension), property.Name);

        if (!property.Value.IsEmptyString)
          writer.WriteString(property.Value);

        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Each color expression becomes the text of its own ChartCustomPaletteColor element in the
    /// RdlExtension namespace, in collection order.
    /// </summary>
    void WriteChartCustomPaletteColors(CustomPaletteColorsCollection colors, XmlWriter writer)
    {
      if (colors == null || colors.Count == 0)
        return;

      writer.WriteDDStartElement("ChartCustomPaletteColors", Manager2);
      foreach (var color in colors)
      {
        writer.WriteStartElement("ChartCustomPaletteColor", Manager2.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension));
        writer.WriteString(color);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Written as an extension element and only when something differs from the reference line
    /// defaults of empty Value, empty LegendLabel, and a DarkGray, Dotted, 0.25pt style.
    /// </summary>
    void WriteReferenceLine(ReferenceLine value, XmlWriter writer)
    {
      if (value == null || IsReferenceLineDefault(value))
        return;

      writer.WriteDDStartElement("ReferenceLine", Manager2);

      if (value.Value != ExpressionInfo.EmptyString)
        writer.WriteElementString("Value", value.Value);

      if (!IsStyleDefault(value.Style, value))
        WriteNonEmpty(writer, value.Style);

      if (!string.IsNullOrEmpty(value.LegendLabel))
        writer.WriteElementString("LegendLabel", value.LegendLabel);

      writer.WriteEndElement();
    }

    /// <summary>
    /// Default means an empty Value, a null or empty LegendLabel, and the ReferenceLine style
    /// defaults.
    /// </summary>
    private bool IsReferenceLineDefault(ReferenceLine instance)
    {
      if (instance.Value != ExpressionInfo.EmptyString)
        return false;

      if (!string.IsNullOrEmpty(instance.LegendLabel))
        return false;

      if (!IsStyleDefault(instance.Style, instance))
        return false;

      return true;
    }

    /// <summary>
    /// The inverse of ReadLocationEnum: Left becomes "Default" and Right becomes "Opposite". Any
    /// other AxisLocation value throws ArgumentOutOfRangeException.
    /// </summary>
    private string SerializeAxisLocation(Axis.AxisLocation location)
    {
      switch (location)
      {
        case Axis.AxisLocation.Left:
          return "Default";
        case Axis.AxisLocation.Right:
          return "Opposite";
        default:
          throw new ArgumentOutOfRangeException("axis");
      }
    }

    /// <summary>
    /// Matches "Default" and "Opposite" ignoring case under the invariant culture. Any other text,
    /// including an empty one, is reported as a data type error at the position captured before
    /// ReadString moves the reader. If that report returns, def is returned.
    /// </summary>
    private Axis.AxisLocation ReadLocationEnum(RdlXmlReader reader, Axis.AxisLocation def)
    {
      var lineNum = reader.LineNumber;
      var linePos = reader.LinePosition;
      string value = reader.ReadString();
      if (string.Equals("Default", value, StringComparison.InvariantCultureIgnoreCase))
        return Axis.AxisLocation.Left;
      if (string.Equals("Opposite", value, StringComparison.InvariantCultureIgnoreCase))
        return Axis.AxisLocation.Right;

      ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNum, linePos);
      return def;
    }

    /// <summary>
    /// Second enum for the chart Palette element. When the base is 2008, a name listed here but
    /// absent from ChartPalette keeps the current Palette, because of the argument order used in
    /// Read.
    /// </summary>
    enum RDL2008_ChartPalette
    {
      Default,
      EarthTones,
      Excel,
      GrayScale,
      Light,
      Pastel,
      SemiTransparent,
      Berry,
      Chocolate,
      Fire,
      SeaGreen,
      BrightPastel,
      Custom,
    }

    /// <summary>
    /// Used in both directions: on read, names found only here become Column, and on write under a
    /// 2008 base, layouts not listed here are written as AutoTable.
    /// </summary>
    enum RDL2008_LegendLayout
    {
      AutoTable,
      Column,
      Row,
      WideTable,
      TallTable,
    }

    /// <summary>
    /// Second enum for DataLabel Position. When the base is 2008, a name listed here but absent
    /// from Position is read as Position.Auto.
    /// </summary>
    enum RDL2008_DataLabelPosition
    {
      Auto,
      Top,
      TopLeft,
      TopRight,
      Left,
      Center,
      Right,
      BottomRight,
      Bottom,
      BottomLeft,
      Outside,
    }

    /// <summary>
    /// Second enum for Marker Type. When the base is 2008, a name listed here but absent from
    /// MarkerType is read as MarkerType.None.
    /// </summary>
    enum RDL2008_MarkerType
    {
      None,
      Square,
      Circle,
      Diamond,
      Triangle,
      Cross,
      Star4,
      Star5,
      Star6,
      Star10,
      Auto,
    }

    /// <summary>
    /// Two-member list used both ways: names found only here are read as Orthographic, and when the
    /// base is 2008, modes not listed here are written as Oblique.
    /// </summary>
    enum RDL2008_ThreeDPropertiesProjectionMode
    {
      Oblique,
      Perspective,
    }

    /// <summary>
    /// Second enum for the chart Subtype. When the base is 2008, a name listed here but absent from
    /// ChartSubtype is read as ChartSubtype.Plain.
    /// </summary>
    enum RDL2008_ChartSubtype
    {
      Plain,
      Stacked,
      PercentStacked,
      Smooth,
      Stepped,
      Pie,
      ExplodedPie,
      Doughnut,
      ExplodedDoughnut,
      Funnel,
      Pyramid,
      Bubble,
      Candlestick,
      Stock,
      Bar,
      Column,
      BoxPlot,
      ErrorBar,
      Radar,
    }

    #endregion
  }
}
