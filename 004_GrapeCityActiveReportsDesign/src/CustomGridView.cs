using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Written from its callers (the layer lists of both designers): a grid bound to a list of
	/// items that shows only the properties named in its column descriptors, with their header
	/// text and alignment.
	/// </summary>
	public class CustomGridView : DataGridView, IColorableControl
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

		/// <summary>The layer list's theme colours: the grid, its cells, the selected cell and the column headers.</summary>
		[System.ComponentModel.Browsable(false)]
		public IEnumerable<ColorableElement> GetElements()
		{
			// Header visual styles are off, or the header colours are not drawn.
			EnableHeadersVisualStyles = false;
			ColorableElement Element(ControlType control, ElementType element, System.Action<Color> apply) =>
				new ColorableElement { ControlType = control, ElementType = element, ApplyColor = apply };
			return new[]
			{
				Element(ControlType.LayerList, ElementType.Background, c => BackgroundColor = c),
				Element(ControlType.LayerList, ElementType.Text, c => ForeColor = c),
				Element(ControlType.LayerList, ElementType.Border, c => GridColor = c),
				Element(ControlType.LayerListCell, ElementType.Background, c => DefaultCellStyle.BackColor = c),
				Element(ControlType.LayerListCell, ElementType.Text, c => DefaultCellStyle.ForeColor = c),
				Element(ControlType.LayerListCellSelected, ElementType.Background, c => DefaultCellStyle.SelectionBackColor = c),
				Element(ControlType.LayerListCellSelected, ElementType.Text, c => DefaultCellStyle.SelectionForeColor = c),
				Element(ControlType.LayerListHeaderCell, ElementType.Background, c => ColumnHeadersDefaultCellStyle.BackColor = c),
				Element(ControlType.LayerListHeaderCell, ElementType.Text, c => ColumnHeadersDefaultCellStyle.ForeColor = c),
			};
		}

		public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

		[System.ComponentModel.Browsable(false)]
		public System.Action<IColorableControl> ReApplyColors { get; set; }
	}

	/// <summary>Header text and alignment of one grid column, keyed by the item's property name.</summary>
	public sealed class CustomGridViewColumnDescriptor
	{
		public string HeaderText { get; set; }

		public DataGridViewContentAlignment Alignment { get; set; }
	}
}
