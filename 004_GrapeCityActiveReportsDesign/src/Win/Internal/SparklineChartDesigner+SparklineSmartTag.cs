/*
 * Builds the smart-tag pages the designer shows for a sparkline report item: general, data,
 * appearance, sorting, filters, navigation, visibility and data output. Except for the filters
 * page, each page derives from SparklinePanelBase, which stores the designer. Each of those page
 * constructors then builds its editors inside a LayoutSuspender and adds them to the page. Editors
 * bind to report item properties either by property name or through descriptors taken from the
 * designer's custom properties and their type converters. The appearance page recomputes which
 * editors are visible or enabled whenever the sparkline type, marker visibility or range
 * visibility editor changes. The data-output page maps a radio group onto DataElementOutput, and
 * the general page offers the dataset names of the report hosted by the designer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using global::GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using global::System.Windows.Forms;
using global::GrapeCity.ActiveReports.Dashboard.Design;
using global::GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class SparklinePanelBase : DesignerActionPage
	{
		/// <summary>
		/// The page is sited on the report item's site, and pageId names the page. The base
		/// constructor finishes before a subclass constructor body calls its InitializeControls, so
		/// Designer is already set when editors read ReportItem or DesignerCustomProperties.
		/// </summary>
		protected SparklinePanelBase(SparklineChartDesigner designer, string pageId) : base(designer.ReportItem.Site, pageId)
		{
			this.Designer = designer;
			// Tall editor stacks scroll instead of being clipped.
			this.AutoScroll = true;
		}
	}

	internal class SparklineNavigationPanel : SparklinePanelBase
	{
		public SparklineNavigationPanel(SparklineChartDesigner designer) : base(designer, "Navigation_Panel") => this.InitializeControls();

		private void InitializeControls()
		{
			var documentMapEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelDocumentMapLabel, Designer.ReportItem, "Label");
			var bookmarkIDEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelBookmarkIDLabel, Designer.ReportItem, "Bookmark");
			using (new LayoutSuspender(this, true))
				Controls.Add(Stack(documentMapEditor, bookmarkIDEditor));
		}
	}

	internal partial class SparklineAppearancePanel : SparklinePanelBase
	{
		/// <summary>
		/// InitializeControls must run first because the three update calls read the editors it
		/// creates. They apply the initial state, since the ValueChanged handlers react only to
		/// later edits.
		/// </summary>
		public SparklineAppearancePanel(SparklineChartDesigner designer) : base(designer, "Appearance_Panel")
		{
			InitializeControls();
			UpdateStyleEditorVisibility();
			UpdateLastPointVisibility();
			UpdateWallRangeVisibility();
		}

		private void InitializeControls()
		{
			_sparklineTypeEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelSparklineTypeLabel, Designer.ReportItem, "SparklineType");
			_sparklineTypeEditor.ValueChanged += (sender, e) => UpdateStyleEditorVisibility();
			_sparklineTypeEditor.Margin = System.Windows.Forms.Padding.Empty;

			_lastPointEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelLastPointLabel, Designer.ReportItem, "MarkerVisibility");
			_lastPointEditor.ValueChanged += (sender, e) => UpdateLastPointVisibility();
			_lastPointEditor.Margin = System.Windows.Forms.Padding.Empty;

			_markerColorEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelMarkerColorLabel, Designer.ReportItem, "MarkerColor");
			// Indented one level so the marker color reads as a child of the last-point editor
			// that enables it.
			_markerColorEditor.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, _markerColorEditor.ControlInfo, 1);

			var lineStyleProperty = Designer.DesignerCustomProperties["LineStyle"];
			_lineStyleEditor = new LineStyleEditor2(ServiceProvider, Designer.ReportItem, lineStyleProperty);
			_lineStyleEditor.Margin = Padding.Empty;

			// The fill color editor binds to the FillColor sub-property of the current FillStyle
			// value. That sub-property is reached through the FillStyle descriptor's
			// TypeConverter, not through a named property on the report item.
			var fillStyleProperty = Designer.DesignerCustomProperties["FillStyle"];
			var fillStyle = fillStyleProperty.GetValue(Designer.ReportItem);
			var fillColorProperty = fillStyleProperty.Converter.GetProperties(fillStyle)[FillStyleProperties.FillColorPropertyName];
			_baseFillColorEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.FillStyleColor1Label, BindingFactory.Create(fillColorProperty, Designer.ReportItem))
			{ Margin = Padding.Empty,
				Visible = false };

			_maxColumnWidthEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelMaxColumnWidthLabel, Designer.ReportItem, "MaximumColumnWidth") { Margin = Padding.Empty };

			_wallRangeVisible = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelRangeVisibilityLabel, Designer.ReportItem, "RangeVisibility");
			_wallRangeVisible.ValueChanged += (sender, e) => UpdateWallRangeVisibility();
			_wallRangeVisible.Margin = Padding.Empty;

			// rangeProperties is used here only to find the Backdrop descriptor; RangeLimitsEditor
			// reads the range value again itself.
			var rangeProperty = Designer.DesignerCustomProperties["Range"];
			var range = rangeProperty.GetValue(Designer.ReportItem);
			var rangeProperties = rangeProperty.Converter.GetProperties(range);
			_rangeLimits = new RangeLimitsEditor(ServiceProvider, Designer.ReportItem, rangeProperty);
			_rangeLimits.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, ServiceProvider, 1);

			var backdropProperty = rangeProperties[RangePropertyNames.BackdropPropertyName];
			_rangeBackdrop = new FillStyleEditor(ServiceProvider, Designer.ReportItem, backdropProperty);
			_rangeBackdrop.Label = global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelWallRangeBackdropEditorLabel;
			_rangeBackdrop.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, ServiceProvider, 1);

			// Argument order is the display order. _layout is kept so UpdateStyleEditorVisibility
			// can resize it after hiding editors.
			_layout = Stack(
				_sparklineTypeEditor,
				_lastPointEditor, _markerColorEditor, _lineStyleEditor, _baseFillColorEditor, _maxColumnWidthEditor,
				_wallRangeVisible, _rangeLimits, _rangeBackdrop);
			using (new LayoutSuspender(this, true))
				Controls.Add(_layout);
		}

		private void UpdateStyleEditorVisibility()
		{
			// The type is read from the designer, not from _sparklineTypeEditor. For Line, the
			// last-point, marker color, line style and range editors show and fill color hides.
			// For WinLoss, only fill color shows among the type-dependent editors. For
			// VerticalColumn, fill color, maximum column width and the range editors show.
			var sparklineType = ((ISparklineChart)Designer).SparklineType;
			var isLine = sparklineType == SparklineType.Line;
			var isWinLoss = sparklineType == SparklineType.WinLoss;
			var isColumn = sparklineType == SparklineType.VerticalColumn || sparklineType == SparklineType.HorizontalColumn;

			_lastPointEditor.Visible = isLine;
			_markerColorEditor.Visible = isLine;
			_lineStyleEditor.Visible = isLine;
			_baseFillColorEditor.Visible = !isLine;
			_maxColumnWidthEditor.Visible = isColumn;
			_wallRangeVisible.Visible = !isWinLoss;
			_rangeLimits.Visible = !isWinLoss;
			_rangeBackdrop.Visible = !isWinLoss;
			// Only the size is applied (BoundsSpecified.Size), so the stack keeps its location and
			// shrinks or grows to fit the editors now visible.
			var preferredSize = _layout.GetPreferredSize(_layout.Size);
			_layout.SetBounds(0, 0, preferredSize.Width, preferredSize.Height, BoundsSpecified.Size);
		}

		private void UpdateLastPointVisibility()
		{
			// Value is unboxed as bool, so the MarkerVisibility binding must yield a bool. The
			// marker color editor stays visible but greyed out when the marker is off.
			_markerColorEditor.Enabled = (bool)_lastPointEditor.Value;
		}

		private void UpdateWallRangeVisibility()
		{
			// Unlike the type-driven rules, switching range visibility off disables the limits and
			// backdrop editors but leaves them visible.
			var visible = (bool)_wallRangeVisible.Value;
			_rangeLimits.Enabled = visible;
			_rangeBackdrop.Enabled = visible;
		}

		private partial class RangeLimitsEditor : RowPanel
		{
			/// <summary>
			/// Each argument is required; a null one throws ArgumentNullException before any
			/// controls are built.
			/// </summary>
			public RangeLimitsEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor rangeProperty)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
				_rangeProperty = rangeProperty ?? throw new ArgumentNullException(nameof(rangeProperty));

				InitializeComponent();
			}

			/// <summary>
			/// The lower and upper bound editors bind to the MinValue and MaxValue sub-properties
			/// of the range value. Their 3-pixel inner margins leave a gap between them.
			/// </summary>
			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					Dock = DockStyle.Top;
					var range = _rangeProperty.GetValue(_reportItem);
					var rangeProperties = _rangeProperty.Converter.GetProperties(range);
					var minValueProperty = rangeProperties[RangePropertyNames.MinValuePropertyName];
					var maxValueProperty = rangeProperties[RangePropertyNames.MaxValuePropertyName];
					var minEditor = new PropertyEditor(_serviceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelLowerBoundLabel,
						BindingFactory.Create(minValueProperty, _reportItem)) { Margin = new Padding(0, 0, 3, 0) };
					Controls.Add(minEditor);
					var maxEditor = new PropertyEditor(_serviceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelUpperBoundLabel,
						BindingFactory.Create(maxValueProperty, _reportItem)) { Margin = new Padding(3, 0, 0, 0) };
					Controls.Add(maxEditor);
				}
			}
		}
	}

	internal sealed class SparklineDataPanel : SparklinePanelBase
	{
		public SparklineDataPanel(SparklineChartDesigner designer) : base(designer, "Data_Panel") => InitializeControls();

		private void InitializeControls()
		{
			// Grouping and sorting both use the first data row grouping, so the custom data is
			// expected to hold at least one.
			var rowGouping = Designer.ReportItem.CustomData.DataRowGroupings[0].Grouping;
			var valueEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelSeriesValueLabel,
				Designer.ReportItem, "SeriesValue");
			var groupEditor = DesignerActionContainersFactory.CreateGroupsEditor(ServiceProvider, rowGouping, Designer.ReportItem,
				global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelGroupEditorLabel);
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(true, valueEditor, groupEditor));
			}
		}
	}

	internal sealed partial class SparklineDataOutputPanel : SparklinePanelBase
	{

		public SparklineDataOutputPanel(SparklineChartDesigner designer) : base(designer, "DataOutput_Panel") => InitializeControls();

		private void InitializeControls()
		{
			using (new LayoutSuspender(this))
			{
				// Both flags are true, so all four output choices are offered: auto, yes, no and
				// contents only.
				var elementOutputProperty = new OutputSelectorPanel(ServiceProvider, Designer, true, true);
				using (new LayoutSuspender(this, true))
					this.Controls.Add(Stack(elementOutputProperty));
			}
		}

		private sealed partial class OutputSelectorPanel : StackPanel
		{
			/// <summary>
			/// The elementOutput binding is created before InitializeComponent because each radio
			/// button's initial Checked state reads Output through it.
			/// </summary>
			public OutputSelectorPanel(IServiceProvider serviceProvider, SparklineChartDesigner designer, bool hasAuto, bool hasContentsOnly)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				this.hasAuto = hasAuto;
				_hasContentsOnly = hasContentsOnly;

				elementOutput = BindingFactory.Create(_designer.ReportItem, "DataElementOutput");
				InitializeComponent();
			}

			private DataElementOutput Output
			{
				get { return (DataElementOutput) elementOutput.GetValue(); }
				set { elementOutput.SetValue(value); }
			}

			/// <summary>
			/// CheckedChanged fires on the button being unchecked as well as on the one being
			/// checked. Either way the chain writes the value of whichever button is now checked.
			/// The null checks cover the auto and contents-only buttons, which exist only when
			/// their flags were passed.
			/// </summary>
			private void OutputChangedHandler(object sender, System.EventArgs e)
			{
				if (yesOutputButton.Checked)
					Output = DataElementOutput.Output;
				else if (noOutputButton.Checked)
					Output = DataElementOutput.NoOutput;
				else if (autoOutputButton != null && autoOutputButton.Checked)
					Output = DataElementOutput.Auto;
				else if (_contentsOnlyButton != null && _contentsOnlyButton.Checked)
					Output = DataElementOutput.ContentsOnly;
			}

			/// <summary>
			/// Each button's Checked is set before its handler is attached, so showing the current
			/// value does not write it back. The early return when contents-only is off still
			/// leaves the using block, so the layout suspender is disposed.
			/// </summary>
			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					nameEditor = new PropertyEditor(_serviceProvider,
						global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.ElementNameCaption,
						_designer.ReportItem, "DataElementName")
					{ Dock = DockStyle.Top };
					Controls.Add(nameEditor);

					var outputLabel = new LabelEx(_serviceProvider, null) { Text = global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.OutputCaption, Dock = DockStyle.Top };
					Controls.Add(outputLabel);

					if (hasAuto)
					{
						autoOutputButton = new RadioButtonEx(_serviceProvider);
						autoOutputButton.Text = global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.AutoLabel;
						autoOutputButton.Checked = (Output == DataElementOutput.Auto);
						autoOutputButton.CheckedChanged += OutputChangedHandler;
						autoOutputButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, autoOutputButton.ControlInfo, 1);
						autoOutputButton.Dock = DockStyle.Top;
						Controls.Add(autoOutputButton);
					}
					yesOutputButton = new RadioButtonEx(_serviceProvider);
					yesOutputButton.Text = global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.YesLabel;
					yesOutputButton.Checked = (Output == DataElementOutput.Output);
					yesOutputButton.CheckedChanged += OutputChangedHandler;
					yesOutputButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, yesOutputButton.ControlInfo, 1);
					yesOutputButton.Dock = DockStyle.Top;
					Controls.Add(yesOutputButton);

					noOutputButton = new RadioButtonEx(_serviceProvider);
					noOutputButton.Text = global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.NoLabel;
					noOutputButton.Checked = (Output == DataElementOutput.NoOutput);
					noOutputButton.CheckedChanged += OutputChangedHandler;
					noOutputButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, noOutputButton.ControlInfo, 1);
					noOutputButton.Dock = DockStyle.Top;
					Controls.Add(noOutputButton);

					if (!_hasContentsOnly)
						return;
					_contentsOnlyButton = new RadioButtonEx(_serviceProvider);
					_contentsOnlyButton.Text = global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.ContentOnlyButton;
					_contentsOnlyButton.Checked = (Output == DataElementOutput.ContentsOnly);
					_contentsOnlyButton.CheckedChanged += OutputChangedHandler;
					_contentsOnlyButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, _contentsOnlyButton.ControlInfo, 1);
					_contentsOnlyButton.Indentions = 1;
					_contentsOnlyButton.Dock = DockStyle.Top;
					Controls.Add(_contentsOnlyButton);
				}
			}
		}
	}

	internal sealed class SparklineSortingPanel : SparklinePanelBase
	{
		public SparklineSortingPanel(SparklineChartDesigner designer) : base(designer, "Sorting_Panel") => InitializeControls();

		private void InitializeControls()
		{
			var sortByCollection = Designer.ReportItem.CustomData.DataRowGroupings[0].Sorting;
			using (new LayoutSuspender(this))
			{
				var sortEditor = DesignerActionContainersFactory.CreateSortingEditor(ServiceProvider, sortByCollection, Designer.ReportItem);
				// Dock is set while the editor's own layout is suspended and before it is added to
				// the page, so it fills the page from the start.
				using (new LayoutSuspender(sortEditor))
				{
					sortEditor.Dock = DockStyle.Fill;
				}
				Controls.Add(sortEditor);
			}
		}
	}

	internal sealed class SparklineFiltersPage : FiltersPageBase
	{
		/// <summary>
		/// Unlike the other pages, this one uses FiltersPageBase. The filter collection is supplied
		/// by a provider over the report item's custom data, and the page is sited on the item's
		/// site.
		/// </summary>
		public SparklineFiltersPage(SparklineChartDesigner designer) : base(designer.ReportItem.Site,
			new CustomDataFiltersPropertyProvider(designer.ReportItem))
		{
		}
	}

	internal partial class SparklineGeneralPanel : SparklinePanelBase
	{
		public SparklineGeneralPanel(SparklineChartDesigner designer) : base(designer, "General_Panel") => InitializeControls();

		private void InitializeControls()
		{
			var nameEditor = CreateReportItemNameEditor(Designer.ReportItem);
			var tooltipEditor = new PropertyEditor(ServiceProvider, global::GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelTooltipLabel, Designer.ReportItem,
				"ToolTip");
			var dataSetNameComp = new DataSetSelectorPanel(ServiceProvider, Designer.ReportItem);
			using (new LayoutSuspender(this, true))
				Controls.Add(Stack(true, nameEditor, tooltipEditor, dataSetNameComp));
		}

		private sealed partial class DataSetSelectorPanel : StackPanel
		{
			/// <summary>
			/// InitializeComponent must run first because InitializeDataSetsCombo fills
			/// cbDataSetName, which it creates.
			/// </summary>
			public DataSetSelectorPanel(IServiceProvider serviceProvider, CustomReportItem reportItem)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
				InitializeComponent();
				InitializeDataSetsCombo();
			}

			private void InitializeDataSetsCombo()
			{
				// The current name is captured before items are added and shown as the combo text
				// afterwards. A name that matches no dataset still appears.
				var cbDataName = _reportItem.CustomData.DataSetName;
				var myPage = GetCurrentReport();
				using (new LayoutSuspender(cbDataSetName))
				{
					// Without a designer host, a PageReport root or a dataset collection, the list
					// stays empty but the current name is still shown.
					if (myPage != null && myPage.Report != null && myPage.Report.DataSets != null)
					{
						for (int i = 0; i < myPage.Report.DataSets.Count; i++)
						{
							var dataSet = myPage.Report.DataSets[i];
							cbDataSetName.Items.Add(dataSet.Name);
						}
					}
					cbDataSetName.Text = cbDataName ?? "";
				}
			}

			/// <summary>
			/// Typed text is committed when the combo validates. A picked item is committed on
			/// selection change. Both paths write the raw Text, empty string included.
			/// </summary>
			private void cbDataSetName_Validated(object sender, EventArgs e)
			{
				SetDataSetNameOnChart();
			}

			private void cbDataSetName_SelectedIndexChanged(object sender, EventArgs e)
			{
				SetDataSetNameOnChart();
			}

			private void SetDataSetNameOnChart()
			{
				_reportItem.CustomData.DataSetName = cbDataSetName.Text;
			}

			/// <summary>
			/// Returns null when the service provider has no IDesignerHost or the host's root
			/// component is not a PageReport.
			/// </summary>
			private PageReport GetCurrentReport()
			{
				var designerHost = _serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
				if (designerHost == null)
					return null;
				var cPage = designerHost.RootComponent as PageReport;
				if (cPage == null)
					return null;
				return cPage;
			}
		}
	}

	/// <summary>
	/// Hosts the shared VisibilityPanel editor for the report item as this page's only content.
	/// </summary>
	internal class SparklineVisibilityPanel : SparklinePanelBase
	{
		public SparklineVisibilityPanel(SparklineChartDesigner designer) : base(designer, "Visibility_Panel") => InitializeControls();

		private void InitializeControls()
		{
			using (new LayoutSuspender(this, true))
				Controls.Add(Stack(new VisibilityPanel(ServiceProvider, Designer.ReportItem)));
		}
	}
}
