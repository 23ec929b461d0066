using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Represents a control used as a dropdown list.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public interface IPopUp
	{
		/// <summary>
		/// Notifies that a control is hided.
		/// </summary>
		void Hided();

		/// <summary>
		/// Notifies that a control is shown.
		/// </summary>
		void Shown();
	}
}
