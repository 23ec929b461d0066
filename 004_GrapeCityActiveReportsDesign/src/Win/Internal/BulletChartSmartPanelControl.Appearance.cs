/*
 * Builds the bullet chart's appearance panel: an orientation radio pair, a value color editor, and
 * nested target and tick style panels, stacked top to bottom. The constructor sets the radio pair
 * from the chart's current BulletType before raising _isCreated, so only later user changes write
 * the Orientation custom property. Every other editor is bound directly to a report item property
 * when it is created.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class BulletChartAppearancePanel : DesignerPanelBase
    {
        public BulletChartAppearancePanel(BulletChartDesigner designer) : base(designer,
            "Appearance_Panel")
        {
            InitializeComponent();

            bool horizontal = ((IBulletChart)designer).BulletType == BulletType.Horizontal;

            _horizontalBox.Checked = horizontal;
            _verticalBox.Checked = !horizontal;

            // Set last, because the Checked assignments above fire
            // OrientationBoxes_CheckedChanged, and UpdateOrientationControl ignores them until
            // this flag is true.
            _isCreated = true;
        }

        private void InitializeComponent()
        {
            SparklineTitleLabel sectionOrientation = new SparklineTitleLabel(ServiceProvider)
            {
                Dock = DockStyle.Top,
                Text = Resources.Dashboard.Resources.BulletChartSmartPanelOrientationCaption
            };

            _horizontalBox = new RadioButtonEx(ServiceProvider)
            {
                Text = Resources.Dashboard.Resources.BulletChartSmartPanelHorizontalOrientationCaption
            };
            _horizontalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

            _verticalBox = new RadioButtonEx(ServiceProvider)
            {
                Text = Resources.Dashboard.Resources.BulletChartSmartPanelVerticalOrientationCaption
            };
            _verticalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

            SparklineTitleLabel sectionPlotSettings = new SparklineTitleLabel(ServiceProvider)
            {
                Dock = DockStyle.Top,
                Text = Resources.Dashboard.Resources.BulletChartSmartPanelValueStyleCaption
            };

            PropertyEditor plotColorEditorControl =
                new PropertyEditor(ServiceProvider, Resources.Dashboard.Resources.LineStyleColorLabel, Designer.ReportItem, "ValueColor");
            plotColorEditorControl.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, plotColorEditorControl.ControlInfo, 1);

            TargetStylePanel sectionTargetSettings = new TargetStylePanel(ServiceProvider, Designer);
            TicksStylePanel sectionTicksSettings = new TicksStylePanel(ServiceProvider, Designer);

            var stack = Stack(sectionOrientation, Row(1, false, _horizontalBox, _verticalBox), sectionPlotSettings,
                plotColorEditorControl, sectionTargetSettings, sectionTicksSettings);

            using (new LayoutSuspender(this, true))
            {
                Controls.Add(stack);
            }
        }

        private void OrientationBoxes_CheckedChanged(object sender, EventArgs e)
        {
            // Only the box that became checked triggers an update, so the box being unchecked
            // causes no second write.
            if (((RadioButtonEx)sender).Checked)
                UpdateOrientationControl();
        }

        private void UpdateOrientationControl()
        {
            if (!_isCreated)
                return;
            bool horizontal = _horizontalBox.Checked;

            // Orientation is written through the designer's custom property, not by setting
            // BulletType directly.
            Designer.DesignerCustomProperties["Orientation"].SetValue(Designer.ReportItem,
                horizontal ? BulletType.Horizontal : BulletType.Vertical);
        }

        private sealed partial class TargetStylePanel : StackPanel
        {
            public TargetStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _designer = designer ?? throw new ArgumentNullException(nameof(designer));

                InitializeComponent();
            }

            /// <summary>
            /// The color and width editors bind to descriptors taken from the TargetStyle value's
            /// type converter, not to named report item properties.
            /// </summary>
            private void InitializeComponent()
            {
                CustomProperty targetStyleProperty = _designer.DesignerCustomProperties["TargetStyle"];
                object styleValue = targetStyleProperty.GetValue(_designer.ReportItem);

                PropertyDescriptorCollection styleProperties = targetStyleProperty.Converter.GetProperties(styleValue);

                PropertyDescriptor lineColorProperty = styleProperties[LineStyleProperties.LineColorPropertyName];
                PropertyDescriptor lineWidthProperty = styleProperties[LineStyleProperties.LineWidthPropertyName];

                using (new LayoutSuspender(this))
                {
                    SparklineTitleLabel lineSectionControl =
                        new SparklineTitleLabel(_serviceProvider)
                        {
                            Dock = DockStyle.Top,
                            Text = Resources.Dashboard.Resources.BulletChartSmartPanelTargetStyleCaption
                        };
                    Controls.Add(lineSectionControl);

                    PropertyEditor targetShapeEditorControl =
                        new PropertyEditor(_serviceProvider,
                            Resources.Dashboard.Resources.BulletChartSmartPanelTargetTypeCaption, _designer.ReportItem,
                            "TargetShape");
                    targetShapeEditorControl.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, targetShapeEditorControl.ControlInfo, 1);
                    Controls.Add(targetShapeEditorControl);

                    RowPanel targetWidthPanelEx = new RowPanel();
                    targetWidthPanelEx.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
                    Controls.Add(targetWidthPanelEx);

                    PropertyEditor lineColorEditorControl =
                        new PropertyEditor(
                            _serviceProvider, Resources.Dashboard.Resources.LineStyleColorLabel,
                            BindingFactory.Create(lineColorProperty,
                                _designer.ReportItem))
                        {
                            Margin = new Padding(0, 0, 3, 0),
                        };
                    targetWidthPanelEx.Controls.Add(lineColorEditorControl);

                    PropertyEditor lineWidthEditor =
                        new PropertyEditor(
                            _serviceProvider, Resources.Dashboard.Resources.LineStyleWidthLabel,
                            BindingFactory.Create(lineWidthProperty,
                                _designer.ReportItem))
                        {
                            Margin = new Padding(3, 0, 0, 0)
                        };
                    targetWidthPanelEx.Controls.Add(lineWidthEditor);
                }
            }
        }

        private sealed partial class TicksStylePanel : StackPanel
        {
            public TicksStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _designer = designer ?? throw new ArgumentNullException(nameof(designer));

                InitializeComponent();
            }

            /// <summary>
            /// Same layout as the target panel, but the descriptors come from TicksStyle and an
            /// Interval editor follows the color and width row.
            /// </summary>
            private void InitializeComponent()
            {
                CustomProperty ticksStyleProperty = _designer.DesignerCustomProperties["TicksStyle"];
                object styleValue = ticksStyleProperty.GetValue(_designer.ReportItem);

                PropertyDescriptorCollection styleProperties = ticksStyleProperty.Converter.GetProperties(styleValue);

                PropertyDescriptor lineColorProperty = styleProperties[LineStyleProperties.LineColorPropertyName];
                PropertyDescriptor lineWidthProperty = styleProperties[LineStyleProperties.LineWidthPropertyName];

                using (new LayoutSuspender(this))
                {
                    SparklineTitleLabel lineSectionControl =
                        new SparklineTitleLabel(_serviceProvider)
                        {
                            Dock = DockStyle.Top,
                            Text = Resources.Dashboard.Resources.BulletChartSmartPanelTickmarkCaption
                        };
                    Controls.Add(lineSectionControl);

                    PropertyEditor tickPositionEditor =
                        new PropertyEditor(_serviceProvider,
                            Resources.Dashboard.Resources.BulletChartSmartPanelTickmarkPositionCaption, _designer.ReportItem,
                            "TickMarks");
                    tickPositionEditor.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, tickPositionEditor.ControlInfo, 1);
                    Controls.Add(tickPositionEditor);

                    RowPanel targetWidthPanelEx = new RowPanel();
                    targetWidthPanelEx.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
                    Controls.Add(targetWidthPanelEx);

                    PropertyEditor lineColorEditorControl =
                        new PropertyEditor(
                            _serviceProvider, Resources.Dashboard.Resources.LineStyleColorLabel,
                            BindingFactory.Create(lineColorProperty,
                                _designer.ReportItem))
                        {
                            Margin = new Padding(0, 0, 3, 0),
                        };
                    targetWidthPanelEx.Controls.Add(lineColorEditorControl);

                    PropertyEditor lineWidthEditor =
                        new PropertyEditor(
                            _serviceProvider, Resources.Dashboard.Resources.LineStyleWidthLabel,
                            BindingFactory.Create(lineWidthProperty,
                                _designer.ReportItem))
                        {
                            Margin = new Padding(3, 0, 0, 0)
                        };
                    targetWidthPanelEx.Controls.Add(lineWidthEditor);

                    PropertyEditor intervalEditorControl =
                        new PropertyEditor(_serviceProvider,
                            Resources.Dashboard.Resources.BulletChartSmartPanelIntervalLabel, _designer.ReportItem,
                            "Interval");
                    intervalEditorControl.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, intervalEditorControl.ControlInfo, 1);
                    Controls.Add(intervalEditorControl);
                }
            }
        }
    }
}
