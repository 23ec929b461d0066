using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Drawing
{
	/// <summary>
	/// Represents text alignment information. This class cannot be inherited.
	/// </summary>
	public sealed class StringFormat
	{
		/// <summary>
		/// Gets or sets horizontal alignment of the string.
		/// </summary>
		public StringAlignment Alignment { get; set; }

		/// <summary>
		/// Gets or sets vertical alignment of the string.
		/// </summary>
		public StringAlignment LineAlignment { get; set; }
	}
}
