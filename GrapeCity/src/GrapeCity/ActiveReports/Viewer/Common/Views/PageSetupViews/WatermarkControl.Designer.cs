using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Controls;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews
{
    partial class WatermarkControl
    {
        private System.ComponentModel.IContainer components = null;
        private GroupBox gbSettings;
        private NumericUpDown nudAngle;
        private ComboBox cbFontSize;
        private ComboBox cbFontName;
        private Label lblAngle;
        private Label lblColor;
        private Label lblSize;
        private Label lblFont;
        private TextBox tbText;
        private Label lblText;
        private ColorBox cbColor;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbSettings = new GroupBox();
            this.cbColor = new ColorBox(components);
            this.nudAngle = new NumericUpDown();
            this.cbFontSize = new ComboBox();
            this.cbFontName = new ComboBox();
            this.lblAngle = new Label();
            this.lblColor = new Label();
            this.lblSize = new Label();
            this.lblFont = new Label();
            this.tbText = new TextBox();
            this.lblText = new Label();
            this.gbSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.nudAngle).BeginInit();
            this.SuspendLayout();

            // gbSettings
            this.gbSettings.Controls.Add(this.cbColor);
            this.gbSettings.Controls.Add(this.nudAngle);
            this.gbSettings.Controls.Add(this.cbFontSize);
            this.gbSettings.Controls.Add(this.cbFontName);
            this.gbSettings.Controls.Add(this.lblAngle);
            this.gbSettings.Controls.Add(this.lblColor);
            this.gbSettings.Controls.Add(this.lblSize);
            this.gbSettings.Controls.Add(this.lblFont);
            this.gbSettings.Controls.Add(this.tbText);
            this.gbSettings.Controls.Add(this.lblText);
            this.gbSettings.Dock = DockStyle.Fill;
            this.gbSettings.Location = new System.Drawing.Point(0, 0);
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.Size = new System.Drawing.Size(250, 349);
            this.gbSettings.TabIndex = 0;
            this.gbSettings.TabStop = false;
            this.gbSettings.Text = "Settings";

            // cbColor
            this.cbColor.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbColor.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbColor.FormattingEnabled = true;
            this.cbColor.Location = new System.Drawing.Point(55, 290);
            this.cbColor.Name = "cbColor";
            this.cbColor.SelectedColor = System.Drawing.Color.Empty;
            this.cbColor.Size = new System.Drawing.Size(189, 21);
            this.cbColor.TabIndex = 20;

            // nudAngle
            this.nudAngle.Increment = new decimal(new int[] { 15, 0, 0, 0 });
            this.nudAngle.Location = new System.Drawing.Point(55, 317);
            this.nudAngle.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            this.nudAngle.Name = "nudAngle";
            this.nudAngle.Size = new System.Drawing.Size(189, 20);
            this.nudAngle.TabIndex = 19;

            // cbFontSize
            this.cbFontSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFontSize.FormattingEnabled = true;
            this.cbFontSize.Location = new System.Drawing.Point(55, 263);
            this.cbFontSize.Name = "cbFontSize";
            this.cbFontSize.Size = new System.Drawing.Size(189, 21);
            this.cbFontSize.TabIndex = 17;

            // cbFontName
            this.cbFontName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFontName.FormattingEnabled = true;
            this.cbFontName.Location = new System.Drawing.Point(55, 236);
            this.cbFontName.Name = "cbFontName";
            this.cbFontName.Size = new System.Drawing.Size(189, 21);
            this.cbFontName.TabIndex = 16;

            // lblAngle
            this.lblAngle.AutoSize = true;
            this.lblAngle.Location = new System.Drawing.Point(6, 320);
            this.lblAngle.Name = "lblAngle";
            this.lblAngle.Size = new System.Drawing.Size(37, 13);
            this.lblAngle.TabIndex = 15;
            this.lblAngle.Text = "Angle:";

            // lblColor
            this.lblColor.AutoSize = true;
            this.lblColor.Location = new System.Drawing.Point(6, 293);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(34, 13);
            this.lblColor.TabIndex = 14;
            this.lblColor.Text = "Color:";

            // lblSize
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(6, 266);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(30, 13);
            this.lblSize.TabIndex = 13;
            this.lblSize.Text = "Size:";

            // lblFont
            this.lblFont.AutoSize = true;
            this.lblFont.Location = new System.Drawing.Point(6, 239);
            this.lblFont.Name = "lblFont";
            this.lblFont.Size = new System.Drawing.Size(31, 13);
            this.lblFont.TabIndex = 12;
            this.lblFont.Text = "Font:";

            // tbText
            this.tbText.Location = new System.Drawing.Point(9, 33);
            this.tbText.Multiline = true;
            this.tbText.Name = "tbText";
            this.tbText.ScrollBars = ScrollBars.Vertical;
            this.tbText.Size = new System.Drawing.Size(235, 187);
            this.tbText.TabIndex = 11;

            // lblText
            this.lblText.AutoSize = true;
            this.lblText.Location = new System.Drawing.Point(6, 16);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(31, 13);
            this.lblText.TabIndex = 10;
            this.lblText.Text = "Text:";

            // WatermarkControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbSettings);
            this.Name = "WatermarkControl";
            this.Size = new System.Drawing.Size(250, 349);
            this.gbSettings.ResumeLayout(false);
            this.gbSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.nudAngle).EndInit();
            this.ResumeLayout(false);
        }
    }
}
