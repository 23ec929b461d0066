/*
 * Stacks one ReportTypeButton per item in ButtonsVM under a header, with tab order following list
 * order. BindToModel only clears bindings, since each button binds itself.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportTypePage : BindingPanel
    {
        public ReportTypePage(ReportTypeViewModel model, ControlFactory ui) : base(ui)
        {
            _viewModel = model;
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
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

            _tableLayoutPanel = new TableLayoutPanel();
            _tableLayoutPanel.ColumnCount = 1;
            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.AutoSize = true;
            _tableLayoutPanel.Margin = new Padding(2);

            int tabIndex = 0;
            foreach (ReportTypeItemViewModel report in _viewModel.ButtonsVM)
            {
                ReportTypeButton panel = new(report, Ui)
                {
                    Height = 58
                };

                panel.Dock = DockStyle.Top;
                panel.TabIndex = tabIndex++;
                _tableLayoutPanel.Controls.Add(panel);
            }
            Controls.Add(_tableLayoutPanel);

            Label _header = ControlFactory.Header(DataBindingWizardResources.ReportTypeTitle);
            Controls.Add(_header);

            ResumeLayout(true);
        }
    }
}
