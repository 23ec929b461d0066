/*
 * Edits a DesignParameterCollection with a collection toolbar above a grid whose Name, Value and
 * Omit columns are bound to the collection's items. MoveUp, MoveDown and Delete act on the
 * collection at the grid's current row and then move the current cell to follow the change. The
 * matching Can properties decide when each of these may run. RebindGrid rebuilds the columns and
 * drop-down lists from scratch, both on Initialize and on every layout pass. Cell changes raise
 * ItemChanged, and grid data errors are reported through UserMessageProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class ParameterEditor : DesignerActionContainer, ISortableCollectionEditor, INonSortableCollectionEditor
	{
		private DataGridView _parameterGrid;
		/// <summary>
		/// Extra pixels added to a default ComboBox height to size grid rows for the combo cells.
		/// </summary>
		private const int ComboBoxSpacing = 3;
		private readonly IServiceProvider _serviceProvider;
		private CollectionToolbar _collectionToolbar;
		private DesignParameterCollection _parameters;

		public ParameterEditor(IServiceProvider serviceProvider) : base(serviceProvider)
		{
			_serviceProvider = serviceProvider;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using(new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_parameterGrid = DataGridEx.SmartPanelGrid(_serviceProvider);
				_parameterGrid.Dock = DockStyle.Fill;
				_parameterGrid.Location = new System.Drawing.Point(0, 0);
				_parameterGrid.Name = "DataGridEx";
				_parameterGrid.RowHeadersWidth = 20;
				_parameterGrid.TabIndex = 0;
				_parameterGrid.CurrentCellChanged += CurrentCellChangedHandler;
				_parameterGrid.DataError += OnSetValueFailed;
				_collectionToolbar = new CollectionToolbar(this, Common.Parameters, _serviceProvider);

				Controls.Add(_collectionToolbar);
				Controls.Add(_parameterGrid);
			}
		}

		/// <summary>
		/// Until this is called, _parameters is null and every move, delete and Can member does
		/// nothing or returns false.
		/// </summary>
		public void Initialize(DesignParameterCollection parameters)
		{
			_parameters = parameters;
			RebindGrid();
		}

		/// <summary>
		/// Places the toolbar at the top and gives the grid the remaining height, then rebuilds the
		/// grid, so the drop-down field lists are read again on each layout.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			int width = ClientRectangle.Width;
			int height = ClientRectangle.Height;
			int top = 0;
			_collectionToolbar.SetBounds(0, top, width, _collectionToolbar.Height);
			top = _collectionToolbar.Bottom;
			_parameterGrid.SetBounds(0, top, width, (height - top));
			RebindGrid();
		}

		private IServiceProvider ServiceProvider
		{
			get
			{
				return _serviceProvider;
			}
		}

		#region ISortableCollectionEditor Members

		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		public event EventHandler ItemChanged;

		private void CurrentCellChangedHandler(Object sender, EventArgs e)
		{
			OnItemChanged();
		}

		#endregion

		#region helpers

		/// <summary>
		/// The grid is hidden during the rebuild and shown again in finally, even if building a
		/// column throws.
		/// </summary>
		private void RebindGrid()
		{
			_parameterGrid.Hide();
			try
			{
				_parameterGrid.Columns.Clear();
				// Automatic column generation is off, so only the three columns built here appear.
				_parameterGrid.AutoGenerateColumns = false;
				_parameterGrid.DataSource = _parameters;
				// A throwaway ComboBox supplies the default control height; the spacing is added
				// on top.
				_parameterGrid.RowTemplate.Height = new ComboBox().Height + ComboBoxSpacing;

				var nameColumn = new DataGridViewTextBoxColumn();
				nameColumn.DataPropertyName = "Name";
				nameColumn.HeaderText = GrapeCity.ActiveReports.Design.Resources.CommonResources.ActionParameterName;
				nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				_parameterGrid.Columns.Add(nameColumn);

				var valueColumn = new DataGridViewComboboxColumnEx(_serviceProvider);
				valueColumn.DataPropertyName = "Value";
				valueColumn.HeaderText = GrapeCity.ActiveReports.Design.Resources.CommonResources.ActionParameterValue;
				valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				valueColumn.DropDownStyle = ComboBoxStyle.DropDown;
				// The Value list starts with the resource text for "ValueExpression", followed by
				// the field names of the selected component's data set.
				valueColumn.DropDownItems = GetValueDropDownItems().ToArray();
				_parameterGrid.Columns.Add(valueColumn);

				var omitColumn = new DataGridViewComboboxColumnEx(_serviceProvider);
				omitColumn.DataPropertyName = "Omit";
				omitColumn.HeaderText = GrapeCity.ActiveReports.Design.Resources.CommonResources.ActionParameterOmit;
				omitColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				omitColumn.DropDownStyle = ComboBoxStyle.DropDown;
				omitColumn.DropDownItems = GetOmitDropDownItems().ToArray();
				_parameterGrid.Columns.Add(omitColumn);
			}
			finally
			{
				_parameterGrid.Show();
			}
		}

		/// <summary>
		/// The Omit list holds the resource texts for "ValueExpression", "True" and "False", then
		/// the field names; OfType keeps only string fields.
		/// </summary>
		private IEnumerable<object> GetOmitDropDownItems()
		{
			return GetStringsFromResources(booleanTypes).Concat(DesignerUtilities.GetFieldsForSelectedComponentsDataSet(ServiceProvider).OfType<string>());
		}

		private IEnumerable<object> GetValueDropDownItems()
		{
			return GetStringsFromResources(valueTypes).Concat(DesignerUtilities.GetFieldsForSelectedComponentsDataSet(ServiceProvider).OfType<string>());
		}

		private IEnumerable<string> GetStringsFromResources(string[] resourceIds)
		{
			// Each id is looked up in the designer resources; ResourceManager.GetString yields
			// null for an id it does not find.
			return resourceIds.Select(id => GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(id));
		}

		#endregion

		private static readonly string[] valueTypes = { "ValueExpression" };
		private static readonly string[] booleanTypes = { "ValueExpression", Boolean.TrueString, Boolean.FalseString };

		#region INonSortableCollectionEditor Members

		public void MoveUp()
		{
			if(_parameters == null)
				return;
			if (!CanMoveUp)
				return;
			// Row and column are captured before the move so the current cell can follow the item
			// to row - 1.
			int row = _parameterGrid.CurrentCell.RowIndex;
			int col = _parameterGrid.CurrentCell.ColumnIndex;
			_parameters.MoveUp(row);
			_parameterGrid.CurrentCell = _parameterGrid[col, row - 1];
		}

		public void MoveDown()
		{
			if(_parameters == null)
				return;
			if (!CanMoveDown)
				return;
			int row = _parameterGrid.CurrentCell.RowIndex;
			int col = _parameterGrid.CurrentCell.ColumnIndex;
			_parameters.MoveDown(row);
			_parameterGrid.CurrentCell = _parameterGrid[col, row + 1];
		}

		public void Delete()
		{
			if(_parameters == null)
				return;
			// A lone parameter is cleared rather than removed, so the collection keeps one row;
			// Omit is reset to the string "false".
			if (_parameters.Count == 1)
			{
				_parameters[0].Value = string.Empty;
				_parameters[0].Name = string.Empty;
				_parameters[0].Omit = "false";
				RebindGrid();
				return;
			}
			if (!CanDelete)
				return;
			int row = _parameterGrid.CurrentCell.RowIndex;
			int col = _parameterGrid.CurrentCell.ColumnIndex;
			_parameters.RemoveAt(row);
			// When the last row is deleted, the selection moves up one row and ItemChanged is not
			// raised. For example, deleting row 2 of 3 leaves a count of 2, and since 2 >= 2 the
			// selection goes to row 1. Any other deletion selects the first cell and raises
			// ItemChanged.
			if (row >= _parameters.Count && row > 0)
			{
				_parameterGrid.CurrentCell = _parameterGrid[col, row - 1];
				return;
			}
			_parameterGrid.CurrentCell = _parameterGrid[0, 0];
			OnItemChanged();
		}

		public Boolean CanMoveUp
		{
			get
			{
				if(_parameters == null)
					return false;
				if (_parameterGrid.CurrentCell == null)
					return false;
				if (_parameterGrid.CurrentCell.RowIndex <= 0)
					return false;

				// Row 0 cannot move up, and a row index past the collection's end is rejected.
				return _parameterGrid.CurrentCell.RowIndex < _parameters.Count;
			}
		}

		public Boolean CanMoveDown
		{
			get
			{
				if(_parameters == null)
					return false;
				if (_parameterGrid.CurrentCell == null)
					return false;
				if (_parameterGrid.CurrentCell.RowIndex < 0)
					return false;

				// The last item (Count - 1) cannot move down.
				return _parameterGrid.CurrentCell.RowIndex < _parameters.Count - 1;
			}
		}

		public Boolean CanDelete
		{
			get
			{
				if(_parameters == null)
					return false;
				if (_parameterGrid.CurrentCell == null)
					return false;
				if (_parameterGrid.CurrentCell.RowIndex < 0)
					return false;
				return _parameterGrid.CurrentCell.RowIndex < _parameters.Count;
			}
		}

		/// <summary>
		/// Returns null.
		/// </summary>
		public ICollection GetEntries()
		{
			return null;
		}

		/// <summary>
		/// Posts the grid's data error as an Error message for the grid, then immediately posts an
		/// empty None message for the same grid.
		/// </summary>
		private void OnSetValueFailed(object sender, DataGridViewDataErrorEventArgs args)
		{
			UserMessage newMessage = new UserMessage(MessageKind.Error, args.Exception.Message, _parameterGrid);
			UserMessageProvider.SetMessage(newMessage);
			newMessage = new UserMessage(MessageKind.None, string.Empty, _parameterGrid);
			UserMessageProvider.SetMessage(newMessage);
		}

		#endregion
	}
}
