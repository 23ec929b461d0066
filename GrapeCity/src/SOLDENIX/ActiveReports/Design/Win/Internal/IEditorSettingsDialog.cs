/*
 * Contract for the editor settings dialog. It is shown plainly or through Execute with a settings
 * tab, optionally owned by a window, and works on the assigned syntax settings.
 */
using System.Windows.Forms;
using VelneNo.Editor.Dialogs;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IEditorSettingsDialog
	{
		DialogResult ShowDialog();
		DialogResult ShowDialog(IWin32Window owner);
		DialogResult Execute(EditorSettingsTab tab);
		DialogResult Execute(EditorSettingsTab tab, IWin32Window owner);
		ISyntaxSettings SyntaxSettings { get; set; }
		event HelpEventHandler HelpRequested;
	}
}
