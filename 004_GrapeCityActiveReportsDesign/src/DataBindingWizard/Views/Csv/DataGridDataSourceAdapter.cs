using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Links a data grid's data source to a value: a set value becomes the grid's data source, and a data source the grid
	/// is given otherwise is reported. Written from its callers (the CSV editors' preview grids); declared in no file of
	/// the tree.
	/// </summary>
	internal sealed class DataGridDataSourceAdapter : ControlAdapter<object>
	{
		private readonly DataGridView _grid;
		private bool _setting;

		public DataGridDataSourceAdapter(DataGridView grid)
		{
			_grid = grid ?? throw new ArgumentNullException(nameof(grid));
			_grid.DataSourceChanged += OnDataSourceChanged;
		}

		private void OnDataSourceChanged(object sender, EventArgs e)
		{
			if (!_setting)
				OnContentChanged(_grid.DataSource);
		}

		protected override void SetValueImpl(object value)
		{
			if (ReferenceEquals(_grid.DataSource, value))
				return;
			_setting = true;
			try
			{
				_grid.DataSource = value;
			}
			finally
			{
				_setting = false;
			}
		}

		public override void Dispose()
		{
			_grid.DataSourceChanged -= OnDataSourceChanged;
		}
	}
}
