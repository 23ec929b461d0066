/*
 * Shows a legend's range options as a list with an add and delete toolbar, and below it editors
 * for the selected range's To and Title values. The editors are created once a range exists and
 * removed when none is selected, and _valueEditorInitialized records which layout is on the page.
 * Selection, visibility, add and delete all pass through OnSelectedRangeIndexChanged, which
 * rebinds the editors and then raises ItemChanged.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartLegendRangesListPage : ChartPageBase, INonSortableCollectionWithAddEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
	{
		private RangeOptionCollection _rangeValues;
		private ListBoxEx _ranges;
		private CollectionToolbar _rangesCollectionToolbar;
		private AssociatedControlGroup _rangesControlGroup;
		private RangeOptionDesigner _range;
		private TypedValueEditor _title;
		private TypedValueEditor _to;
		/// <summary>
		/// True while the To and Title editors are on the page, so they are neither rebuilt nor
		/// removed twice.
		/// </summary>
		private bool _valueEditorInitialized;
		private const string _titlePropertyName = "Title";
		private const string _toPropertyName = "To";
		public ChartLegendRangesListPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "LegendRanges_Panel")
		{
			_rangeValues = ((LegendSeriesDesigner)chartDesigner.SelectedItem).Ranges;
			InitializeComponent();
			// With no ranges yet, the editors appear only when a range is first selected.
			if (_rangeValues.Count > 0)
			{
				InitializeRangeValueEditor();
			}
			base.VisibleChanged += OnVisibleChanged;
		}
		/// <summary>
		/// If the list has emptied, stale editors are removed; otherwise the first range is
		/// selected and the editors are rebound, and the toolbar buttons are then refreshed.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_ranges.Items.Count == 0 && _valueEditorInitialized)
			{
				OnSelectedRangeIndexChanged();
			}
			if (_ranges.Items.Count > 0)
			{
				_ranges.SelectedIndex = 0;
				OnSelectedRangeIndexChanged();
			}
			if (_rangesCollectionToolbar != null)
			{
				_rangesCollectionToolbar.UpdateButtonState();
			}
		}
		private void InitializeComponent()
		{
			_ranges = new ListBoxEx(ServiceProvider, null)
			{
				BorderStyle = BorderStyle.None,
				IntegralHeight = false,
				TabIndex = 0
			};
			_ranges.SelectedIndexChanged += OnSelectedRangeIndexChanged;
			_ranges.DataSource = _rangeValues;
			_rangesCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_rangesControlGroup = new AssociatedControlGroup(_rangesCollectionToolbar, _ranges, ServiceProvider)
			{
				BorderStyle = BorderStyle.FixedSingle
			};
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(_rangesControlGroup);
			}
		}
		private void InitializeRangeValueEditor()
		{
			_range = _rangeValues[0];
			_to = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.ToLabel, _range, _toPropertyName);
			_title = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.TitleTextLabel, _range, _titlePropertyName);
			using (new SuspendLayoutTransaction(this, runLayoutAfterResume: true))
			{
				base.Controls.Clear();
				base.Controls.Add(_rangesControlGroup);
				base.Controls.Add(_to);
				base.Controls.Add(_title);
			}
			_valueEditorInitialized = true;
		}
		private void OnSelectedRangeIndexChanged(object sender, EventArgs args)
		{
			OnSelectedRangeIndexChanged();
		}
		/// <summary>
		/// Three cases: with a range and no editors, the editors are built; with no range but
		/// editors present, only the list group is kept; with both, Title and To are rebound to the
		/// range. ItemChanged fires in every case.
		/// </summary>
		private void OnSelectedRangeIndexChanged()
		{
			if (SelectedRange != null && !_valueEditorInitialized)
			{
				InitializeRangeValueEditor();
			}
			else if (SelectedRange == null && _valueEditorInitialized)
			{
				using (new SuspendLayoutTransaction(this, runLayoutAfterResume: true))
				{
					base.Controls.Clear();
					base.Controls.Add(_rangesControlGroup);
				}
				_valueEditorInitialized = false;
			}
			else if (SelectedRange != null && _valueEditorInitialized)
			{
				ComponentProperty property = ComponentProperty.Create(SelectedRange, _titlePropertyName);
				_title.ComponentProperty = property;
				ComponentProperty property2 = ComponentProperty.Create(SelectedRange, _toPropertyName);
				_to.ComponentProperty = property2;
			}
			OnItemChanged();
		}
		private void OnItemChanged()
		{
			this.ItemChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// Null for an empty collection or an index past the end; an index of -1 maps to the first
		/// range, so with 3 ranges and nothing selected this returns range 0.
		/// </summary>
		public RangeOptionDesigner SelectedRange
		{
			get
			{
				int selectedIndex = _ranges.SelectedIndex;
				if (_rangeValues == null || _rangeValues.Count == 0 || selectedIndex >= _rangeValues.Count)
				{
					return null;
				}
				if (selectedIndex == -1 && _rangeValues.Count > 0)
				{
					return _rangeValues[0];
				}
				return _rangeValues[selectedIndex];
			}
		}
		public override Guid UserContext => SmartPanelContexts.DvChartPlotRangesContext;
		public void AddItem()
		{
			_ranges.BeginUpdate();
			try
			{
				_rangeValues.AddWithNotify();
				_ranges.SelectedIndex = _ranges.Items.Count - 1;
				OnSelectedRangeIndexChanged();
			}
			finally
			{
				_ranges.EndUpdate();
			}
		}
		/// <summary>
		/// The same index stays selected, drops to the last item if it fell off the end, or becomes
		/// -1 when the list is empty; deleting index 2 of 3 selects index 1.
		/// </summary>
		public void Delete()
		{
			if (CanDelete)
			{
				int selectedIndex = _ranges.SelectedIndex;
				_ranges.BeginUpdate();
				try
				{
					RangeOptionDesigner item = _rangeValues[selectedIndex];
					_rangeValues.RemoveWithNotify(item);
					if (_ranges.Items.Count > 0 && selectedIndex >= _ranges.Items.Count)
					{
						_ranges.SelectedIndex = _ranges.Items.Count - 1;
					}
					else
					{
						_ranges.SelectedIndex = ((_ranges.Items.Count == 0) ? (-1) : selectedIndex);
					}
					OnSelectedRangeIndexChanged();
				}
				finally
				{
					_ranges.EndUpdate();
				}
			}
		}
		public bool CanDelete => _ranges.SelectedIndex >= 0;
		public ICollection GetEntries()
		{
			return _rangeValues;
		}
		public event EventHandler ItemChanged;
		protected override void Dispose(bool disposing)
		{
			_ranges.SelectedIndexChanged -= OnSelectedRangeIndexChanged;
			base.Dispose(disposing);
		}
	}
}
