/*
 * Builds the appearance section of a bullet chart designer panel: orientation radio buttons that
 * write the Orientation custom property, a bound value color editor, and two nested panels for the
 * target and tick-mark line styles. The constructor checks the radio buttons from the chart's
 * current bullet type only after their handlers are attached, so the _isCreated flag keeps that
 * first setting from being written back to the report item.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using Res = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using BoundPropertyEditor = PropertyEditor;
	using PropertyBinding2 = BindingFactory;
	/// <summary>
	/// Represents the displaying of <see cref="GrapeCity.ActiveReports.Design.Win.Internal.AppearancePanel"/>.
	/// </summary>
	internal sealed class AppearancePanel : BulletChartPanelBase
	{
		/// <summary>
		/// Stays false while the constructor builds and checks the controls, so
		/// UpdateOrientationControl ignores those changes until it is set.
		/// </summary>
		private readonly bool _isCreated;

		private RadioButtonEx _horizontalBox;
		private RadioButtonEx _verticalBox;

		/// <summary>
		/// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Design.Win.Internal.AppearancePanel"/> class.
		/// </summary>
		public AppearancePanel(BulletChartDesigner designer)
			: base(designer, "Appearance_Panel")
		{
			this.InitializeComponent();

			bool isHorisontalMode = ((IBulletChart)designer).BulletType == BulletType.Horizontal;
			_horizontalBox.Checked = isHorisontalMode;
			_verticalBox.Checked = !isHorisontalMode;

			this._isCreated = true;
		}

		#region Intialization
		private void InitializeComponent()
		{
			var rootCaption = new SectionHeaderLabel(this.ServiceProvider)
			{
				Dock = System.Windows.Forms.DockStyle.Top,
				Text = Res.BulletChartSmartPanelOrientationCaption,
			};

			_horizontalBox = new RadioButtonEx(this.ServiceProvider)
			{
				Text = Res.BulletChartSmartPanelHorizontalOrientationCaption
			};
			_horizontalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

			_verticalBox = new RadioButtonEx(this.ServiceProvider)
			{
				Text = Res.BulletChartSmartPanelVerticalOrientationCaption
			};
			_verticalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

			var styleHeader = new SectionHeaderLabel(this.ServiceProvider)
			{
				Dock = System.Windows.Forms.DockStyle.Top,
				Text = Res.BulletChartSmartPanelValueStyleCaption,
			};
			var colorEditor = new BoundPropertyEditor(this.ServiceProvider, Res.LineStyleColorLabel, this.Designer.ReportItem, "ValueColor");
			colorEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, colorEditor.ControlInfo, 1);

			var targetPartControl = new TargetStylePanel(ServiceProvider, Designer);
			var ticksPartControl = new TicksStylePanel(ServiceProvider, Designer);

			var mainStack = Stack(new Control[]
			{
				rootCaption,
				Row(1, false, new Control[] { _horizontalBox, _verticalBox }),
				styleHeader,
				colorEditor,
				targetPartControl,
				ticksPartControl
			});

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Add(mainStack);
			}
		}
		#endregion

		private void OrientationBoxes_CheckedChanged(object sender, EventArgs e)
		{
			// Only the newly checked button acts, so switching orientation writes the property
			// once rather than once for each button.
			if (((RadioButtonEx)sender).Checked)
				this.UpdateOrientationControl();
		}

		private void UpdateOrientationControl()
		{
			if (!this._isCreated)
				return;
			bool isHorisontalMode = _horizontalBox.Checked;
			// The value goes through the designer's custom property descriptor for the report
			// item, not by assigning BulletType directly.
			this.Designer.DesignerCustomProperties["Orientation"]
				.SetValue(this.Designer.ReportItem,
					isHorisontalMode ? BulletType.Horizontal : BulletType.Vertical);
		}

		private sealed class TargetStylePanel : VerticalStackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;

			public TargetStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				this._designer = designer ?? throw new ArgumentNullException(nameof(designer));

				InitializeComponent();
			}

			/// <summary>
			/// Color and width are sub-properties of the TargetStyle value, not of the report item
			/// itself, so they are found through that value's type converter and bound one at a
			/// time.
			/// </summary>
			private void InitializeComponent()
			{
				var targetStyleProp = this._designer.DesignerCustomProperties["TargetStyle"];
				var targetStyleComponent = targetStyleProp.GetValue(this._designer.ReportItem);
				var targetProperties = targetStyleProp.Converter.GetProperties(targetStyleComponent);

				var colorProp = targetProperties[DesignLineStyle.LineColorPropertyName];
				var widthProp = targetProperties[DesignLineStyle.LineWidthPropertyName];

				using (var t = new SuspendLayoutTransaction(this))
				{
					var targetStyleHeader = new SectionHeaderLabel(this._serviceProvider)
					{
						Dock = System.Windows.Forms.DockStyle.Top,
						Text = Res.BulletChartSmartPanelTargetStyleCaption,
					};
					this.Controls.Add(targetStyleHeader);

					var targetTypeEditor = new BoundPropertyEditor(this._serviceProvider, Res.BulletChartSmartPanelTargetTypeCaption, this._designer.ReportItem, "TargetShape");
					targetTypeEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, targetTypeEditor.ControlInfo, 1);
					this.Controls.Add(targetTypeEditor);

					var line = new FillPanel();
					line.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this._serviceProvider, 1);
					this.Controls.Add(line);

					var lineColorEditor = new BoundPropertyEditor(this._serviceProvider, Res.LineStyleColorLabel, BindingFactory.Create(colorProp, this._designer.ReportItem));
					lineColorEditor.Margin = new Padding(0, 0, 3, 0);
					line.Controls.Add(lineColorEditor);

					var lineWidthEditor = new BoundPropertyEditor(this._serviceProvider, Res.LineStyleWidthLabel, BindingFactory.Create(widthProp, this._designer.ReportItem));
					lineWidthEditor.Margin = new Padding(3, 0, 0, 0);
					line.Controls.Add(lineWidthEditor);
				}
			}
		}

		private sealed class TicksStylePanel : VerticalStackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;

			public TicksStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				this._designer = designer ?? throw new ArgumentNullException(nameof(designer));

				InitializeComponent();
			}

			private void InitializeComponent()
			{
				var tickMarksStyleProp = this._designer.DesignerCustomProperties["TicksStyle"];
				var tickMarksStyleComponent = tickMarksStyleProp.GetValue(this._designer.ReportItem);
				var tickMarksProperties = tickMarksStyleProp.Converter.GetProperties(tickMarksStyleComponent);

				var colorProp = tickMarksProperties[DesignLineStyle.LineColorPropertyName];
				var widthProp = tickMarksProperties[DesignLineStyle.LineWidthPropertyName];

				using (var t = new SuspendLayoutTransaction(this))
				{
					var tickMarksStyleHeader = new SectionHeaderLabel(this._serviceProvider)
					{
						Dock = System.Windows.Forms.DockStyle.Top,
						Text = Res.BulletChartSmartPanelTickmarkCaption,
					};
					this.Controls.Add(tickMarksStyleHeader);

					var tickMarksPositionEditor = new BoundPropertyEditor(this._serviceProvider, Res.BulletChartSmartPanelTickmarkPositionCaption, this._designer.ReportItem, "TickMarks");
					tickMarksPositionEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, tickMarksPositionEditor.ControlInfo, 1);
					this.Controls.Add(tickMarksPositionEditor);

					var line = new FillPanel();
					line.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this._serviceProvider, 1);
					this.Controls.Add(line);

					var lineColorEditor = new BoundPropertyEditor(this._serviceProvider, Res.LineStyleColorLabel, BindingFactory.Create(colorProp, this._designer.ReportItem));
					lineColorEditor.Margin = new Padding(0, 0, 3, 0);
					line.Controls.Add(lineColorEditor);

					var lineWidthEditor = new BoundPropertyEditor(this._serviceProvider, Res.LineStyleWidthLabel, BindingFactory.Create(widthProp, this._designer.ReportItem));
					lineWidthEditor.Margin = new Padding(3, 0, 0, 0);
					line.Controls.Add(lineWidthEditor);

					var intervalEditor = new BoundPropertyEditor(this._serviceProvider, Res.BulletChartSmartPanelIntervalLabel, this._designer.ReportItem, "Interval");
					intervalEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, intervalEditor.ControlInfo, 1);
					this.Controls.Add(intervalEditor);
				}
			}
		}
	}
}
