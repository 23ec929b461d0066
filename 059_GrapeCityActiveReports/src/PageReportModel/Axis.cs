using System;
using System.Collections;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Axes are the X, Y, Z, and Y2 scales of a chart.
	/// </summary>
	[Serializable]
	public sealed class Axis : IValidateable
	{
		private bool _visible;
		private Style _style;
		private bool _margin;
		private TickMark _majorTickMarks;
		private TickMark _minorTickMarks;
		private ExpressionInfo _majorInterval;
		private ExpressionInfo _minorInterval;
		private bool _reverse;
		private ExpressionInfo _crossAt;
		private bool _interlaced;
		private bool _scalar;
		private ExpressionInfo _min;
		private ExpressionInfo _max;
		private bool _logScale;
		private ExpressionInfo _endCap;
		private Length _offset;

		/// <summary>
		/// Constructs an instance of <see cref="Axis"/>
		/// </summary>
		public Axis()
		{
			// initialize with blanks first
			_majorInterval = ExpressionInfo.EmptyString;
			// The five numeric expressions start as empty strings rather than null, so Validate
			// can always pass them to the expression validator without a null check.
			_minorInterval = ExpressionInfo.EmptyString;
			_crossAt = ExpressionInfo.EmptyString;
			_min = ExpressionInfo.EmptyString;
			_max = ExpressionInfo.EmptyString;

			// Axis defaults are an 8pt font with a 0.25pt solid dark gray border; GridLines and
			// ReferenceLine apply their own border defaults in the same way.
			_style = new Style();
			_style.FontSize = ExpressionInfo.FromString("8pt");
			_style.BorderColor.Default = ExpressionInfo.FromString("DarkGray");
			_style.BorderStyle.Default = ExpressionInfo.FromString("Solid");
			_style.BorderWidth.Default = ExpressionInfo.FromString("0.25pt");
			_endCap = ExpressionInfo.FromString("None");
      // Set through the property so the default also passes the 0 to 160in range check.
      Offset = DefaultOffset;
		}

		/// <summary>
		///     Indicates whether the axis is displayed.
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		/// <summary>
		///     Style of the axis.
		/// </summary>
		public Style Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		///     Title of the axis.
		/// </summary>
		public ChartAxisTitle Title { get; set; } = new ChartAxisTitle();

		/// <summary>
		///     true     if a margin is applied when crossing points are specified.
		///     false     otherwise.
		/// </summary>
		public bool Margin
		{
			get { return _margin; }
			set { _margin = value; }
		}

		/// <summary>
		/// <para>Specifies whether a major tick mark is drawn for each interval.</para>
		/// <para><see cref="GrapeCity.ActiveReports.PageReportModel.TickMark.None"/> is the default value in this property.</para>
		/// </summary>
		/// <remarks>
		/// See <see cref="GrapeCity.ActiveReports.PageReportModel.TickMark"/> for all possible examples.
		/// </remarks>
		public TickMark MajorTickMarks
		{
			get
			{
				return _majorTickMarks;
			}
			set
			{
				// Rejects values that are not defined members of TickMark, such as a cast integer,
				// at assignment time.
				ValidationUtils.ValidateEnum(value, typeof(TickMark));
				_majorTickMarks = value;
			}
		}

		/// <summary>
		/// <para>Specifies whether a minor tick mark is drawn for each interval.</para>
		/// <para><see cref="GrapeCity.ActiveReports.PageReportModel.TickMark.None"/> is the default value in this property.</para>
		/// </summary>
		/// <remarks>
		/// See <see cref="GrapeCity.ActiveReports.PageReportModel.TickMark"/> for all possible examples.
		/// </remarks>
		public TickMark MinorTickMarks
		{
			get
			{
				return _minorTickMarks;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(TickMark));
				_minorTickMarks = value;
			}
		}

		/// <summary>
		/// <para>Style of the gridlines for each major tick interval.</para>
		/// </summary>
		public GridLines MajorGridLines { get; set; } = new GridLines();

		/// <summary>
		/// <para>Style of the gridlines for each minor tick interval.</para>
		/// </summary>
		public GridLines MinorGridLines { get; set; } = new GridLines();

		/// <summary>
		///     Size of intervals on the axis, a constant value or expression.
		/// </summary>
		public ExpressionInfo MajorInterval
		{
			get { return _majorInterval; }
			set
			{
				// The full double range is accepted, so this setter only checks the value's form,
				// not its magnitude; Min above Max is not rejected here.
				ValidationUtils.ValidateDouble(value, double.MinValue, double.MaxValue);
				_majorInterval = value;
			}
		}

		/// <summary>
		///     Specifies the size of minor tick intervals on the axis.
		/// </summary>
		public ExpressionInfo MinorInterval
		{
			get { return _minorInterval; }
			set
			{
				ValidationUtils.ValidateDouble(value, double.MinValue, double.MaxValue);
				_minorInterval = value;
			}
		}

		/// <summary>
		///     Indicates whether the direction of the axis is reversed.
		/// </summary>
		public bool Reverse
		{
			get { return _reverse; }
			set { _reverse = value; }
		}

		/// <summary>
		///     Indicates that this axis crosses exactly at a series value.
		/// </summary>
		/// <remarks>
		///     Does not apply to pie, bubble, or X-Y charts.
		/// </remarks>
		public ExpressionInfo CrossAt
		{
			get
			{
				return _crossAt;
			}
			set
			{
				ValidationUtils.ValidateDouble(value, double.MinValue, double.MaxValue);
				_crossAt = value;
			}
		}

		/// <summary>
		///     Interlace the alternating minor tick marks on the axis using the style for gridline color, style,
		///     and width.
		/// </summary>
		public bool Interlaced
		{
			get { return _interlaced; }
			set { _interlaced = value; }
		}

		/// <summary>
		///     Indicates whether values on the axis represent equally spaced intervals if a true scalar axis.
		/// </summary>
		public bool Scalar
		{
			get { return _scalar; }
			set { _scalar = value; }
		}

		/// <summary>
		///     Minimum numeric value of queried data generated for the axis.
		/// </summary>
		public ExpressionInfo Min
		{
			get { return _min; }
			set
			{
				ValidationUtils.ValidateDouble(value, double.MinValue, double.MaxValue);
				_min = value;
			}
		}

		/// <summary>
		///     Maximum numeric value of queried data generated for the axis.
		/// </summary>
		public ExpressionInfo Max
		{
			get { return _max; }
			set
			{
				ValidationUtils.ValidateDouble(value, double.MinValue, double.MaxValue);
				_max = value;
			}
		}

		/// <summary>
		///     Indicates whether the axis uses a logarithmic scale.
		/// </summary>
		public bool LogScale
		{
			get { return _logScale; }
			set { _logScale = value; }
		}

		/// <summary>
		///     Rotation applied to the axis labels.
		/// </summary>
		public AxisLabelOrientation LabelsTextOrientation { get; set; }

		/// <summary>
		///     Specifies whether ticks and lines on dynamically generated axis scale extend to include a full bar width, marker
		///     size, or bubble size in the category and value axes.
		/// </summary>
		public ExpressionInfo EndCap
		{
			get
			{
				return _endCap;
			}
			set
			{
				// Unlike the other expression properties, EndCap has no setter check; a bad value
				// surfaces only when Validate runs.
				_endCap = value;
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
      // Child parts are validated first, and their entries come before this axis's own expression
      // errors in the result.
      ArrayList entries = new ArrayList();
      if (Style != null)
      {
        entries.AddRange(Style.Validate(context));
      }
      // Minor gridlines are validated before major ones, so their entries come first.
      if (MinorGridLines != null)
      {
        entries.AddRange(MinorGridLines.Validate(context));
      }
      if (MajorGridLines != null)
      {
        entries.AddRange(MajorGridLines.Validate(context));
      }
      if (Title != null)
      {
        entries.AddRange(Title.Validate(context));
      }
      // The arguments fill the "InvalidUnnamedElementExpression" message with the owning type, the
      // property name and the offending expression.
      ExpressionValidator.ValidateExpression(_majorInterval, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Axis), "MajorInterval", _majorInterval }, this);
      ExpressionValidator.ValidateExpression(_minorInterval, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Axis), "MinorInterval", _minorInterval }, this);
      ExpressionValidator.ValidateExpression(_crossAt, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Axis), "CrossAt", _crossAt }, this);
      ExpressionValidator.ValidateExpression(_min, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Axis), "Min", _min }, this);
      ExpressionValidator.ValidateExpression(_max, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Axis), "Max", _max }, this);
      ExpressionValidator.ValidateExpression(_endCap, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Axis), "EndCap", _endCap }, this);
      // ReferenceLine is not validated here, so a bad reference line style is never reported
      // through the axis.
      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }

    /// <summary>
    /// Describes the location of the X-axis or Y-axis
    /// </summary>
    public enum AxisLocation
		{
			/// <summary>
			/// Indicates an X-axis or an Y-axis located on the left for the vertically rendered chart.
			/// </summary>
			Left,
			/// <summary>
			/// Indicates an Y-axis located on the right for the vertically rendered chart.
			/// </summary>
			Right
		}

		/// <summary>
		/// Specifies a location for placing an axis.
		/// </summary>
		public AxisLocation Location { get; set; }

		/// <summary>
		/// Specifies the name for Axis.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Specifies the distance for placing an axis.
		/// </summary>
		public Length Offset
		{
			get { return _offset; }
			set
			{
				// Offset must stay between zero and 160 inches inclusive; values outside that
				// range fail here at assignment.
				ValidationUtils.ValidateLength(value, Length.Zero, new Length("160in"));
				_offset = value;
			}
		}

		/// <summary>
		/// Gets a default value of the Offset property.
		/// </summary>
		public Length DefaultOffset { get { return Length.Zero; } }

		/// <summary>
		///     Specifies the bounds of a reference line.
		/// </summary>
		public ReferenceLine ReferenceLine { get; set; } = new ReferenceLine();
	}
}
