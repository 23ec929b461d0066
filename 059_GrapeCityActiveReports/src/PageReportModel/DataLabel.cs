using System;
using System.Collections;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     A data label represents the data used to describe the data from a column, pie, or bar slice.
	///     <para />
	///     The data label points back to the data point being represented.
	/// </summary>
	[Serializable]
	public sealed class DataLabel : IValidateable
	{
		private bool _visible;
		private Position _position;
		private int? _rotation;
		/// <summary>
		/// Value starts as an empty expression, so Validate can read Value.Expression right away;
		/// if null is assigned, that read throws.
		/// </summary>
		private ExpressionInfo _value = ExpressionInfo.EmptyString;

    /// <summary>
    /// Constructs an instance of <see cref="DataLabel"/>
    /// </summary>
    public DataLabel()
		{
      Style = new Style();
    }

		/// <summary>
		///     Indicates whether the data label for a point is displayed on the chart.
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		/// <summary>
		///     Style of the data label. <seealso cref="Style" />
		/// </summary>
		public Style Style { get; set; }

		/// <summary>
		///     Value for the data label of the data point.
		/// </summary>
		public ExpressionInfo Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		///     Position of the data label relative to the point.
		/// </summary>
		public Position Position
		{
			get
			{
				return _position;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(Position));
				_position = value;
			}
		}

		/// <summary>
		///     Rotation of the data label.
		/// </summary>
		public int? Rotation
		{
			get
			{
				return _rotation;
			}
			set
			{
				// Rotation is limited to -90 through 90 degrees; null is passed to the check and
				// means no explicit rotation.
				ValidationUtils.ValidateInteger(value, -90, 90);
				_rotation = value;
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
      // Unlike Axis, the message argument here is the raw Expression text rather than the
      // ExpressionInfo itself.
      ExpressionValidator.ValidateExpression(Value, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(DataLabel), "Value", Value.Expression }, this);
      if (Style != null)
		  {
        entries.AddRange(Style.Validate(context));
		  }
      return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
    }
  }
}
