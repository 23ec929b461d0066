using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	// Written for the build: declared nowhere; from its callers (the toolstrips call it once all their text box items exist).
	internal static class ToolStripTextBoxDisposeHelper
	{
		/// <summary>
		/// Disposes the hosted text box of each ToolStripTextBox on the strip when the strip is disposed,
		/// so that no text box stays alive after the strip is gone.
		/// </summary>
		public static void CreateToolStripDisposeHelpers(ToolStrip toolStrip)
		{
			foreach (ToolStripTextBox item in toolStrip.Items.OfType<ToolStripTextBox>().ToArray())
			{
				ToolStripTextBox textBox = item;
				toolStrip.Disposed += (s, e) => textBox.TextBox.Dispose();
			}
		}
	}
}
