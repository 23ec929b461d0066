/*
 * Edits the pointers of the chart's selected plot: a list of pointers, plus four editors
 * (expression, background colour, needle pin width, needle width) for the selected one. The
 * _valueEditorInitialized flag records whether those editors are on the page, and
 * OnSelectedPointerFieldChanged moves between the two layouts: list only, or list plus editors.
 * When the editors are already present, that method rebinds them to the new pointer rather than
 * creating new ones. Move, add and delete come from the sortable-collection interface; each
 * brackets the list change in BeginUpdate/EndUpdate and ends by raising ItemChanged through
 * OnSelectedPointerFieldChanged.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls.Dialogs;
using GrapeCity.ActiveReports.Design.Controls;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotPointersListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor
	{
		public ChartPlotPointersListPage(DvChartDesigner designer) : base(designer, "PlotPointers_Panel")
		{
			// The collection is captured once here; if the designer's selected plot changes later,
			// this page keeps editing the pointers it captured.
			_pointers = designer.SelectedPlot.Config.Pointers;
			InitializeComponent();
			// With no pointers, the editors are not created until a pointer becomes selected.
			if (_pointers.Count > 0)
			{
				InitializePointerEditor();
			}
			VisibleChanged += OnVisibleChanged;
		}

		/// <summary>
		/// Each time visibility changes, an emptied list tears the editors down, and a non-empty
		/// list resets the selection to the first pointer and rebinds the editors. The two
		/// conditions exclude each other, so at most one branch runs.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_pointerFields.Items.Count == 0 && _valueEditorInitialized)
			{
				OnSelectedPointerFieldChanged();
			}
			if (_pointerFields.Items.Count > 0)
			{
				_pointerFields.SelectedIndex = 0;
				OnSelectedPointerFieldChanged();
			}
			_fieldsCollectionToolbar?.UpdateButtonState();
		}

		private void InitializePointerEditor()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel,
				SelectedPointerField, _endPropertyName);
			_backGroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.BackGroundColorLabel, SelectedPointerField, _backGroundColorPropertyName);
			_needlePinWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.NeedlePinWidth, SelectedPointerField, _needlePinWidthPropertyName);
			_needleWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.NeedleWidth,
				SelectedPointerField, _needleWidthPropertyName);
			// The whole control set is replaced, with the list group re-added first, so the
			// editors always sit below it.
			using (new SuspendLayoutTransaction(this, true))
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

		private void OnSelectedPointerFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedPointerFieldChanged();
		}

		/// <summary>
		/// There are four cases. A selection without editors builds them. No selection with editors
		/// removes them, leaving only the list. A selection with editors rebinds them. No selection
		/// and no editors changes nothing. In every case ItemChanged is raised afterwards.
		/// </summary>
		private void OnSelectedPointerFieldChanged()
		{
			if (SelectedPointerField != null && !_valueEditorInitialized)
			{
				InitializePointerEditor();
			}
			else if (SelectedPointerField == null && _valueEditorInitialized)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();
					Controls.Add(_fieldsControlGroup);
				}
				_valueEditorInitialized = false;
			}
			else if (SelectedPointerField != null && _valueEditorInitialized)
			{
				// New ComponentProperty objects point the existing editors at the newly selected
				// pointer's properties.
				var end = ComponentProperty.Create(SelectedPointerField, _endPropertyName);
				var backGround = ComponentProperty.Create(SelectedPointerField, _backGroundColorPropertyName);
				var pin = ComponentProperty.Create(SelectedPointerField, _needlePinWidthPropertyName);
				var width = ComponentProperty.Create(SelectedPointerField, _needleWidthPropertyName);

				_fieldValue.ComponentProperty = end;
				_backGroundColor.ComponentProperty = backGround;
				_needlePinWidth.ComponentProperty = pin;
				_needleWidth.ComponentProperty = width;
			}
			OnItemChanged();
		}

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Index -1 (nothing selected) falls back to the first pointer when any exist. For example,
		/// with three pointers, index -1 gives pointers[0] and index 1 gives pointers[1]. An empty
		/// or null collection gives null.
		/// </summary>
		public PointerDesigner SelectedPointerField
		{
			get
			{
				int selectedIndex = _pointerFields.SelectedIndex;
				if ((_pointers == null) || _pointers.Count == 0 || (selectedIndex > _pointers.Count))
				{
					return null;
				}
				if (selectedIndex == -1 && _pointers.Count > 0)
				{
					return _pointers[0];
				}
				return _pointers[selectedIndex];
			}
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.DvChartPlotGaugeRangesContext; }
		}

		#region ISortableCollectionEditor members

		/// <summary>
		/// The index is read before the move and passed to MoveUpWithNotify together with the
		/// pointer. EndUpdate sits in finally, so the list resumes drawing even if the move throws.
		/// </summary>
		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}
			int previousSelected = _pointerFields.SelectedIndex;
			_pointerFields.BeginUpdate();
			try
			{
				var pointer = _pointers[_pointerFields.SelectedIndex];
				_pointers.MoveUpWithNotify(pointer, previousSelected);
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
			var previousSelected = _pointerFields.SelectedIndex;
			_pointerFields.BeginUpdate();
			try
			{
				var pointer = _pointers[_pointerFields.SelectedIndex];
				_pointers.MoveDownWithNotify(pointer, previousSelected);
				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		/// <summary>
		/// Always true, so AddItem never exits early.
		/// </summary>
		public bool CanAdd()
		{
			return true;
		}

		public bool CanMoveUp => _pointerFields.SelectedIndex > 0;

		/// <summary>
		/// With three items, index 2 gives 2 &lt; 2, which is false, so the last item cannot move
		/// down.
		/// </summary>
		public bool CanMoveDown => _pointerFields.SelectedIndex < (_pointerFields.Items.Count - 1);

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
				// Selects the last list entry so the editors bind to it before ItemChanged is
				// raised.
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
			var previousSelected = _pointerFields.SelectedIndex;
			_pointerFields.BeginUpdate();
			try
			{
				var sortingColumn = _pointers[previousSelected];
				_pointers.RemoveWithNotify(sortingColumn);
				// The selection after a delete works like this, with three items. Deleting index 2
				// leaves two items, and since 2 >= 2 index 1 is selected. Deleting index 0 keeps
				// index 0, which now holds the former second item. Deleting the only remaining
				// item sets the index to -1.
				if (_pointerFields.Items.Count > 0 && previousSelected >= _pointerFields.Items.Count)
				{
					_pointerFields.SelectedIndex = _pointerFields.Items.Count - 1;
				}
				else
				{
					_pointerFields.SelectedIndex = _pointerFields.Items.Count == 0 ? -1 : previousSelected;
				}
				OnSelectedPointerFieldChanged();
			}
			finally
			{
				_pointerFields.EndUpdate();
			}
		}

		public bool CanDelete => _pointerFields.SelectedIndex >= 0;

		/// <summary>
		/// Returns the live pointer collection itself, not a snapshot.
		/// </summary>
		public ICollection GetEntries()
		{
			return _pointers;
		}

		public event EventHandler ItemChanged;
		#endregion
	}
}
