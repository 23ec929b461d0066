/*
 * Lists the selected plot's pointer collection with a toolbar for add, delete and reorder. Below
 * the list it shows four editors bound to the selected pointer's End, BackgroundColor,
 * NeedlePinWidth and NeedleWidth properties. The editors are present only while a pointer is
 * selected: _valueEditorInitialized records whether they are in Controls, and
 * OnSelectedPointerFieldChanged builds, rebinds or removes them and then raises ItemChanged. Each
 * of AddItem, Delete, MoveUp and MoveDown changes the collection through a *WithNotify method
 * between BeginUpdate and EndUpdate, then calls that same handler so the editors follow the new
 * selection.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using static GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;
using static GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotPointersListPage : ChartPageBase,
		ISortableCollectionWithControllableAddEditor
	{
		private PointerCollection _pointers;
		private ListBoxEx _pointerFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;
		private TypedValueEditor _fieldValue;
		private TypedValueEditor _backGroundColor;
		private TypedValueEditor _needlePinWidth;
		private TypedValueEditor _needleWidth;

		/// <summary>
		/// True while the four value editors are in Controls next to the list group.
		/// </summary>
		private bool _valueEditorInitialized;

		private const string _endPropertyName = "End";
		private const string _pointerDisplayNameProperty = "Name";
		private const string _backGroundColorPropertyName = "BackgroundColor";
		private const string _needlePinWidthPropertyName = "NeedlePinWidth";
		private const string _needleWidthPropertyName = "NeedleWidth";

		public ChartPlotPointersListPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "PlotPointers_Panel")
		{
			_pointers = chartDesigner.SelectedPlot.Config.Pointers;
			InitializeComponent();

			if (_pointers.Count > 0)
			{
				InitializePointerEditor();
			}

			VisibleChanged += OnVisibleChanged;
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			// If the list has been emptied but the editors are still shown, this call removes
			// them; a non-empty list instead gets its first pointer selected below.
			if (_pointerFields.Items.Count == 0 && _valueEditorInitialized)
			{
				OnSelectedPointerFieldChanged();
			}
			if (_pointerFields.Items.Count > 0)
			{
				_pointerFields.SelectedIndex = 0;
				OnSelectedPointerFieldChanged();
			}
			// update toolbar button state (if toolbar has been already created)
			_fieldsCollectionToolbar?.UpdateButtonState();
		}

		private void InitializeComponent()
		{
			_pointerFields = new ListBoxEx(ServiceProvider) { BorderStyle = BorderStyle.None, IntegralHeight = false, TabIndex = 0 };
			_pointerFields.SelectedIndexChanged += OnSelectedPointerFieldIndexChanged;
			_pointerFields.DataSource = _pointers;
			_pointerFields.DisplayMember = _pointerDisplayNameProperty;

			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _pointerFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
			}
		}

		/// <summary>
		/// Controls is cleared and refilled so that the list group comes first, followed by the
		/// editors in this order; each call creates new editor instances.
		/// </summary>
		private void InitializePointerEditor()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ExpressionLabel, SelectedPointerField, _endPropertyName);
			_backGroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BackGroundColorLabel, SelectedPointerField, _backGroundColorPropertyName);
			_needlePinWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, NeedlePinWidth, SelectedPointerField, _needlePinWidthPropertyName);
			_needleWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, NeedleWidth, SelectedPointerField, _needleWidthPropertyName);

			using (new SuspendLayoutTransaction(this,  true))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_fieldValue);
				Controls.Add(_backGroundColor);
				Controls.Add(_needlePinWidth);
				Controls.Add(_needleWidth);
			}

			_valueEditorInitialized = true;
		}

		private void OnSelectedPointerFieldIndexChanged(object sender, EventArgs args)
		{
			OnSelectedPointerFieldChanged();
		}

		/// <summary>
		/// A null selection with no editors matches none of the branches, but ItemChanged is still
		/// raised.
		/// </summary>
		private void OnSelectedPointerFieldChanged()
		{
			if (SelectedPointerField != null && !_valueEditorInitialized)
			{
				InitializePointerEditor();
			}
			else if (SelectedPointerField == null && _valueEditorInitialized)
			{
				// Removes the editors and keeps only the list group; the editor fields still hold
				// the old instances, which InitializePointerEditor replaces when a pointer is
				// selected again.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();
					Controls.Add(_fieldsControlGroup);
				}
				_valueEditorInitialized = false;
			}
			else if (SelectedPointerField != null && _valueEditorInitialized)
			{
				// Rebinding the existing editors to the newly selected pointer avoids rebuilding
				// the controls.
				var endProperty = ComponentProperty.Create(SelectedPointerField, _endPropertyName);
				var backGroundColorProperty = ComponentProperty.Create(SelectedPointerField, _backGroundColorPropertyName);
				var needlePinWidthProperty = ComponentProperty.Create(SelectedPointerField, _needlePinWidthPropertyName);
				var needleWidthProperty = ComponentProperty.Create(SelectedPointerField, _needleWidthPropertyName);
				_fieldValue.ComponentProperty = endProperty;
				_backGroundColor.ComponentProperty = backGroundColorProperty;
				_needlePinWidth.ComponentProperty = needlePinWidthProperty;
				_needleWidth.ComponentProperty = needleWidthProperty;
			}

			OnItemChanged();
		}

		private void OnItemChanged()
		{
			if (ItemChanged != null)
			{
				ItemChanged(this, EventArgs.Empty);
			}
		}

		public PointerDesigner SelectedPointerField
		{
			get
			{
				int index = _pointerFields.SelectedIndex;
				// Returns null for an empty collection; an index of -1 falls back to the first
				// pointer.
				if (_pointers == null || _pointers.Count == 0 || index > _pointers.Count)
				{
					return null;
				}
				if(index == -1 && _pointers.Count > 0)
				{
					return _pointers[0];
				}
				else
				{
					return _pointers[index];
				}
			}
		}

		public override Guid UserContext =>DvChartPlotGaugeRangesContext;

		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}
			// The index is read before BeginUpdate and passed along with the pointer, so the
			// collection moves the item from that position.
			int index = _pointerFields.SelectedIndex;

			_pointerFields.BeginUpdate();
			try
			{
				var pointer = _pointers[_pointerFields.SelectedIndex];

				_pointers.MoveUpWithNotify(pointer, index);

				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
			{
				return;
			}
			int index = _pointerFields.SelectedIndex;

			_pointerFields.BeginUpdate();
			try
			{
				var pointer = _pointers[_pointerFields.SelectedIndex];

				_pointers.MoveDownWithNotify(pointer, index);

				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		/// <summary>
		/// Adding is never restricted, so the guard in AddItem never returns early.
		/// </summary>
		public bool CanAdd() => true;

		/// <summary>
		/// The first item (index 0) and the no-selection case (-1) cannot move up.
		/// </summary>
		public bool CanMoveUp => _pointerFields.SelectedIndex > 0;

		/// <summary>
		/// The last item cannot move down; for example, with 3 items, index 2 gives 2 &lt; 2, which
		/// is false.
		/// </summary>
		public bool CanMoveDown => _pointerFields.SelectedIndex < _pointerFields.Items.Count - 1;

		public void AddItem()
		{
			if (!CanAdd())
			{
				return;
			}

			_pointerFields.BeginUpdate();
			try
			{
				_pointers.AddWithNotify();
				// Selects the appended pointer so the editors bind to it in the call below.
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
			if (!CanDelete)
			{
				return;
			}

			var indexDeleted = _pointerFields.SelectedIndex;

			_pointerFields.BeginUpdate();
			try
			{
				var pointer = _pointers[indexDeleted];
				_pointers.RemoveWithNotify(pointer);

				// For example, deleting index 2 of 3 selects index 1; deleting a middle or first
				// item keeps the same index, which now holds the next pointer; an empty list gets
				// -1.
				if (_pointerFields.Items.Count > 0 && indexDeleted >= _pointerFields.Items.Count)
				{
					_pointerFields.SelectedIndex = _pointerFields.Items.Count - 1;
				}
				else
				{
					_pointerFields.SelectedIndex = _pointerFields.Items.Count == 0 ? -1 : indexDeleted;
				}
				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public bool CanDelete => _pointerFields.SelectedIndex >= 0;

		public ICollection GetEntries() => _pointers;

		public event EventHandler ItemChanged;

		protected override void Dispose(bool disposing)
		{
			// Detaches the handler so a later index change does not run against the disposed page.
			_pointerFields.SelectedIndexChanged -= OnSelectedPointerFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
