/*
 * Shows an error form with an error icon, the message, an OK button and a button that shows or
 * hides a read-only text box holding the details. The constructor builds the layout, sets the
 * details button text, then calls ToggleDetails once. Because _detailsVisible starts true, that
 * first call flips it to false, so the form opens with details hidden at the shorter height. Each
 * later click on the details button flips the flag, shows or hides the text box, resizes the form
 * and rewrites the button text.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Error form with optional details.
    /// </summary>
    internal class ErrorDialog : Form
    {
        private const int DefaultHeightDetails = 225;
        private const int DefaultHeightWithoutDetails = 125;

        private PictureBox _pictureBox1;
        private Label _caption;
        private Button _okButton;
        private Button _detailsButton;
        private TextBox _details;
        private System.ComponentModel.IContainer components;
        private bool _detailsVisible = true;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="message">The preferred error message. Can be empty.</param>
        /// <param name="details">The detailed informations about the error. Can be empty.</param>
        public ErrorDialog(string caption, string message, string details)
        {
            InitializeComponent(message, details);
            Localize();
            ToggleDetails();
            this.Text = caption;
        }

        private void InitializeComponent(string message, string details)
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.Name = "ErrorForm";
            // 
            // pictureBox1
            // 
            this._pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)this._pictureBox1).BeginInit();
            this._pictureBox1.Name = "pictureBox1";
            this._pictureBox1.Size = new System.Drawing.Size(45, 45);
            this._pictureBox1.TabIndex = 0;
            this._pictureBox1.TabStop = false;
            this._pictureBox1.Image = System.Drawing.SystemIcons.Error.ToBitmap();
            this._pictureBox1.Dock = DockStyle.Left;
            ((System.ComponentModel.ISupportInitialize)this._pictureBox1).EndInit();

            // 
            // caption
            // 
            this._caption = ControlFactory.Label(message);
            this._caption.Height = 50;
            this._caption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._caption.Dock = DockStyle.Left;
            this._caption.TabIndex = 1;
            // 
            // okButton
            // 
            this._okButton = ControlFactory.Button(DataBindingWizardResources.OKCaption);
            this._okButton.Dock = DockStyle.Right;
            this._okButton.TabIndex = 2;
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Margin = new Padding(0, 0, 0, 4);
            this._okButton.Height = 24;
            this._okButton.Width = 80;
            this.AcceptButton = this._okButton;
            // 
            // detailsButton
            // 
            this._detailsButton = ControlFactory.Button(DataBindingWizardResources.OKCaption);
            this._detailsButton.Dock = DockStyle.Right;
            this._detailsButton.TabIndex = 3;
            this._detailsButton.Click += new EventHandler(this.DetailsClick);
            this._detailsButton.Margin = new Padding(0, 0, 0, 4);
            this._detailsButton.Height = 24;
            this._detailsButton.Width = 80;
            // 
            // details
            // 
            {
                this._details = ControlFactory.TextBox(c => {
                    c.Text = this.PrepareMessage(details);
                    c.ReadOnly = true;
                    c.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
                    c.Multiline = true;
                    c.TabIndex = 4;
                    c.Name = "txtDetails";
                    c.Dock = DockStyle.Fill;
                    c.WordWrap = true;
                });
            }

            var rootLayout = new TableLayoutPanel {
                RowCount = 3,
                ColumnCount = 1,
                Dock = DockStyle.Fill,
            };
            rootLayout.Padding = new Padding(12, 10, 12, 12);
            rootLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            rootLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            rootLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            var buttonsLayout = ControlFactory.VStack(_okButton, _detailsButton);
            buttonsLayout.Dock = DockStyle.Right;
            buttonsLayout.AutoSize = true;
            buttonsLayout.Margin = new Padding(10, 0, 0, 0);


            var header = new Panel();
            header.Controls.Add(_caption);
            header.Dock = DockStyle.Fill;
            header.Controls.Add(buttonsLayout);
            header.Controls.Add(_pictureBox1);

            rootLayout.Controls.Add(header, 0, 0);
            rootLayout.Controls.Add(_details, 0, 1);
            this.Controls.Add(rootLayout);

            this.ClientSize = new System.Drawing.Size(470, 125);
            this.MinimumSize = new System.Drawing.Size(470, 125);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.PerformLayout();
            this.ResumeLayout(true);
        }

        private string PrepareMessage(string message)
        {
            // Adds a period unless the text already ends with one, so "Connection failed" becomes
            // "Connection failed.".
            return message.EndsWith(".") ? message : message + ".";
        }

        private void DetailsClick(object sender, EventArgs e)
        {
            this.ToggleDetails();
        }

        /// <summary>
        /// Localize all visible texts.
        /// </summary>
        private void Localize()
        {
            this.SetDetailsButtonText();
        }

        private void SetDetailsButtonText()
        {
            // The label reads "<< label" while details are shown and "label >>" while they are
            // hidden.
            _detailsButton.Text = this._detailsVisible ? $"<< {DataBindingWizardResources.ErrorFormDetailsBtnLabel}" : $"{DataBindingWizardResources.ErrorFormDetailsBtnLabel} >>";
        }

        private void ToggleDetails()
        {
            _detailsVisible = !_detailsVisible;
            _details.Visible = _detailsVisible;
            // The fixed heights pass through DpiScaler, so the form's height follows the current
            // vertical DPI.
            this.Height = DpiScaler.ScaleToCurrentDpiY(_detailsVisible ? DefaultHeightDetails : DefaultHeightWithoutDetails);
            // Runs after the flag is flipped, so the button text matches the new state.
            this.SetDetailsButtonText();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
