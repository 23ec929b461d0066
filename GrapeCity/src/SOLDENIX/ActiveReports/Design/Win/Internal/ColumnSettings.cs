/*
 * A grid that shows only the columns named in a caller-supplied dictionary, with that entry's
 * header text and header alignment, and hands its colour setters to a theming system. UpdateView
 * rebinds the data source in three steps. It first saves the widths of the displayed columns, the
 * first visible row and the current cell. It then clears and sets the DataSource. Finally it
 * restores the saved values in a finally block, so the view survives a refresh even if binding
 * throws. Checkbox edits are committed as soon as the cell turns dirty, not when the user leaves
 * the cell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Display settings for one column, looked up by column name when the column is added;
	/// Alignment is applied to the header cell only, not to the data cells.
	/// </summary>
	internal sealed class ColumnSettings
	{
		public DataGridViewContentAlignment Alignment { get; set; }

		public string HeaderText { get; set; }
	}

	internal sealed class ThemedDataGridView : System.Windows.Forms.DataGridView, GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl
	{
		/// <summary>
		/// The dictionary is kept by reference, so entries the caller adds or removes later affect
		/// columns added after that point; columns whose Name is not a key stay hidden.
		/// </summary>
		public ThemedDataGridView(Dictionary<string, ColumnSettings> visibleColumns)
		{
			this.RowHeadersVisible = false;
			this.MultiSelect = false;
			this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.AllowUserToResizeRows = false;
			this._visibleColumns = visibleColumns;
		}

		/// <summary>
		/// Each element pairs a control part and colour role with a setter the theming code
		/// invokes. Header visual styles are turned off here because, while they are on, WinForms
		/// ignores the header cell style colours set below. A disposed grid yields nothing.
		/// </summary>
		public IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement> GetElements()
		{
			if (this.IsDisposed)
				return Enumerable.Empty<GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement>();
			this.EnableHeadersVisualStyles = false;
			this.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			return new[]
			{
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerList,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Background,
					ApplyColor = new System.Action<Color>((a) =>
					{
						this.BackgroundColor = a;
					})
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerList,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Text,
					ApplyColor = new System.Action<Color>((a) => this.ForeColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerList,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Border,
					ApplyColor = new System.Action<Color>((a) => this.GridColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerListCell,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Background,
					ApplyColor = new System.Action<Color>((a) => this.DefaultCellStyle.BackColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerListCell,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Text,
					ApplyColor = new System.Action<Color>((a) => this.DefaultCellStyle.ForeColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerListCellSelected,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Background,
					ApplyColor = new System.Action<Color>((a) => this.DefaultCellStyle.SelectionBackColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerListCellSelected,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Text,
					ApplyColor = new System.Action<Color>((a) => this.DefaultCellStyle.SelectionForeColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerListHeaderCell,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Background,
					ApplyColor = new System.Action<Color>((a) => this.ColumnHeadersDefaultCellStyle.BackColor = a)
				},
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement
				{
					ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerListHeaderCell,
					ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.Text,
					ApplyColor = new System.Action<Color>((a) => this.ColumnHeadersDefaultCellStyle.ForeColor = a)
				},
			};
		}

		public IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl>();
		}

		public Action<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Keyed by column name rather than by column object, so a saved width can be matched to
		/// whatever columns exist after the DataSource changes.
		/// </summary>
		private readonly Dictionary<string, int> _visibleColumnsWidth = new Dictionary<string, int>();
		private readonly Dictionary<string, ColumnSettings> _visibleColumns;

		/// <summary>
		/// A checkbox cell normally commits its value only when focus leaves the cell. Committing
		/// while it is dirty applies the toggle at once. BeginInvoke defers the commit until the
		/// current dirty-state notification has finished.
		/// </summary>
		protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
		{
			base.OnCurrentCellDirtyStateChanged(e);
			if (this.Columns[CurrentCell.ColumnIndex].CellType == typeof(DataGridViewCheckBoxCell))
			{
				if (IsCurrentCellDirty)
				{
					this.BeginInvoke(new System.Action(() =>
					{
						this.CommitEdit(DataGridViewDataErrorContexts.Commit);
					}));
				}
			}
		}

		protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
		{
			base.OnColumnAdded(e);
			var column = e.Column;
			// Visibility depends only on whether the dictionary, using its own key comparer,
			// contains the column name.
			column.Visible = _visibleColumns.ContainsKey(column.Name);
			if (column.Visible)
			{
				column.HeaderText = _visibleColumns[column.Name].HeaderText;
				column.HeaderCell.Style.Alignment = _visibleColumns[column.Name].Alignment;
			}
		}

		private void SaveVisibleColumnsWidth()
		{
			// Only columns currently on screen are saved; a column scrolled out of view keeps
			// whatever width was saved for it earlier.
			foreach (DataGridViewColumn column in Columns.Cast<DataGridViewColumn>().Where(a => a.Visible && a.Displayed))
			{
				_visibleColumnsWidth[column.Name] = column.Width;
			}
		}

		private int _scrollPosition;
		private void SaveScrollPosition()
		{
			// The saved value is -1 when no row was displayed, which the restore step then
			// ignores.
			_scrollPosition = FirstDisplayedScrollingRowIndex;
		}

		private void RestoreScrollPosition()
		{
			// The restore is skipped when the rebound grid shows no rows or the old index no
			// longer exists; e.g. saved index 40 with 30 rows now leaves the grid at its default
			// position.
			if (FirstDisplayedScrollingRowIndex >= 0 && _scrollPosition >= 0 && _scrollPosition < Rows.Count)
			{
				FirstDisplayedScrollingRowIndex = _scrollPosition;
			}
		}

		private void RestoreVisibleColumnsWidth()
		{
			foreach (DataGridViewColumn column in Columns.Cast<DataGridViewColumn>().Where(a => a.Visible))
			{
				if (!_visibleColumnsWidth.ContainsKey(column.Name))
					continue;
				column.Width = _visibleColumnsWidth[column.Name];
			}
		}

		/// <summary>
		/// -1 in either field means no cell was current at save time.
		/// </summary>
		private int _selectedCellColumnIndex = -1, _selectedCellRowIndex = -1;
		private void SaveSelectedCell()
		{
			if (CurrentCell != null)
			{
				_selectedCellColumnIndex = CurrentCell.ColumnIndex;
				_selectedCellRowIndex = CurrentCell.RowIndex;
			}
			else
			{
				_selectedCellColumnIndex = _selectedCellRowIndex = -1;
			}
		}

		private void RestoreSelectedCell()
		{
			// Indexes are positional, so after a rebind the cell at the same row and column
			// position is selected even if the data there changed; saved row 5 with only 3 rows
			// now selects nothing.
			if (_selectedCellColumnIndex == -1 || _selectedCellRowIndex == -1 || Rows.Count - 1 < _selectedCellRowIndex || Columns.Count - 1 < _selectedCellColumnIndex)
				return;
			// Only the Selected flag is set; CurrentCell stays wherever binding put it.
			Rows[_selectedCellRowIndex].Cells[_selectedCellColumnIndex].Selected = true;
		}

		/// <summary>
		/// Clearing DataSource first forces a full rebind even when the same object is passed
		/// again. A null argument simply leaves the grid empty. The restores run in finally, so
		/// widths, scroll position and selection are reapplied even if binding throws.
		/// </summary>
		internal void UpdateView(object dataSource)
		{
			try
			{
				SaveVisibleColumnsWidth();
				SaveScrollPosition();
				SaveSelectedCell();
				this.DataSource = null;
				if (dataSource != null)
					this.DataSource = dataSource;
			}
			finally
			{
				RestoreVisibleColumnsWidth();
				RestoreScrollPosition();
				RestoreSelectedCell();
			}
		}

		/// <summary>
		/// Suppresses the focus rectangle drawn around the current cell.
		/// </summary>
		protected override bool ShowFocusCues
		{
			get { return false; }
		}
	}
}
