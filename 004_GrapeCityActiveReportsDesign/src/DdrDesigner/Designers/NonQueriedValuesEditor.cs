/*
 * Edits the non-queried values of the owner page's selected report parameter, either as
 * label/value pairs (valid values mode) or as bare values (default values mode), with the mode
 * fixed at construction. A working copy in _designParameterValues is rebuilt from the parameter
 * whenever the control becomes visible, the parameter changes or the values are cleared. Toolbar
 * adds and deletes, and edits in the typed value editors, change that copy. The parameter's
 * collection is then rewritten from the copy inside a ComponentUpdate scope, and the list view is
 * rebuilt. Selecting a row rebinds the editors to that entry, and DoLayout stacks the list group,
 * the optional label editor and the value editor.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Editor for the non-queried default or valid values of a report parameter.
	/// </summary>
	internal sealed class NonQueriedValuesEditor :
		DesignerActionContainer,
		INonSortableCollectionWithAddEditor
	{
		private CollectionToolbar _toolbar;
		private ListViewEx _parameterValuesListView;
		private AssociatedControlGroup _parameterValuesListGroup;
		private TypedValueEditor _labelEditor;
		private TypedValueEditor _valueEditor;
		/// <summary>
		/// While true, InitializeListViewControl does not restore the previous selection, so Delete
		/// can choose the row to select itself.
		/// </summary>
		private bool _deleteInProcess;
		/// <summary>
		/// DoLayout does nothing while this is false.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Holds the laid-out client width and value editor bottom; OnLayout resets it to Empty so
		/// DoLayout recomputes.
		/// </summary>
		private Size _cachedSize = Size.Empty;
		private readonly IDesignerHost _designerHost;
		private readonly ReportParametersListPage _ownerPage;
		private DesignParameterValues _designParameterValues;
		/// <summary>
		/// True only in ValidValues mode, which adds the Label column and the label editor.
		/// </summary>
		private readonly bool _validValuesMode;

		public NonQueriedValuesEditor(ReportParametersListPage ownerPage, NonQueriedValuesEditorMode mode) : base(ownerPage.ServiceProvider)
		{
			_ownerPage = ownerPage;
			_validValuesMode = mode == NonQueriedValuesEditorMode.ValidValues;
			var serviceProvider = ownerPage.ServiceProvider;
			if (serviceProvider != null)
				_designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			InitializeComponent(serviceProvider);
			// Reloads from the selected parameter each time the editor is shown, so changes made
			// while it was hidden appear.
			VisibleChanged += (s, e) => { if (Visible) SetInitialValues(); };
		}

		public void ClearParameterValues()
		{
			if (_ownerPage.SelectedReportParameter == null)
				return;
			var prop = _ownerPage.Properties.GetPropertyDescriptor("ReportParameters");
			// The clear runs inside a ComponentUpdate over the report's ReportParameters property,
			// as do the writes in UpdateActualCollectionInternal.
			using (new ComponentUpdate(GetReport(), prop))
			{
				if (_validValuesMode)
				{
					_ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Clear();
				}
				else
				{
					_ownerPage.SelectedReportParameter.DefaultValue.Values.Clear();
				}
			}
			// Rebuilds the working copy so the list shows the now empty collection and the editors
			// are disabled.
			SetInitialValues();
		}

		public void SetSelectedReportParameter()
		{
			// Clearing the flag keeps DoLayout from running while the list and editors are
			// rebuilt.
			_initialized = false;
			SetInitialValues();
			_initialized = true;
		}

		private void SetInitialValues()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				// With no parameter selected, an empty working copy is used, so the list empties
				// and SetChildEnabledState disables the editors.
				if (_ownerPage.SelectedReportParameter == null)
					_designParameterValues = new DesignParameterValues();
				else if (_validValuesMode)
					_designParameterValues = new DesignParameterValues(_ownerPage.SelectedReportParameter.ValidValues.ParameterValues);
				else
					_designParameterValues = new DesignParameterValues(_ownerPage.SelectedReportParameter.DefaultValue);

				InitializeListViewControl();
				SetChildEnabledState();
			}
		}

		private void InitializeListViewControl()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				// The first selected index is restored after the rebuild if it is still in range:
				// with row 2 selected and three rows rebuilt, row 2 is reselected; with two rows,
				// nothing is selected.
				int selectionIndex = -1;
				if (_parameterValuesListView.SelectedIndices.Count > 0 && !_deleteInProcess)
					selectionIndex = _parameterValuesListView.SelectedIndices[0];

				_parameterValuesListView.Items.Clear();
				foreach ( DesignParameterValue value in _designParameterValues)
				{
					ListViewItem item;
					if (_validValuesMode)
					{
						// The cells follow the column order set in InitializeComponent: Label,
						// then Value.
						item = new ListViewItem(
							new string[] {
								(string)value.Label,
								(string)value.Value
							});
					}
					else
					{
						item = new ListViewItem(new string[] { (string)value.Value });
					}
					_parameterValuesListView.Items.Add(item);
				}

				if (selectionIndex > -1 && selectionIndex < _parameterValuesListView.Items.Count)
				{
					_parameterValuesListView.Items[selectionIndex].Selected = true;
				}
			}
		}

		private Report GetReport()
		{
			// Returns null when the designer's root component is not a PageReport.
			if (!(_designerHost.RootComponent is PageReport pageReport))
				return null;
			return pageReport.Report;
		}

		private void UpdateActualCollection()
		{
			if (!(_designerHost.RootComponent is PageReport pageReport))
				return;
			if (!(ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
				return;
			if (!(designerHost.GetDesigner(pageReport) is ReportDefinitionDesigner designer))
				return;
			// When the designer's control is on another thread, the write is posted with
			// BeginInvoke and runs later rather than before this method returns.
			if (designer.InvokeRequired)
			{
				designer.BeginInvoke((MethodInvoker)(() => UpdateActualCollectionInternal()));
				return;
			}
			UpdateActualCollectionInternal();
		}

		private void UpdateActualCollectionInternal()
		{
			if (_ownerPage.SelectedReportParameter == null)
				return;
			var prop = _ownerPage.Properties["ReportParameters"];
			var desc = _ownerPage.Properties.GetPropertyDescriptor("ReportParameters");
			using (new ComponentUpdate(GetReport(), desc))
			{
				if (_validValuesMode)
				{
					// The parameter's collection is replaced as a whole: it is cleared, then every
					// working copy entry is added back in order.
					_ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Clear();
					foreach (var item in _designParameterValues.GetParameterValues())
					{
						_ownerPage.SelectedReportParameter.ValidValues.ParameterValues.Add(item);
					}
				}
				else
				{
					_ownerPage.SelectedReportParameter.DefaultValue.Values.Clear();
					foreach (var item in _designParameterValues.GetParameterValues())
					{
						// Default values keep only each entry's Value, so labels are dropped in
						// this mode.
						_ownerPage.SelectedReportParameter.DefaultValue.Values.Add(item.Value);
					}
				}
			}
		}

		/// <summary>
		/// Maps the first selected row to its working copy entry; it returns null when nothing is
		/// selected or when the index is past the end of the copy.
		/// </summary>
		private DesignParameterValue SelectedParameterValue
		{
			get
			{
				if (_parameterValuesListView.SelectedIndices == null || _parameterValuesListView.SelectedIndices.Count == 0)
					return null;
				int selectedIndex = _parameterValuesListView.SelectedIndices[0];
				if (_designParameterValues == null || _designParameterValues.Count == 0 || selectedIndex >= _designParameterValues.Count)
					return null;
				if (selectedIndex == -1 && _designParameterValues.Count > 0)
					return _designParameterValues[0];
				return _designParameterValues[selectedIndex];
			}
		}

		private void InitializeComponent(IServiceProvider serviceProvider)
		{
			_initialized = false;
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				//Create the children
				_toolbar = new CollectionToolbar(this, serviceProvider);
				_parameterValuesListView = new ListViewEx(ServiceProvider);
				_parameterValuesListView.Columns.Clear();
				if (_validValuesMode)
					_parameterValuesListView.Columns.Add("Label");
				_parameterValuesListView.Columns.Add("Value");
				_parameterValuesListView.SelectedIndexChanged += (s, e) => OnItemChanged();
				_parameterValuesListView.Height = 95;
				_parameterValuesListGroup = new AssociatedControlGroup(_toolbar, _parameterValuesListView, ServiceProvider);

				DesignParameterValue emptyValue = new DesignParameterValue();
				if (_validValuesMode)
				{
					_labelEditor = new TypedValueEditor(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						Resources.SmartPanels.Common.Label,
						emptyValue,
						"Label");
					_labelEditor.ValueChanged += (s, e) => UpdateUI();
				}
				_valueEditor = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.LabelAbove,
					Resources.SmartPanels.Common.ValueLabel,
					emptyValue,
					"Value");
				_valueEditor.ValueChanged += (s, e) => UpdateUI();

				Controls.Clear();

				Controls.Add(_parameterValuesListGroup);
				if (_validValuesMode)
					Controls.Add(_labelEditor);

				Controls.Add(_valueEditor);

				_initialized = true;
				OnItemChanged();
			}
		}

		private void UpdateUI()
		{
			// Edits that arrive while the owner page is disposing are ignored.
			if (_ownerPage.Disposing)
				return;
			UpdateActualCollection();
			InitializeListViewControl();
		}

		public void Delete()
		{
			if (!CanDelete)
				return;

			_deleteInProcess = true;
			try
			{
				// After removal, the selection moves to the nearest row: with three rows, deleting
				// index 2 selects the new last row, index 1, while deleting index 0 selects the
				// row that moved into index 0.
				var index = _parameterValuesListView.SelectedIndices[0];
				_designParameterValues.RemoveAt(index);
				UpdateActualCollection();
				InitializeListViewControl();
				if (_parameterValuesListView.Items.Count > 0 && index >= _parameterValuesListView.Items.Count)
					SelectNewItem(_parameterValuesListView.Items.Count - 1);
				else if (_parameterValuesListView.Items.Count > 0)
					SelectNewItem(index);
				// Rebinds the editors to the newly selected entry, or disables them when the list
				// is empty.
				OnItemChanged();
			}
			finally
			{
				_deleteInProcess = false;
			}
		}

		private void SelectNewItem(int index)
		{
			// The list view gets focus before the row is selected.
			_parameterValuesListView.Focus();
			_parameterValuesListView.Items[index].Selected = true;
		}

		public bool CanDelete => (_parameterValuesListView != null) && (_parameterValuesListView.SelectedIndices != null) && (_parameterValuesListView.SelectedIndices.Count > 0);

		public ICollection GetEntries()
		{
			return _designParameterValues;
		}

		public event EventHandler ItemChanged;

		public void AddItem()
		{
			// The new entry is appended, written to the parameter and shown as the selected last
			// row, and focus moves to the value editor for immediate typing.
			_designParameterValues.AddNew();
			UpdateActualCollection();
			InitializeListViewControl();
			SelectNewItem(_parameterValuesListView.Items.Count - 1);
			OnItemChanged();
			_valueEditor.Focus();
		}

		private void OnItemChanged()
		{
			SetChildEnabledState();
			// Subscribers are notified only after the editors have been rebound.
			ItemChanged?.Invoke(this, new EventArgs());
		}

		private void SetChildEnabledState()
		{
			bool hasSelection = SelectedParameterValue != null;
			// Without a selection, the editors are bound to a throwaway empty value, so they show
			// nothing while disabled.
			var selectedParameterValue = hasSelection ? SelectedParameterValue : new DesignParameterValue();
			SuspendLayout();
			if (_validValuesMode)
			{
				_labelEditor.Enabled = hasSelection;
				_labelEditor.ComponentProperty = ComponentProperty.Create(selectedParameterValue, "Label");
			}
			_valueEditor.Enabled = hasSelection;
			_valueEditor.ComponentProperty = ComponentProperty.Create(selectedParameterValue, "Value");
			ResumeLayout();
		}

		public override Size GetDesiredSize(Size availableSize)
		{
			// The value editor is the last stacked control, so its bottom is the needed height.
			return new Size(availableSize.Width, _valueEditor.Bottom);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			_cachedSize = Size.Empty;
			DoLayout();
		}

		private void DoLayout()
		{
			if (_initialized)
			{
				if (_cachedSize == Size.Empty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						// The indentation is applied on both sides, so each child's width is the
						// client width minus twice the indentation.
						int indention = LayoutUtils.GetIndention(ControlRendering, _parameterValuesListGroup);
						// Only the width is set here; the group keeps its own location and height.
						_parameterValuesListGroup.SetBounds(
							indention,
							0,
							ClientSize.Width - indention * 2,
							0,
							BoundsSpecified.Width);

						// In valid values mode, the Label and Value columns each get half the list
						// width.
						if (_validValuesMode)
							_parameterValuesListView.Columns[0].Width = _parameterValuesListView.Columns[1].Width = _parameterValuesListView.Width / 2;
						else
							_parameterValuesListView.Columns[0].Width = _parameterValuesListView.Width;

						var gap = _validValuesMode ?
							LayoutUtils.GetGap(ControlRendering, _parameterValuesListGroup, _labelEditor)
							: LayoutUtils.GetGap(ControlRendering, _parameterValuesListGroup, _valueEditor);
						// Each following control starts below the one above it, plus a gap that
						// depends on that pair of controls.
						int top = _parameterValuesListGroup.Bottom + gap;

						if (_validValuesMode)
						{
							_labelEditor.SetBounds(
								indention,
								top,
								ClientSize.Width - indention * 2,
								0,
								BoundsSpecified.Location | BoundsSpecified.Width);

							top = _labelEditor.Bottom + LayoutUtils.GetGap(ControlRendering, _labelEditor, _valueEditor);
						}
						_valueEditor.SetBounds(
							indention,
							top,
							ClientSize.Width - indention * 2,
							0,
							BoundsSpecified.Location | BoundsSpecified.Width);

						// Caching the result makes repeated DoLayout calls do nothing until the
						// next OnLayout.
						_cachedSize = new Size(ClientSize.Width, _valueEditor.Bottom);
					}
				}
			}
		}
	}
}
