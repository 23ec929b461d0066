/*
 * Builds the sparkline appearance page, with editors for chart type, last-point marker, marker
 * color, line style, base fill color, column width and the value range, all bound to the
 * designer's report item and stacked in a single layout. Which editors are shown depends on the
 * sparkline type, and the marker color and range editors are enabled or disabled by the checkboxes
 * above them. The three Update methods run once from the constructor and again from ValueChanged
 * handlers, so the controls match the stored values both on opening and after each edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class AppearancePanel : SparklinePanelBase
	{
		public AppearancePanel(SparklineChartDesigner designer)
			: base(designer, "Appearance_Panel")
		{
			// The controls must be built first, because the Update methods read the editor fields
			// and resize _layout.
			InitializeControls();

			// ValueChanged fires only on later edits, so the initial visibility and enabled states
			// are set here from the values already stored.
			UpdateStyleEditorVisibility();
			UpdateLastPointVisibility();
			UpdateWallRangeVisibility();
		}

		private void InitializeControls()
		{
			_sparklineTypeEditor = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelSparklineTypeLabel, this.Designer.ReportItem, nameof(ISparklineChart.SparklineType));
			_sparklineTypeEditor.ValueChanged += (a, b) => UpdateStyleEditorVisibility();
			_sparklineTypeEditor.Margin = Padding.Empty;

			_lastPointEditor = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelLastPointLabel, this.Designer.ReportItem, nameof(ISparklineChart.MarkerVisibility));
			_lastPointEditor.ValueChanged += (a, b) => UpdateLastPointVisibility();
			_lastPointEditor.Margin = Padding.Empty;

			_markerColorEditor = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelMarkerColorLabel, this.Designer.ReportItem, nameof(ISparklineChart.MarkerColor));
			// Indented one level to show that the marker color depends on the last-point editor
			// directly above it.
			_markerColorEditor.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, _markerColorEditor.ControlInfo, 1);

			var lineStyleProperty = Designer.DesignerCustomProperties["LineStyle"];
			_lineStyleEditor = new LineStyleEditor2(this.ServiceProvider, this.Designer.ReportItem, lineStyleProperty);
			_lineStyleEditor.Margin = Padding.Empty;

			var fillStyleProperty = Designer.DesignerCustomProperties["FillStyle"];
			var fillStyleValue = fillStyleProperty.GetValue(this.Designer.ReportItem);
			// Fill color is a sub-property of FillStyle, found through the type converter of the
			// current FillStyle value and then bound to the report item through BindingFactory.
			var fillColorProperty = fillStyleProperty.Converter.GetProperties(fillStyleValue)[ChartPropertyNames.FillColorPropertyName];
			_baseFillColorEditor = new PropertyEditor(ServiceProvider, Resources.FillStyleColor1Label, BindingFactory.Create(fillColorProperty, this.Designer.ReportItem));
			_baseFillColorEditor.Margin = Padding.Empty;
			// Hidden here, but UpdateStyleEditorVisibility runs next in the constructor and shows
			// it for every type other than Line.
			_baseFillColorEditor.Visible = false;

			_maxColumnWidthEditor = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelMaxColumnWidthLabel, this.Designer.ReportItem, nameof(ISparklineChart.MaximumColumnWidth));
			_maxColumnWidthEditor.Margin = Padding.Empty;

			_wallRangeVisible = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelRangeVisibilityLabel, this.Designer.ReportItem, nameof(ISparklineChart.RangeVisibility));
			_wallRangeVisible.ValueChanged += (a, b) => UpdateWallRangeVisibility();
			_wallRangeVisible.Margin = Padding.Empty;

			// Range limits and backdrop are sub-properties of the Range value, found through its
			// converter in the same way as the fill color.
			var rangeProperty = Designer.DesignerCustomProperties["Range"];
			var rangeValue = rangeProperty.GetValue(this.Designer.ReportItem);
			var valueRangeProperties = rangeProperty.Converter.GetProperties(rangeValue);

			_rangeLimits = new RangeLimitsEditor(this.ServiceProvider, this.Designer.ReportItem, rangeProperty);
			_rangeLimits.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, this.ServiceProvider, 1);

			var rangeBackdropProperty = valueRangeProperties[RangePropertyNames.BackdropPropertyName];
			_rangeBackdrop = new FillStyleEditor(this.ServiceProvider, this.Designer.ReportItem, rangeBackdropProperty)
			{
				Label = Resources.SparklineSmartPanelWallRangeBackdropEditorLabel
			};
			_rangeBackdrop.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, this.ServiceProvider, 1);

			// The array order sets the top-to-bottom order of the editors in the panel.
			_layout = Stack(new Control[] {
				_sparklineTypeEditor,
				_lastPointEditor,
				_markerColorEditor,
				_lineStyleEditor,
				_baseFillColorEditor,
				_maxColumnWidthEditor,
				_wallRangeVisible,
				_rangeLimits,
				_rangeBackdrop
			});

			using(new LayoutSuspender(this, true))
				this.Controls.Add(_layout);
		}

		private void UpdateStyleEditorVisibility()
		{
			var sparklineType = ((ISparklineChart) this.Designer).SparklineType;
			bool isLine = sparklineType == SparklineType.Line;
			bool isWhiskers = sparklineType == SparklineType.Whiskers;
			// Both column kinds count as columns. For Whiskers, the line editors and the three
			// range editors are hidden, while the base fill color stays visible.
			bool isColumn = sparklineType == SparklineType.Columns || sparklineType == SparklineType.StackedColumns;

			_lastPointEditor.Visible = isLine;
			_markerColorEditor.Visible = isLine;
			_lineStyleEditor.Visible = isLine;
			_baseFillColorEditor.Visible = !isLine;
			_maxColumnWidthEditor.Visible = isColumn;
			_wallRangeVisible.Visible = !isWhiskers;
			_rangeLimits.Visible = !isWhiskers;
			_rangeBackdrop.Visible = !isWhiskers;

			// The stack is resized to its preferred size after the visibility changes, so it
			// shrinks or grows to fit only the editors now shown.
			var preferredSize = _layout.GetPreferredSize(_layout.Size);
			_layout.SetBounds(0, 0, preferredSize.Width, preferredSize.Height, BoundsSpecified.Size);
		}

		/// <summary>
		/// The value is unboxed as bool, so Enabled follows the last-point flag directly.
		/// </summary>
		private void UpdateLastPointVisibility() =>
				_markerColorEditor.Enabled = (bool) _lastPointEditor.Value;

		/// <summary>
		/// Enables or disables the limits and backdrop together, following the range-visibility
		/// flag.
		/// </summary>
		private void UpdateWallRangeVisibility()
		{
			var visible = (bool) _wallRangeVisible.Value;
			_rangeLimits.Enabled = visible;
			_rangeBackdrop.Enabled = visible;
		}

		private partial class RangeLimitsEditor : EditorGroupBase
		{
			/// <summary>
			/// A null argument throws before any child control is created.
			/// </summary>
			public RangeLimitsEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor rangeProperty)
			{
				this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				this._reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
				this._rangeProperty = rangeProperty ?? throw new ArgumentNullException(nameof(rangeProperty));

				InitializeComponent();
			}

			/// <summary>
			/// Splits Range into its MinValue and MaxValue sub-properties and shows one editor for
			/// each. The 3-pixel right margin on the first and the 3-pixel left margin on the
			/// second leave a 6-pixel gap between them.
			/// </summary>
			private void InitializeComponent()
			{
				using(new LayoutSuspender(this)) {
					this.Dock = DockStyle.Top;
					var rangeValue = this._rangeProperty.GetValue(this._reportItem);
					var rangeProperties = this._rangeProperty.Converter.GetProperties(rangeValue);
					var minProperty = rangeProperties[RangePropertyNames.MinValuePropertyName];
					var maxProperty = rangeProperties[RangePropertyNames.MaxValuePropertyName];

					var minEditor = new PropertyEditor(this._serviceProvider, Resources.SparklineSmartPanelLowerBoundLabel, BindingFactory.Create(minProperty, this._reportItem));
					minEditor.Margin = new Padding(0, 0, 3, 0);
					this.Controls.Add(minEditor);

					var maxEditor = new PropertyEditor(this._serviceProvider, Resources.SparklineSmartPanelUpperBoundLabel, BindingFactory.Create(maxProperty, this._reportItem));
					maxEditor.Margin = new Padding(3, 0, 0, 0);
					this.Controls.Add(maxEditor);
				}
			}
		}
	}
}
