using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	/// <summary>
	/// Chooses how table column widths are determined.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum TableLayoutType
	{
		/// <summary>
		/// All columns in the table are set to have its width fixed as specified by the template author
		/// </summary>
		AutoLayout,
		/// <summary>
		/// the column is set to have its width defined based on the content of the cell located in the first row
		/// </summary>
		FixedLayout
	}
}
