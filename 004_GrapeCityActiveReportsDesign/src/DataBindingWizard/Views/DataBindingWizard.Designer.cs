using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    partial class DataBindingWizard
    {
        private TableLayoutPanel _buttonsPanel;
        private Panel _mainPanel;

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = nameof(DataBindingWizard);
            BackColor = _ui.Colors.Window;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            _mainPanel = new Panel
                         {
                             Dock = DockStyle.Fill,
                             Padding = LayoutConstants.MainPanelPadding,
                             Margin = new Padding(0)
                         };
            var panel = new TableLayoutPanel
            {
                RowCount = 2,
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                Padding = new Padding(0),
                ColumnStyles = { DataWizardUiFactory.ColumnPercent(100) }
            };
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 1));
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.Margin = new Padding(0);
            panel.Controls.Add(_mainPanel, 0, 0);
            _helpButton = DataWizardUiFactory.Button(DataBindingWizardResources.HelpButtonCaption, t =>
            {
                t.Visible = true;
                t.Click += (x, y) => Process.Start(_manager.HelpButtonLink);
                t.TabIndex = 105;
                t.Margin = new Padding(t.Margin.Left, t.Margin.Top, t.Margin.Right + 6, t.Margin.Bottom);
                t.Dock = DockStyle.Left;
            });
            _backButton = DataWizardUiFactory.Button(DataBindingWizardResources.BackButtonCaption, t =>
                                                                                 {
                                                                                     t.Visible = false;
                                                                                     t.TabIndex = 103;
                                                                                     t.Dock = DockStyle.Left;
                                                                                 });
            _cancelButton = DataWizardUiFactory.Button(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.CancelButtonCaption, t =>
                                                                                                                      {
                                                                                                                          t.Margin = new Padding(0);
                                                                                                                          t.DialogResult = DialogResult.Cancel;
                                                                                                                          t.TabIndex = 104;
                                                                                                                          t.Dock = DockStyle.Left;
                                                                                                                      });
            CancelButton = _cancelButton;
            _nextButton = DataWizardUiFactory.Button(DataBindingWizardResources.NextButtonCaption, t =>
                                                                                   {
                                                                                       t.TabIndex = 101;
                                                                                       t.Dock = DockStyle.Left;
                                                                                   });
            AcceptButton = _nextButton;
            _finishButton = DataWizardUiFactory.Button(DataBindingWizardResources.FinishButtonCaption, t =>
                                                                                     {
                                                                                         t.TabIndex = 102;
                                                                                         t.Dock = DockStyle.Left;
                                                                                     });
            _testConnectionButton = DataWizardUiFactory.Button(DataBindingWizardResources.TestConnectionCaption, t =>
                                                                                              {
                                                                                                  t.Margin = new Padding(0);
                                                                                                  t.Width = 125;
                                                                                                  t.TabIndex = 100;
                                                                                                  t.Dock = DockStyle.Left;
                                                                                                  t.Visible = false;
                                                                                              });
            _skipAndCreateButton = DataWizardUiFactory.Button(DataBindingWizardResources.SkipAndCreateCaption, t =>
                                                                                              {
                                                                                                  t.TabIndex = 99;
                                                                                                  t.Dock = DockStyle.Left;
                                                                                                  t.Width = 125;
                                                                                              });
            _backGapColumnStyleIndex = 4;
            _buttonsPanel = new TableLayoutPanel
                            {
                                Height = 60,
                                BackColor = DataWizardUiFactory.ButtonsPanelBackColor,
                                Padding = LayoutConstants.ButtonPanelPadding,
                                Dock = DockStyle.Fill,
                                Margin = new Padding(0),
                                BorderStyle = BorderStyle.None,
                                RowCount = 1
                            };

            _buttonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnPercent(100));
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnGap());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnGap());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnGap());
            _buttonsPanel.ColumnStyles.Add(DataWizardUiFactory.ColumnAuto());

            _buttonsPanel.ColumnStyles.Insert(_backGapColumnStyleIndex, DataWizardUiFactory.ColumnGap());
            _buttonsPanel.Controls.Add(_helpButton, 0, 0);
            _buttonsPanel.Controls.Add(_testConnectionButton, 1, 0);
            _buttonsPanel.Controls.Add(_skipAndCreateButton, 3, 0);
            _buttonsPanel.Controls.Add(_backButton, 5, 0);
            _buttonsPanel.Controls.Add(_nextButton, 7, 0);
            _buttonsPanel.Controls.Add(_finishButton, 9, 0);
            _buttonsPanel.Controls.Add(_cancelButton, 11, 0);
            panel.Controls.Add(DataWizardUiFactory.HorizontalSplitter(), 0, 1);
            panel.Controls.Add(_buttonsPanel, 0, 2);
            DockPadding.All = 0;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            ClientSize = LayoutConstants.DefaultClientSize + new Size(0, 60);
            MinimumSize = Size;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.Add(panel);
            ResumeLayout(true);
        }

        private bool TryGetSelectedParameter(string defaultParameterName, out ParameterViewModel parameter)
        {
            if (!(_manager.ActiveViewModel is ReportWizardViewModel source))
            {
                throw new NotSupportedException($"{_manager.ActiveViewModel.GetType()} doesn't support this method.");
            }

            source.Parameters.DefaultParameterName = defaultParameterName;
            var viewModel = source.Parameters;

            using (var dialog = new ParametersForm(viewModel, _ui) { StartPosition = FormStartPosition.CenterParent })
            {
                if (dialog.ShowDialog(this) == DialogResult.Cancel)
                {
                    parameter = null;
                    return false;
                }

                var selectedParameter = viewModel.Items.FirstOrDefault(x => x.IsSelected);
                if (string.IsNullOrEmpty(selectedParameter?.Name))
                {
                    parameter = null;
                    return false;
                }

                parameter = selectedParameter;
                return true;
            }
        }
    }
}
