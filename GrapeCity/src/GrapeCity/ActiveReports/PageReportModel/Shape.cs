using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a rectangle with no content. It can be used as a container or decorative element.
	/// </summary>
	[LocalizedDisplayName("ShapeDisplayName")]
	[ToolboxItem(false)]
	public sealed class Shape : ShapeBase
	{
		/// <summary>
		/// A text description of the shape for use by screen readers and other accessibility aids.
		/// </summary>
		public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Shape()
		{
			// Shapes draw a solid border unless a style says otherwise.
			Style.BorderStyle.Default = ExpressionInfo.FromString("Solid");
		}
	}

	/// <summary>
	/// Base class for any rectangular report object.
	/// </summary>
	abstract public class ShapeBase : ReportItem
	{
		private ExpressionInfo _shapeStyle = ExpressionInfo.Parse("Rectangle");

		/// <summary>
		/// Instance of <see cref="RoundingRadius"/>.
		/// </summary>
		public RoundingRadius RoundingRadius { get; set; }

        /// <summary>
        /// How the rectangle should be presented for user interaction. This will be determined at runtime. Allowable values are Auto, LeftArrow, RightArrow, UpArrow, DownArrow, and Rectangle.
        /// </summary>
        public ExpressionInfo ShapeStyle
        {
            get { return _shapeStyle; }
            set
            {
                // The style must name a ShapeStyle value; anything else is rejected.
                ReportValidator.ValidateEnum(value, typeof (ShapeStyle));
                _shapeStyle = value;
            }
        }

		/// <summary>
		/// Initializes a new <see cref="ShapeBase"/> instance.
		/// </summary>
		protected ShapeBase()
		{
			RoundingRadius = new RoundingRadius();
		}
	}
}
