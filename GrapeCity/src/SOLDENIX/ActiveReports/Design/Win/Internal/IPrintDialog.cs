/*
 * Print dialog contract holding print options and the allowed options, each with a reset call,
 * plus a file name.
 */
using System.Windows.Forms;
using VelneNo.Editor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IPrintDialog
	{
		DialogResult ShowDialog();
		DialogResult ShowDialog(IWin32Window owner);
		void ResetOptions();
		void ResetAllowedOptions();
		PrintOptions Options { get; set; }
		PrintOptions AllowedOptions { get; set; }
		string FileName { get; set; }
		event HelpEventHandler HelpRequested;
	}
}
