/*
 * Shows an error dialog with an error icon, a caption, an OK button, a details toggle button and a
 * read-only text box holding the details text. The constructor builds the controls, applies the
 * application font, sets the toggle's caption and then calls ToggleDetails once, so the form opens
 * with the details hidden. Each click on the toggle button flips the details box's visibility,
 * switches the form height between 125 and 225 (passed through Scaling.Scale), and rewrites the
 * toggle caption to match.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win;


namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    class ErrorForm : Form
    {
        /// <summary>
        /// Starts true so that the constructor's single ToggleDetails call flips it to false and
        /// the form opens collapsed.
        /// </summary>
        private bool _detailsVisible = true;

        private PictureBox _pictureBox1;
        private Label _caption;
        private Button _okButton;
        private Button _detailsButton;
        private TextBox _details;
        private IContainer components;

        public ErrorForm(string title, string caption, string details)
        {
            InitializeComponent(caption, details);
            Font = DefaultFontFactory.ApplicationDefaultFont;
            Localize();
            ToggleDetails();
            Text = title;
        }

        private void InitializeComponent(string caption, string details)
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            Name = "ErrorForm";
            this._pictureBox1 = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).BeginInit();
            this._pictureBox1.Name = "pictureBox1";
            this._pictureBox1.Size = new Size(45, 45);
            this._pictureBox1.TabIndex = 0;
            this._pictureBox1.TabStop = false;
            this._pictureBox1.Image = SystemIcons.Error.ToBitmap();
            this._pictureBox1.Dock = DockStyle.Left;
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).EndInit();
            this._caption = DataWizardUiFactory.Label(caption);
            this._caption.Height = 50;
            this._caption.TextAlign = ContentAlignment.MiddleLeft;
            this._caption.Dock = DockStyle.Left;
            this._caption.TabIndex = 1;
            this._okButton = DataWizardUiFactory.Button(DataBindingWizardResources.OKCaption);
            this._okButton.Dock = DockStyle.Right;
            this._okButton.TabIndex = 2;
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Margin = new Padding(0, 0, 0, 4);
            this._okButton.Height = 24;
            this._okButton.Width = 80;
            this.AcceptButton = this._okButton;
            this._detailsButton = DataWizardUiFactory.Button(DataBindingWizardResources.OKCaption);
            this._detailsButton.Dock = DockStyle.Right;
            this._detailsButton.TabIndex = 3;
            this._detailsButton.Click += DetailsClick;
            this._detailsButton.Margin = new Padding(0, 0, 0, 4);
            this._detailsButton.Height = 24;
            this._detailsButton.Width = 80;
            this._details = DataWizardUiFactory.TextBox((x) =>
            {
                x.Text = PrepareMessage(details);
                x.ReadOnly = true;
                x.ScrollBars = ScrollBars.Vertical;
                x.Multiline = true;
                x.TabIndex = 4;
                x.Name = "txtDetails";
                x.Dock = DockStyle.Fill;
                x.WordWrap = true;
            }, false);
            var layout = new TableLayoutPanel()
            {
                RowCount = 3,
                ColumnCount = 1,
                Dock = DockStyle.Fill
            };
            layout.Padding = new Padding(12, 10, 12, 12);
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            var ok_detail_panel = DataWizardUiFactory.VStack(new Control[] { _okButton, _detailsButton });
            ok_detail_panel.Dock = DockStyle.Right;
            ok_detail_panel.AutoSize = true;
            ok_detail_panel.Margin = new Padding(10, 0, 0, 0);
            var label_ok_detail = new Panel();
            label_ok_detail.Controls.Add(_caption);
            label_ok_detail.Dock = DockStyle.Fill;
            label_ok_detail.Controls.Add(ok_detail_panel);
            label_ok_detail.Controls.Add(_pictureBox1);
            layout.Controls.Add(label_ok_detail, 0, 0);
            layout.Controls.Add(_details, 0, 1);
            Controls.Add(layout);
            ClientSize = new Size(470, 125);
            MinimumSize = new Size(470, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            PerformLayout();
            ResumeLayout(true);
        }

        /// <summary>
        /// Adds a trailing period unless one is there: "Connection failed" becomes "Connection
        /// failed.". A null message throws from EndsWith.
        /// </summary>
        private string PrepareMessage(string message)
        {
            if (message.EndsWith("."))
            {
                return message;
            }
            return message + ".";
        }

        private void DetailsClick(object sender, EventArgs e)
        {
            ToggleDetails();
        }

        private void Localize()
        {
            SetDetailsButtonText();
        }

        private void SetDetailsButtonText()
        {
            // The arrows point to the action: "<< label" while the details are shown and "label
            // >>" while they are hidden.
            _detailsButton.Text = _detailsVisible ?
                $"<< {DataBindingWizardResources.ErrorFormDetailsBtnLabel}" :
                $"{DataBindingWizardResources.ErrorFormDetailsBtnLabel} >>";
        }

        private void ToggleDetails()
        {
            _detailsVisible = !_detailsVisible;
            _details.Visible = _detailsVisible;
            // The height goes to 225 when the details are shown and 125 when they are hidden, so
            // the text box in the percent row gets room only when it is visible.
            Height = Scaling.Scale(this, _detailsVisible ? 225 : 125);
            SetDetailsButtonText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
