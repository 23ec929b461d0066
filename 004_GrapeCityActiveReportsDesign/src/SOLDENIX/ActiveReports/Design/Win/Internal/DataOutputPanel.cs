/*
 * Builds a designer panel where the user sets a sparkline report item's data element name and its
 * DataElementOutput value. The outer panel wraps one nested editor in a Stack and adds it while
 * layout is suspended. The editor binds to the item's "DataElementOutput" property, shows a name
 * property editor and a caption, and adds radio buttons whose starting check mirrors the current
 * value. Every button's CheckedChanged goes to one handler, which writes the value of whichever
 * button is checked. The Auto and contents-only buttons are created only when the constructor
 * flags ask for them.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class DataOutputPanel : SparklinePanelBase
    {
        public DataOutputPanel(SparklineChartDesigner designer)
            : base(designer, "DataOutput_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            using (new LayoutSuspender(this))
            {
                // Both true arguments turn on the Auto and contents-only buttons, so this panel
                // offers all four output choices.
                var panel = new DataOutputEditor(ServiceProvider, Designer, true, true);

                using (new LayoutSuspender(this, true))
                {
                    Controls.Add(Stack(panel));
                }
            }
        }

        private sealed partial class DataOutputEditor : DesignerPanelBase
        {
            public DataOutputEditor(IServiceProvider serviceProvider, SparklineChartDesigner designer, bool hasAuto, bool hasContentsOnly)
            {
                this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                this._designer = designer ?? throw new ArgumentNullException(nameof(designer));
                this.hasAuto = hasAuto;
                this._hasContentsOnly = hasContentsOnly;
                // The binding has to exist before InitializeComponent runs, because each radio
                // button reads Output to set its initial Checked state.
                elementOutput = BindingFactory.Create(_designer.ReportItem, "DataElementOutput");

                InitializeComponent();
            }

            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    nameEditor = new PropertyEditor(_serviceProvider, Resources.ElementNameCaption, _designer.ReportItem, "DataElementName") { Dock = DockStyle.Top };
                    Controls.Add(nameEditor);

                    var label = new LabelEx(_serviceProvider, null) { Text = Resources.OutputCaption, Dock = DockStyle.Top };
                    Controls.Add(label);

                    if (hasAuto)
                    {
                        autoOutputButton = new RadioButtonEx(_serviceProvider) { Text = Resources.AutoLabel, Checked = (Output == DataElementOutput.Auto) };
                        autoOutputButton.CheckedChanged += OutputChangedHandler;
                        autoOutputButton.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, autoOutputButton.ControlInfo, 1);
                        autoOutputButton.Dock = DockStyle.Top;
                        Controls.Add(autoOutputButton);
                    }

                    yesOutputButton = new RadioButtonEx(_serviceProvider) { Text = Resources.YesLabel, Checked = (Output == DataElementOutput.Output) };
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    yesOutputButton.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, yesOutputButton.ControlInfo, 1);
                    yesOutputButton.Dock = DockStyle.Top;
                    Controls.Add(yesOutputButton);

                    noOutputButton = new RadioButtonEx(_serviceProvider) { Text = Resources.NoLabel, Checked = (Output == DataElementOutput.NoOutput) };
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, noOutputButton.ControlInfo, 1);
                    noOutputButton.Dock = DockStyle.Top;
                    Controls.Add(noOutputButton);

                    if (_hasContentsOnly)
                    {
                        _contentsOnlyButton = new RadioButtonEx(_serviceProvider) { Text = Resources.ContentOnlyButton, Checked = (Output == DataElementOutput.ContentsOnly) };
                        _contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                        _contentsOnlyButton.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, _contentsOnlyButton.ControlInfo, 1);
                        _contentsOnlyButton.Indentions = 1;
                        _contentsOnlyButton.Dock = DockStyle.Top;
                        Controls.Add(_contentsOnlyButton);
                    }
                }
            }

            #region Implementation

            private DataElementOutput Output
            {
                get
                {
                    // The cast expects the bound property to hold a DataElementOutput value.
                    return (DataElementOutput)elementOutput.GetValue();
                }
                set
                {
                    elementOutput.SetValue(value);
                }
            }

            private void OutputChangedHandler(object sender, EventArgs e)
            {
                // Yes and No are tested first because those buttons are always created. The Auto
                // and contents-only buttons are null when their flags were false, so they are
                // null-checked.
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

            #endregion
        }
    }
}
