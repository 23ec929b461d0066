// Written for the build: the interface the main window of the SLP client implements (MainForm).
// The screens reach their host through it to open and close their sub-screens.
using System.Windows.Forms;

namespace Teltavik.Slp.UI
{
	/// <summary>
	/// The MDI parent window that hosts the client's screens.
	/// </summary>
	public interface IParentForm
	{
		void ShowNextForm(Form frm);
		void ReturnForm();
	}
}
