/*
 * Builds the report-type page from a header and one ReportTypeButton2 per button view model,
 * stacked top-down with increasing tab order. A filling panel takes the leftover space.
 * BindToModel only clears bindings.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportTypePage : BindableControl
    {
        private NewReportViewModel _viewModel;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;

        public ReportTypePage(NewReportViewModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        public void BindToModel()
        {
            ClearBindings();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            _tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel
            {
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                AutoSize = true,
                Margin = new Padding(2)
            };
            int i = 0;
            foreach (var viewModel in _viewModel.ButtonsVM)
            {
                var dataBindingWizardControlBase = new ReportTypeButton2(viewModel, Ui)
                {
                    AutoSize = true,
                    Dock = DockStyle.Top,
                    TabIndex = i++
                };
                _tableLayoutPanel.Controls.Add(dataBindingWizardControlBase);
            }
            _tableLayoutPanel.Controls.Add(new Panel() { Dock = DockStyle.Fill, AutoSize = false });
            this.Controls.Add(_tableLayoutPanel);
            var header = DesignControlFactory.Header(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.ReportTypeTitle);
            this.Controls.Add(header);
            ResumeLayout(true);
        }
    }
}
