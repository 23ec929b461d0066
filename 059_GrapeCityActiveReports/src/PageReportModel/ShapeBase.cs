using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents an RDL &lt;Shape> element ("Layout data and Formatting") in a <see cref="Report"/>.
	/// </summary>
	public abstract class ShapeBase : ReportItem
	{
		/// <summary>
		/// New shapes start as a rectangle.
		/// </summary>
		private ExpressionInfo _shapeStyle = ExpressionInfo.FromString("Rectangle");

		/// <summary>
		/// Initializes a new instance of the <see cref="ShapeBase"/> class.
		/// </summary>
		protected ShapeBase()
		{
			this.RoundingRadius = new RoundingRadius();
		}

		/// <summary>
		/// Gets or sets RoundingRadius.
		/// </summary>
		public RoundingRadius RoundingRadius { get; set; }

		/// <summary>
		/// Gets or sets the style used to draw the shape.
		/// </summary>
		public ExpressionInfo ShapeStyle
		{
			get
			{
				return this._shapeStyle;
			}
			set
			{
				// The expression is checked against the ShapeStyle enum before it is stored, so a
				// rejected value leaves the old style in place.
				ValidationUtils.ValidateEnum(value, typeof(ShapeStyle));
				this._shapeStyle = value;
			}
		}
	}
}
