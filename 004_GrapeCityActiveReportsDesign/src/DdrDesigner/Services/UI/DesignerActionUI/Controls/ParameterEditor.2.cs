/*
 * Edits a DesignParameterCollection in a grid with Name, Value and Omit columns, placed under a
 * collection toolbar. The toolbar calls MoveUp, MoveDown and Delete and checks the matching Can
 * properties. Initialize stores the collection and rebinds. RebindGrid rebuilds every column from
 * scratch and also runs on each layout pass, so the drop-down lists reflect the fields of the
 * selected component's data set at that moment. Current-cell changes raise ItemChanged, and grid
 * data errors go to the user message provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class ParameterEditor : DesignerActionContainer, ISortableCollectionEditor, INonSortableCollectionEditor
	{
		public ParameterEditor(IServiceProvider serviceProvider) : base(serviceProvider)
		{
			this._serviceProvider = serviceProvider;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				this._parameterGrid = DataGridEx.SmartPanelGrid(this._serviceProvider);
				this._parameterGrid.Dock = DockStyle.Fill;
				this._parameterGrid.Location = new System.Drawing.Point(0, 0);
				this._parameterGrid.Name = "DataGridEx";
				this._parameterGrid.RowHeadersWidth = 20;
				this._parameterGrid.TabIndex = 0;
				this._parameterGrid.CurrentCellChanged += this.CurrentCellChangedHandler;
				this._parameterGrid.DataError += this.OnSetValueFailed;
				this._collectionToolbar = new CollectionToolbar(this, CommonSmartPanel.Parameters, this._serviceProvider);
				base.Controls.Add(this._collectionToolbar);
				base.Controls.Add(this._parameterGrid);
			}
		}

		public void Initialize(DesignParameterCollection parameters)
		{
			this._parameters = parameters;
			this.RebindGrid();
		}

		/// <summary>
		/// The toolbar is placed at the top at its own height and the grid takes the rest. For
		/// example, a client height of 200 and a toolbar of 25 put the grid at y 25 with height
		/// 175. The columns are then rebuilt.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			int width = base.ClientRectangle.Width;
			int height = base.ClientRectangle.Height;
			int num = 0;
			this._collectionToolbar.SetBounds(0, num, width, this._collectionToolbar.Height);
			num = this._collectionToolbar.Bottom;
			this._parameterGrid.SetBounds(0, num, width, height - num);
			this.RebindGrid();
		}

		private IServiceProvider ServiceProvider
		{
			get
			{
				return this._serviceProvider;
			}
		}

		private void OnItemChanged()
		{
			EventHandler itemChanged = this.ItemChanged;
			if (itemChanged == null)
			{
				return;
			}
			itemChanged(this, EventArgs.Empty);
		}

		public event EventHandler ItemChanged;

		private void CurrentCellChangedHandler(object sender, EventArgs e)
		{
			this.OnItemChanged();
		}

		private void RebindGrid()
		{
			// The grid stays hidden while columns are torn down and re-added. The finally block
			// shows it again even if a step throws.
			this._parameterGrid.Hide();
			try
			{
				this._parameterGrid.Columns.Clear();
				// Turning off auto-generation means only the three columns built below appear, not
				// every property of the parameter type.
				this._parameterGrid.AutoGenerateColumns = false;
				this._parameterGrid.DataSource = this._parameters;
				// Rows are 3 pixels taller than a default ComboBox so the drop-down cells fit.
				this._parameterGrid.RowTemplate.Height = new ComboBox().Height + 3;
				DataGridViewTextBoxColumn dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
				dataGridViewTextBoxColumn.DataPropertyName = "Name";
				dataGridViewTextBoxColumn.HeaderText = CommonResources.ActionParameterName;
				dataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				this._parameterGrid.Columns.Add(dataGridViewTextBoxColumn);
				DataGridViewComboboxColumnEx dataGridViewComboboxColumnEx = new DataGridViewComboboxColumnEx(this._serviceProvider);
				dataGridViewComboboxColumnEx.DataPropertyName = "Value";
				dataGridViewComboboxColumnEx.HeaderText = CommonResources.ActionParameterValue;
				dataGridViewComboboxColumnEx.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				dataGridViewComboboxColumnEx.DropDownStyle = ComboBoxStyle.DropDown;
				// Offers the resource text for ValueExpression, followed by field names.
				dataGridViewComboboxColumnEx.DropDownItems = this.GetValueDropDownItems().ToArray<object>();
				this._parameterGrid.Columns.Add(dataGridViewComboboxColumnEx);
				DataGridViewComboboxColumnEx dataGridViewComboboxColumnEx2 = new DataGridViewComboboxColumnEx(this._serviceProvider);
				dataGridViewComboboxColumnEx2.DataPropertyName = "Omit";
				dataGridViewComboboxColumnEx2.HeaderText = CommonResources.ActionParameterOmit;
				dataGridViewComboboxColumnEx2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				dataGridViewComboboxColumnEx2.DropDownStyle = ComboBoxStyle.DropDown;
				// Offers the resource texts for ValueExpression, True and False, followed by field
				// names.
				dataGridViewComboboxColumnEx2.DropDownItems = this.GetOmitDropDownItems().ToArray<object>();
				this._parameterGrid.Columns.Add(dataGridViewComboboxColumnEx2);
			}
			finally
			{
				this._parameterGrid.Show();
			}
		}

		private IEnumerable<object> GetOmitDropDownItems()
		{
			// The helper's result is treated as a non-generic sequence. OfType keeps only its
			// string entries.
			return this.GetStringsFromResources(ParameterEditor.booleanTypes).Concat(((IEnumerable)DesignerHelper.GetFieldsForSelectedComponentsDataSet(this.ServiceProvider)).OfType<string>());
		}

		private IEnumerable<object> GetValueDropDownItems()
		{
			return this.GetStringsFromResources(ParameterEditor.valueTypes).Concat(((IEnumerable)DesignerHelper.GetFieldsForSelectedComponentsDataSet(this.ServiceProvider)).OfType<string>());
		}

		private IEnumerable<string> GetStringsFromResources(string[] items)
		{
			// Each key is looked up in the resource manager. ResourceManager.GetString yields null
			// for a key it cannot find.
			return from v in items
			select Resources.Ddr.Resources.ResourceManager.GetString(v);
		}

		public void MoveUp()
		{
			if (this._parameters == null)
			{
				return;
			}
			if (!this.CanMoveUp)
			{
				return;
			}
			// Indices are captured before the collection changes. The selection then follows the
			// moved item, so a cell at row 3 becomes the same column at row 2.
			int rowIndex = this._parameterGrid.CurrentCell.RowIndex;
			int columnIndex = this._parameterGrid.CurrentCell.ColumnIndex;
			this._parameters.MoveUp(rowIndex);
			this._parameterGrid.CurrentCell = this._parameterGrid[columnIndex, rowIndex - 1];
		}

		public void MoveDown()
		{
			if (this._parameters == null)
			{
				return;
			}
			if (!this.CanMoveDown)
			{
				return;
			}
			// Mirrors MoveUp: the selection follows the item to the next row in the same column.
			int rowIndex = this._parameterGrid.CurrentCell.RowIndex;
			int columnIndex = this._parameterGrid.CurrentCell.ColumnIndex;
			this._parameters.MoveDown(rowIndex);
			this._parameterGrid.CurrentCell = this._parameterGrid[columnIndex, rowIndex + 1];
		}

		public void Delete()
		{
			if (this._parameters == null)
			{
				return;
			}
			// A single parameter is never removed. Its name and value are blanked, Omit is set to
			// "false", and the grid is rebound. This happens without checking CanDelete or the
			// current cell.
			if (this._parameters.Count == 1)
			{
				this._parameters[0].Value = string.Empty;
				this._parameters[0].Name = string.Empty;
				this._parameters[0].Omit = "false";
				this.RebindGrid();
				return;
			}
			if (!this.CanDelete)
			{
				return;
			}
			int rowIndex = this._parameterGrid.CurrentCell.RowIndex;
			int columnIndex = this._parameterGrid.CurrentCell.ColumnIndex;
			this._parameters.RemoveAt(rowIndex);
			// With 3 items, deleting row 1 leaves 2, and since 1 < 2 the first cell is selected
			// and ItemChanged raised. Deleting row 2 leaves 2 and fails both tests, so the same
			// column on row 1 is selected instead.
			if (rowIndex < this._parameters.Count || rowIndex <= 0)
			{
				this._parameterGrid.CurrentCell = this._parameterGrid[0, 0];
				this.OnItemChanged();
				return;
			}
			this._parameterGrid.CurrentCell = this._parameterGrid[columnIndex, rowIndex - 1];
		}

		public bool CanMoveUp
		{
			get
			{
				// True only for rows 1 through Count-1. Row 0 has nothing above it, and an index
				// at or past Count has no item.
				return this._parameters != null && this._parameterGrid.CurrentCell != null && this._parameterGrid.CurrentCell.RowIndex > 0 && this._parameterGrid.CurrentCell.RowIndex < this._parameters.Count;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				// True only for rows 0 through Count-2, so the last item cannot move down.
				return this._parameters != null && this._parameterGrid.CurrentCell != null && this._parameterGrid.CurrentCell.RowIndex >= 0 && this._parameterGrid.CurrentCell.RowIndex < this._parameters.Count - 1;
			}
		}

		public bool CanDelete
		{
			get
			{
				// Any row holding an item, from 0 through Count-1.
				return this._parameters != null && this._parameterGrid.CurrentCell != null && this._parameterGrid.CurrentCell.RowIndex >= 0 && this._parameterGrid.CurrentCell.RowIndex < this._parameters.Count;
			}
		}

		public ICollection GetEntries()
		{
			return null;
		}

		private void OnSetValueFailed(object sender, DataGridViewDataErrorEventArgs e)
		{
			// The exception text is posted as an error for the grid. An empty message of kind None
			// is then posted for the same grid.
			UserMessage message = new UserMessage(MessageKind.Error, e.Exception.Message, this._parameterGrid);
			this.UserMessageProvider.SetMessage(message);
			message = new UserMessage(MessageKind.None, string.Empty, this._parameterGrid);
			this.UserMessageProvider.SetMessage(message);
		}

		static ParameterEditor()
		{
			// These are resource keys, not display text. GetStringsFromResources turns them into
			// the localized drop-down entries.
			string[] array = new string[1];
			array[0] = "ValueExpression";
			ParameterEditor.valueTypes = array;
			string[] array2 = new string[3];
			array2[0] = "ValueExpression";
			array2[1] = "True";
			array2[2] = "False";
			ParameterEditor.booleanTypes = array2;
		}
	}
}
