/*
 * Builds the bullet chart's data output panel: an element name editor and a radio group that picks
 * the DataElementOutput value. Both optional radios, Auto and ContentsOnly, are included because
 * the outer panel passes true for both flags. Each radio is checked at creation to match the value
 * read through a binding on DataElementOutput. Any later change writes the chosen value back
 * through that same binding.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed partial class BulletChartDataOutputPanel : DesignerPanelBase
    {
        public BulletChartDataOutputPanel(BulletChartDesigner designer) : base(
            designer,
            "DataOutputPanel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            DataOutputEditor section =
                new DataOutputEditor(ServiceProvider, Designer, true, true);

            using (new LayoutSuspender(this, true))
            {
                Controls.Add(Stack(section));
            }
        }

        private sealed partial class DataOutputEditor : StackPanel
        {
            public DataOutputEditor(IServiceProvider serviceProvider, BulletChartDesigner designer, bool hasAuto, bool hasContentsOnly)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _designer = designer ?? throw new ArgumentNullException(nameof(designer));
                this.hasAuto = hasAuto;
                _hasContentsOnly = hasContentsOnly;
                // Created before InitializeComponent because the radios' initial Checked values
                // read Output through this binding.
                elementOutput = BindingFactory.Create(_designer.ReportItem, "DataElementOutput");
                InitializeComponent();
            }

            /// <summary>
            /// Each radio's Checked is set in its initializer before CheckedChanged is hooked, so
            /// building the group writes nothing back.
            /// </summary>
            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    nameEditor =
                        new PropertyEditor(_serviceProvider, Resources.Dashboard.Resources.ElementNameCaption, _designer.ReportItem,
                            "DataElementName")
                        {
                            Dock = DockStyle.Top
                        };
                    Controls.Add(nameEditor);

                    LabelEx outputLabel = new LabelEx(_serviceProvider, null)
                    {
                        Text = Resources.Dashboard.Resources.OutputCaption,
                        Dock = DockStyle.Top
                    };

                    Controls.Add(outputLabel);

                    if (hasAuto)
                    {
                        autoOutputButton = new RadioButtonEx(_serviceProvider)
                        {
                            Text = Resources.Dashboard.Resources.AutoLabel,
                            Checked = Output == DataElementOutput.Auto
                        };
                        autoOutputButton.CheckedChanged += OutputChangedHandler;
                        autoOutputButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, autoOutputButton.ControlInfo,
                            1);
                        autoOutputButton.Dock = DockStyle.Top;
                        Controls.Add(autoOutputButton);
                    }

                    yesOutputButton = new RadioButtonEx(_serviceProvider)
                    {
                        Text = Resources.Dashboard.Resources.YesLabel,
                        Checked = Output == DataElementOutput.Output
                    };
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    yesOutputButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, yesOutputButton.ControlInfo, 1);
                    yesOutputButton.Dock = DockStyle.Top;
                    Controls.Add(yesOutputButton);

                    noOutputButton = new RadioButtonEx(_serviceProvider)
                    {
                        Text = Resources.Dashboard.Resources.NoLabel,
                        Checked = Output == DataElementOutput.NoOutput
                    };
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, noOutputButton.ControlInfo, 1);
                    noOutputButton.Dock = DockStyle.Top;
                    Controls.Add(noOutputButton);

                    if (!_hasContentsOnly)
                        return;

                    _contentsOnlyButton = new RadioButtonEx(_serviceProvider)
                    {
                        Text = Resources.Dashboard.Resources.ContentOnlyButton,
                        Checked = Output == DataElementOutput.ContentsOnly
                    };
                    _contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                    _contentsOnlyButton.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, _contentsOnlyButton.ControlInfo,
                        1);
                    _contentsOnlyButton.Indentions = 1;
                    _contentsOnlyButton.Dock = DockStyle.Top;
                    Controls.Add(_contentsOnlyButton);
                }
            }

            private DataElementOutput Output
            {
                get => (DataElementOutput)elementOutput.GetValue();

                set => elementOutput.SetValue(value);
            }

            /// <summary>
            /// Tests buttons in a fixed order and writes the first checked one. The Auto and
            /// ContentsOnly buttons are null when their flag was false, hence the null-conditional
            /// checks. If nothing is checked, Output is left unchanged.
            /// </summary>
            private void OutputChangedHandler(object sender, EventArgs e)
            {
                if (yesOutputButton.Checked)
                    Output = DataElementOutput.Output;
                else if (noOutputButton.Checked)
                    Output = DataElementOutput.NoOutput;
                else if (autoOutputButton?.Checked == true)
                    Output = DataElementOutput.Auto;
                else if (_contentsOnlyButton?.Checked == true)
                    Output = DataElementOutput.ContentsOnly;
            }
        }
    }
}
