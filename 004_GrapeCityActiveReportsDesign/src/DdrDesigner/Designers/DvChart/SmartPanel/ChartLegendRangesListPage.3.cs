/*
 * Lists a legend's range entries and edits the To and Title properties of the selected entry. It
 * serves as a collection editor, whose toolbar adds and deletes entries. The To and Title editors
 * exist only while a range is selected, and _valueEditorInitialized tracks this.
 * OnSelectedRangeIndexChanged creates, removes or rebinds the editors to match, and then raises
 * ItemChanged.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartLegendRangesListPage : ChartPageBase, INonSortableCollectionWithAddEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
	{
		public ChartLegendRangesListPage(DvChartDesigner chartDesigner) : base(chartDesigner, "LegendRanges_Panel")
		{
			this._rangeValues = ((LegendDesigner)chartDesigner.SelectedItem).Ranges;
			this.InitializeComponent();
			if (this._rangeValues.Count > 0)
			{
				this.InitializeRangeValueEditor();
			}
			base.VisibleChanged += this.OnVisibleChanged;
		}
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			// Each visibility change resyncs the editors. An empty list with live editors leads to
			// their removal, because SelectedRange is then null. A non-empty list is reset to its
			// first entry.
			if (this._ranges.Items.Count == 0 && this._valueEditorInitialized)
			{
				this.OnSelectedRangeIndexChanged();
			}
			if (this._ranges.Items.Count > 0)
			{
				this._ranges.SelectedIndex = 0;
				this.OnSelectedRangeIndexChanged();
			}
			if (this._rangesCollectionToolbar != null)
			{
				this._rangesCollectionToolbar.UpdateButtonState();
			}
		}
		/// <summary>
		/// Rebuilds the controls from scratch: the ranges group first, then the To and Title
		/// editors. Both editors are bound to the first range in the collection.
		/// </summary>
		private void InitializeRangeValueEditor()
		{
			this._range = this._rangeValues[0];
			this._to = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ToLabel, this._range, this._toPropertyName);
			this._title = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, this._range, this._titlePropertyName);
			using (new SuspendLayoutTransaction(this, true))
			{
				base.Controls.Clear();
				base.Controls.Add(this._rangesControlGroup);
				base.Controls.Add(this._to);
				base.Controls.Add(this._title);
			}
			this._valueEditorInitialized = true;
		}
		private void OnSelectedRangeIndexChanged(object o, EventArgs e)
		{
			this.OnSelectedRangeIndexChanged();
		}
		/// <summary>
		/// Three cases, keyed on whether a range is selected and whether the editors exist. The
		/// method creates the editors, removes them so only the ranges group remains, or points
		/// them at the selected range's Title and To properties. When nothing is selected and no
		/// editors exist, it only raises ItemChanged.
		/// </summary>
		private void OnSelectedRangeIndexChanged()
		{
			if (this.SelectedRange != null && !this._valueEditorInitialized)
			{
				this.InitializeRangeValueEditor();
			}
			else if (this.SelectedRange == null && this._valueEditorInitialized)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					base.Controls.Clear();
					base.Controls.Add(this._rangesControlGroup);
				}
				this._valueEditorInitialized = false;
			}
			else if (this.SelectedRange != null && this._valueEditorInitialized)
			{
				ComponentProperty componentProperty = ComponentProperty.Create(this.SelectedRange, this._titlePropertyName);
				this._title.ComponentProperty = componentProperty;
				ComponentProperty componentProperty2 = ComponentProperty.Create(this.SelectedRange, this._toPropertyName);
				this._to.ComponentProperty = componentProperty2;
			}
			this.OnItemChanged();
		}
		private void OnItemChanged()
		{
			EventHandler eventHandler = this.ItemChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}
		public RangeOptionDesigner SelectedRange
		{
			get
			{
				int selectedIndex = this._ranges.SelectedIndex;
				// With 3 ranges, an index of 4 returns null. An index of -1 (no selection) falls
				// through to return the first range.
				if (this._rangeValues == null || this._rangeValues.Count == 0 || selectedIndex > this._rangeValues.Count)
				{
					return null;
				}
				if (selectedIndex == -1 && this._rangeValues.Count > 0)
				{
					return this._rangeValues[0];
				}
				return this._rangeValues[selectedIndex];
			}
		}
		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotRangesContext;
			}
		}
		/// <summary>
		/// The notifying add appends a range, then the last list entry is selected and the editors
		/// follow it. EndUpdate runs in finally, so the list resumes drawing even if the add
		/// throws.
		/// </summary>
		public void AddItem()
		{
			this._ranges.BeginUpdate();
			try
			{
				this._rangeValues.AddWithNotify();
				this._ranges.SelectedIndex = this._ranges.Items.Count - 1;
				this.OnSelectedRangeIndexChanged();
			}
			finally
			{
				this._ranges.EndUpdate();
			}
		}
		public void Delete()
		{
			if (!this.CanDelete)
			{
				return;
			}
			int selectedIndex = this._ranges.SelectedIndex;
			this._ranges.BeginUpdate();
			try
			{
				RangeOptionDesigner parameters = this._rangeValues[selectedIndex];
				this._rangeValues.RemoveWithNotify(parameters);
				// Keeps the selection at the same position. Deleting index 2 of 3 leaves 2 items,
				// and 2 >= 2 moves the selection to 1. Deleting index 0 keeps index 0, which is
				// now the next range. Deleting the only range sets -1.
				if (this._ranges.Items.Count > 0 && selectedIndex >= this._ranges.Items.Count)
				{
					this._ranges.SelectedIndex = this._ranges.Items.Count - 1;
				}
				else
				{
					this._ranges.SelectedIndex = ((this._ranges.Items.Count == 0) ? -1 : selectedIndex);
				}
				this.OnSelectedRangeIndexChanged();
			}
			finally
			{
				this._ranges.EndUpdate();
			}
		}
		/// <summary>
		/// Delete does nothing unless a list entry is selected.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return this._ranges.SelectedIndex >= 0;
			}
		}
		public ICollection GetEntries()
		{
			return this._rangeValues;
		}
		public event EventHandler ItemChanged;
	}
}
