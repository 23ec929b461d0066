/*
 * Builds the bullet chart's appearance panel. It holds a pair of orientation radio buttons, a
 * value color editor, and sections for the target and tick line styles. The orientation buttons
 * write back through the designer's "Orientation" custom property. The line editors bind to
 * sub-properties of the "TargetStyle" and "TicksStyle" values.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using ReportItemDataElementOutput = GrapeCity.ActiveReports.PageReportModel.DataElementOutput;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BulletChartAppearancePanel : BulletChartPanelBase
	{
		/// <summary>
		/// Set last in the constructor, so the initial Checked assignments there fire
		/// CheckedChanged without writing the orientation back to the report item.
		/// </summary>
		private readonly bool _isCreated;
		private RadioButtonEx _horizontalBox;
		private RadioButtonEx _verticalBox;

		public BulletChartAppearancePanel(BulletChartDesigner designer)
			: base(designer, "Appearance_Panel")
		{
			InitializeComponent();
			var horizontal = ((IBulletChart)designer).BulletType == BulletType.Horizontal;
			_horizontalBox.Checked = horizontal;
			_verticalBox.Checked = !horizontal;
			_isCreated = true;
		}

		private void InitializeComponent()
		{
			var caption = new SectionLabel(ServiceProvider);
			caption.Dock = DockStyle.Top;
			caption.Text = Resources.BulletChartSmartPanelOrientationCaption;

			_horizontalBox = new RadioButtonEx(ServiceProvider);
			_horizontalBox.Text = Resources.BulletChartSmartPanelHorizontalOrientationCaption;
			_horizontalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

			_verticalBox = new RadioButtonEx(ServiceProvider);
			_verticalBox.Text = Resources.BulletChartSmartPanelVerticalOrientationCaption;
			_verticalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

			var valueCaption = new SectionLabel(ServiceProvider)
			{
				Dock = DockStyle.Top,
				Text = Resources.BulletChartSmartPanelValueStyleCaption
			};

			var valueColor = new PropertyEditor(
				ServiceProvider,
				Resources.LineStyleColorLabel,
				Designer.ReportItem,
				"ValueColor");
			valueColor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, valueColor.ControlInfo, 1);

			var targetStyleEditor = new TargetStylePanel(ServiceProvider, Designer);
			var tickStyleEditor = new TickStylePanel(ServiceProvider, Designer);
			var stack = Stack(
				caption,
				Row(1, false, _horizontalBox, _verticalBox),
				valueCaption,
				valueColor,
				targetStyleEditor,
				tickStyleEditor);

			using (new LayoutSuspender(this, true))
			{
				Controls.Add(stack);
			}
		}

		private void OrientationBoxes_CheckedChanged(object sender, EventArgs e)
		{
			// Only a button that has just become checked acts, so an unchecking event writes
			// nothing.
			if (((RadioButtonEx)sender).Checked)
			{
				UpdateOrientationControl();
			}
		}

		private void UpdateOrientationControl()
		{
			if (!_isCreated) return;

			var selectHorizontal = _horizontalBox.Checked;

			// A checked horizontal button maps to BulletType.Horizontal, and any other state maps
			// to Vertical.
			Designer.DesignerCustomProperties["Orientation"].SetValue(
				Designer.ReportItem,
				selectHorizontal
					? BulletType.Horizontal
					: BulletType.Vertical);
		}

		private sealed class TargetStylePanel : VerticalStackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;

			public TargetStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				InitializeComponent();
			}

			/// <summary>
			/// The color and width editors edit properties of the current TargetStyle value, found
			/// through its converter's property list; that value is read once, here.
			/// </summary>
			private void InitializeComponent()
			{
				var targetStylePropertyDescriptor = _designer.DesignerCustomProperties["TargetStyle"];
				var targetStyle = targetStylePropertyDescriptor.GetValue(_designer.ReportItem);
				var properties = targetStylePropertyDescriptor.Converter.GetProperties(targetStyle);
				var lineColor = properties[LineProperties.LineColorPropertyName];
				var lineWidth = properties[LineProperties.LineWidthPropertyName];

				using (new LayoutSuspender(this))
				{
					var caption = new SectionLabel(_serviceProvider)
					{
						Dock = DockStyle.Top,
						Text = Resources.BulletChartSmartPanelTargetStyleCaption,
					};
					Controls.Add(caption);

					var targetTypeEditor = new PropertyEditor(
						_serviceProvider,
						Resources.BulletChartSmartPanelTargetTypeCaption,
						_designer.ReportItem,
						"TargetShape");
					targetTypeEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, targetTypeEditor.ControlInfo, 1);
					Controls.Add(targetTypeEditor);

					var stackPanel = new ColumnPanel();
					stackPanel.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					Controls.Add(stackPanel);

					var colorEditor = new PropertyEditor(_serviceProvider, Resources.LineStyleColorLabel, PropertyEditorContext.Create(lineColor, _designer.ReportItem))
					{
						Margin = new Padding(0, 0, 3, 0)
					};
					stackPanel.Controls.Add(colorEditor);

					var widthEditor = new PropertyEditor(_serviceProvider, Resources.LineStyleWidthLabel, PropertyEditorContext.Create(lineWidth, _designer.ReportItem))
					{
						Margin = new Padding(3, 0, 0, 0)
					};
					stackPanel.Controls.Add(widthEditor);
				}
			}
		}

		private sealed class TickStylePanel : VerticalStackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;

			public TickStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				InitializeComponent();
			}

			/// <summary>
			/// Same layout as the target section, with an Interval editor added after the color and
			/// width row.
			/// </summary>
			private void InitializeComponent()
			{
				var tickMarksPropertyDescriptor = _designer.DesignerCustomProperties["TicksStyle"];
				var tickMarksStyle = tickMarksPropertyDescriptor.GetValue(_designer.ReportItem);
				var properties = tickMarksPropertyDescriptor.Converter.GetProperties(tickMarksStyle);
				var lineColor = properties[LineProperties.LineColorPropertyName];
				var lineWidth = properties[LineProperties.LineWidthPropertyName];

				using (new LayoutSuspender(this))
				{

					var caption = new SectionLabel(_serviceProvider)
					{
						Dock = DockStyle.Top,
						Text = Resources.BulletChartSmartPanelTickmarkCaption,
					};
					Controls.Add(caption);

					var tickMarkPositionEditor = new PropertyEditor(
						_serviceProvider,
						Resources.BulletChartSmartPanelTickmarkPositionCaption,
						_designer.ReportItem,
						"TickMarks");
					tickMarkPositionEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, tickMarkPositionEditor.ControlInfo, 1);
					Controls.Add(tickMarkPositionEditor);

					var stackPanel = new ColumnPanel();
					stackPanel.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					Controls.Add(stackPanel);

					var colorEditor = new PropertyEditor(_serviceProvider, Resources.LineStyleColorLabel, PropertyEditorContext.Create(lineColor, _designer.ReportItem))
					{
						Margin = new Padding(0, 0, 3, 0)
					};
					stackPanel.Controls.Add(colorEditor);

					var widthEditor = new PropertyEditor(_serviceProvider, Resources.LineStyleWidthLabel, PropertyEditorContext.Create(lineWidth, _designer.ReportItem))
					{
						Margin = new Padding(3, 0, 0, 0)
					};
					stackPanel.Controls.Add(widthEditor);

					var intervalEditor = new PropertyEditor(_serviceProvider, Resources.BulletChartSmartPanelIntervalLabel,
						_designer.ReportItem,
						"Interval");
					intervalEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, intervalEditor.ControlInfo, 1);
					Controls.Add(intervalEditor);
				}
			}
		}

	}
}
