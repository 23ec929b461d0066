using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Written from its callers (the layer lists of both designers): a grid bound to a list of
	/// items that shows only the properties named in its column descriptors, with their header
	/// text and alignment.
	/// </summary>
	public class CustomGridView : DataGridView
	{
		private readonly Dictionary<string, CustomGridViewColumnDescriptor> _visibleColumns;

		public CustomGridView(Dictionary<string, CustomGridViewColumnDescriptor> visibleColumns)
		{
			_visibleColumns = visibleColumns ?? new Dictionary<string, CustomGridViewColumnDescriptor>();
			AutoGenerateColumns = true;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			RowHeadersVisible = false;
			MultiSelect = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		}

		/// <summary>Binds the items (null clears the grid) and lays out the described columns.</summary>
		public void UpdateView(IEnumerable items)
		{
			DataSource = items as IList ?? items?.Cast<object>().ToList();
			foreach (DataGridViewColumn column in Columns)
			{
				CustomGridViewColumnDescriptor descriptor;
				column.Visible = _visibleColumns.TryGetValue(column.DataPropertyName, out descriptor);
				if (descriptor == null)
					continue;
				column.Name = column.DataPropertyName;
				column.HeaderText = descriptor.HeaderText;
				column.DefaultCellStyle.Alignment = descriptor.Alignment;
				column.HeaderCell.Style.Alignment = descriptor.Alignment;
			}
		}

		/// <summary>Repaints the grid after the theme's colours change.</summary>
		public void UpdateUI()
		{
			Invalidate(true);
		}
	}

	/// <summary>Header text and alignment of one grid column, keyed by the item's property name.</summary>
	public sealed class CustomGridViewColumnDescriptor
	{
		public string HeaderText { get; set; }

		public DataGridViewContentAlignment Alignment { get; set; }
	}
}
