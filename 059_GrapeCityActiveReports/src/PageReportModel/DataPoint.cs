using System;
using System.Collections;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Defines how data is plotted on the chart.
	/// </summary>
	[Serializable]
	public sealed class DataPoint : IValidateable
	{
		private bool _showBeginEndMarkersOnly;
		/// <summary>
		/// ToolTip starts as an empty expression rather than null.
		/// </summary>
		private ExpressionInfo _toolTip = ExpressionInfo.EmptyString;
		private string _dataElementName = "";
		/// <summary>
		/// Data points are output by default unless DataElementOutput is changed.
		/// </summary>
		private DataElementOutput _dataElementOutput = DataElementOutput.Output;

    /// <summary>
    /// Constructs an instance of <see cref="DataPoint"/>
    /// </summary>
    public DataPoint()
		{
      Style = new Style();
			// The point's border color default is an empty expression.
			Style.BorderColor.Default = ExpressionInfo.FromString(string.Empty);
    }

		/// <summary>
		///     Collection of data values that describe this DataPoint.
		/// </summary>
		/// <remarks>
		///     There can only be a single value per value axis per data point.
		/// </remarks>
		public DataValueCollection DataValues { get; } = new DataValueCollection();

		/// <summary>
		///     Data label for this data point.
		/// </summary>
		public DataLabel DataLabel { get; set; } = new DataLabel();

		/// <summary>
		///     Link for this data point.
		/// </summary>
		public Action Action { get; set; } = new Action();

		/// <summary>
		///     Style for this point.
		/// </summary>
		public Style Style { get; set; }

		/// <summary>
		///     Marker for this point.
		/// </summary>
		public Marker Marker { get; set; } = new Marker();

		/// <summary>
		///     Name of the element being output.
		/// </summary>
		public string DataElementName
		{
			get { return _dataElementName; }
			set
			{
				if (value == null)
				{
					// Null is stored as an empty string, so the getter never returns null.
					value = "";
				}
				_dataElementName = value;
			}
		}

		/// <summary>
		///     Signals whether to output this element that this point represents.
		/// </summary>
		public DataElementOutput DataElementOutput
		{
			get
			{
				return _dataElementOutput;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(DataElementOutput));
				_dataElementOutput = value;
			}
		}

		/// <summary>
		///     Indicates whether only the begin and end value markers are displayed on a line chart.
		/// </summary>
		public bool ShowBeginEndMarkersOnly
		{
			get { return _showBeginEndMarkersOnly; }
			set { _showBeginEndMarkersOnly = value; }
		}

		/// <summary>
		///     Value for the tooltip of the data point.
		/// </summary>
		public ExpressionInfo ToolTip
		{
			get { return _toolTip; }
			set { _toolTip = value; }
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
      // Missing data values are reported as one error, and the loop below still runs, so nulls
      // inside a non-empty collection are reported too.
      if (DataValues.Count == 0)
      {
        ValidationReportException ex = ValidationReportException.MissingRequiredElement(nameof(DataPoint), "DataValues");
        entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
      }
      foreach (var dataValue in DataValues)
      {
        // Each null entry in DataValues adds its own missing-"Value" error instead of causing an
        // exception, so one bad slot does not hide the other errors.
        if (dataValue != null)
        {
          entries.AddRange(dataValue.Validate(context));
        }
        else
        {
          ValidationReportException ex = ValidationReportException.MissingRequiredElement("DataValue", "Value");
          entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
        }
      }
		  if (DataLabel != null)
		  {
        entries.AddRange(DataLabel.Validate(context));
		  }
      if (Style != null)
		  {
        entries.AddRange(Style.Validate(context));
		  }
      if (Marker != null)
      {
        entries.AddRange(Marker.Validate(context));
      }
      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
	}
}
