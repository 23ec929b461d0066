/*
 * Shows a dialog that edits the parameter collection through a CollectionItemsPage, with a
 * parameter list on one side and a ParameterEditor on the other. The constructor calls SaveState
 * before it builds the UI. On closing, any result other than OK calls CancelChanges. An OK result
 * runs Validate and keeps the form open if validation fails. The OK button sets DialogResult and
 * calls Close, so every way of closing goes through OnFormClosing.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class ParametersForm : Form
    {
        private System.ComponentModel.IContainer components;

        private Button _okButton;
        private TableLayoutPanel _buttonsPanel;
        private DataWizardUiFactory _ui;
        private ParametersViewModel _viewModel;

        private List<System.IDisposable> bindings = new List<System.IDisposable>();

        public ParametersForm(ParametersViewModel viewModel, DataWizardUiFactory ui)
        {
            _viewModel = viewModel;
            _ui = ui;
            // This snapshot is what CancelChanges in OnFormClosing rolls back to, so it must be
            // taken before the user can edit anything.
            _viewModel.SaveState();
            InitializeComponent();

            Font = DefaultFontFactory.ApplicationDefaultFont;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.components = new System.ComponentModel.Container();
            Text = DataBindingWizardResources.ParametersTitle;
            BackColor = System.Drawing.Color.White;
            FormClosing += OnFormClosing;

            var parameters = new CollectionItemsPage<ParameterViewModel>(_viewModel, _ui, new CollectionItemsPanel<ParameterViewModel>(_viewModel, _ui, "Name", false), new ParameterEditor(_ui)) { Dock = DockStyle.Fill };
            parameters.Margin = new Padding(18, 0, 18, 10);
            parameters.Size = new System.Drawing.Size(442, 292);
            
            _okButton = DataWizardUiFactory.Button(DataBindingWizardResources.OKCaption, b => { b.Dock = DockStyle.Left; });
            _okButton.DialogResult = DialogResult.OK;
            var _cancelButton = DataWizardUiFactory.Button(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.CancelButtonCaption, b => { b.Dock = DockStyle.Left; });
            _cancelButton.DialogResult = DialogResult.Cancel;
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            
            _okButton.Click += OkButton_Click;

            var mainLayout = new TableLayoutPanel()
            {
                RowCount = 3,
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnStyles = { DataWizardUiFactory.ColumnPercent(100) },
                RowStyles =
                {
                    new RowStyle(SizeType.AutoSize),
                    new RowStyle(SizeType.Percent, 100),
                    new RowStyle(SizeType.Absolute, 1),
                    new RowStyle(SizeType.AutoSize)
                }
            };


            var parametersHeader = DataWizardUiFactory.Header(DataBindingWizardResources.ParametersPanelHeader);
            parametersHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            parametersHeader.Margin = new Padding(14, 0, 18, 0);

            mainLayout.Controls.Add(parametersHeader, 0, 0);
            mainLayout.Controls.Add(parameters, 0, 1);

            _buttonsPanel = new TableLayoutPanel()
            {
                Height = ViewSettings.ButtonPanelHeight,
                BackColor = DataWizardUiFactory.ButtonsPanelBackColor,
                Padding = ViewSettings.ButtonPanelPadding,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                BorderStyle = BorderStyle.None,
                RowCount = 1,
                RowStyles =
                {
                    new RowStyle(SizeType.Percent,100),
                },
                ColumnStyles =
                {
                    DataWizardUiFactory.ColumnPercent(100),
                    DataWizardUiFactory.ColumnGap(),
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnGap(),
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnGap(),
                    DataWizardUiFactory.ColumnAuto(),
                }
            };

            _buttonsPanel.Controls.Add(_okButton, 2, 0);
            _buttonsPanel.Controls.Add(_cancelButton, 4, 0);
            mainLayout.Controls.Add(DataWizardUiFactory.HorizontalSplitter(), 0, 2);
            mainLayout.Controls.Add(_buttonsPanel, 0, 3);

            Controls.Add(mainLayout);
            
            MinimumSize = DataWizardUiFactory.DefaultAdvancedSize + new System.Drawing.Size(0, ViewSettings.ButtonPanelHeight);

            MinimizeBox = false;
            MaximizeBox = false;
            Icon = null;
            ShowIcon = false;

            this.ResumeLayout(true);
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // This covers Cancel, Escape and the title-bar close button, since none of them sets
            // DialogResult to OK.
            if (DialogResult != DialogResult.OK)
            {
                _viewModel.CancelChanges();
                return;
            }

            if (!_viewModel.Validate())
                e.Cancel = true;
        }
        private void OkButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        void ClearBindings ()
        {
            // Null entries are skipped, and the list is emptied so that no binding is disposed
            // twice.
            bindings.ForEach(binding => binding?.Dispose());
            bindings.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearBindings();
                _buttonsPanel?.Dispose();
                bindings = null;
                _viewModel = null;
            }
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
