using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Wrapper for DataGridView.
    /// </summary>
    internal class AssemblyFilterAdapter : ControlAdapter<string>
    {
        /// <summary>
        /// Applies the filter one way, from the model to row visibility. It raises no change of its
        /// own, so Dispose has nothing to release.
        /// </summary>
        private readonly DataGridView _grid;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyFilterAdapter"/> class.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <exception cref="ArgumentNullException"><paramref name="grid" /> is <see langword="null" />.</exception>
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
            // Null leaves the visibility as it is.
            if (value == null)
                return;

            for (int i = 0; i < _grid.Rows.Count; ++i)
            {
                // Case-insensitive prefix match on the name column. For example, "sys" keeps
                // "System.Data" and hides "Microsoft.CSharp". An empty filter shows all rows.
                if (_grid.Rows[i].Cells[0].Value.ToString().StartsWith(value, StringComparison.OrdinalIgnoreCase))
                    _grid.Rows[i].Visible = true;
                else
                    _grid.Rows[i].Visible = false;

            }
        }
    }
}
