/*
 * Shows a fixed-size error dialog with an error icon, a caption, an OK button and a Details button
 * that shows or hides a read-only text box holding the details text. The single flag
 * _detailsVisible drives three things together through ToggleDetails: the text box visibility, the
 * form height and the Details button label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ErrorDialog : Form
    {
        private PictureBox _pictureBox1;
        private Label _caption;
        private Button _okButton;
        private Button _detailsButton;
        private TextBox _details;
        private IContainer components;
        /// <summary>
        /// Starts true so that the one ToggleDetails call in the constructor flips it to false, and
        /// the dialog opens collapsed.
        /// </summary>
        private bool _detailsVisible = true;

        public ErrorDialog(string title, string caption, string details)
        {
            this.InitializeComponent(caption, details);
            Font = DefaultFontFactory.ApplicationDefaultFont;
            Localize();
            ToggleDetails();
            this.Text = title;
        }

        private void InitializeComponent(string caption, string details)
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            Name = "ErrorForm";

            _pictureBox1 = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(_pictureBox1)).BeginInit();
            _pictureBox1.Name = "pictureBox1";
            _pictureBox1.Size = new System.Drawing.Size(45, 45);
            _pictureBox1.TabIndex = 0;
            _pictureBox1.TabStop = false;
            _pictureBox1.Image = SystemIcons.Error.ToBitmap();
            _pictureBox1.Dock = DockStyle.Left;
            ((System.ComponentModel.ISupportInitialize)(_pictureBox1)).EndInit();

            _caption = DesignControlFactory.Label(caption);
            _caption.Height = 50;
            _caption.TextAlign = ContentAlignment.MiddleLeft;
            _caption.Dock = DockStyle.Left;
            _caption.TabIndex = 1;

            _okButton = DesignControlFactory.Button(DataBindingWizardResources.OKCaption);
            _okButton.Dock = DockStyle.Right;
            _okButton.TabIndex = 2;
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Margin = new Padding(0, 0, 0, 4);
            _okButton.Height = 24;
            _okButton.Width = 80;
            AcceptButton = _okButton;

            _detailsButton = DesignControlFactory.Button(DataBindingWizardResources.OKCaption);
            _detailsButton.Dock = DockStyle.Right;
            _detailsButton.TabIndex = 3;
            _detailsButton.Click += this.DetailsClick;
            _detailsButton.Margin = new Padding(0, 0, 0, 4);
            _detailsButton.Height = 24;
            _detailsButton.Width = 80;

            _details = DesignControlFactory.TextBox(x =>
            {
                x.Text = this.PrepareMessage(details);
                x.ReadOnly = true;
                x.ScrollBars = ScrollBars.Vertical;
                x.Multiline = true;
                x.TabIndex = 4;
                x.Name = "txtDetails";
                x.Dock = DockStyle.Fill;
                x.WordWrap = true;
            }, false);

            var panel = new TableLayoutPanel
            {
                RowCount = 3,
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                Padding = new Padding(12, 10, 12, 12)
            };

            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            var buttonPanel = DesignControlFactory.VStack(_okButton, _detailsButton);
            buttonPanel.Dock = DockStyle.Right;
            buttonPanel.AutoSize = true;
            buttonPanel.Margin = new Padding(10, 0, 0, 0);

            var header = new Panel();
            header.Controls.Add(_caption);
            header.Dock = DockStyle.Fill;
            header.Controls.Add(buttonPanel);
            header.Controls.Add(_pictureBox1);
            panel.Controls.Add(header, 0, 0);
            panel.Controls.Add(_details, 0, 1);

            Controls.Add(panel);

            ClientSize = new Size(470, 125);
            MinimumSize = new Size(470, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            PerformLayout();
            ResumeLayout(true);
        }

        private string PrepareMessage(string message)
        {
            // The details text must not be null. A period is added only when one is missing, so
            // "Disk full" becomes "Disk full." while "Disk full." is kept as is.
            if (message.EndsWith("."))
            {
                return message;
            }

            return message + ".";
        }

        private void DetailsClick(object sender, EventArgs e)
        {
            this.ToggleDetails();
        }

        private void Localize()
        {
            this.SetDetailsButtonText();
        }

        private void SetDetailsButtonText()
        {
            this._detailsButton.Text = this._detailsVisible
                ? $"<< {DataBindingWizardResources.ErrorFormDetailsBtnLabel}"
                : $"{DataBindingWizardResources.ErrorFormDetailsBtnLabel} >>";
        }

        private void ToggleDetails()
        {
            this._detailsVisible = !this._detailsVisible;
            this._details.Visible = this._detailsVisible;
            // The expanded height is 225 and the collapsed height is 125. Both pass through
            // DpiScaling.Scale for this form, so they are not applied as raw pixels.
            this.Height = DpiScaling.Scale(this, this._detailsVisible ? 225 : 125);
            this.SetDetailsButtonText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
