/*
 * Shows the values of the data field selected in the owning plot data fields list as an editable
 * list with a toolbar, and below it property editors for the selected value. The owner's
 * SelectedDataFieldChanged event decides whether the list is built, rebound or torn down.
 * Selection changes in the list decide whether the editors are created, rebound or removed. The
 * flags _isInitialized and _isEditorsInitialized record which of these stages exist, so each
 * handler can pick the right step. Toolbar actions (add, delete, move) edit the field's Value list
 * for Complex-free fields or its Subfields list for complex ones, then rerun the selection handler
 * and ask the owner list to refresh.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// The page is handed to its CollectionToolbar, which gives the toolbar access to the add,
	/// delete and move members below.
	/// </summary>
	internal class ChartDataFieldValuesPage : ChartPageBase, ISortableCollectionWithAddEditor
	{
		/// <summary>
		/// Create a new instance of the field values list.
		/// </summary>
		/// <param name="designer">The owner designer.</param>
		/// <param name="ownerList">The list if all datafields.</param>
		public ChartDataFieldValuesPage(DvChartDesigner designer, ChartPlotDataFieldsListPage ownerList)
			: base(designer, "FieldValueEdit_Panel")
		{
			this._ownerList = ownerList;
			// The list is built here only if the owner already has a selected field; otherwise it
			// is built on the first SelectedDataFieldChanged.
			this._currentDataField = this._ownerList.SelectedDataField;
			if (this._currentDataField != null)
			{
				this.InitializeComponent();
				// Editors need an item to bind to, so they are created only when the field already
				// has at least one value or subfield.
				if (this.DataFieldHasValues)
					this.InitializeEditors();
			}
			// Subscribed even when no field is selected, so that a later selection can build the
			// page.
			this._ownerList.SelectedDataFieldChanged += new EventHandler(this.OnSelectedDataFieldChanged);
		}

		#region Members

		/// <summary>
		/// True only when the field has entries in the list that matches its type: Value for Simple
		/// and Subfields for Complex. A null field gives false.
		/// </summary>
		private bool DataFieldHasValues
		{
			get
			{
				if (this._currentDataField != null)
				{
					if (this._currentDataField.Type == EncodingField.FieldType.Simple && this._currentDataField.Value.Count > 0)
						return true;

					if (this._currentDataField.Type == EncodingField.FieldType.Complex && this._currentDataField.Subfields.Count > 0)
						return true;
				}

				return false;
			}
		}

		private ChartPlotDataFieldsListPage _ownerList;
		private TypedValueEditor _fieldValue;
		private TypedValueEditor _fieldCaption;
		private TypedValueEditor _fieldKey;
		private ValueAggregateEncodingDesigner _currentDataField;
		private ListBoxEx _fieldValues;
		private AssociatedControlGroup _fieldValuesControlGroup;
		private CollectionToolbar _fieldValuescollectionToolbar;
		/// <summary>
		/// Set by InitializeComponent and cleared by DiscardComponent.
		/// </summary>
		private bool _isInitialized;
		/// <summary>
		/// Set by InitializeEditors and cleared by DiscardEditors; RefreshEditors leaves it true.
		/// </summary>
		private bool _isEditorsInitialized;


		/// <summary>
		/// Gets the currently selected item in the list of data field values.
		/// </summary>
		public object SelectedDataFieldItem
		{
			get
			{
				IList list;
				int idx = this._fieldValues.SelectedIndex;

				if (this._currentDataField.Type == EncodingField.FieldType.Simple)
				{
					list = this._currentDataField.Value;
				}
				else
				{
					list = this._currentDataField.Subfields;
				}
				// An index equal to or beyond Count returns null rather than reaching the list
				// lookup below.
				if (list == null || list.Count == 0 || idx >= list.Count)
				{
					return null;
				}
				// With no selection (-1), the first entry is returned, so the editors bind to item
				// 0 while the list shows nothing selected. For example, idx -1 with three values
				// returns Value[0].
				if (idx == -1 && list.Count > 0)
				{
					return list[0];
				}
				return list[idx];
			}
		}

		#endregion

		#region Implementation

		// property names
		private const string _expressionProperty = "Expression";
		/// <summary>
		/// The caption editor binds to the item's Caption property and the key editor to its Key
		/// property.
		/// </summary>
		private const string _nameProperty = "Caption";
		private const string _keyProperty = "Key";

		// initialization and control creation

		/// <summary>
		/// Constructs the field values list UI.
		/// </summary>
		private void InitializeComponent()
		{
			// field values list
			var owner = this.ServiceProvider;
			this._fieldValues = new ListBoxEx(owner, null);
			this._fieldValues.BorderStyle = BorderStyle.None;
			this._fieldValues.IntegralHeight = false;
			this._fieldValues.TabIndex = 0;
			this._fieldValues.SelectedIndexChanged += new EventHandler(this.OnSelectedFieldValueIndexChanged);
			if (this._currentDataField.Type == EncodingField.FieldType.Simple)
			{
				this._fieldValues.DataSource = this._currentDataField.Value;
			}
			else
			{
				this._fieldValues.DataSource = this._currentDataField.Subfields;
			}

			// field values toolbar
			this._fieldValuescollectionToolbar = new CollectionToolbar(this, ServiceProvider);

			// binder to hold the toolbar and the field values list
			this._fieldValuesControlGroup = new AssociatedControlGroup(this._fieldValuescollectionToolbar, this._fieldValues, ServiceProvider);
			this._fieldValuesControlGroup.BorderStyle = BorderStyle.FixedSingle;
			this._fieldValuesControlGroup.Enabled = true;
			// show it in the dialog
			using (SuspendLayoutTransaction.Create(this))
			{
				this.Controls.Clear();
				this.Controls.Add(this._fieldValuesControlGroup);
			}

			this.VisibleChanged += new EventHandler(this.OnVisibleChanged);

			this._isInitialized = true;
		}

		/// <summary>
		/// Reverses InitializeComponent by unhooking the list selection handler and emptying the
		/// page. The next non-null field selection then rebuilds the list.
		/// </summary>
		private void DiscardComponent()
		{
			this._fieldValues.SelectedIndexChanged -= new EventHandler(this.OnSelectedFieldValueIndexChanged);

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
			}

			this._isInitialized = false;
		}

		/// <summary>
		/// The expression editor is always created. The key editor is created only when the
		/// selected item is a DictionaryWrapperDesigner.
		/// </summary>
		private void InitializeEditors()
		{
			this._fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, SelectedDataFieldItem, _expressionProperty);
			// Only the expression editor reports changes. OnFieldValueChanged then rebinds the
			// caption editor so that it rereads the caption.
			this._fieldValue.ValueChanged += new EventHandler(this.OnFieldValueChanged);
			this._fieldCaption = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, SelectedDataFieldItem, _nameProperty);
			// Add a key editor for Dictionary fields.
			if (SelectedDataFieldItem is DictionaryWrapperDesigner)
				this._fieldKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueKeyLabel, SelectedDataFieldItem, _keyProperty);
			//set the visible state of the fields
			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Add(this._fieldValue);

				// The caption editor is shown for every Simple field. For other fields it is shown
				// only when the selected plot is Scatter, LinearGauge, RadialGauge or Donought.
				if (this._currentDataField.Type == EncodingField.FieldType.Simple || ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Scatter ||
					ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.LinearGauge ||
					ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RadialGauge ||
					ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Donought)
					this.Controls.Add(this._fieldCaption);
				if (this._currentDataField.Type == EncodingField.FieldType.Complex)
					this.Controls.Add(this._fieldKey);
			}

			this._isEditorsInitialized = true;
		}

		/// <summary>
		/// Used when the list has no item left to edit; the editor objects stay in their fields.
		/// </summary>
		private void DiscardEditors()
		{
			this._fieldValue.ValueChanged -= new EventHandler(this.OnFieldValueChanged);

			//remove the fields
			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Remove(this._fieldValue);
				this.Controls.Remove(this._fieldCaption);
				this.Controls.Remove(this._fieldKey);
			}

			this._isEditorsInitialized = false;
		}
		/// <summary>
		/// Rebinds the expression editor in place but creates new caption and key editors for the
		/// current item. It then clears the page and adds the list group back before the editors,
		/// so the earlier caption and key instances drop out of Controls.
		/// </summary>
		private void RefreshEditors()
		{

			this._fieldValue.ComponentProperty = ComponentProperty.Create(SelectedDataFieldItem, _expressionProperty);
			this._fieldCaption = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, SelectedDataFieldItem, _nameProperty);
			// Add a key editor for Dictionary fields.
			if (SelectedDataFieldItem is DictionaryWrapperDesigner)
				this._fieldKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueKeyLabel, SelectedDataFieldItem, _keyProperty);

			//set the visible state of the fields
			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				this.Controls.Add(this._fieldValuesControlGroup);
				this.Controls.Add(this._fieldValue);

				if (this._currentDataField.Type == EncodingField.FieldType.Simple || ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Scatter ||
					ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.LinearGauge ||
					ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RadialGauge ||
					ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Donought)
					this.Controls.Add(this._fieldCaption);

				if (this._currentDataField.Type == EncodingField.FieldType.Complex)
					this.Controls.Add(this._fieldKey);
			}
		}

		/// <summary>
		/// Rebinds the list to the current field's entries so that it reflects edits or a new
		/// field; a null field empties the list.
		/// </summary>
		private void RefreshDataSource()
		{
			if (_currentDataField == null)
			{
				_fieldValues.DataSource = null;
				return;
			}

			if (this._currentDataField.Type == EncodingField.FieldType.Simple)
			{
				_fieldValues.DataSource = _currentDataField.Value;
			}
			else
			{
				_fieldValues.DataSource = _currentDataField.Subfields;
			}
		}

		// event handlers

		private void OnFieldValueChanged(object sender, EventArgs e)
		{
			// update Name if Value changes
			if (SelectedDataFieldItem is ExpressionDesigner)
				this._fieldCaption.ComponentProperty = ComponentProperty.Create(SelectedDataFieldItem, _nameProperty);
		}

		/// <summary>
		/// Each time the page is shown or hidden, the list is rebound. If the editors exist and the
		/// field still has entries, they are rebuilt for the current item.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			RefreshDataSource();
			if (this._isEditorsInitialized && DataFieldHasValues)
			{
				RefreshEditors();
			}
		}

		private void OnSelectedFieldValueIndexChanged(object sender, EventArgs e)
		{
			OnSelectedFieldValueIndexChanged();
		}

		/// <summary>
		/// Common step after any selection or content change. It creates the editors for the first
		/// selected item, rebinds them for later items, or removes them when no item remains.
		/// ItemChanged and the owner refresh happen in every case.
		/// </summary>
		private void OnSelectedFieldValueIndexChanged()
		{
			if (SelectedDataFieldItem != null && !this._isEditorsInitialized)
			{
				InitializeEditors();
			}
			else if (SelectedDataFieldItem != null && this._isEditorsInitialized)
			{
				RefreshEditors();
			}
			else if (SelectedDataFieldItem == null && this._isEditorsInitialized)
			{
				DiscardEditors();
			}

			OnItemChanged();
			// Lets the owner list show changes made through this page.
			_ownerList.RefreshDataSource();
		}

		private void OnSelectedDataFieldChanged(object sender, EventArgs e)
		{
			// Records whether the page had no field before, which decides below whether the
			// editors are set up right away.
			bool firstSelection = this._currentDataField == null;
			this._currentDataField = this._ownerList.SelectedDataField;

			if (this._currentDataField != null && !this._isInitialized)
			{
				InitializeComponent();
				if (!firstSelection)
				{
					return;
				}

				this.OnSelectedFieldValueIndexChanged();
			}
			else if (this._currentDataField == null && this._isInitialized)
			{
				// The field was cleared, so the list is removed and rebuilt on the next selection.
				DiscardComponent();
			}
			else if (this._currentDataField != null && this._isInitialized)
			{
				// A different field replaced the old one, so only the list binding changes here.
				this.RefreshDataSource();
			}
		}

		#endregion

		#region Actions

		public override Guid UserContext
		{
			// Returns a fixed context id for this page.
			get { return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartDataFieldValuesPageContext; }
		}

		#endregion

		#region ISortableCollectionEditor <ValueAggregateDesigner/ DictionaryWrapperDesigner>

		/// <summary>
		/// Moves the selected entry one place up in the list chosen by IsComplex; for example,
		/// index 2 of four moves to index 1. BeginUpdate and EndUpdate sit in try/finally so that
		/// redrawing resumes even if the move throws.
		/// </summary>
		public void MoveUp()
		{
			if (!CanMoveUp) return;
			int selectedIndex = _fieldValues.SelectedIndex;
			_fieldValues.BeginUpdate();
			try
			{
				if (IsComplex)
				{
					DictionaryWrapperDesigner o = _currentDataField.Subfields[selectedIndex];
					_currentDataField.Subfields.MoveUpWithNotify(o, selectedIndex);
				}
				else
				{
					ExpressionDesigner o = _currentDataField.Value[selectedIndex];
					_currentDataField.Value.MoveUpWithNotify(o, selectedIndex);
				}
				// Rebinds the editors to whatever item the list now selects and refreshes the
				// owner.
				OnSelectedFieldValueIndexChanged();
			}
			finally
			{
				_fieldValues.EndUpdate();
			}
		}

		/// <summary>
		/// Mirror of MoveUp; for example, index 1 of four moves to index 2.
		/// </summary>
		public void MoveDown()
		{
			if (!CanMoveDown) return;
			int selectedIndex = _fieldValues.SelectedIndex;
			_fieldValues.BeginUpdate();
			try
			{
				if (IsComplex)
				{
					DictionaryWrapperDesigner o = _currentDataField.Subfields[selectedIndex];
					_currentDataField.Subfields.MoveDownWithNotify(o, selectedIndex);
				}
				else
				{
					ExpressionDesigner o = _currentDataField.Value[selectedIndex];
					_currentDataField.Value.MoveDownWithNotify(o, selectedIndex);
				}
				OnSelectedFieldValueIndexChanged();
			}
			finally
			{
				_fieldValues.EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get
			{
				// False on the first item and when nothing is selected (-1).
				return _fieldValues.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				// False on the last item; for example, with 3 items, index 2 is not less than 2.
				return _fieldValues.SelectedIndex < _fieldValues.Items.Count - 1;
			}
		}

		#endregion

		#region "Add. Delete"

		/// <summary>
		/// Appends a new entry and selects it by setting the last index. For example, two values
		/// become three, and index 2 is selected.
		/// </summary>
		public void AddItem()
		{
			_fieldValues.BeginUpdate();
			try
			{
				if (IsComplex)
				{
					_currentDataField.Subfields.AddWithNotify();
				}
				else
				{
					_currentDataField.Value.AddWithNotify();
				}
				_fieldValues.SelectedIndex = _fieldValues.Items.Count - 1;
				OnSelectedFieldValueIndexChanged();
			}
			finally
			{
				_fieldValues.EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete) return;
			int selectedIndex = _fieldValues.SelectedIndex;
			_fieldValues.BeginUpdate();
			try
			{
				if (IsComplex)
				{
					DictionaryWrapperDesigner o = _currentDataField.Subfields[selectedIndex];
					_currentDataField.Subfields.RemoveWithNotify(o);
				}
				else
				{
					ExpressionDesigner o = _currentDataField.Value[selectedIndex];
					_currentDataField.Value.RemoveWithNotify(o);
				}

				// The same index is kept so that the next entry takes the deleted one's place.
				// Deleting index 3 of 4 selects index 2. Deleting the only item gives -1, and then
				// the selection handler removes the editors.
				if (_fieldValues.Items.Count > 0 && selectedIndex >= _fieldValues.Items.Count)
				{
					_fieldValues.SelectedIndex = _fieldValues.Items.Count - 1;
				}
				else
				{
					_fieldValues.SelectedIndex = _fieldValues.Items.Count == 0 ? -1 : selectedIndex;
				}
				OnSelectedFieldValueIndexChanged();
			}
			finally
			{
				_fieldValues.EndUpdate();
			}
		}
		#endregion

		public bool IsComplex
		{
			// Only the Complex type uses Subfields; MoveUp, MoveDown, AddItem and Delete use Value
			// for every other type.
			get { return _currentDataField.Type == EncodingField.FieldType.Complex; }
		}

		public bool CanDelete
		{
			get { return _fieldValues.SelectedIndex >= 0; }
		}

		public ICollection GetEntries()
		{
			// Simple fields use Value; every other type uses Subfields.
			if (this._currentDataField.Type == EncodingField.FieldType.Simple)
			{
				return _currentDataField.Value;
			}
			else
			{
				return _currentDataField.Subfields;
			}
		}

		public event EventHandler ItemChanged;

		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		#region Dispose members

		protected override void Dispose(bool disposing)
		{
			if (_fieldValues != null)
			{
				// Unhooks the list so that its selection changes no longer reach this page after
				// disposal.
				_fieldValues.SelectedIndexChanged -= new EventHandler(OnSelectedFieldValueIndexChanged);
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
