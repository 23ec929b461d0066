/*
 * Turns a chart's categories and data points into numeric series, label text and reduced series
 * for chart rendering, and brackets shape drawing. PlainCategoryData and DataPointSeriesData read
 * category label values and data point values from the chart as doubles. LabelFormatterBase and
 * its two subclasses format category and point values as text through services that the chart
 * provides. ReducedSeriesBase runs its subclass's reduction (line break, Kagi or Renko) once, the
 * first time results are asked for. It then serves the kept values, their source indices and
 * labels mapped back to the source points. DrawingScope begins a scene when it is created and
 * draws the shape when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using RDL = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Numeric series over the chart's plain category members: each index yields that category's
  /// label value as a double, with the index itself as the fallback.
  /// </summary>
  internal sealed class PlainCategoryData : IChartDataSeries
  {
    public PlainCategoryData(IChart chart)
    {
      this.chart = chart;
    }

    public int DataGeneration
    {
      get { return 0; }
    }

    public int Count
    {
      get { return this.chart.PlainCategoryMembers.Length; }
    }

    /// <summary>
    /// Any index that has no usable number returns itself as a double. An out-of-range index, a
    /// null label or a label that throws InvalidCastException or FormatException all do this. For
    /// example, a label "abc" at index 3 yields 3.0. A DateTime label yields its OLE Automation
    /// date.
    /// </summary>
    public double this[int index]
    {
      get
      {
        double result = index;
        if (index >= 0 && index < this.chart.PlainCategoryMembers.Length)
        {
          object memberData = this.chart.PlainCategoryMembers[index].LabelValue;
          if (memberData != null)
          {
            if (memberData is DateTime)
              result = ((DateTime)memberData).ToOADate();
            else
            {
              try
              {
                result = Convert.ToDouble(memberData);
              }
              catch (InvalidCastException)
              {
                // we don't support other types
              }
              catch (FormatException)
              {
                // we don't support other types
              }
            }
          }
        }
        return result;
      }
    }

    /// <summary>
    /// An index outside the members counts as empty, so callers need no bounds check of their own.
    /// </summary>
    public bool IsEmpty(int index)
    {
      if ((index >= 0) && (index < this.chart.PlainCategoryMembers.Length))
      {
        object memberData = this.chart.PlainCategoryMembers[index].LabelValue;
        return memberData == null;
      }
      return true;
    }

    /// <summary>
    /// The answer depends only on the first non-null label value: if that value is a DateTime, the
    /// whole series is a date series. It is computed on the first read and cached in the two fields
    /// below. A series with every label null is not a date series.
    /// </summary>
    public bool IsDateTime
    {
      get
      {
        if (!this.isDateTimeComputed)
        {
          this.isDateTime = false;
          for (int i = 0; i < this.chart.PlainCategoryMembers.Length; i++)
          {
            object val = this.chart.PlainCategoryMembers[i].LabelValue;
            if (val != null)
            {
              this.isDateTime = val is DateTime;
              break;
            }
          }
          this.isDateTimeComputed = true;
        }
        return this.isDateTime;
      }
    }

    private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart;
    private bool isDateTime;
    private bool isDateTimeComputed;
  }

  /// <summary>
  /// Numeric series over one value slot (valueIndex) of one series row in the chart's data point
  /// grid, with one entry per category.
  /// </summary>
  internal sealed class DataPointSeriesData : IChartDataSeries
  {
    public DataPointSeriesData(IChart owner, int seriesIndex, int valueIndex)
    {
      this.chart = owner;
      this.seriesIndex = seriesIndex;
      this.valueIndex = valueIndex;
    }

    public int DataGeneration
    {
      get { return 0; }
    }

    public int Count
    {
      get { return this.chart.DataPointCategoryCount; }
    }

    /// <summary>
    /// Values that are already double are returned as they are, and other numeric values are
    /// converted. Anything else is turned to text and parsed with the invariant culture, so
    /// "1,234.5" gives 1234.5. If that parse fails, the text is tried as a date and its OLE
    /// Automation date is returned. If both fail the result is 0.0, so a bool, whose text is "True"
    /// or "False", also gives 0.0.
    /// </summary>
    public double this[int index]
    {
      get
      {
        object data = this.chart.DataPointCollection[seriesIndex, index].DataValues[valueIndex];

        if (data is double)
          return (double)data;
        if (data.IsNumber())
          return Convert.ToDouble(data);

        // DataValue is not number, but may be bool(0,1) or string or whatever.
        // If the value cannot be converted as number, it should return the default value (0.0).

        // Also, at here, check if the value can convert as date.
        // Chart's category can be DateTime value, and the value will be computed by OADate().

        double result = 0.0;

        var strVal = (data != null) ? data.ToString() : string.Empty;

        // When TryParse fails it sets result to 0, which is the value returned if the date parse
        // also fails.
        if (!string.IsNullOrEmpty(strVal)
          && !double.TryParse(strVal, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowThousands | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture,
            out result))
        {
          DateTime dateResult;
          if (DateTime.TryParse(strVal, out dateResult))
            return dateResult.ToOADate();
        }

        return result;
      }
    }

    public bool IsEmpty(int index)
    {
      return this.chart.DataPointCollection[seriesIndex, index].DataValues[this.valueIndex] == null;
    }

    /// <summary>
    /// Only the first category's value decides, and only an actual DateTime object counts; a date
    /// stored as a string does not.
    /// </summary>
    public bool IsDateTime
    {
      get
      {
        if (Count > 0)
        {
          object data = this.chart.DataPointCollection[seriesIndex, 0].DataValues[valueIndex];
          return data != null && data is DateTime;
        }
        return false;
      }
    }

    private readonly IChart chart;
    private readonly int seriesIndex;
    private readonly int valueIndex;
  }

  /// <summary>
  /// Shared text formatting for chart labels: a value is formatted with the chart's text layout
  /// service when one exists, and with ToString otherwise.
  /// </summary>
  internal abstract class LabelFormatterBase
  {
    protected LabelFormatterBase(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart)
    {
      this.chart = chart;
    }

    /// <summary>
    /// Null and DBNull give an empty string. An expression evaluation error gives the localized
    /// error message, or an empty string when no localization service exists. The layout service is
    /// looked up from the chart only on the first call that needs it, and a failed lookup is
    /// remembered so the chart is not asked again.
    /// </summary>
    protected string FormatLabel(object obj, string formatString)
    {
      if (obj == null || obj is DBNull)
      {
        return string.Empty;
      }

      if (obj is GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError)
      {
        var l10nService = (GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService)chart.GetService(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService));
        return l10nService?.GetLocalizedText("ExpressionEvaluationErrorMessage") ?? "";
      }

      // try to get formatting service
      if (this.textLayoutService == null && !this.textLayoutServiceUnavailable)
      {
        GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService layoutService = (GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService)(chart.GetService(typeof(GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService)));
        if (layoutService == null)
        {
          this.textLayoutServiceUnavailable = true;
        }
        else
        {
          this.textLayoutService = layoutService.GetTextLayoutService(this.chart);
        }
      }

      if (this.textLayoutService == null)
      {
        return obj.ToString();
      }

      // The extended service also receives the chart's Style, so formatting can depend on it; the
      // basic service sees only the value and the format string.
      var extendedServices = this.textLayoutService as IExtendedFormattingService;
      if (extendedServices != null)
        return extendedServices.Format(obj, this.chart.Style, formatString);

      return this.textLayoutService.Format(obj, formatString);
    }

    /// <summary>
    /// Both subclasses read this chart to reach categories and data points.
    /// </summary>
    protected readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart;
    private GrapeCity.ActiveReports.Rendering.Text.ITextLayoutService textLayoutService;
    /// <summary>
    /// Set once the chart returns no ITextLayoutService, so later calls fall straight through to
    /// ToString.
    /// </summary>
    private bool textLayoutServiceUnavailable;
  }

  /// <summary>
  /// Category axis labels: a point index and a group level resolve to one category member in the
  /// chart, and that member's label is formatted with the fixed format string.
  /// </summary>
  internal sealed class CategoryLabelProvider : LabelFormatterBase, ICategoryLabelFormatter
  {
    public CategoryLabelProvider(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart, string labelFormat)
      : base(chart)
    {
      this.labelFormat = labelFormat;
    }

    /// <summary>
    /// An out-of-range point index is returned as its number in the current culture. Otherwise
    /// groupLevel walks that many steps up the Parent chain from the leaf category. Level 0 is the
    /// leaf itself, and level 1 is its enclosing group.
    /// </summary>
    public string GetLabel(int pointIndex, int groupLevel)
    {
      if (pointIndex < 0 || pointIndex >= this.chart.PlainCategoryMembers.Length)
        return pointIndex.ToString(CultureInfo.CurrentCulture);

      var category = this.chart.PlainCategoryMembers[pointIndex];
      while (groupLevel-- > 0)
        category = category.Parent;
      return FormatLabel(category.LabelValue, labelFormat);
    }

    public string Format
    {
      get { return this.labelFormat; }
    }

    /// <summary>
    /// One less than the number of category groupings and never negative, so a chart with zero or
    /// one grouping reports 0 levels.
    /// </summary>
    public int LevelCount
    {
      get { return Math.Max(0, this.chart.CategoryGroupingsCount - 1); }
    }

    private readonly string labelFormat;
  }

  /// <summary>
  /// Data point labels for one series row: each point's label text comes from its DataLabel
  /// settings or from one of its data values.
  /// </summary>
  internal sealed class DataPointLabelProvider : LabelFormatterBase, IPointNameProvider
  {
    public DataPointLabelProvider(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart owner, IChartDataLayout chartData, int plainSeriesIndex, int dataValueIndexY)
      : base(owner)
    {
      this.seriesIndex = plainSeriesIndex;
      this.valueIndex = dataValueIndexY;
    }

    /// <summary>
    /// A hidden data label, or a label value that is null or has empty text, gives an empty string.
    /// A non-empty DataLabel.Value overrides the data value. With no format string the value is
    /// formatted as it is. With a format string it is first converted to DateTime or double, so
    /// text such as "12.5" is formatted as a number. Text that cannot be converted throws, the
    /// exception is caught, and the result is an empty string.
    /// </summary>
    public object GetPointName(int index)
    {
      var point = this.chart.DataPointCollection[this.seriesIndex, index];
      string result = string.Empty;

      if (point.DataLabel.Visible)
      {
        string style = point.DataLabel.Value;
        object labelValue = string.IsNullOrEmpty(style) ? point.DataValues[this.valueIndex] : style;
        if (labelValue != null && labelValue.ToString() != string.Empty)
        {
          style = point.DataLabel.Style.Format;
          if (style == null || style.Length <= 0)
          {
            result = FormatLabel(labelValue, string.Empty);
          }
          else
          {
            try
            {
              if (labelValue.GetType() == typeof(DateTime) || labelValue.GetType() == typeof(TimeSpan))
              {
                result = FormatLabel(Convert.ToDateTime(labelValue), style);
              }
              else
              {
                result = FormatLabel(Convert.ToDouble(labelValue), style);
              }
            }
            catch (InvalidCastException)
            {
              // we don't support other types
            }
            catch (FormatException)
            {
              // we don't support other types
            }
          }
        }
      }
      return result;
    }

    private readonly int seriesIndex;
    private readonly int valueIndex;
  }

  /// <summary>
  /// Base for series that keep only some points of a source series. A subclass supplies
  /// ComputeReducedSeries. This class calls it once, caches both arrays it returns, and exposes
  /// them as IChartDataSeries objects. It also acts as a label formatter that maps each reduced
  /// point back to its source index.
  /// </summary>
  internal abstract class ReducedSeriesBase : ICategoryLabelFormatter
  {
    public ReducedSeriesBase(ICategoryLabelFormatter labelProvider, IChartDataSeries seriesDataProvider)
    {
      this.dataSource = seriesDataProvider;
      this.labelProvider = labelProvider;
    }

    /// <summary>
    /// Created on first access and then reused, so every caller sees the same wrapper object.
    /// </summary>
    public IChartDataSeries SeriesData
    {
      get
      {
        if (this.seriesData == null)
        {
          this.seriesData = CreateSeriesData();
        }
        return this.seriesData;
      }
    }

    public IChartDataSeries SourceDataIndexProvider
    {
      get
      {
        if (this.sourceIndexProvider == null)
        {
          this.sourceIndexProvider = CreateSourceIndexProvider();
        }
        return this.sourceIndexProvider;
      }
    }

    public ICategoryLabelFormatter LabelData
    {
      get { return this; }
    }

    /// <summary>
    /// The first read of either this property or SourceIndices runs ComputeReducedSeries, which
    /// fills both arrays at once.
    /// </summary>
    protected double[] ReducedValues
    {
      get
      {
        if (this.reducedValues == null)
        {
          ComputeReducedSeries(out this.reducedValues, out this.sourceIndices);
        }
        return this.reducedValues;
      }
    }

    /// <summary>
    /// Reading ReducedValues is what fills sourceIndices, so this getter depends on that side
    /// effect.
    /// </summary>
    protected int[] SourceIndices
    {
      get
      {
        if (this.sourceIndices == null)
        {
          int length = this.ReducedValues.Length; /* to cause calculation necessary array */
        }
        return this.sourceIndices;
      }
    }

    protected virtual IChartDataSeries CreateSeriesData()
    {
      return new ReducedValuesData(this);
    }

    protected virtual IChartDataSeries CreateSourceIndexProvider()
    {
      return new ReducedIndexData(this);
    }

    protected abstract void ComputeReducedSeries(out double[] seriesData, out int[] sourceIndex);

    /// <summary>
    /// A reduced point index is turned into its source index before the wrapped provider is asked
    /// for the label. Every subclass appends a trailing 0 to the index array, so the index one past
    /// the last reduced value maps to source point 0.
    /// </summary>
    public string GetLabel(int pointIndex, int groupLevel)
    {
      return labelProvider.GetLabel(this.SourceIndices[pointIndex], groupLevel);
    }

    public string Format
    {
      get { return this.labelProvider.Format; }
    }

    public int LevelCount
    {
      get { return this.labelProvider.LevelCount; }
    }

    /// <summary>
    /// Exposes the reduced values. No point is empty or a date, even when the source series holds
    /// dates.
    /// </summary>
    private class ReducedValuesData : IChartDataSeries
    {
      private readonly ReducedSeriesBase owner;

      public ReducedValuesData(ReducedSeriesBase owner)
      {
        this.owner = owner;
      }

      public int Count
      {
        get { return owner.ReducedValues.Length; }
      }

      public double this[int index]
      {
        get { return owner.ReducedValues[index]; }
      }

      public int DataGeneration
      {
        get { return 0; }
      }

      public bool IsEmpty(int index)
      {
        return false;
      }

      public bool IsDateTime
      {
        get { return false; }
      }
    }

    /// <summary>
    /// Exposes the source index of each reduced point as a double. Count equals the number of
    /// reduced values, so the trailing 0 in the index array is never listed here.
    /// </summary>
    private class ReducedIndexData : IChartDataSeries
    {
      private readonly ReducedSeriesBase owner;

      public ReducedIndexData(ReducedSeriesBase owner)
      {
        this.owner = owner;
      }

      public int Count
      {
        get { return owner.ReducedValues.Length; }
      }

      public double this[int index]
      {
        get { return owner.SourceIndices[index]; }
      }

      public int DataGeneration { get { return 0; } }

      public bool IsEmpty(int index)
      {
        return false;
      }

      public bool IsDateTime
      {
        get { return false; }
      }
    }

    protected readonly IChartDataSeries dataSource;
    protected readonly ICategoryLabelFormatter labelProvider;
    private IChartDataSeries seriesData;
    private IChartDataSeries sourceIndexProvider;
    private double[] reducedValues;
    private int[] sourceIndices;
  }

  /// <summary>
  /// Line break reduction: a point is kept only when it rises above the highest, or falls below the
  /// lowest, of the last lineBreakCount line ends in the opposite direction. Until that many lines
  /// exist, the last line end is used instead.
  /// </summary>
  internal sealed class LineBreakDataProvider : ReducedSeriesBase
  {
    public LineBreakDataProvider(int newLineBreak, ICategoryLabelFormatter labelProvider, IChartDataSeries seriesDataProvider)
      : base(labelProvider, seriesDataProvider)
    {
      this.lineBreakCount = newLineBreak;
    }

    /// <summary>
    /// Fewer than two source points give empty arrays. Worked case with lineBreakCount 3 and data
    /// 10, 12, 11, 13, 9. The value 10 is kept as the base. 12 is above 10 and is kept. 11 lies
    /// between 10 and 12 and is skipped. 13 is above 12 and is kept. 9 is below the last down-line
    /// end, which is 12, and is kept. The values are 10, 12, 13, 9 and the indices 0, 1, 3, 4, 0.
    /// </summary>
    protected override void ComputeReducedSeries(out double[] seriesData, out int[] sourceIndex)
    {
      var data = this.dataSource;
      if (data.Count < 2)
      {
        seriesData = new double[0];
        sourceIndex = new int[0];
        return;
      }

      List<double> resultData = new List<double>(data.Count);
      List<int> resultIndexes = new List<int>(data.Count);

      // first value is a base
      double baseValue = data[0];
      resultData.Add(baseValue);
      resultIndexes.Add(0);

      // if the first direction is upwards, the value is true
      var isUp = Math.Sign(data[1] - baseValue) >= 0;

      // Both histories start filled with the base value. When a new high is kept, the previous top
      // moves into the down history, and a new low moves the previous bottom into the up history.
      // The next reversal is therefore measured against the other line's recent ends.
      LineBreakHistory upLine = new LineBreakHistory(this.lineBreakCount, baseValue),
                       downLine = new LineBreakHistory(this.lineBreakCount, baseValue);
      for (int i = 1; i < data.Count; i++)
      {
        double currentValue = data[i];
        double lastHighValue = upLine.IsFull ? upLine.MaxValue : upLine.LastValue;
        double lastLowValue = downLine.IsFull ? downLine.MinValue : downLine.LastValue;
        if (currentValue > lastHighValue)
        {
          downLine.Put(upLine.LastValue);
          upLine.Put(currentValue);
          if (!isUp)
            isUp = true;
          resultData.Add(currentValue);
          resultIndexes.Add(i);
        }
        else if (currentValue < lastLowValue)
        {
          upLine.Put(downLine.LastValue);
          downLine.Put(currentValue);
          if (isUp)
            isUp = false;
          resultData.Add(currentValue);
          resultIndexes.Add(i);
        }
      }

      // The trailing 0 is an extra entry, so this index array is one longer than the value array.
      resultIndexes.Add(0);
      seriesData = resultData.ToArray();
      sourceIndex = resultIndexes.ToArray();
    }

    /// <summary>
    /// Fixed-length window of recent line ends. Put shifts the entries left and writes the new
    /// value last, and count tracks how many real values have replaced the initial fill.
    /// </summary>
    private struct LineBreakHistory
    {
      public LineBreakHistory(int historyLength, double initialValue)
      {
        this.count = 0;
        this.values = new double[historyLength];
        for (int i = 0; i < this.values.Length; i++)
        {
          this.values[i] = initialValue;
        }
      }

      public void Put(double value)
      {
        if (this.count < this.values.Length)
        {
          this.count++;
        }
        for (int i = 0; i < this.values.Length - 1; i++)
        {
          this.values[i] = this.values[i + 1];
        }
        this.values[this.values.Length - 1] = value;
      }

      public double MaxValue
      {
        get
        {
          double result = this.values[0];
          for (int i = 1; i < this.values.Length; i++)
            result = Math.Max(result, this.values[i]);
          return result;
        }
      }

      public double MinValue
      {
        get
        {
          double result = this.values[0];
          for (int i = 1; i < this.values.Length; i++)
            result = Math.Min(result, this.values[i]);
          return result;
        }
      }

      public double LastValue
      {
        get { return this.values[this.values.Length - 1]; }
      }

      /// <summary>
      /// True once Put has been called at least historyLength times; from then on Max and Min cover
      /// only real line ends.
      /// </summary>
      public bool IsFull
      {
        get { return this.count == this.values.Length; }
      }

      private int count;
      private double[] values;
    }

    private readonly int lineBreakCount;
  }

  /// <summary>
  /// Kagi reduction: the line follows the price in its current direction and keeps each turning
  /// point. A turn is made only when the price moves back by at least the reversal amount, which is
  /// either fixed or a percentage of the last extreme.
  /// </summary>
  internal sealed class KagiDataProvider : ReducedSeriesBase
  {
    public KagiDataProvider(ReversalStyle styleKagi, ICategoryLabelFormatter labelProvider, IChartDataSeries seriesDataProvider)
      : base(labelProvider, seriesDataProvider)
    {
      this.style = styleKagi;
    }

    /// <summary>
    /// Fewer than two points, or no move of at least the reversal amount from the first value,
    /// gives empty arrays. Worked case with a fixed reversal of 2 and data 10, 13, 12, 9, 10. The
    /// start is ascending, and 13 extends the line. 12 is within 2 of 13 and is skipped. 9 is 4
    /// below 13, so 13 is kept with index 3 and the direction turns down. The final 10 is within 2
    /// of 9 and is skipped. Then 9 is appended, giving values 10, 13, 9 and indices 0, 3, 3, 0.
    /// </summary>
    protected override void ComputeReducedSeries(out double[] seriesData, out int[] sourceIndex)
    {
      var data = this.dataSource;
      bool firstAscending;
      if (data.Count < 2 || !this.TryGetInitialDirection(out firstAscending))
      {
        seriesData = new double[0];
        sourceIndex = new int[0];
        return;
      }

      double reversalAmount = this.style.ReversalAmount;
      List<double> resultData = new List<double>();
      List<int> resultIndexes = new List<int>();

      // base value
      double baseValue = data[0];
      resultData.Add(baseValue);
      resultIndexes.Add(0);

      double returnValue = baseValue;
      int returnIndex = 0;

      for (int i = 1; i < data.Count; i++)
      {
        double currentValue = data[i];
        if (this.style.ReversalType == RDL.ReversalType.Percent)
        {
          // In percent mode the amount is recomputed from the current extreme at every step. For
          // example, 5 percent of 200 gives a move of 10.
          reversalAmount = returnValue * this.style.ReversalAmount / 100.0;
        }

        if (firstAscending)
        {
          if (returnValue - reversalAmount <= currentValue && currentValue <= returnValue)
            continue;
          // The value added is the previous extreme, but the index recorded is that of the point
          // that caused the turn, not of the extreme.
          if (currentValue <= returnValue - reversalAmount)
          {
            resultData.Add(returnValue);
            resultIndexes.Add(i);

            firstAscending = false;
          }
        }
        else
        {
          if (returnValue < currentValue && currentValue <= returnValue + reversalAmount)
            continue;
          if (returnValue + reversalAmount <= currentValue)
          {
            resultData.Add(returnValue);
            resultIndexes.Add(i);

            firstAscending = true;
          }
        }
        // Reached only for a reversal or for a move further in the current direction, so
        // returnValue always holds the extreme of the current line.
        returnValue = currentValue;
        returnIndex = i;
      }

      // The last open line end is added unless it already equals the last stored value.
      if (resultData[resultData.Count - 1] != returnValue)
      {
        resultData.Add(returnValue);
        resultIndexes.Add(returnIndex);
      }

      resultIndexes.Add(0);

      seriesData = resultData.ToArray();
      sourceIndex = resultIndexes.ToArray();
    }

    /// <summary>
    /// Scans from the first value for the first point at least delta away from it. A fall sets
    /// descending, a rise sets ascending, and the result is true once either is found. If no point
    /// moves that far, it returns false. With a delta of zero the first point itself meets the rise
    /// test, so the direction is ascending.
    /// </summary>
    private bool TryGetInitialDirection(out bool firstAscending)
    {
      firstAscending = false;
      bool aborted = false;

      var data = this.dataSource;
      if (data.Count < 2)
        return aborted;

      double firstValue = data[0];
      double delta = this.style.ReversalAmount;
      if (this.style.ReversalType == RDL.ReversalType.Percent)
      {
        delta = firstValue * this.style.ReversalAmount / 100.0;
      }

      for (int i = 0; i < data.Count; i++)
      {
        double currentValue = data[i];
        if (currentValue <= firstValue - delta)
        {
          firstAscending = false;
          aborted = true;
        }
        else if (firstValue + delta <= currentValue)
        {
          firstAscending = true;
          aborted = true;
        }
        if (aborted)
          break;
      }

      return aborted;
    }

    private readonly ReversalStyle style;
  }

  /// <summary>
  /// Box-based reduction over paired low and high series. Each output tuple spans whole boxes of
  /// boxSize and is stored as a low in the reduced values and a high in HighSeriesData. A new tuple
  /// starts when the price moves against the trend by boxSize times reversalAmount.
  /// </summary>
  internal sealed class RenkoDataProvider : ReducedSeriesBase
  {
    public RenkoDataProvider(KagiStyle stylePaf, ICategoryLabelFormatter labelProvider, IChartDataSeries lowSeriesDataProvider, IChartDataSeries highSeriesDataProvider)
      : base(labelProvider, lowSeriesDataProvider)
    {
      this.highDataSource = highSeriesDataProvider;
      this.boxSize = stylePaf.BoxSize;
      this.reversalAmount = stylePaf.ReversalAmount;
    }

    /// <summary>
    /// Fewer than two points in either series gives empty arrays, including the high values. The
    /// first tuple's height is the first close-to-close move rounded down to whole boxes. For
    /// example, with boxSize 1, low 9, and highs 10 and 12.5, the first tuple is 9 to 11.
    /// </summary>
    protected override void ComputeReducedSeries(out double[] seriesData, out int[] sourceIndex)
    {
      var highData = this.highDataSource;
      var lowData = this.dataSource;

      // both low and high data series should present
      if (highData.Count < 2 || lowData.Count < 2)
      {
        seriesData = new double[0];
        sourceIndex = new int[0];
        highValues = new double[0];
        return;
      }

      List<double> tupleHigh = new List<double>();
      List<double> tupleLow = new List<double>();
      // Index of the current tuple
      List<int> tupleSrcIndex = new List<int>();

      // Creates a staircase around an array of high and low values
      double tupleRangeLimit = this.boxSize * this.reversalAmount;

      // Get the first two values of the high (close) series to 
      // verify the trend direction first as it has impact on the calculation
      // of the reversal or continuation of the trend.
      bool upwards = (highData[1] - highData[0]) >= this.boxSize;
      // initial trend direction
      bool isUp = upwards;

      // Set the initial low and high values in the first tuple. 
      double tupleHigh1;
      double tupleLow1;
      // Get the first tuple for the upward trend if close values are increasing.
      // Get the first tuple for the downward if close values are decreasing.
      int tupleIndex = 0;
      if (upwards)
      {
        tupleLow1 = lowData[0];
        tupleHigh1 = tupleLow1 + (Math.Floor((highData[1] - highData[0]) / this.boxSize) * this.boxSize);
      }
      else
      {
        tupleHigh1 = highData[0];
        tupleLow1 = tupleHigh1 - (Math.Floor((highData[0] - lowData[1]) / this.boxSize) * this.boxSize);
      }

      // Start looping at the second value in the close series 
      // to determine the high and low value of the tuple.
      for (int i = 1; i < highData.Count; i++)
      {
        // Current values to be compared
        double currentHigh = highData[i];
        double currentLow = lowData[i];

        if (upwards)
        {
          double altRange = (currentHigh - tupleHigh1);
          // If the bar reaches at least one box, the trend continues
          if (altRange >= this.boxSize)
          {
            tupleHigh1 += (this.boxSize * Math.Floor(altRange / this.boxSize));
          } // Otherwise check for a reversal
          else if (currentLow <= tupleHigh1 - tupleRangeLimit)
          {
            tupleLow.Add(tupleLow1);
            // Stored highs are one box above the tracked high, so each tuple covers its top box as
            // well.
            tupleHigh.Add(tupleHigh1 + this.boxSize);
            tupleSrcIndex.Add(tupleIndex);
            // A new tuple has to be created for the reversal
            tupleHigh1 -= this.boxSize;
            tupleLow1 = currentLow;
            tupleIndex = i;
            upwards = false;
          }
        }
        else
        {
          double altRange = (tupleLow1 - currentLow);
          // If the bar reaches at least one box, the trend continues
          if (altRange >= this.boxSize)
          {
            tupleLow1 -= (this.boxSize * Math.Floor(altRange / this.boxSize));
          }
          else if (currentHigh >= tupleLow1 + tupleRangeLimit)
          {
            tupleLow.Add(tupleLow1);
            tupleHigh.Add(tupleHigh1 + this.boxSize);
            tupleSrcIndex.Add(tupleIndex);
            // Create a new tuple as described above
            tupleHigh1 = currentHigh;
            // The new rising tuple starts one box above the old low and extends up to the current
            // high.
            tupleLow1 += this.boxSize;
            tupleIndex = i;
            upwards = true;
          }
        }
      }

      // The tuple still open when the loop ends is always appended, and then the trailing 0 is
      // added to the indices.
      tupleLow.Add(tupleLow1);
      tupleHigh.Add(tupleHigh1 + this.boxSize);
      tupleSrcIndex.Add(tupleIndex);

      // terminator
      tupleSrcIndex.Add(0);

      // Swap the first tuple for falling chart
      if (!isUp)
      {
        double tmp = tupleLow[0];
        tupleLow[0] = tupleHigh[0];
        tupleHigh[0] = tmp;
      }

      seriesData = tupleLow.ToArray();
      sourceIndex = tupleSrcIndex.ToArray();
      highValues = tupleHigh.ToArray();
    }

    /// <summary>
    /// The high bounds matching each reduced low, created on first access. Reading it triggers the
    /// same single computation as the reduced values.
    /// </summary>
    public IChartDataSeries HighSeriesData
    {
      get
      {
        if (this.highSeriesData == null)
        {
          this.highSeriesData = new RenkoHighSeriesData(this);
        }
        return this.highSeriesData;
      }
    }

    /// <summary>
    /// The highs are filled by ComputeReducedSeries as a side effect, so reading ReducedValues here
    /// is what computes them.
    /// </summary>
    private double[] ComputedUpLimitSeriesData
    {
      get
      {
        if (this.highValues == null)
        {
          int length = this.ReducedValues.Length; /* to cause calculation necessary array */
        }

        return this.highValues;
      }
    }

    /// <summary>
    /// Series view of the computed highs; no point is empty or a date.
    /// </summary>
    private class RenkoHighSeriesData : IChartDataSeries
    {
      private readonly RenkoDataProvider owner;

      public RenkoHighSeriesData(RenkoDataProvider owner)
      {
        this.owner = owner;
      }

      public int Count
      {
        get { return this.owner.ComputedUpLimitSeriesData.Length; }
      }

      public double this[int index]
      {
        get { return this.owner.ComputedUpLimitSeriesData[index]; }
      }

      public int DataGeneration
      {
        get { return 0; }
      }

      public bool IsEmpty(int index)
      {
        return false;
      }

      public bool IsDateTime
      {
        get { return false; }
      }
    }

    private readonly float boxSize;
    private readonly int reversalAmount;
    private readonly IChartDataSeries highDataSource;
    private IChartDataSeries highSeriesData; // HighSeriesData
    private double[] highValues;
  }

  /// <summary>
  /// Brackets the drawing of one shape. If both a handler and a device are present, construction
  /// begins a scene and Dispose draws the shape, so the drawing calls belong inside a using block.
  /// If either is missing, both steps do nothing.
  /// </summary>
  internal sealed class DrawingScope : IDisposable
  {
    public DrawingScope(ShapeHandler handler, Graphics3DBase device)
    {
      this.handler = handler;
      this.device = device;
      if (null != this.handler)
      {
        if (null != this.device)
          device.BeginSceneCore();
      }
    }

    public DrawingScope(ShapeHandler handler, Graphics3DBase device, int pointIndex)
      : this(handler, device)
    {
      this.pointIndex = pointIndex;
      this.hasPointIndex = true;
    }

    public DrawingScope(ShapeHandler handler, Graphics3DBase device, DrawParams drawParams)
      : this(handler, device)
    {
      this.drawParams = drawParams;
    }

    /// <summary>
    /// A null chart element means no handler, so the scope does nothing.
    /// </summary>
    public DrawingScope(ChartElement drawnObject, Graphics3DBase device)
      : this((drawnObject != null) ? drawnObject.ControlMouseHandler : null, device)
    {
    }

    public DrawingScope(ChartElement drawnObject, Graphics3DBase device, DrawParams drawParams)
      : this(drawnObject, device)
    {
      this.drawParams = drawParams;
    }

    public DrawingScope(ChartElement drawnObject, Graphics3DBase device, int pointIndex)
      : this(drawnObject, device)
    {
      this.pointIndex = pointIndex;
      this.hasPointIndex = true;
    }

    /// <summary>
    /// Draw parameters take priority over a point index. Either is set only by its own constructor,
    /// and with neither the plain shape is drawn.
    /// </summary>
    public void Dispose()
    {
      if (null != this.handler)
      {
        if (null != this.device)
        {
          if (null != this.drawParams)
            this.device.DrawShapeCore(this.handler, this.drawParams);
          else if (this.hasPointIndex)
            this.device.DrawShapeItem(this.handler, this.pointIndex);
          else this.device.DrawShapeCore(this.handler);
        }
      }
    }

    private readonly ShapeHandler handler;
    private readonly Graphics3DBase device;
    private readonly DrawParams drawParams;
    private readonly int pointIndex;
    private readonly bool hasPointIndex;
  }
}
