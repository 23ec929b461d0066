/*
 * Lays out the report-type page with one NewReportButton per button view model. The buttons are
 * stacked in a single-column table with tab order following the list, followed by a filling spacer
 * panel. A header is added after the table.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class NewReportControl: DataWizardPanel
    {
        private readonly NewReportViewModel _viewModel;
        private TableLayoutPanel _tableLayoutPanel;

        public NewReportControl(NewReportViewModel viewModel, DataWizardUiFactory ui) : base(ui)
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
            _tableLayoutPanel = new TableLayoutPanel()
            {
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                AutoSize = true,
                Margin = new Padding(2)
            };
            int i=0;
            foreach(var vm in _viewModel.ButtonsVM)
            {
                var btn = new NewReportButton(vm, Ui)
                {
                    AutoSize = true,
                    Dock = DockStyle.Top,
                    TabIndex = i++
                };
                _tableLayoutPanel.Controls.Add(btn);
            }
            _tableLayoutPanel.Controls.Add(new Panel { Dock = DockStyle.Fill, AutoSize = false });
            Controls.Add(_tableLayoutPanel);
            var header = DataWizardUiFactory.Header(DataBindingWizardResources.ReportTypeTitle);
            Controls.Add(header);
            ResumeLayout(true);
        }
    }
}
