/*
 * Search dialog contract: Execute works on a source in a given mode and returns an integer result
 * by reference.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ISearchDialog
	{
		DialogResult Execute(object source, int mode, ref int result);
		DialogResult Execute(object source, int mode, ref int result, IWin32Window owner);
		event HelpEventHandler HelpRequested;
	}
}
