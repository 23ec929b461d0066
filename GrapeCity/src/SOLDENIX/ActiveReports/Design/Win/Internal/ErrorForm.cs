/*
 * Shows an error dialog with an icon, a caption, an OK button and a details button, which shows or
 * hides a read-only text box holding the details. The constructor builds the layout, sets the
 * details button text, and then calls ToggleDetails once. That call flips the starting flag from
 * true to false, so the dialog opens collapsed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ErrorForm : Form
    {
        private PictureBox _pictureBox1;
        private Label _caption;
        private Button _okButton;
        private Button _detailsButton;
        private TextBox _details;
        private ControlFactory _ui;

        private IContainer components = null;
        /// <summary>
        /// Starts as true only so that the constructor's single ToggleDetails call leaves the
        /// details hidden.
        /// </summary>
        private bool _detailsVisible = true;

        public ErrorForm(ControlFactory ui, string title, string caption, string details)
        {
            _ui = ui;
            InitializeComponent(caption, details);
            Localize();
            ToggleDetails();
            Text = title;
        }
        private void InitializeComponent(string caption, string details)
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            // form
            Name = nameof(ErrorForm);

            _pictureBox1 = new PictureBox();
            ((ISupportInitialize) _pictureBox1).BeginInit();
            _pictureBox1.Name = "pictureBox1";
            _pictureBox1.Size = new System.Drawing.Size(45, 45);
            _pictureBox1.TabIndex = 0;
            _pictureBox1.TabStop = false;
            _pictureBox1.Image = SystemIcons.Error.ToBitmap();
            _pictureBox1.Dock = DockStyle.Left;
            ((ISupportInitialize) _pictureBox1).EndInit();
            
            _caption = ControlFactory.Label(caption);
            _caption.Height = 50;
            _caption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            _caption.Dock = DockStyle.Left;
            _caption.TabIndex = 1;


            _okButton = ControlFactory.Button(DataBindingWizardResources.OKCaption);
            _okButton.Dock = DockStyle.Right;
            _okButton.TabIndex = 2;
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Margin = new Padding(0, 0, 0, 4);
            _okButton.Height = 24;
            _okButton.Width = 80;

            AcceptButton = _okButton;

            _detailsButton = ControlFactory.Button(DataBindingWizardResources.OKCaption);
            _detailsButton.Dock = DockStyle.Right;
            _detailsButton.TabIndex = 3;
            _detailsButton.Click += DetailsClick;
            _detailsButton.Margin = new Padding(0, 0, 0, 4);
            _detailsButton.Height = 24;
            _detailsButton.Width = 80;

            _details = ControlFactory.TextBox(by =>
            {
                by.Text = PrepareMessage(details);
                by.ReadOnly = true;
                by.ScrollBars = ScrollBars.Vertical;
                by.Multiline = true;
                by.TabIndex = 4;
                by.Name = "txtDetails";
                by.Dock = DockStyle.Fill;
                by.WordWrap = true;
            });

            var wrapper = new TableLayoutPanel
            {
                RowCount = 3,
                ColumnCount = 1,
                Dock = DockStyle.Fill
            };

            wrapper.Padding = new Padding(12, 10, 12, 12);
            wrapper.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            wrapper.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
            wrapper.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            var panelButtons = ControlFactory.VStack(_okButton, _detailsButton);
            panelButtons.Dock = DockStyle.Right;
            panelButtons.AutoSize = true;
            panelButtons.Margin = new Padding(10, 0, 0, 0);

            var panelMessage = new Panel();
            panelMessage.Controls.Add(_caption);
            panelMessage.Dock = DockStyle.Fill;
            panelMessage.Controls.Add(panelButtons);
            panelMessage.Controls.Add(_pictureBox1);

            wrapper.Controls.Add(panelMessage, 0, 0);
            wrapper.Controls.Add(_details, 0, 1);

            Controls.Add(wrapper);

            ClientSize = new System.Drawing.Size(470, 125);
            MinimumSize = new System.Drawing.Size(470, 125);

            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            PerformLayout();
            ResumeLayout(true);
        }

        private string PrepareMessage(string aText)
        {
            // Adds a full stop when the text does not already end with one, so "Load failed"
            // becomes "Load failed.".
            return aText.EndsWith(".") ? aText : aText + ".";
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
            // Shows "<< label" while the details are visible and "label >>" while they are hidden;
            // this replaces the OK caption the button was created with.
            _detailsButton.Text = _detailsVisible
                ? $"<< {DataBindingWizardResources.ErrorFormDetailsBtnLabel}"
                : $"{DataBindingWizardResources.ErrorFormDetailsBtnLabel} >>";
        }

        private void ToggleDetails()
        {
            _detailsVisible = !_detailsVisible;
            _details.Visible = _detailsVisible;
            // The form is 225 pixels tall with details shown and 125 pixels collapsed, before
            // scaling for the current DPI; 125 matches the MinimumSize set during initialisation.
            Height = DpiScaler.ScaleToCurrentDpiY(_detailsVisible ? 225 : 125);
            SetDetailsButtonText();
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
