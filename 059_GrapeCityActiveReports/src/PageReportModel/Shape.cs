using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// <para>
	/// Represents an RDL &lt;Shape> element ("Layout data and Formatting") in a <see cref="Report"/>.
	/// </para>
	/// </summary>
	[LocalizedDisplayName("ShapeDisplayName")]
	[ToolboxItem(false)]
	public sealed class Shape : ShapeBase
	{
		/// <summary>
		/// Gets or sets an expression to be used to generate an accessibility-friendly value of a text box (likely, to be displayed as a tool tip).
		/// </summary>
		public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Initializes a new instance of the <see cref="Shape"/> class.
		/// </summary>
		public Shape()
		{
			// Shapes default to a solid border; this runs after the base constructor has set up
			// Style.
			Style.BorderStyle.Default = ExpressionInfo.FromString("Solid");
		}
	}
}
