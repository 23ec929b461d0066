/*
 * Edits the pointers of the chart designer's selected plot. A list bound to the plot's
 * PointerCollection sits at the top with a collection toolbar. Four value editors for the selected
 * pointer's End, BackgroundColor, NeedlePinWidth and NeedleWidth properties are added below it
 * only while a pointer is selected. List selection changes, the add, delete and move commands, and
 * visibility changes all end in OnSelectedPointerFieldChanged. That method builds, removes or
 * rebinds the editors according to SelectedPointerField and _valueEditorInitialized, then raises
 * ItemChanged. Because the list's DataSource is the same collection the commands change, list
 * indices and collection indices are used interchangeably.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;
using ReportComponentPropertyEditors = GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotPointersListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor
	{
		#region Local variables

		// Set basecollection reference
		private PointerCollection _pointers;

		// This panel uses different child panel controls
		private ListBoxEx _pointerFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		/// <summary>
		/// Pairs the toolbar with the list; it is the one control kept on the panel in every
		/// layout, with the editors added after it.
		/// </summary>
		private AssociatedControlGroup _fieldsControlGroup;

		/// <summary>
		/// Null until InitializePointerEditor first runs. Each run of that method creates new
		/// instances, while selection changes in between only rebind the existing ones through
		/// ComponentProperty.
		/// </summary>
		private TypedValueEditor _fieldValue;
		private TypedValueEditor _backGroundColor;
		private TypedValueEditor _needlePinWidth;
		private TypedValueEditor _needleWidth;

		// Used to manage the use of separate control sets
		private bool _valueEditorInitialized;

		/// <summary>
		/// Each constant names a pointer property passed to TypedValueEditor and
		/// ComponentProperty.Create; the attribute attaches its display-name resource key, and here
		/// also an expression editor.
		/// </summary>
		[ReportComponentPropertyNames(Editor = typeof(ReportComponentPropertyEditors.ExpressionEditor),
			FormattingTarget = StringFormattingTarget.ExpressionOnly,
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.Minimum")]
		const string _endPropertyName = "End";

		[ReportComponentPropertyNames(
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.Name")]
		const string _pointerDisplayNameProperty = "Name";

		//---------------------------------------------------------
		// Pointer's property for plot panel

		[ReportComponentPropertyNames(
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.BackgroundColor")]
		const string _backGroundColorPropertyName = "BackgroundColor";
		[ReportComponentPropertyNames(
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.NeedlePinWidth")]
		const string _needlePinWidthPropertyName = "NeedlePinWidth";
		[ReportComponentPropertyNames(
			LocalizedName = "DesigntimePropertyDisplayNames.DvChart.NeedleWidth")]
		const string _needleWidthPropertyName = "NeedleWidth";
        #endregion

        #region ChartPlotPointersListPage

        public ChartPlotPointersListPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "PlotPointers_Panel")
		{

			// Must be read before InitializeComponent, which binds the list's DataSource to this
			// collection.
			_pointers = chartDesigner.SelectedPlot.Config.Pointers;

			InitializeComponent();

			// Editors are built up front only when pointers exist; otherwise the page starts with
			// just the list and toolbar.
			if (_pointers.Count > 0)
				InitializePointerEditor();

			this.VisibleChanged += OnVisibleChanged;
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			// When the collection has emptied while the editors are still shown,
			// SelectedPointerField is null, so this call takes the teardown branch and leaves only
			// the list group.
			if (_pointerFields.Items.Count == 0 && _valueEditorInitialized)
			{
				OnSelectedPointerFieldChanged();
			}

			if (_pointerFields.Items.Count > 0)
			{
				// Runs whenever visibility changes with pointers present, so selection resets to
				// the first pointer and the editors are rebound to it.
				_pointerFields.SelectedIndex = 0;
				OnSelectedPointerFieldChanged();
			}

			// Runs after the selection reset so the toolbar is updated against the current
			// selection.
			if (_fieldsCollectionToolbar != null)
				_fieldsCollectionToolbar.UpdateButtonState();
		}
		#endregion //ChartPlotPointersListPage

		#region Component Designer generated code
		/// <summary>
		///     Create all required controls and components for this page of the smart panel.
		/// </summary>
		/// <remarks>
		///     This page shows a list of chart plot pointers and provides for a set of operations for the list.  It also 
		///     exposes an object editor defined within this class.
		/// </remarks>
		private void InitializeComponent()
		{
			// Create the collection editor child controls
			_pointerFields = new ListBoxEx(ServiceProvider, null);
			_pointerFields.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_pointerFields.IntegralHeight = false;
			_pointerFields.TabIndex = 0;
			_pointerFields.SelectedIndexChanged += OnSelectedPointerFieldIndexChanged;
			// DataSource is used to ensure MRU sorting
			_pointerFields.DataSource = _pointers;
			_pointerFields.DisplayMember = _pointerDisplayNameProperty;
			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _pointerFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			//Suspend and clear the panel
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this.Controls.Add(_fieldsControlGroup);
			}
		}

		/// <summary>
		///     Update controls and components on the panel based on the current selected field of the list.
		/// </summary>
		private void InitializePointerEditor()
		{
			// All four editors bind to SelectedPointerField, which falls back to the first pointer
			// when the list has no selection.
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ExpressionLabel,
				SelectedPointerField, _endPropertyName);

            _backGroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.BackGroundColorLabel,
                SelectedPointerField, _backGroundColorPropertyName);

            _needlePinWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.NeedlePinWidth,
                SelectedPointerField, _needlePinWidthPropertyName);

            _needleWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.NeedleWidth,
                SelectedPointerField, _needleWidthPropertyName);

            // The panel is rebuilt in a fixed order: list group first, then the four editors.
            using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				this.Controls.Add(_fieldsControlGroup);
				this.Controls.Add(_fieldValue);
                this.Controls.Add(_backGroundColor);
                this.Controls.Add(_needlePinWidth);
                this.Controls.Add(_needleWidth);
            }

			// Set only once the editors are on the panel; OnSelectedPointerFieldChanged uses it to
			// choose between building, rebinding and tearing down.
			_valueEditorInitialized = true;
		}

		/// <summary>
		///     Handle the selection change event on the list.
		/// </summary>
		private void OnSelectedPointerFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedPointerFieldChanged();
		}
		#endregion //Component Designer generated code

		#region Public Implementation

		public PointerDesigner SelectedPointerField
		{
			get
			{
				// Example with three pointers: index 1 returns _pointers[1]; index -1 (no
				// selection) returns _pointers[0]; index 3, or an empty collection, returns null.
				int index = _pointerFields.SelectedIndex;
				// Fail safe
				if (_pointers == null || _pointers.Count == 0 || index >= _pointers.Count)
					return null;
				if (index == -1 && _pointers.Count > 0)
					return _pointers[0];
				return _pointers[index];
			}
		}

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartPlotGaugeRangesContext; }
        }
        #endregion Public Implementation

        #region Private Implementation

        /// <summary>
        /// Handle the list selection change.
        /// </summary>
        private void OnSelectedPointerFieldChanged()
		{
			// Four cases by (pointer selected, editors shown): yes/no builds the editors, no/yes
			// clears back to the list group, yes/yes rebinds them, and no/no changes nothing.
			// ItemChanged is raised in all four cases.
			if (this.SelectedPointerField != null && _valueEditorInitialized == false)
			{
				InitializePointerEditor();
			}
			else if (this.SelectedPointerField == null && _valueEditorInitialized == true)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					this.Controls.Clear();

					this.Controls.Add(_fieldsControlGroup);
				}

				_valueEditorInitialized = false;
			}
			else if (this.SelectedPointerField != null && _valueEditorInitialized == true)
			{
				// New ComponentProperty objects are made on every refresh because the selected
				// pointer may differ from the one the existing editors were bound to.
				ComponentProperty end = ComponentProperty.Create(SelectedPointerField, _endPropertyName);
				
				ComponentProperty backGround = ComponentProperty.Create(SelectedPointerField, _backGroundColorPropertyName);
                ComponentProperty pinWidth = ComponentProperty.Create(SelectedPointerField, _needlePinWidthPropertyName);
                ComponentProperty width = ComponentProperty.Create(SelectedPointerField, _needleWidthPropertyName);
                // reset text control to the component that has been selected, this way multi updates are handled
                _fieldValue.ComponentProperty = end;

                _backGroundColor.ComponentProperty = backGround;
                _needlePinWidth.ComponentProperty = pinWidth;
                _needleWidth.ComponentProperty = width;
            }

            OnItemChanged();
		}

        /// <summary>
        /// Backing delegate for the ItemChanged event declared below; null while nobody is
        /// subscribed.
        /// </summary>
        private EventHandler _itemChanged;

        private void OnItemChanged()
        {
            if (_itemChanged != null)
            {
                _itemChanged(this, EventArgs.Empty);
            }
        }
        #endregion //Private Implementation

        #region IControllableAddEditor Members

        public void MoveUp()
		{
			if (!this.CanMoveUp)
				return;

			// Index is captured before the move and passed along with the item to
			// MoveUpWithNotify.
			int nSelectedIndex = _pointerFields.SelectedIndex;

			// BeginUpdate/EndUpdate in try/finally hold list repainting during the change and make
			// sure EndUpdate runs even if the move throws.
			_pointerFields.BeginUpdate();

			try
			{
				PointerDesigner field = _pointers[_pointerFields.SelectedIndex];
				_pointers.MoveUpWithNotify(field, nSelectedIndex);
				// Refreshes the editors and ItemChanged subscribers against the state after the
				// move.
				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!this.CanMoveDown)
				return;

			int nSelectedIndex = _pointerFields.SelectedIndex;

			// Same update bracketing as MoveUp, so EndUpdate always runs.
			_pointerFields.BeginUpdate();

			try
			{
				PointerDesigner field = _pointers[_pointerFields.SelectedIndex];
				_pointers.MoveDownWithNotify(field, nSelectedIndex);
				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public bool CanAdd()
		{
			// Adding is never restricted, so the guard in AddItem never returns early.
			return true;
		}

		public bool CanMoveUp
		{
			get
			{
				return _pointerFields.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				// With no selection (-1) this is false, so MoveDown relies on
				// the index held by the list.
				return _pointerFields.SelectedIndex >= 0 && _pointerFields.SelectedIndex < _pointerFields.Items.Count - 1;
			}
		}

		public void AddItem()
		{
			if (!this.CanAdd())
				return;

			_pointerFields.BeginUpdate();

			try
			{
				_pointers.AddWithNotify();
				// Selects the last list entry after the add, then refreshes the editors for it.
				_pointerFields.SelectedIndex = _pointerFields.Items.Count - 1;
				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public void Delete()
		{
			if (!this.CanDelete)
				return;

			// The index from before removal decides the new selection below.
			int nSelectedIndex = _pointerFields.SelectedIndex;

			_pointerFields.BeginUpdate();

			try
			{
				PointerDesigner field = _pointers[nSelectedIndex];
				_pointers.RemoveWithNotify(field);

				// Example with three pointers: deleting index 2 leaves 2 items, and 2 >= 2 selects
				// index 1. Deleting index 0 keeps index 0, which is now the former second pointer.
				// Deleting the only pointer sets -1, so OnSelectedPointerFieldChanged removes the
				// editors.
				if (_pointerFields.Items.Count > 0 && nSelectedIndex >= _pointerFields.Items.Count)
					_pointerFields.SelectedIndex = _pointerFields.Items.Count - 1;
				else
					_pointerFields.SelectedIndex = _pointerFields.Items.Count == 0 ? -1 : nSelectedIndex;

				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			get { return _pointerFields.SelectedIndex >= 0; }
		}

		public ICollection GetEntries()
		{
			// Returns the page's own collection reference, the same one bound to the list.
			return _pointers;
		}

		public event EventHandler ItemChanged
		{
			add
			{
				_itemChanged += value;
			}
			remove
			{
				_itemChanged -= value;
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		///     Perform component clean up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Detaches the list handler before base disposal so later selection events from the
			// list no longer reach this page.
			_pointerFields.SelectedIndexChanged -= OnSelectedPointerFieldIndexChanged;

			base.Dispose(disposing);
		}
		#endregion //Dispose
	}
}
