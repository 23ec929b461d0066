/*
 * Connects a grid's row selection to a string value in both directions. When the user selects, the
 * first selected cell's text is reported through OnContentChanged. When the value is set, the
 * first row whose first cell matches is selected and made current. Dispose detaches the
 * SelectionChanged handler that the constructor attaches.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Wrapper for DataGridView.
    /// </summary>
    internal class AssemblySelectionAdapter : ControlAdapter<string>
    {
        private readonly DataGridView _grid;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblySelectionAdapter"/> class.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <exception cref="ArgumentNullException"><paramref name="grid" /> is <see langword="null" />.</exception>
        public AssemblySelectionAdapter(DataGridView grid)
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
            // Nothing is reported while the selection is empty. A null cell value is passed on as
            // null rather than as text.
            if (_grid.SelectedCells.Count > 0)
                OnContentChanged(_grid.SelectedCells[0].Value?.ToString());
        }

        protected override void SetValueImpl(string value)
        {
            if (value == null)
                return;

            // The search runs only when nothing is selected or the selection differs, so setting
            // the value already shown does not reselect it. For example, setting "A" while "A" is
            // selected does nothing.
            if (_grid.SelectedCells.Count == 0 || value != _grid.SelectedCells[0].Value?.ToString())
            {
                for (int i = 0; i < _grid.Rows.Count; ++i)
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
