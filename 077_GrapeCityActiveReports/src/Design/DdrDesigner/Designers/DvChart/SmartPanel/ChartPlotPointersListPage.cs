/*
 * Lists the selected plot's pointers with a toolbar that can add, delete and reorder them, and
 * edits the selected pointer through four typed value editors: End, BackgroundColor,
 * NeedlePinWidth and NeedleWidth. The editors exist only while there is a pointer to bind;
 * _valueEditorInitialized records whether they are currently on the page.
 * OnSelectedPointerFieldChanged is the one place that creates them, removes them or points them at
 * a newly selected pointer, and it then raises ItemChanged. Every collection operation brackets
 * its change with BeginUpdate/EndUpdate and ends by calling that method.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotPointersListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor
	{
		#region Constructor
		public ChartPlotPointersListPage(DvChartDesigner designer)
			: base(designer, "PlotPointers_Panel")
		{
			// Assigned before InitializeComponent, which binds the list's DataSource to it.
			_pointers = designer.SelectedPlot.Config.Pointers;

			InitializeComponent();
			// Editors need a pointer to bind to, so with an empty collection they are built later,
			// on the first selection or add.
			if (_pointers.Count > 0)
			{
				InitializePointerEditor();
			}
			this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
		}
		#endregion // Constructor

		#region #genForm
        /// <summary>
        /// If the collection emptied while the editors were shown, the selection handler strips
        /// them from the page; otherwise the first pointer is selected and the editors are rebound
        /// to it, and then the toolbar buttons are refreshed to match.
        /// </summary>
        void OnVisibleChanged(object sender, EventArgs e)
		{
        	if (_pointerFields.Items.Count == 0 && this._valueEditorInitialized)
			{
        		OnSelectedPointerFieldChanged();
			}
        	if (_pointerFields.Items.Count > 0)
        	{
        		_pointerFields.SelectedIndex = 0;
				OnSelectedPointerFieldChanged();
			}
			if (_fieldsCollectionToolbar != null)
			{
				_fieldsCollectionToolbar.UpdateButtonState();
			}
		}
		void InitializeComponent()
		{
			#region #labelForm
			#region _pointerFields
			_pointerFields = new ListBoxEx(this.ServiceProvider, null);
			_pointerFields.BorderStyle = BorderStyle.None;
			_pointerFields.IntegralHeight = false;
			_pointerFields.TabIndex = 0;

			_pointerFields.SelectedIndexChanged += new System.EventHandler(this.OnSelectedPointerFieldIndexChanged);

			_pointerFields.DataSource = _pointers;
			_pointerFields.DisplayMember = _pointerDisplayNameProperty;
			#endregion // _pointerFields

			#region _fieldsControlGroup
			this._fieldsCollectionToolbar = new DesignerActionUI.Controls.CollectionToolbar(this, ServiceProvider);
			this._fieldsControlGroup = new AssociatedControlGroup(
				this._fieldsCollectionToolbar,
				this._pointerFields,
				this.ServiceProvider);
			_fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;
			#endregion // _fieldsControlGroup

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(this._fieldsControlGroup);
			}
			#endregion // #labelForm
		}

		/// <summary>
		/// Each editor is bound at creation to the current SelectedPointerField and one property
		/// name; the page's controls are then replaced by the list group followed by the four
		/// editors, in that order.
		/// </summary>
		private void InitializePointerEditor()
		{
			#region #plotForm
			_fieldValue = new DesignerActionUI.Controls.TypedValueEditor(
				this.ServiceProvider,
				DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				DvChartSmartPanel.ExpressionLabel,
				this.SelectedPointerField,
				_endPropertyName);
			_backGroundColor = new DesignerActionUI.Controls.TypedValueEditor(
				this.ServiceProvider,
				DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				DvChartSmartPanel.BackGroundColorLabel,
				this.SelectedPointerField,
				_backGroundColorPropertyName);
			_needlePinWidth = new DesignerActionUI.Controls.TypedValueEditor(
				this.ServiceProvider,
				DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				DvChartSmartPanel.NeedlePinWidth,
				this.SelectedPointerField,
				_needlePinWidthPropertyName);
			_needleWidth = new DesignerActionUI.Controls.TypedValueEditor(
				this.ServiceProvider,
				DesignerActionUI.Controls.LayoutStyle.LabelAbove,
				DvChartSmartPanel.NeedleWidth,
				this.SelectedPointerField,
				_needleWidthPropertyName);

			using (new SuspendLayoutTransaction(this, true)) 
			{
				this.Controls.Clear();
				this.Controls.Add(this._fieldsControlGroup);
				this.Controls.Add(this._fieldValue);
				this.Controls.Add(this._backGroundColor);
				this.Controls.Add(this._needlePinWidth);
				this.Controls.Add(this._needleWidth);
			}
			
			// From here on, selection changes rebind the existing editors instead of creating new
			// ones.
			_valueEditorInitialized = true;
			#endregion // #plotForm
		}
		#endregion // #genForm


		#region Events
		private void OnSelectedPointerFieldIndexChanged(object sender, EventArgs e)
		{
			this.OnSelectedPointerFieldChanged();
		}

		/// <summary>
		/// There are three cases: a pointer with no editors builds them, no pointer with editors
		/// shown drops back to the list alone, and a pointer with editors shown rebinds them;
		/// ItemChanged is raised in every case.
		/// </summary>
		private void OnSelectedPointerFieldChanged()
		{
			if (this.SelectedPointerField != null && !_valueEditorInitialized)
			{
				InitializePointerEditor();
			}
			else if (this.SelectedPointerField == null && this._valueEditorInitialized)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					this.Controls.Clear();
					this.Controls.Add(this._fieldsControlGroup);
				}
				_valueEditorInitialized = false;
			}
			else if (this.SelectedPointerField != null && this._valueEditorInitialized)
			{
				// Each editor is kept and gets a fresh ComponentProperty for the newly selected
				// pointer, so values shown always belong to the current pointer.
				ComponentProperty pointerValue = ComponentProperty.Create(SelectedPointerField, _endPropertyName);
				ComponentProperty pointerBackGroundColor = ComponentProperty.Create(SelectedPointerField, _backGroundColorPropertyName);
				ComponentProperty pointerNeedlePinWidth = ComponentProperty.Create(SelectedPointerField, _needlePinWidthPropertyName);
				ComponentProperty pointerNeedleWidth = ComponentProperty.Create(SelectedPointerField, _needleWidthPropertyName);

				this._fieldValue.ComponentProperty = pointerValue;
				this._backGroundColor.ComponentProperty = pointerBackGroundColor;
				this._needlePinWidth.ComponentProperty = pointerNeedlePinWidth;
				this._needleWidth.ComponentProperty = pointerNeedleWidth;
				
			}

			OnItemChanged();
		}

		private void OnItemChanged()
		{
			if (ItemChangedHandler != null)
			{
				ItemChangedHandler(this, EventArgs.Empty);
			}
		}

		public PointerDesigner SelectedPointerField
		{
			get
			{
				int index = _pointerFields.SelectedIndex;
				if (_pointers == null || _pointers.Count == 0 || index > _pointers.Count) return null;
				// With no selection (-1), the first pointer is treated as selected.
				if (index == -1 && _pointers.Count > 0) return _pointers[0];
				return _pointers[index];
			}
		}
		
		#endregion // Events

		#region UserContext
		public override Guid UserContext 
		{
			get 
			{
				return ChartUserContexts.DvChartPlotGaugeRangesContext;
			}
		}
		#endregion // UserContext

		#region Collection Editor API
		/// <summary>
		/// The item and its current index are passed to the collection's notifying move, and the
		/// editors are then refreshed for the selection.
		/// </summary>
		public void MoveUp()
		{
			if (!this.CanMoveUp)
			{
				return;
			}
			int selectedIndex = this._pointerFields.SelectedIndex;
			this._pointerFields.BeginUpdate();
			try
			{
				PointerDesigner selectedItem = this._pointers[this._pointerFields.SelectedIndex];
				this._pointers.MoveUpWithNotify(selectedItem, selectedIndex);
				this.OnSelectedPointerFieldChanged();
			}
			finally
			{
				this._pointerFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!this.CanMoveDown)
			{
				return;
			}
			int selectedIndex = this._pointerFields.SelectedIndex;
			this._pointerFields.BeginUpdate();
			try
			{
				PointerDesigner selectedItem = this._pointers[this._pointerFields.SelectedIndex];
				this._pointers.MoveDownWithNotify(selectedItem, selectedIndex);
				this.OnSelectedPointerFieldChanged();
			}
			finally
			{
				this._pointerFields.EndUpdate();
			}
		}

		public bool CanAdd()
		{
			return true;
		}

		/// <summary>
		/// True for every row except the first; with 3 pointers only indexes 1 and 2 qualify.
		/// </summary>
		public bool CanMoveUp
		{
			get
			{
				return this._pointerFields.SelectedIndex > 0;
			}
		}

		/// <summary>
		/// True for every row except the last; with 3 pointers indexes 0 and 1 qualify.
		/// </summary>
		public bool CanMoveDown
		{
			get
			{
				return this._pointerFields.SelectedIndex < this._pointerFields.Items.Count - 1;
			}
		}

		public void AddItem()
		{
			if (!this.CanAdd())
			{
				return;
			}
			this._pointerFields.BeginUpdate();
			try
			{
				this._pointers.AddWithNotify();
				this._pointerFields.SelectedIndex = this._pointerFields.Items.Count - 1;
				this.OnSelectedPointerFieldChanged();
			}
			finally
			{
				this._pointerFields.EndUpdate();
			}
		}

		/// <summary>
		/// Selection follows the same rule as elsewhere: keep the index if it is still valid,
		/// otherwise move to the last row, or -1 when empty; with no pointers left, the selection
		/// handler removes the editors.
		/// </summary>
		public void Delete()
		{
			if (!this.CanDelete)
			{
				return;
			}
			int num = this._pointerFields.SelectedIndex;
			this._pointerFields.BeginUpdate();
			try
			{
				PointerDesigner selectedItem = this._pointers[num];
				this._pointers.RemoveWithNotify(selectedItem);
				if (this._pointerFields.Items.Count > 0 && num >= this._pointerFields.Items.Count)
				{
					this._pointerFields.SelectedIndex = this._pointerFields.Items.Count - 1;
				}
				else
				{
					this._pointerFields.SelectedIndex = ((this._pointerFields.Items.Count == 0) ? -1 : num);
				}
				this.OnSelectedPointerFieldChanged();
			}
			finally
			{
				this._pointerFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			get
			{
				return this._pointerFields.SelectedIndex >= 0;
			}
		}

		public ICollection GetEntries()
		{
			return this._pointers;
		}
		#endregion // Collection Editor API

		#region ItemChanged
		private EventHandler ItemChangedHandler;

		public event EventHandler ItemChanged
		{
			add { this.ItemChangedHandler = (EventHandler)Delegate.Combine(this.ItemChangedHandler, value); }
			remove { this.ItemChangedHandler = (EventHandler)Delegate.Remove(this.ItemChangedHandler, value); }
		}
		#endregion // ItemChanged
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			this._pointerFields.SelectedIndexChanged -= new EventHandler(this.OnSelectedPointerFieldIndexChanged);
			base.Dispose(disposing);
		}
		#endregion // Dispose

		#region Data members

		private PointerCollection _pointers;
		private ListBoxEx _pointerFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;

		private TypedValueEditor _fieldValue;
		private TypedValueEditor _backGroundColor;
		private TypedValueEditor _needlePinWidth;
		private TypedValueEditor _needleWidth;
		
		private bool _valueEditorInitialized = false;

		private const string _endPropertyName = "End";
		private const string _pointerDisplayNameProperty = "Name";
		private const string _backGroundColorPropertyName = "BackgroundColor";
		private const string _needlePinWidthPropertyName = "NeedlePinWidth";
		private const string _needleWidthPropertyName = "NeedleWidth";
		#endregion // Data members


		}
}
