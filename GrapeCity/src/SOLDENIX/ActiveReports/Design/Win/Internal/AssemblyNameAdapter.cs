/*
 * Binds the selected row of a DataGridView to a string: a selection change reports the first
 * selected cell's text, and a pushed value selects the row whose first cell holds that text.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AssemblyNameAdapter : ControlAdapter<string>
	{
		private readonly DataGridView _grid;

		public AssemblyNameAdapter(DataGridView grid)
		{
			if (grid == null)
			{
				throw new ArgumentNullException(nameof(grid));
			}
			_grid = grid;
			_grid.SelectionChanged += SelectedValueChanged;
		}

		private void SelectedValueChanged(object sender, EventArgs e)
		{
			if (_grid.SelectedCells.Count > 0)
				OnContentChanged(_grid.SelectedCells[0].Value?.ToString());
		}

		protected override void SetValueImpl(string value)
		{
			if (value == null)
				return;
			// No search is done when the value already matches the selection. Otherwise the first
			// row with an equal first cell is selected and made current, and an unmatched value
			// leaves the selection as it is.
			if (_grid.SelectedCells.Count == 0 || value != _grid.SelectedCells[0].Value?.ToString())
			{
				for (int i = 0; i < _grid.Rows.Count; i++)
				{
					if (_grid.Rows[i].Cells[0].Value?.ToString() == value.ToString())
					{
						_grid.Rows[i].Selected = true;
						_grid.CurrentCell = _grid.Rows[i].Cells[0];
						return;
					}
				}
			}
		}

		public override void Dispose()
		{
			_grid.SelectionChanged -= SelectedValueChanged;
		}
	}
}
