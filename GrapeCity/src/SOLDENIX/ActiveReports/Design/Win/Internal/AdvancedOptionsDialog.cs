/*
 * Shows a modal dialog with the advanced connection-option grid above an OK/Cancel bar, sharing
 * one ConnectionKeyEditor with the grid panel. The panel edits the editor's Keys in place.
 * Clicking OK checks each key, and if any fail it lists them in an error form and keeps the dialog
 * open. Cancel closes the dialog without any checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class AdvancedOptionsDialog : Form
    {
        /// <summary>
        /// Shared with the grid panel, so the keys checked on OK are the ones edited in the grid.
        /// </summary>
        private readonly ConnectionKeyEditor _viewModel;
        private readonly ControlFactory _ui;
        private Button _okButton;
        private Button _cancelButton;
        private TableLayoutPanel _buttonsPanel;
        private Panel _mainPanel;
        private IContainer components;

        public AdvancedOptionsDialog(ConnectionKeyEditor viewModel, ControlFactory ui)
        {
            _viewModel = viewModel;
            _ui = ui;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);
            Name = "AdvancedOptionsForm";
            BackColor = _ui.Colors.Window;

            // A table control containing Body and buttons.
            var tableLayoutPanel1 = new TableLayoutPanel
            {
                RowCount = 2,
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                Padding = new Padding(0, 0, 0, 0),
            };
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 1));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // Body contents: title and options input grid.
            var groupCaption = ControlFactory.Header(DataBindingWizardResources.AdvancedPropertyTitleCaption);

            var mainWindow = new AdvancedOptionsPanel(_viewModel, _ui)
            {
                Dock = DockStyle.Fill
            };

            _mainPanel = ControlFactory.VStack(groupCaption, mainWindow);
            _mainPanel.Padding = LayoutConstants.MainPanelPadding;

            tableLayoutPanel1.Controls.Add(_mainPanel, 0, 0);

            // Buttons bar: cancel and OK buttons.
            _cancelButton = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption);
            _cancelButton.Dock = DockStyle.Right;
            _cancelButton.DialogResult = DialogResult.Cancel;
            CancelButton = _cancelButton;

            _okButton = ControlFactory.Button(DataBindingWizardResources.OKCaption);
            _okButton.Dock = DockStyle.Right;
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Click += _okButton_Click;
            AcceptButton = _okButton;

            _buttonsPanel = new TableLayoutPanel
            {
                Height = 60,
                BackColor = ControlFactory.ButtonsPanelBackColor,
                Padding = LayoutConstants.ButtonPanelPadding,
                Dock = DockStyle.Bottom,
                Margin = Padding.Empty,
                BorderStyle = BorderStyle.None,
                RowCount = 1,
                RowStyles =
                {
                    new RowStyle(SizeType.Percent, 100)
                },
                ColumnStyles =
                {
                    ControlFactory.ColumnFill(),
                    ControlFactory.ColumnAuto(),
                    ControlFactory.ColumnGap(),
                    ControlFactory.ColumnAuto()
                }
            };

            _buttonsPanel.Controls.Add(_okButton, 1, 0);
            _buttonsPanel.Controls.Add(_cancelButton, 3, 0);

            tableLayoutPanel1.Controls.Add(ControlFactory.HorizontalSplitter(), 0, 1);
            tableLayoutPanel1.Controls.Add(_buttonsPanel, 0, 2);

            DockPadding.All = 1;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.WindowsDefaultLocation;
            ShowInTaskbar = false;
            MinimumSize = ControlFactory.DefaultAdvancedSize + new Size(0, 60);
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.Add(tableLayoutPanel1);
            ResumeLayout(true);
        }

        /// <summary>
        /// WinForms sets the form's DialogResult from the button before raising Click, so this
        /// handler runs while a close to OK is already pending.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            var notValidFieldsList = string.Empty;
            foreach (var advancedKeyValue in _viewModel.Keys)
            {
                // Both paths in the loop end in break, so the body runs once for each key.
                while (true)
                {
                    // A key whose name and value are both null or empty is skipped. Any other key
                    // passes only if Validate accepts the name/value pair and IsValidName is true.
                    if (string.IsNullOrEmpty(advancedKeyValue.Name) && string.IsNullOrEmpty(advancedKeyValue.Value) ||
                        (_viewModel.Validate(advancedKeyValue.Name, advancedKeyValue.Value) &&
                         advancedKeyValue.IsValidName))
                    {
                        break;
                    }

                    // A null or empty name falls back to the value. For example, failing names "a" and "b"
                    // give "a, b".
                    var currentKey = string.IsNullOrEmpty(advancedKeyValue.Name) ? advancedKeyValue.Value : advancedKeyValue.Name;
                    notValidFieldsList = string.IsNullOrEmpty(notValidFieldsList)
                        ? currentKey
                        : $@"{notValidFieldsList}, {currentKey}";
                    break;
                }
            }

            // If no key failed, DialogResult stays OK and the dialog closes.
            if (String.IsNullOrEmpty(notValidFieldsList)) return;
            var errorMessage = new ErrorForm(_ui, DataBindingWizardResources.AdvancedPropertyTitleCaption,
                DataBindingWizardResources.Error_AdvancedOption, notValidFieldsList)
            {StartPosition = FormStartPosition.CenterParent};
            errorMessage.ShowDialog(this);
            // Resetting to None cancels the pending close, so the user can correct the listed
            // keys.
            DialogResult = DialogResult.None;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
