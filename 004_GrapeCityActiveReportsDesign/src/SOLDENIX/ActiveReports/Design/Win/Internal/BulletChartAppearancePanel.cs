/*
 * Lays out the bullet chart's appearance settings: a pair of orientation radio buttons, a value
 * color editor, and nested target-style and tick-style panels, all stacked into one column. The
 * constructor reads the designer's BulletType into the radio buttons and only then sets
 * _isCreated, so those initial changes are not written back. After that, each user switch writes
 * through the designer's "Orientation" custom property. Each nested panel reads line color and
 * width descriptors from the converter of its style property, then binds editors to them on the
 * report item.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class BulletChartAppearancePanel : BulletChartPanelBase
    {
        public BulletChartAppearancePanel(BulletChartDesigner designer) : base(designer, "Appearance_Panel")
        {
            InitializeComponent();
            // Both buttons raise CheckedChanged here, but UpdateOrientationControl returns early
            // until _isCreated is set.
            bool isHorizontal =  designer.BulletType == BulletType.Horizontal;
            _horizontalBox.Checked = isHorizontal;
            _verticalBox.Checked = !isHorizontal;
            _isCreated = true;
        }

        private void InitializeComponent()
        {
            var orientationPanel = new BoldLabel(ServiceProvider)
            {
                Dock = DockStyle.Top,
                Text = Resources.BulletChartSmartPanelOrientationCaption
            };

            _horizontalBox = new RadioButtonEx(ServiceProvider) { Text = Resources.BulletChartSmartPanelHorizontalOrientationCaption };
            _horizontalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

            _verticalBox = new RadioButtonEx(ServiceProvider) { Text = Resources.BulletChartSmartPanelVerticalOrientationCaption };
            _verticalBox.CheckedChanged += OrientationBoxes_CheckedChanged;

            var valueStyle = new BoldLabel(ServiceProvider)
            {
                Dock = DockStyle.Top,
                Text = Resources.BulletChartSmartPanelValueStyleCaption
            };

            var valueColor = new PropertyEditor(ServiceProvider, Resources.LineStyleColorLabel, Designer.ReportItem, "ValueColor");
            valueColor.Margin = Padding.Empty.UpdateMarginByIndent(valueColor.ControlInfo, 1);

            var targetStyle = new BulletTargetStylePanel(ServiceProvider, Designer);
            var ticksStyle = new BulletTicksStylePanel(ServiceProvider, Designer);

            Control content = Stack(new Control[] {
                orientationPanel,
                Row(1, false, new Control[]{ _horizontalBox, _verticalBox }),
                valueStyle,
                valueColor,
                targetStyle,
                ticksStyle
            });

            using (new LayoutSuspender(this, true))
            {
                Controls.Add(content);
            }
        }

        private void OrientationBoxes_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for the button losing its check as well as the one gaining it;
            // filtering on Checked makes one switch write the property once.
            if (((RadioButtonEx)sender).Checked)
            {
                UpdateOrientationControl();
            }
        }

        private void UpdateOrientationControl()
        {
            if (!_isCreated)
            {
                return;
            }

            bool isHorizontal = _horizontalBox.Checked;
            // A checked horizontal box maps to BulletType.Horizontal; anything else maps to
            // Vertical.
            Designer.DesignerCustomProperties["Orientation"].SetValue(Designer.ReportItem, isHorizontal ? BulletType.Horizontal : BulletType.Vertical);
        }

        private sealed partial class BulletTargetStylePanel : DesignerPanelBase
        {
            public BulletTargetStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
            {
                if (serviceProvider == null)
                {
                    throw new ArgumentNullException(nameof(serviceProvider));
                }
                if (designer == null)
                {
                    throw new ArgumentNullException(nameof(designer));
                }

                _serviceProvider = serviceProvider;
                _designer = designer;

                InitializeComponent();
            }

            /// <summary>
            /// The line color and width descriptors come from the converter of the current
            /// TargetStyle value, so the two editors edit members of that style object on the
            /// report item.
            /// </summary>
            private void InitializeComponent()
            {
                CustomStyleProperty propertyDescriptor = _designer.DesignerCustomProperties["TargetStyle"];
                object value = propertyDescriptor.GetValue(_designer.ReportItem);
                PropertyDescriptorCollection properties = propertyDescriptor.Converter.GetProperties(value);
                PropertyDescriptor lineColorProperty = properties[LineStyleProperties.LineColorPropertyName];
                PropertyDescriptor lineWidthProperty = properties[LineStyleProperties.LineWidthPropertyName];

                using (new LayoutSuspender(this))
                {
                    var targetStyle = new BoldLabel(_serviceProvider)
                    {
                        Dock = DockStyle.Top,
                        Text = Resources.BulletChartSmartPanelTargetStyleCaption
                    };
                    Controls.Add(targetStyle);

                    var targetType = new PropertyEditor(_serviceProvider, Resources.BulletChartSmartPanelTargetTypeCaption, _designer.ReportItem, "TargetShape");
                    targetType.Margin = Padding.Empty.UpdateMarginByIndent(targetType.ControlInfo, 1);
                    Controls.Add(targetType);

                    var borderStyle = new EditorGroupBase();
                    {
                        borderStyle.Margin = Padding.Empty.UpdateMarginByIndent(_serviceProvider, 1);
                        Controls.Add(borderStyle);

                        var lineColor = new PropertyEditor(_serviceProvider, Resources.LineStyleColorLabel, BindingFactory.Create(lineColorProperty, _designer.ReportItem))
                        {
                            Margin = new Padding(0, 0, 3, 0)
                        };
                        borderStyle.Controls.Add(lineColor);

                        var lineWidth = new PropertyEditor(_serviceProvider, Resources.LineStyleWidthLabel, BindingFactory.Create(lineWidthProperty, _designer.ReportItem)) { Margin = new Padding(3, 0, 0, 0) };
                        borderStyle.Controls.Add(lineWidth);
                    }
                }
            }
        }

        private sealed partial class BulletTicksStylePanel : DesignerPanelBase
        {
            public BulletTicksStylePanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
            {
                if (serviceProvider == null)
                {
                    throw new ArgumentNullException(nameof(serviceProvider));
                }
                if (designer == null)
                {
                    throw new ArgumentNullException(nameof(designer));
                }

                _serviceProvider = serviceProvider;
                _designer = designer;

                InitializeComponent();
            }

            /// <summary>
            /// Built the same way as the target panel from the TicksStyle property, plus a position
            /// editor above and an interval editor below the line group.
            /// </summary>
            private void InitializeComponent()
            {
                CustomStyleProperty propertyDescriptor = _designer.DesignerCustomProperties["TicksStyle"];
                object value = propertyDescriptor.GetValue(_designer.ReportItem);
                PropertyDescriptorCollection properties = propertyDescriptor.Converter.GetProperties(value);
                PropertyDescriptor lineColorProperty = properties[LineStyleProperties.LineColorPropertyName];
                PropertyDescriptor lineWidthProperty = properties[LineStyleProperties.LineWidthPropertyName];

                using (new LayoutSuspender(this))
                {
                    var ticksStyle = new BoldLabel(_serviceProvider)
                    {
                        Dock = DockStyle.Top,
                        Text = Resources.BulletChartSmartPanelTickmarkCaption
                    };
                    Controls.Add(ticksStyle);

                    var tickPosition = new PropertyEditor(_serviceProvider, Resources.BulletChartSmartPanelTickmarkPositionCaption, _designer.ReportItem, "TickMarks");
                    tickPosition.Margin = Padding.Empty.UpdateMarginByIndent(tickPosition.ControlInfo, 1);
                    Controls.Add(tickPosition);

                    var borderStyle = new EditorGroupBase();
                    {
                        borderStyle.Margin = Padding.Empty.UpdateMarginByIndent(_serviceProvider, 1);
                        Controls.Add(borderStyle);

                        var lineColor = new PropertyEditor(_serviceProvider, Resources.LineStyleColorLabel, BindingFactory.Create(lineColorProperty, _designer.ReportItem))
                        {
                            Margin = new Padding(0, 0, 3, 0)
                        };
                        borderStyle.Controls.Add(lineColor);

                        var lineWidth = new PropertyEditor(_serviceProvider, Resources.LineStyleWidthLabel, BindingFactory.Create(lineWidthProperty, _designer.ReportItem)) { Margin = new Padding(3, 0, 0, 0) };
                        borderStyle.Controls.Add(lineWidth);
                    }

                    var interval = new PropertyEditor(_serviceProvider, Resources.BulletChartSmartPanelIntervalLabel, _designer.ReportItem, "Interval");
                    interval.Margin = Padding.Empty.UpdateMarginByIndent(interval.ControlInfo, 1);
                    Controls.Add(interval);
                }
            }
        }
    }
}
