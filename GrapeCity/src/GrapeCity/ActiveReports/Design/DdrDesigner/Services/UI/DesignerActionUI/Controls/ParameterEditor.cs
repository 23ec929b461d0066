/*
 * Edits a DesignParameterCollection in a grid below a collection toolbar, with one row per
 * parameter and columns bound to Name, Value and Omit. Initialize stores the collection and builds
 * the grid columns, and every layout pass rebuilds them, so the drop-down lists pick up the
 * current data set fields. MoveUp, MoveDown and Delete act on the row of the grid's current cell
 * and move the current cell to follow the change, guarded by the Can properties. Current cell
 * changes and some deletions raise ItemChanged, and grid data errors are turned into user
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class ParameterEditor : DesignerActionContainer, ISortableCollectionEditor, INonSortableCollectionEditor
	{
		private DataGridView _parameterGrid;
		private CollectionToolbar _collectionToolbar;
		private DesignParameterCollection _parameters;
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// Added to the default ComboBox height to give each grid row room for its combo box cells.
		/// </summary>
		private const int ComboBoxSpacing = 3;

		public ParameterEditor(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
			this._serviceProvider = serviceProvider;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_parameterGrid = DataGridEx.SmartPanelGrid(_serviceProvider);
				_parameterGrid.Dock = DockStyle.Fill;
				_parameterGrid.Location = new System.Drawing.Point(0, 0);
				_parameterGrid.Name = "DataGridEx";
				_parameterGrid.RowHeadersWidth = 20;
				_parameterGrid.TabIndex = 0;
				_parameterGrid.CurrentCellChanged += new EventHandler(this.CurrentCellChangedHandler);
				_parameterGrid.DataError += OnSetValueFailed;
				_collectionToolbar = new CollectionToolbar(this, CommonSmartPanel.Parameters, _serviceProvider);
				Controls.Add(_collectionToolbar);
				Controls.Add(_parameterGrid);
			}
		}

		public void Initialize(DesignParameterCollection parameters)
		{
			this._parameters = parameters;
			RebindGrid();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			int width = ClientRectangle.Width;
			int height = ClientRectangle.Height;
			int y = 0;

			_collectionToolbar.SetBounds(0, y, width, _collectionToolbar.Height);
			y = _collectionToolbar.Bottom;

			_parameterGrid.SetBounds(0, y, width, height - y);

			// Rebuilding here as well as in Initialize refreshes the columns and drop-down items
			// on every layout; before Initialize, the grid is bound to a null collection.
			RebindGrid();
		}

		private IServiceProvider ServiceProvider
		{
			get { return this._serviceProvider; }
		}

		private void OnItemChanged()
		{
			if (this.ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		public event EventHandler ItemChanged;

		private void CurrentCellChangedHandler(object sender, EventArgs e)
		{
			this.OnItemChanged();
		}

		private void RebindGrid()
		{
			// The grid stays hidden while its columns are cleared and rebuilt; the finally block
			// shows it again even if building a column throws.
			_parameterGrid.Hide();
			try
			{
				_parameterGrid.Columns.Clear();
				// Columns are created by hand, so automatic generation is turned off before the
				// data source is set.
				_parameterGrid.AutoGenerateColumns = false;
				_parameterGrid.DataSource = _parameters;
				_parameterGrid.RowTemplate.Height = new ComboBox().Height + ComboBoxSpacing;

				var parameterName = new DataGridViewTextBoxColumn
					{
						DataPropertyName = "Name",
						HeaderText = CommonResources.ActionParameterName,
						AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
					};
				_parameterGrid.Columns.Add(parameterName);

				var parameterValue = new DataGridViewComboboxColumnEx(_serviceProvider)
					{
						DataPropertyName = "Value",
						HeaderText = CommonResources.ActionParameterValue,
						AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
						DropDownStyle = ComboBoxStyle.DropDown,
						DropDownItems = GetValueDropDownItems().ToArray()
					};
				_parameterGrid.Columns.Add(parameterValue);

				var parameterOmit = new DataGridViewComboboxColumnEx(_serviceProvider)
					{
						DataPropertyName = "Omit",
						HeaderText = CommonResources.ActionParameterOmit,
						AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
						DropDownStyle = ComboBoxStyle.DropDown,
						DropDownItems = GetOmitDropDownItems().ToArray()
					};
				_parameterGrid.Columns.Add(parameterOmit);
			}
			finally
			{
				_parameterGrid.Show();
			}
		}

		private IEnumerable<Object> GetOmitDropDownItems()
		{
			// Localized strings for the keys in booleanTypes come first, followed by those field
			// entries of the selected component's data set that are strings.
			return GetStringsFromResources(booleanTypes).Concat(ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(ServiceProvider).OfType<string>());
		}

		private IEnumerable<Object> GetValueDropDownItems()
		{
			return GetStringsFromResources(valueTypes).Concat(ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(ServiceProvider).OfType<string>());
		}

		private static readonly string[] valueTypes = new[] { "ValueExpression" };
		private static readonly string[] booleanTypes = new[] { "ValueExpression", "True", "False" };

		private IEnumerable<string> GetStringsFromResources(string[] types)
		{
			return types.Select(type => Resources.Ddr.Resources.ResourceManager.GetString(type));
		}

		public void MoveUp()
		{
			if (_parameters == null)
			{
				return;
			}
			if (!this.CanMoveUp)
			{
				return;
			}

			int rowIndex = _parameterGrid.CurrentCell.RowIndex;
			int columnIndex = _parameterGrid.CurrentCell.ColumnIndex;
			_parameters.MoveUp(rowIndex);
			// The moved parameter now sits one row higher, so the current cell follows it in the
			// same column.
			_parameterGrid.CurrentCell = _parameterGrid[columnIndex, rowIndex - 1];
		}

		public void MoveDown()
		{
			if (_parameters == null)
			{
				return;
			}
			if (!this.CanMoveDown)
			{
				return;
			}

			int rowIndex = _parameterGrid.CurrentCell.RowIndex;
			int columnIndex = _parameterGrid.CurrentCell.ColumnIndex;

			_parameters.MoveDown(rowIndex);
			_parameterGrid.CurrentCell = _parameterGrid[columnIndex, rowIndex + 1];
		}

		public void Delete()
		{
			if (_parameters == null)
			{
				return;
			}

			// When only one parameter is left it is cleared rather than removed, so Delete does
			// not empty the collection; its Omit is reset to the text false.
			if (_parameters.Count == 1)
			{
				_parameters[0].Value = String.Empty;
				_parameters[0].Name = String.Empty;
				_parameters[0].Omit = "false";
				RebindGrid();
			}
			else if (this.CanDelete)
			{
				int rowIndex = _parameterGrid.CurrentCell.RowIndex;
				int columnIndex = _parameterGrid.CurrentCell.ColumnIndex;
				_parameters.RemoveAt(rowIndex);
				// Deleting the last row selects the row above it: with three parameters, removing
				// row 2 leaves a count of 2, so row 1 becomes current. Any other deletion selects
				// the first cell and raises ItemChanged.
				if (rowIndex >= _parameters.Count && rowIndex > 0)
				{
					_parameterGrid.CurrentCell = _parameterGrid[columnIndex, rowIndex - 1];
				}
				else
				{
					_parameterGrid.CurrentCell = _parameterGrid[0, 0];
					this.OnItemChanged();
				}
			}
		}

		public bool CanMoveUp
		{
			get
			{
				if (_parameters != null)
				{
					if (_parameterGrid.CurrentCell != null)
					{
						if (_parameterGrid.CurrentCell.RowIndex > 0)
						{
							// Row indexes at or beyond the collection count have no parameter and
							// are not movable.
							return (_parameterGrid.CurrentCell.RowIndex < _parameters.Count);
						}
					}
				}
				return false;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				if (_parameters != null)
				{
					if (_parameterGrid.CurrentCell != null)
					{
						if (_parameterGrid.CurrentCell.RowIndex >= 0)
						{
							// The last parameter, at index Count - 1, cannot move down.
							return (_parameterGrid.CurrentCell.RowIndex < (_parameters.Count - 1));
						}
					}
				}
				return false;
			}
		}

		public bool CanDelete
		{
			get
			{
				if (_parameters != null)
				{
					if (_parameterGrid.CurrentCell != null)
					{
						if (_parameterGrid.CurrentCell.RowIndex >= 0)
						{
							return (_parameterGrid.CurrentCell.RowIndex < _parameters.Count);
						}
					}
				}
				return false;
			}
		}

		public System.Collections.ICollection GetEntries()
		{
			return null;
		}

		private void OnSetValueFailed(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Handling DataError keeps the grid from showing its default error dialog; the
			// exception text is posted as an error for the grid and then replaced by an empty None
			// message.
			var message = new UserMessage(MessageKind.Error, e.Exception.Message, _parameterGrid);
			UserMessageProvider.SetMessage(message);
			message = new UserMessage(MessageKind.None, String.Empty, _parameterGrid);
			UserMessageProvider.SetMessage(message);
		}
	}
}
