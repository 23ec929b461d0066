/*
 * Sets the row template and every existing row to one height; when the template already has that
 * height nothing changes, existing rows included.
 */
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	internal static class DataGridViewExtensions
	{
		public static void UpdateRowsHeight(this DataGridView dgv, int newHeight)
		{
			if (newHeight != dgv.RowTemplate.Height)
			{
				dgv.RowTemplate.Height = newHeight;
				for (int visibleRowIndex = 0; visibleRowIndex < dgv.RowCount; visibleRowIndex++)
					dgv.Rows[visibleRowIndex].Height = newHeight;

			}
		}
	}
}
