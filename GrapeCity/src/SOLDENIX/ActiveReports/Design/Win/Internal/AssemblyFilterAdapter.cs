/*
 * Filters the rows of a DataGridView by a string value, showing only rows whose first cell starts
 * with it; nothing is reported back, so Dispose has no handlers to release.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AssemblyFilterAdapter : ControlAdapter<string>
	{
		private readonly DataGridView _grid;

		public AssemblyFilterAdapter(DataGridView grid)
		{
			if (grid == null)
			{
				throw new ArgumentNullException(nameof(grid));
			}
			_grid = grid;
		}

		public override void Dispose()
		{
		}

		protected override void SetValueImpl(string value)
		{
			if (value == null)
				return;
			// Prefix matching ignores case: "sys" keeps "System.Data" visible and hides
			// "mscorlib", and an empty string shows every row.
			for (int i = 0; i < _grid.Rows.Count; i++)
			{
				if (_grid.Rows[i].Cells[0].Value.ToString().StartsWith(value, StringComparison.OrdinalIgnoreCase))
					_grid.Rows[i].Visible = true;
				else
					_grid.Rows[i].Visible = false;
			}

		}
	}
}
