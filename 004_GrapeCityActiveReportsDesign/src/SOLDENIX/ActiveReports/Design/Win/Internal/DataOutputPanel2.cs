/*
 * Shows a data element name editor and radio buttons that pick the report item's DataElementOutput
 * value; hasAuto and hasContentsOnly add the Auto and ContentsOnly choices. Each button's initial
 * Checked state comes from the Output property before its CheckedChanged handler is attached, so
 * setup writes nothing back. After that, any button change runs one handler, which maps the
 * checked button to an enum value and stores it through a binding.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class DataOutputPanel2 : BulletChartPanelBase
    {

        public DataOutputPanel2(BulletChartDesigner designer) : base(designer, "DataOutputPanel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            var outputElement = new DataOutputOptionsPanel(ServiceProvider, Designer, hasAuto: true, hasContentsOnly: true);
            using (new LayoutSuspender(this, true))
            {
                // The options panel is wrapped in Stack so it gets the same column layout as the
                // other bullet chart panels.
                Controls.Add(Stack(new Control[] { outputElement }));
            }
        }

        private sealed partial class DataOutputOptionsPanel : DesignerPanelBase
        {
            public DataOutputOptionsPanel(IServiceProvider serviceProvider, BulletChartDesigner designer, bool hasAuto, bool hasContentsOnly)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _designer = designer ?? throw new ArgumentNullException(nameof(designer));
                this.hasAuto = hasAuto;
                this._hasContentsOnly = hasContentsOnly;
                // The binding must exist before InitializeComponent, because every button's
                // initial state reads Output through it.
                elementOutput = BindingFactory.Create(_designer.ReportItem, "DataElementOutput");
                InitializeComponent();
            }

            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    nameEditor = new PropertyEditor(_serviceProvider, Resources.ElementNameCaption, _designer.ReportItem, "DataElementName") { Dock = DockStyle.Top };
                    Controls.Add(nameEditor);

                    var outputGroup = new LabelEx(_serviceProvider) { Text = Resources.OutputCaption, Dock = DockStyle.Top };
                    Controls.Add(outputGroup);

                    if (hasAuto)
                    {
                        autoOutputButton = new RadioButtonEx(_serviceProvider) { Text = Resources.AutoLabel };
                        autoOutputButton.Checked = Output == DataElementOutput.Auto;
                        autoOutputButton.CheckedChanged += OutputChangedHandler;
                        autoOutputButton.Margin = Padding.Empty.UpdateMarginByIndent(autoOutputButton.ControlInfo, 1);
                        autoOutputButton.Dock = DockStyle.Top;
                        Controls.Add(autoOutputButton);
                    }

                    yesOutputButton = new RadioButtonEx(_serviceProvider) { Text = Resources.YesLabel };
                    yesOutputButton.Checked = Output == DataElementOutput.Output;
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    yesOutputButton.Margin = Padding.Empty.UpdateMarginByIndent(yesOutputButton.ControlInfo, 1);
                    yesOutputButton.Dock = DockStyle.Top;
                    Controls.Add(yesOutputButton);

                    noOutputButton = new RadioButtonEx(_serviceProvider) { Text = Resources.NoLabel };
                    noOutputButton.Checked = Output == DataElementOutput.NoOutput;
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton.Margin = Padding.Empty.UpdateMarginByIndent(noOutputButton.ControlInfo, 1);
                    noOutputButton.Dock = DockStyle.Top;
                    Controls.Add(noOutputButton);

                    if (!_hasContentsOnly)
                    {
                        return;
                    }

                    _contentsOnlyButton = new RadioButtonEx(_serviceProvider) { Text = Resources.ContentOnlyButton };
                    _contentsOnlyButton.Checked = Output == DataElementOutput.ContentsOnly;
                    _contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                    _contentsOnlyButton.Margin = Padding.Empty.UpdateMarginByIndent(_contentsOnlyButton.ControlInfo, 1);
                    _contentsOnlyButton.Indentions = 1;
                    _contentsOnlyButton.Dock = DockStyle.Top;
                    Controls.Add(_contentsOnlyButton);
                }
            }

            private DataElementOutput Output
            {
                get { return (DataElementOutput)elementOutput.GetValue(); }
                set { elementOutput.SetValue(value); }
            }

            /// <summary>
            /// Runs for both the button being unchecked and the one being checked. It tests buttons
            /// in a fixed order (yes, no, auto, contents only) and skips absent optional buttons.
            /// If none is checked, Output is left as it was.
            /// </summary>
            private void OutputChangedHandler(object sender, EventArgs e)
            {
                if (yesOutputButton.Checked)
                {
                    Output = DataElementOutput.Output;
                }
                else if (noOutputButton.Checked)
                {
                    Output = DataElementOutput.NoOutput;
                }
                else if (autoOutputButton != null && autoOutputButton.Checked)
                {
                    Output = DataElementOutput.Auto;
                }
                else if (_contentsOnlyButton != null && _contentsOnlyButton.Checked)
                {
                    Output = DataElementOutput.ContentsOnly;
                }
            }
        }
    }
}
