using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Represents a collection of points that are plotted on the chart using common shape, color, and label properties.
	///     Each series can be of a different type. Note that not all combinations are supported.
	/// </summary>
	[Serializable]
	public sealed class ChartSeries : IValidateable
	{
		private ChartSeriesPlotType _plotType;
		private ChartType _type;
		/// <summary>
		/// The field starts as Plain before the constructor runs, so the Type setter in the
		/// constructor checks the pair against a defined subtype.
		/// </summary>
		private ChartSubtype _subtype = ChartSubtype.Plain;

    /// <summary>
    /// Constructs an instance of <see cref="ChartSeries"/>
    /// </summary>
    public ChartSeries()
		{
			// Type is assigned before Subtype because each setter checks the new value together
			// with the current value of the other.
			Type = DefaultType;
			Subtype = DefaultSubtype;
		}

		/// <summary>
		///     Collection of data points and non-aggregate expressions grouping the data that define the series.
		/// </summary>
		public DataPointCollection DataPoints { get; } = new DataPointCollection();

		/// <summary>
		///     Plot type of the series, either Auto, PrimaryAxis, or SecondaryAxis.
		/// </summary>
		public ChartSeriesPlotType PlotType
		{
			get
			{
				return _plotType;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(ChartSeriesPlotType));
				_plotType = value;
			}
		}

    /// <summary>
    /// Performs the validation of the part object
    /// </summary>
    /// <param name="context">The report context <see cref="ValidationContext"/>, can not be null</param>
    /// <returns>An array of <see cref="ValidationEntry" /></returns>
	  public ValidationEntry[] Validate(ValidationContext context)
	  {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }
      var entries = new ArrayList();
      // A series with no data points is reported as an error, but validation goes on so that
      // errors from any other parts are still collected.
      if (DataPoints.Count == 0)
      {
        ValidationReportException ex = ValidationReportException.MissingRequiredElement(nameof(ChartSeries), "DataPoints");
        entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
      }
      foreach (var dataPoint in DataPoints)
      {
        // Each data point adds its own entries, so one Validate call reports every data point at
        // once.
        entries.AddRange(dataPoint.Validate(context));
      }
      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }

    /// <summary>
    /// Default series type
    /// </summary>
    public ChartType DefaultType { get { return ChartType.Column; } }

    /// <summary>
    /// Default series subtype
    /// </summary>
    public ChartSubtype DefaultSubtype { get { return ChartSubtype.Plain; } }

		/// <summary>
		///     Type of chart visualization, be it bar, column, line, or point.
		/// </summary>
		public ChartType Type
		{
			get { return _type; }
			set
			{
				// Type and Subtype are checked as a pair on every assignment; ValidateType
				// currently accepts every combination.
				ValidateType(value, Subtype);
				_type = value;
			}
		}

		/// <summary>
		///     Subtype of chart visualization, be it plain, smooth, or stacked.
		/// </summary>
		public ChartSubtype Subtype
		{
			get { return _subtype; }
			set
			{
				ValidateType(Type, value);
				_subtype = value;
			}
		}

		/// <summary>
		///     The name of the value axis for this series
		/// </summary>
		public string ValueAxisName { get; set; }

		/// <summary>
		///     Checks Validity of the combination of Series Type and Subtype.
		/// </summary>
		/// <param name="type">Chart Type</param>
		/// <param name="subtype">Chart SubType</param>
		private static void ValidateType(ChartType type, ChartSubtype subtype)
    {
		}
	}
}
