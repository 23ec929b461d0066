/*
 * Shows the parameter collection in a list plus ParameterEditor, with OK and Cancel buttons below.
 * The view model's state is saved when the dialog is built. Closing without OK calls
 * CancelChanges, and closing with OK is blocked until Validate succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ParametersDialog : Form
    {
        private IContainer components = null;
        private Button _okButton;
        private TableLayoutPanel _buttonsPanel;
        private DesignControlFactory _ui;
        private List<IDisposable> bindings = new List<IDisposable>();
        private ParameterCollectionViewModel _viewModel;

        public ParametersDialog(ParameterCollectionViewModel viewModel, DesignControlFactory ui)
        {
            this._viewModel = viewModel;
            _ui = ui;
            // SaveState must run before any editing, because a non-OK close calls CancelChanges on
            // this same view model.
            _viewModel.SaveState();
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96F, 96F);

            this.components = new System.ComponentModel.Container();
            this.Text = DataBindingWizardResources.ParametersTitle;
            this.BackColor = Color.White;
            this.FormClosing += this.OnFormClosing;

            var summary = new CollectionEditorBase2<ParameterItem>(this._viewModel, _ui, new CollectionListAdapter<ParameterItem>(_viewModel, _ui, "Name", false), new ParameterEditor(_ui))
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(18, 0, 18, 10),
                Size = new Size(442, 292)
            };

            this._okButton = DesignControlFactory.Button(DataBindingWizardResources.OKCaption, b =>
            {
                b.Dock = DockStyle.Left;
            });
            this._okButton.DialogResult = DialogResult.OK;

            var cancelButton = DesignControlFactory.Button(Common.CancelButtonCaption, b =>
            {
                b.Dock = DockStyle.Left;
            });
            cancelButton.DialogResult = DialogResult.Cancel;

            this.AcceptButton = _okButton;
            this.CancelButton = cancelButton;
            _okButton.Click += OkButton_Click;

            var mainPanel = new TableLayoutPanel
            {
                RowCount = 3,
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnStyles = { DesignControlFactory.ColumnPercent(100) }
            };

            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 1));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
  
            var title = DesignControlFactory.Header(DataBindingWizardResources.ParametersPanelHeader);
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.Margin = new Padding(14, 0, 18, 0);
            mainPanel.Controls.Add(title, 0, 0);
            mainPanel.Controls.Add(summary, 0, 1);
            this._buttonsPanel = new TableLayoutPanel
            {
                Height = 60,
                BackColor = DesignControlFactory.ButtonsPanelBackColor,
                Padding = LayoutConstants.ButtonPanelPadding,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                BorderStyle = BorderStyle.None,
                RowCount = 1
            };

            this._buttonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnPercent(100));
            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnGap());
            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnAuto());
            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnGap());
            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnAuto());
            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnGap());
            this._buttonsPanel.ColumnStyles.Add(DesignControlFactory.ColumnAuto());

            this._buttonsPanel.Controls.Add(this._okButton, 2, 0);
            this._buttonsPanel.Controls.Add(cancelButton, 4, 0);

            mainPanel.Controls.Add(DesignControlFactory.HorizontalSplitter(), 0, 2);
            mainPanel.Controls.Add(this._buttonsPanel, 0, 3);
            this.Controls.Add(mainPanel);

            MinimumSize = DesignControlFactory.DefaultAdvancedSize with
            {
                Height = DesignControlFactory.DefaultAdvancedSize.Height + LayoutConstants.ButtonPanelHeight
            };
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            this.Icon = null;
            this.ShowIcon = false;
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Any result other than OK, such as from the Cancel button, calls CancelChanges and lets
        /// the form close. An OK close keeps the dialog open while Validate returns false.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK ){
                this._viewModel.CancelChanges();
                return;
            }

            if (!this._viewModel.Validate())
            {
                e.Cancel = true;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Sets OK explicitly before Close, so OnFormClosing takes the validation path.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ClearBindings()
        {
            // Null entries are skipped, and the list is cleared afterward so a later call finds
            // nothing to dispose.
            bindings.ForEach(binding =>
            {
                if (binding != null)
                {
                    binding.Dispose();
                }
            });
            bindings.Clear();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Must run before bindings is set to null, since ClearBindings iterates that list.
                ClearBindings();

                this._buttonsPanel?.Dispose();
                bindings = null;

                this._viewModel = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
