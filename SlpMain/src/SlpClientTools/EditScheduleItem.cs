// Written for the build: the schedule item editor that the main window checks before it leaves the
// current screen (MainForm.treeViewMenu_BeforeSelect and treeViewMenu_GotFocus).
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Editor of one scheduled operation.
	/// </summary>
	public class EditScheduleItem : FormEx
	{
		/// <summary>True while an entry of the editor holds an error.</summary>
		public bool m_bIsError;

		/// <summary>
		/// Brings the editor with the error back to the front.
		/// </summary>
		public void SetErrorFocus()
		{
			Activate();
		}
	}
}
