/*
 * Builds the smart-panel pages for a chart legend (layout, value ranges, series settings, title)
 * and a palette page, all on a shared base class. Each page takes the designer's selected item or
 * chart at construction and binds editors to its properties by name through ComponentProperty.
 * Each page then replaces its Controls inside a SuspendLayoutTransaction. The ranges page adds or
 * removes its To and Title editors as the list selection changes, tracked by one flag, and raises
 * ItemChanged after every selection pass.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartLegendLayoutPage : ChartPageBase
	{
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel _headingLabel;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValueVisibility;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValuePosition;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValueOrientation;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel _paddingEditorLabel;
		private PaddingEditControl _paddingEditor;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel _relativeSizeEditorLabel;
		private RelativeSizeEditor _relativeSizeEditor;

		/// <summary>
		/// Passes false so the base attaches no stack layout manager, because every editor goes
		/// into a single Stack control instead.
		/// </summary>
		public ChartLegendLayoutPage(DvChartDesigner designer)
			: base(designer, false, "Layout_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// The cast requires SelectedItem to be a LegendSeriesDesigner, or an InvalidCastException
		/// is thrown. Editors appear as heading, hide checkbox, position, orientation, then the
		/// size group, then the padding group.
		/// </summary>
		private void InitializeComponent()
		{
			var selectedItem = ChartDesigner.SelectedItem;
			var style = ((LegendSeriesDesigner)selectedItem).Component.Style;
			var padding = ((LegendSeriesDesigner)selectedItem).Padding;

			this._headingLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);
			this._headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.LayoutPageHeading;

			var visibleProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(selectedItem, "Hidden");
			this._typedValueVisibility = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.HideLegendCheckLabel, visibleProperty);

			var positionProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(selectedItem, "Position");
			this._typedValuePosition = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PositionLabel, positionProperty);

			var orientationProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(selectedItem, "Orientation");
			this._typedValueOrientation = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.OrientationLabel, orientationProperty);

			this._paddingEditorLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);
			this._paddingEditorLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PaddingGroupLabel;

			this._paddingEditor = new PaddingEditControl(this.ServiceProvider, padding);

			var controls = new List<Control>()
			{
				this._headingLabel,
				this._typedValueVisibility,
				this._typedValuePosition,
				this._typedValueOrientation
			};

			//Relative Size Editor
			this._relativeSizeEditorLabel = new ControlGroupHeadingLabel(this.ServiceProvider);
			this._relativeSizeEditorLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.SizeLabel;

			this._relativeSizeEditor = new RelativeSizeEditor(this.ServiceProvider, selectedItem);

			controls.AddRange(new Control[]
			{
				this._relativeSizeEditorLabel,
				this._relativeSizeEditor,
			});

			controls.AddRange(new Control[]
			{
				this._paddingEditorLabel,
				this._paddingEditor
			});

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(Stack(true, controls.ToArray()));
				this.AutoScroll = true;
			}
		}

		public override System.Guid UserContext
		{
			get { return ChartUserContexts.DvChartLegendLayoutContext; }
		}
	}


	internal class ChartLegendRangesListPage : ChartPageBase, Services.UI.DataWindowControls.INonSortableCollectionWithAddEditor
	{
		private RangeOptionCollection _rangeValues = null;
		private ReportViewerWinForms.UI.Controls.ListBoxEx _ranges = null;
		private CollectionToolbar _rangesCollectionToolbar = null;
		private AssociatedControlGroup _rangesControlGroup = null;

		private RangeOptionDesigner _range = null;
		private TypedValueEditor _title = null;
		private TypedValueEditor _to = null;
		/// <summary>
		/// True while the To and Title editors are in Controls; it picks the branch taken in
		/// OnSelectedRangeIndexChanged.
		/// </summary>
		private bool _valueEditorInitialized;
		const string _titlePropertyName = "Title";
		const string _toPropertyName = "To";

		public ChartLegendRangesListPage(DvChartDesigner designer)
			: base(designer, "LegendRanges_Panel")
		{
			// The list box binds to this same collection, so AddWithNotify and RemoveWithNotify on
			// it show up in the list.
			_rangeValues = ((LegendSeriesDesigner)designer.SelectedItem).Ranges;
			InitializeComponent();
			// With no ranges, the value editors are created later, on the first selection that
			// yields a range.
			if (_rangeValues.Count > 0)
				this.InitializeRangeValueEditor();
			VisibleChanged += OnVisibleChanged;
		}
		/// <summary>
		/// When the page is shown, a list that has become empty drops any leftover editors. A
		/// non-empty list selects the first entry and rebinds the editors to it. Toolbar buttons
		/// are refreshed last.
		/// </summary>
		private void OnVisibleChanged(object _, EventArgs __)
		{
			if (_ranges.Items.Count == 0 && _valueEditorInitialized)
				this.OnSelectedRangeIndexChanged();
			if (_ranges.Items.Count > 0)
			{
				_ranges.SelectedIndex = 0;
				OnSelectedRangeIndexChanged();
			}
			_rangesCollectionToolbar?.UpdateButtonState();
		}

		private void InitializeComponent()
		{
			_ranges = new ReportViewerWinForms.UI.Controls.ListBoxEx(this.ServiceProvider);
			_ranges.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_ranges.IntegralHeight = false;
			_ranges.TabIndex = 0;
			_ranges.SelectedIndexChanged += this.OnSelectedRangeIndexChanged;

			_ranges.DataSource = _rangeValues;

			_rangesCollectionToolbar = new CollectionToolbar(this, this.ServiceProvider);

			_rangesControlGroup = new AssociatedControlGroup(_rangesCollectionToolbar, _ranges, this.ServiceProvider);
			_rangesControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(_rangesControlGroup);
			}

		}

		/// <summary>
		/// The editors start bound to the first range, and later selections rebind them. Controls
		/// are cleared and re-added so the order stays group, To, Title.
		/// </summary>
		private void InitializeRangeValueEditor()
		{
			_range = _rangeValues[0];
			_to = new TypedValueEditor(this.ServiceProvider, Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.ToLabel, _range, _toPropertyName);
			_title = new TypedValueEditor(this.ServiceProvider, Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TitleTextLabel, _range, _titlePropertyName);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_rangesControlGroup);
				Controls.Add(_to);
				Controls.Add(_title);
			}
			_valueEditorInitialized = true;
		}
		private void OnSelectedRangeIndexChanged(object sender, EventArgs e)
		{
			OnSelectedRangeIndexChanged();
		}

		/// <summary>
		/// A range with no editors creates them. No range with editors removes them. A range with
		/// editors rebinds both editors to SelectedRange. If there is no range and no editors, only
		/// ItemChanged is raised.
		/// </summary>
		private void OnSelectedRangeIndexChanged()
		{
			if (SelectedRange != null && !_valueEditorInitialized)
				InitializeRangeValueEditor();
			else if (SelectedRange == null && _valueEditorInitialized) //SelectedRangeIndex is -1
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					this.Controls.Clear();
					this.Controls.Add(_rangesControlGroup);
				}
				_valueEditorInitialized = false;
			}
			else if (SelectedRange != null && _valueEditorInitialized)
			{
				ComponentProperty property = ComponentProperty.Create(SelectedRange, _titlePropertyName);
				_title.ComponentProperty = property;
				property = ComponentProperty.Create(SelectedRange, _toPropertyName);
				_to.ComponentProperty = property;
			}
			OnItemChanged();
		}

		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Detaches the list handler before base disposal so a late selection change cannot reach
		/// this page.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_ranges.SelectedIndexChanged -= this.OnSelectedRangeIndexChanged;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Index -1 maps to the first range whenever any exist. For example, with 3 ranges, index
		/// -1 gives item 0, while index 3 or an empty collection gives null.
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
				else if (selectedIndex == -1 && _rangeValues.Count > 0)
				{
					return _rangeValues[0];
				}
				return _rangeValues[selectedIndex];
			}
		}

		public override System.Guid UserContext
		{
			get { return ChartUserContexts.DvChartPlotRangesContext; }
		}

		/// <summary>
		/// BeginUpdate and EndUpdate bracket the change so the list redraws once. The last entry is
		/// then selected, and the editors are created or rebound for it.
		/// </summary>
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
		/// The selection is clamped after removal. With 3 items, deleting index 2 leaves 2 and
		/// selects index 1, while deleting index 0 keeps index 0, now the former second item.
		/// Deleting the only item sets -1, which removes the editors.
		/// </summary>
		public void Delete()
		{
			if (!CanDelete)
				return;
			int selectedIndex = _ranges.SelectedIndex;
			_ranges.BeginUpdate();
			try
			{

				RangeOptionDesigner value = _rangeValues[selectedIndex];
				_rangeValues.RemoveWithNotify(value);
				if (_ranges.Items.Count > 0 && selectedIndex >= _ranges.Items.Count)
				{
					_ranges.SelectedIndex = _ranges.Items.Count - 1;
				}
				else
				{
					_ranges.SelectedIndex = _ranges.Items.Count == 0 ? -1 : selectedIndex;
				}
				OnSelectedRangeIndexChanged();
			}
			finally
			{
				_ranges.EndUpdate();
			}
		}

		/// <summary>
		/// Delete depends on this check so it never indexes the collection with -1.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return _ranges.SelectedIndex >= 0;
			}
		}

		/// <summary>
		/// Returns the live collection itself, not a copy made here.
		/// </summary>
		public System.Collections.ICollection GetEntries()
		{
			return _rangeValues;
		}

		public event System.EventHandler ItemChanged;
	}

	internal class ChartLegendSeriesGeneralPage : ChartPageBase
	{
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel _headingLabel;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _Field;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _legendMode;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ActionEditor _actionEditor;
		private LegendSeriesDesigner _legend;

		/// <summary>
		/// When showHeadingLabel is true, the heading label is removed from the page.
		/// </summary>
		public ChartLegendSeriesGeneralPage(DvChartDesigner designer, LegendSeriesDesigner selectedItem, bool showHeadingLabel)
			: base(designer, false, "LegendSeries_Panel")
		{
			_legend = selectedItem;
			InitializeComponent(selectedItem, showHeadingLabel);
		}

		/// <summary>
		/// The action editor edits the Action of the plot's color, shape or size series, chosen by
		/// LegendType; any other type throws NotImplementedException. Gauge plots get no Field
		/// editor. Field starts enabled only when Mode is Custom.
		/// </summary>
		private void InitializeComponent(LegendSeriesDesigner selectedItem, bool showHeadingLabel)
		{
			this._headingLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);
			this._headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.LegendSeriesTitle;
			var seriesField = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(selectedItem, "Field");
			this._Field = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.LegendSeriesField, seriesField);
			var legendModeProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(selectedItem, "Mode");
			this._legendMode = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.LegendMode, legendModeProperty);
			this._legendMode.ValueChanged += this.ModeValueChanged;

			Plot plot = ChartDesigner.SelectedPlot.Component;
			PageReportModel.Action Action;
			switch (_legend.LegendType)
			{
				default:
					throw new System.NotImplementedException();
				case LegendType.Color:
					Action = plot.ColorSeries.Action;
					break;
				case LegendType.Shape:
					Action = plot.ShapeSeries.Action;
					break;
				case LegendType.Size:
					Action = plot.SizeSeries.Action;
					break;
			}
			DesignAction action = new DesignAction(this.Chart, Action);
			this._actionEditor = new ActionEditor(this.ServiceProvider, action, false);

			List<Control> controls;
			if (ChartDesigner.SelectedPlot.Component.Type == PlotType.Gauge)
				controls = new List<Control>() { _headingLabel, _legendMode, _actionEditor };
			else
				controls = new List<Control>() { _headingLabel, _legendMode, _Field, _actionEditor };
			if (_legend.Mode != LegendMode.Custom || _legend.Mode == LegendMode.Auto)
				_Field.Enabled = false;

			if (showHeadingLabel)
				controls.Remove(_headingLabel);
			using (new SuspendLayoutTransaction(this))
			{

				this.Controls.Clear();
				this.Controls.Add(Stack(true, controls.ToArray()));
			}
		}

		/// <summary>
		/// Gauge pages never show the Field editor, so there is nothing to toggle.
		/// </summary>
		private void ModeValueChanged(object sender, EventArgs e)
		{
			if (ChartDesigner.SelectedPlot.Component.Type == PlotType.Gauge)
				return;
			using (new SuspendLayoutTransaction(this))
			{
				if (_legend.Mode == LegendMode.Custom)
				{
					_Field.Enabled = true;
				}
				else
				{
					_Field.Enabled = false;
				}
			}
		}

		public override System.Guid UserContext
		{
			get { return ChartUserContexts.DvChartLegendAppearanceContext; }
		}
	}

	internal class ChartLegendTitlePage : ChartPageBase
	{
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel _headingLabel;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValueChartTitle;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor _styleFontEditor;

		public ChartLegendTitlePage(DvChartDesigner designer)
			: base(designer, "Title_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			//>>For Legend
			LegendSeriesDesigner legend = this.ChartDesigner.SelectedItem as LegendSeriesDesigner;

			var LegendTitleTextProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(legend, "Title");
			this._typedValueChartTitle = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TitleTextLabel, LegendTitleTextProperty);

			this._headingLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

			this._styleFontEditor = new StyleFontEditor(ServiceProvider, legend.TitleStyle, this.Chart as PageReportModel.ReportItem, true, true, true);

			using (new SuspendLayoutTransaction(this))
			{

				this.Controls.Clear();
				this._headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TitlePageHeading;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_typedValueChartTitle);
				this.Controls.Add(_styleFontEditor);
			}
		}

		public override System.Guid UserContext
		{
			get { return ChartUserContexts.DvChartLegendTitleContext; }
		}
	}

	/// <summary>
	/// Base class for chart pages.
	/// </summary>
	internal class ChartPageBase : Services.UI.DesignerActionUI.DesignerActionPage
	{
		readonly DvChartDesigner _chartDesigner;
		readonly Core.ReportItems.Chart.Definition.Chart _chart;

		/// <summary>
		/// The page is sited on the chart report item's site. An optional vertical
		/// StackLayoutManager goes into ComponentsToDispose so it is disposed along with the page.
		/// </summary>
		public ChartPageBase(DvChartDesigner designer, bool useVerticalStackLayout, string pageIdentity)
			: base(designer.ReportItem.Site, pageIdentity)
		{
			this._chartDesigner = designer;
			this._chart = designer.ReportItem;
			if (useVerticalStackLayout)
			{
				GrapeCity.ActiveReports.Design.Controls.StackLayoutManager layout = new GrapeCity.ActiveReports.Design.Controls.StackLayoutManager(this, this.ServiceProvider);
				layout.Direction = GrapeCity.ActiveReports.Design.Controls.StackLayoutDirection.Vertical;
				ComponentsToDispose.Add(layout);
			}
		}

		/// <summary>
		/// Uses the vertical stack layout by default.
		/// </summary>
		public ChartPageBase(DvChartDesigner designer, string pageIdentity)
			: this(designer, true, pageIdentity)
		{
		}

		protected Core.ReportItems.Chart.Definition.Chart Chart
		{
			get { return this._chart; }
		}

		protected DvChartDesigner ChartDesigner
		{
			get { return this._chartDesigner; }
		}
	}

	internal class ChartPalettePage : ChartPageBase
	{
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel _headingLabel;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _typedValuePalette;
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CustomPaletteColorsCollectionEditor _colorEditor;
		/// <summary>
		/// Keeps OnLayout from positioning controls before InitializeComponent has created and
		/// added them.
		/// </summary>
		private bool _isInitialized;

		public ChartPalettePage(DvChartDesigner designer)
			: base(designer, "Palette_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Places the color editor under the palette selector, filling the remaining height. For
		/// example, a client height of 300, a palette editor of 24 and a heading of 20 give 256.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (_isInitialized)
			{
				_colorEditor.Top = _typedValuePalette.Bottom;
				_colorEditor.Height = this.ClientSize.Height - _typedValuePalette.Height - _headingLabel.Height;
			}
		}

		private void InitializeComponent()
		{
			_isInitialized = false;

			var property = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(Chart, "Palette");
			this._typedValuePalette = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.NoLabel, "", property);
			this._colorEditor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CustomPaletteColorsCollectionEditor(this.ServiceProvider, this.Chart.CustomPalette, this.Chart, "CustomPalette");
			this._headingLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.PalettePageHeading;
				this._typedValuePalette.ValueChanged += this.OnChangedPalette;
				this._colorEditor.Visible = Chart.Palette == ChartPalette.Custom;

				this.Controls.Add(this._headingLabel);
				this.Controls.Add(this._typedValuePalette);
				this.Controls.Add(this._colorEditor);
			}
			_isInitialized = true;
		}

		/// <summary>
		/// Shows the color editor only for the Custom palette, reading Chart.Palette after the
		/// selector has changed it.
		/// </summary>
		private void OnChangedPalette(object sender, EventArgs e)
		{
			this._colorEditor.Visible = Chart.Palette == ChartPalette.Custom;
		}

		public override System.Guid UserContext
		{
			get { return ChartUserContexts.DvChartPaletteContext; }
		}
	}
}
