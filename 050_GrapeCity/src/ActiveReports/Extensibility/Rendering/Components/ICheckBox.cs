using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a CheckBox element
	/// </summary>
	public interface ICheckBox : ITextItem
	{
		/// <summary>
		/// Determines if checkbox is checked.
		/// </summary>
		bool Checked { get; }

		/// <summary>
		/// Location of text relative to checkbox.
		/// </summary>
		CheckAlignment CheckAlignment { get; }
	}
}
