namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    partial class ThemeEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tabs = new System.Windows.Forms.TabControl();
            tabPageColors = new System.Windows.Forms.TabPage();
            _colorsEditor = new ColorsEditor();
            tabPageFonts = new System.Windows.Forms.TabPage();
            _minorFontEditor = new FontEditor();
            _majorFontEditor = new FontEditor();
            tabPageImages = new System.Windows.Forms.TabPage();
            _imagesEditor = new ImagesEditor(_serviceProvider);
            tabPageConstants = new System.Windows.Forms.TabPage();
            _constantsEditor = new ConstantsEditor(_serviceProvider);
            tabs.SuspendLayout();
            tabPageColors.SuspendLayout();
            tabPageFonts.SuspendLayout();
            tabPageImages.SuspendLayout();
            tabPageConstants.SuspendLayout();
            SuspendLayout();
            // 
            // tabs
            // 
            tabs.Controls.Add(tabPageColors);
            tabs.Controls.Add(tabPageFonts);
            tabs.Controls.Add(tabPageImages);
            tabs.Controls.Add(tabPageConstants);
            tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            tabs.Location = new System.Drawing.Point(0, 0);
            tabs.Name = "tabs";
            tabs.SelectedIndex = 0;
            tabs.Size = new System.Drawing.Size(596, 496);
            tabs.TabIndex = 2;
            // 
            // tabPageColors
            // 
            tabPageColors.BackColor = System.Drawing.Color.Transparent;
            tabPageColors.Controls.Add(_colorsEditor);
            tabPageColors.Location = new System.Drawing.Point(4, 22);
            tabPageColors.Name = "tabPageColors";
            tabPageColors.Padding = new System.Windows.Forms.Padding(3);
            tabPageColors.Size = new System.Drawing.Size(588, 470);
            tabPageColors.TabIndex = 0;
            tabPageColors.Text = "Colors";
            tabPageColors.UseVisualStyleBackColor = true;
            // 
            // _colorsEditor
            // 
            _colorsEditor.BackColor = System.Drawing.Color.Transparent;
            _colorsEditor.Location = new System.Drawing.Point(19, 7);
            _colorsEditor.Margin = new System.Windows.Forms.Padding(4);
            _colorsEditor.Name = "_colorsEditor";
            _colorsEditor.Size = new System.Drawing.Size(550, 445);
            _colorsEditor.TabIndex = 0;
            // 
            // tabPageFonts
            // 
            tabPageFonts.BackColor = System.Drawing.Color.Transparent;
            tabPageFonts.Controls.Add(_minorFontEditor);
            tabPageFonts.Controls.Add(_majorFontEditor);
            tabPageFonts.Location = new System.Drawing.Point(4, 22);
            tabPageFonts.Name = "tabPageFonts";
            tabPageFonts.Padding = new System.Windows.Forms.Padding(3);
            tabPageFonts.Size = new System.Drawing.Size(588, 470);
            tabPageFonts.TabIndex = 1;
            tabPageFonts.Text = "Fonts";
            tabPageFonts.UseVisualStyleBackColor = true;
            // 
            // _minorFontEditor
            // 
            _minorFontEditor.BackColor = System.Drawing.Color.Transparent;
            _minorFontEditor.FontTitle = "Minor Font";
            _minorFontEditor.Location = new System.Drawing.Point(9, 234);
            _minorFontEditor.Margin = new System.Windows.Forms.Padding(4);
            _minorFontEditor.Name = "_minorFontEditor";
            _minorFontEditor.Size = new System.Drawing.Size(580, 230);
            _minorFontEditor.TabIndex = 1;
            // 
            // _majorFontEditor
            // 
            _majorFontEditor.BackColor = System.Drawing.Color.Transparent;
            _majorFontEditor.FontTitle = "Major Font";
            _majorFontEditor.Location = new System.Drawing.Point(9, 7);
            _majorFontEditor.Margin = new System.Windows.Forms.Padding(4);
            _majorFontEditor.Name = "_majorFontEditor";
            _majorFontEditor.Size = new System.Drawing.Size(580, 230);
            _majorFontEditor.TabIndex = 0;
            // 
            // tabPageImages
            // 
            tabPageImages.BackColor = System.Drawing.Color.Transparent;
            tabPageImages.Controls.Add(_imagesEditor);
            tabPageImages.Location = new System.Drawing.Point(4, 22);
            tabPageImages.Name = "tabPageImages";
            tabPageImages.Size = new System.Drawing.Size(588, 470);
            tabPageImages.TabIndex = 2;
            tabPageImages.Text = "Images";
            tabPageImages.UseVisualStyleBackColor = true;
            // 
            // _imagesEditor
            // 
            _imagesEditor.BackColor = System.Drawing.Color.Transparent;
            _imagesEditor.Location = new System.Drawing.Point(9, 0);
            _imagesEditor.Margin = new System.Windows.Forms.Padding(4);
            _imagesEditor.Name = "_imagesEditor";
            _imagesEditor.Size = new System.Drawing.Size(571, 460);
            _imagesEditor.TabIndex = 0;
            // 
            // tabPageConstants
            // 
            tabPageConstants.Controls.Add(_constantsEditor);
            tabPageConstants.Location = new System.Drawing.Point(4, 22);
            tabPageConstants.Name = "tabPageConstants";
            tabPageConstants.Padding = new System.Windows.Forms.Padding(3);
            tabPageConstants.Size = new System.Drawing.Size(588, 470);
            tabPageConstants.TabIndex = 3;
            tabPageConstants.Text = "Constants";
            tabPageConstants.UseVisualStyleBackColor = true;
            // 
            // _constantsEditor
            // 
            _constantsEditor.Location = new System.Drawing.Point(9, 0);
            _constantsEditor.Margin = new System.Windows.Forms.Padding(4);
            _constantsEditor.Name = "_constantsEditor";
            _constantsEditor.Size = new System.Drawing.Size(571, 460);
            _constantsEditor.TabIndex = 0;
            // 
            // ThemeEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tabs);
            Name = "MainControl";
            Size = new System.Drawing.Size(596, 496);
            tabs.ResumeLayout(false);
            tabPageColors.ResumeLayout(false);
            tabPageFonts.ResumeLayout(false);
            tabPageImages.ResumeLayout(false);
            tabPageConstants.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabPageColors;
        private ColorsEditor _colorsEditor;
        private System.Windows.Forms.TabPage tabPageFonts;
        private FontEditor _minorFontEditor;
        private FontEditor _majorFontEditor;
        private System.Windows.Forms.TabPage tabPageImages;
        private ImagesEditor _imagesEditor;
        private System.Windows.Forms.TabPage tabPageConstants;
        private ConstantsEditor _constantsEditor;
    }
}
