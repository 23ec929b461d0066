namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    partial class ColorsEditorControl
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
                components?.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorsEditorControl));
            this.lblColor1 = new System.Windows.Forms.Label();
            this.lblColor2 = new System.Windows.Forms.Label();
            this.lblColor4 = new System.Windows.Forms.Label();
            this.lblColor3 = new System.Windows.Forms.Label();
            this.lblAccent1 = new System.Windows.Forms.Label();
            this.lblAccent2 = new System.Windows.Forms.Label();
            this.lblAccent4 = new System.Windows.Forms.Label();
            this.lblAccent3 = new System.Windows.Forms.Label();
            this.lblAccent8 = new System.Windows.Forms.Label();
            this.lblAccent7 = new System.Windows.Forms.Label();
            this.lbkAccent6 = new System.Windows.Forms.Label();
            this.lblAccent5 = new System.Windows.Forms.Label();
            this.colorPickerAccent8 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent7 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent6 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent5 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent4 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent3 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent2 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPickerAccent1 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPicker4 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPicker3 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPicker2 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorPicker1 = new GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ColorPickerButton();
            this.colorsPreview4 = new ColorsPreviewControl();
            this.colorsPreview3 = new ColorsPreviewControl();
            this.colorsPreview2 = new ColorsPreviewControl();
            this.colorsPreview1 = new ColorsPreviewControl();
            this.SuspendLayout();
            // 
            // lblColor1
            // 
            resources.ApplyResources(this.lblColor1, "lblColor1");
            this.lblColor1.Name = "lblColor1";
            // 
            // lblColor2
            // 
            resources.ApplyResources(this.lblColor2, "lblColor2");
            this.lblColor2.Name = "lblColor2";
            // 
            // lblColor4
            // 
            resources.ApplyResources(this.lblColor4, "lblColor4");
            this.lblColor4.Name = "lblColor4";
            // 
            // lblColor3
            // 
            resources.ApplyResources(this.lblColor3, "lblColor3");
            this.lblColor3.Name = "lblColor3";
            // 
            // lblAccent1
            // 
            resources.ApplyResources(this.lblAccent1, "lblAccent1");
            this.lblAccent1.Name = "lblAccent1";
            // 
            // lblAccent2
            // 
            resources.ApplyResources(this.lblAccent2, "lblAccent2");
            this.lblAccent2.Name = "lblAccent2";
            // 
            // lblAccent4
            // 
            resources.ApplyResources(this.lblAccent4, "lblAccent4");
            this.lblAccent4.Name = "lblAccent4";
            // 
            // lblAccent3
            // 
            resources.ApplyResources(this.lblAccent3, "lblAccent3");
            this.lblAccent3.Name = "lblAccent3";
            // 
            // lblAccent8
            // 
            resources.ApplyResources(this.lblAccent8, "lblAccent8");
            this.lblAccent8.Name = "lblAccent8";
            // 
            // lblAccent7
            // 
            resources.ApplyResources(this.lblAccent7, "lblAccent7");
            this.lblAccent7.Name = "lblAccent7";
            // 
            // lbkAccent6
            // 
            resources.ApplyResources(this.lbkAccent6, "lbkAccent6");
            this.lbkAccent6.Name = "lbkAccent6";
            // 
            // lblAccent5
            // 
            resources.ApplyResources(this.lblAccent5, "lblAccent5");
            this.lblAccent5.Name = "lblAccent5";
            // 
            // colorPickerAccent8
            // 
            this.colorPickerAccent8.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent8, "colorPickerAccent8");
            this.colorPickerAccent8.Name = "colorPickerAccent8";
            this.colorPickerAccent8.ColorChanged += new System.EventHandler(this.ColorPickerAccent8ColorChanged);
            // 
            // colorPickerAccent7
            // 
            this.colorPickerAccent7.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent7, "colorPickerAccent7");
            this.colorPickerAccent7.Name = "colorPickerAccent7";
            this.colorPickerAccent7.ColorChanged += new System.EventHandler(this.ColorPickerAccent7ColorChanged);
            // 
            // colorPickerAccent6
            // 
            this.colorPickerAccent6.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent6, "colorPickerAccent6");
            this.colorPickerAccent6.Name = "colorPickerAccent6";
            this.colorPickerAccent6.ColorChanged += new System.EventHandler(this.ColorPickerAccent6ColorChanged);
            // 
            // colorPickerAccent5
            // 
            this.colorPickerAccent5.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent5, "colorPickerAccent5");
            this.colorPickerAccent5.Name = "colorPickerAccent5";
            this.colorPickerAccent5.ColorChanged += new System.EventHandler(this.ColorPickerAccent5ColorChanged);
            // 
            // colorPickerAccent4
            // 
            this.colorPickerAccent4.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent4, "colorPickerAccent4");
            this.colorPickerAccent4.Name = "colorPickerAccent4";
            this.colorPickerAccent4.ColorChanged += new System.EventHandler(this.ColorPickerAccent4ColorChanged);
            // 
            // colorPickerAccent3
            // 
            this.colorPickerAccent3.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent3, "colorPickerAccent3");
            this.colorPickerAccent3.Name = "colorPickerAccent3";
            this.colorPickerAccent3.ColorChanged += new System.EventHandler(this.ColorPickerAccent3ColorChanged);
            // 
            // colorPickerAccent2
            // 
            this.colorPickerAccent2.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent2, "colorPickerAccent2");
            this.colorPickerAccent2.Name = "colorPickerAccent2";
            this.colorPickerAccent2.ColorChanged += new System.EventHandler(this.ColorPickerAccent2ColorChanged);
            // 
            // colorPickerAccent1
            // 
            this.colorPickerAccent1.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPickerAccent1, "colorPickerAccent1");
            this.colorPickerAccent1.Name = "colorPickerAccent1";
            this.colorPickerAccent1.ColorChanged += new System.EventHandler(this.ColorPickerAccent1ColorChanged);
            // 
            // colorPicker4
            // 
            this.colorPicker4.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPicker4, "colorPicker4");
            this.colorPicker4.Name = "colorPicker4";
            this.colorPicker4.ColorChanged += new System.EventHandler(this.ColorPicker4ColorChanged);
            // 
            // colorPicker3
            // 
            this.colorPicker3.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPicker3, "colorPicker3");
            this.colorPicker3.Name = "colorPicker3";
            this.colorPicker3.ColorChanged += new System.EventHandler(this.ColorPicker3ColorChanged);
            // 
            // colorPicker2
            // 
            this.colorPicker2.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPicker2, "colorPicker2");
            this.colorPicker2.Name = "colorPicker2";
            this.colorPicker2.ColorChanged += new System.EventHandler(this.ColorPicker2ColorChanged);
            // 
            // colorPicker1
            // 
            this.colorPicker1.Color = System.Drawing.Color.Empty;
            resources.ApplyResources(this.colorPicker1, "colorPicker1");
            this.colorPicker1.Name = "colorPicker1";
            this.colorPicker1.ColorChanged += new System.EventHandler(this.ColorPicker1ColorChanged);
            // 
            // colorsPreview4
            // 
            this.colorsPreview4.Accent1 = System.Drawing.Color.Red;
            this.colorsPreview4.Accent2 = System.Drawing.Color.Fuchsia;
            this.colorsPreview4.Accent3 = System.Drawing.Color.SlateBlue;
            this.colorsPreview4.Accent4 = System.Drawing.Color.Lime;
            this.colorsPreview4.Accent5 = System.Drawing.Color.LightSlateGray;
            this.colorsPreview4.Accent6 = System.Drawing.SystemColors.MenuHighlight;
            this.colorsPreview4.Accent7 = System.Drawing.Color.Yellow;
            this.colorsPreview4.Accent8 = System.Drawing.Color.Pink;
            this.colorsPreview4.BackColor = System.Drawing.Color.Black;
            this.colorsPreview4.BackgroundControl = System.Drawing.Color.Black;
            resources.ApplyResources(this.colorsPreview4, "colorsPreview4");
            this.colorsPreview4.Name = "colorsPreview4";
            this.colorsPreview4.TabStop = false;
            this.colorsPreview4.TextColor = System.Drawing.Color.White;
            // 
            // colorsPreview3
            // 
            this.colorsPreview3.Accent1 = System.Drawing.Color.Red;
            this.colorsPreview3.Accent2 = System.Drawing.Color.Fuchsia;
            this.colorsPreview3.Accent3 = System.Drawing.Color.SlateBlue;
            this.colorsPreview3.Accent4 = System.Drawing.Color.Lime;
            this.colorsPreview3.Accent5 = System.Drawing.Color.LightSlateGray;
            this.colorsPreview3.Accent6 = System.Drawing.SystemColors.MenuHighlight;
            this.colorsPreview3.Accent7 = System.Drawing.Color.Yellow;
            this.colorsPreview3.Accent8 = System.Drawing.Color.Pink;
            this.colorsPreview3.BackColor = System.Drawing.Color.Black;
            this.colorsPreview3.BackgroundControl = System.Drawing.Color.Black;
            resources.ApplyResources(this.colorsPreview3, "colorsPreview3");
            this.colorsPreview3.Name = "colorsPreview3";
            this.colorsPreview3.TabStop = false;
            this.colorsPreview3.TextColor = System.Drawing.Color.White;
            // 
            // colorsPreview2
            // 
            this.colorsPreview2.Accent1 = System.Drawing.Color.Red;
            this.colorsPreview2.Accent2 = System.Drawing.Color.Fuchsia;
            this.colorsPreview2.Accent3 = System.Drawing.Color.SlateBlue;
            this.colorsPreview2.Accent4 = System.Drawing.Color.Lime;
            this.colorsPreview2.Accent5 = System.Drawing.Color.LightSlateGray;
            this.colorsPreview2.Accent6 = System.Drawing.SystemColors.MenuHighlight;
            this.colorsPreview2.Accent7 = System.Drawing.Color.Yellow;
            this.colorsPreview2.Accent8 = System.Drawing.Color.Pink;
            this.colorsPreview2.BackColor = System.Drawing.Color.Black;
            this.colorsPreview2.BackgroundControl = System.Drawing.Color.Black;
            resources.ApplyResources(this.colorsPreview2, "colorsPreview2");
            this.colorsPreview2.Name = "colorsPreview2";
            this.colorsPreview2.TabStop = false;
            this.colorsPreview2.TextColor = System.Drawing.Color.White;
            // 
            // colorsPreview1
            // 
            this.colorsPreview1.Accent1 = System.Drawing.Color.Red;
            this.colorsPreview1.Accent2 = System.Drawing.Color.Fuchsia;
            this.colorsPreview1.Accent3 = System.Drawing.Color.SlateBlue;
            this.colorsPreview1.Accent4 = System.Drawing.Color.Lime;
            this.colorsPreview1.Accent5 = System.Drawing.Color.LightSlateGray;
            this.colorsPreview1.Accent6 = System.Drawing.SystemColors.MenuHighlight;
            this.colorsPreview1.Accent7 = System.Drawing.Color.Yellow;
            this.colorsPreview1.Accent8 = System.Drawing.Color.Pink;
            this.colorsPreview1.BackColor = System.Drawing.Color.Black;
            this.colorsPreview1.BackgroundControl = System.Drawing.Color.Black;
            resources.ApplyResources(this.colorsPreview1, "colorsPreview1");
            this.colorsPreview1.Name = "colorsPreview1";
            this.colorsPreview1.TabStop = false;
            this.colorsPreview1.TextColor = System.Drawing.Color.White;
            // 
            // ColorsEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.colorPickerAccent8);
            this.Controls.Add(this.lblAccent8);
            this.Controls.Add(this.colorPickerAccent7);
            this.Controls.Add(this.lblAccent7);
            this.Controls.Add(this.colorPickerAccent6);
            this.Controls.Add(this.lbkAccent6);
            this.Controls.Add(this.colorPickerAccent5);
            this.Controls.Add(this.lblAccent5);
            this.Controls.Add(this.colorPickerAccent4);
            this.Controls.Add(this.lblAccent4);
            this.Controls.Add(this.colorPickerAccent3);
            this.Controls.Add(this.lblAccent3);
            this.Controls.Add(this.colorPickerAccent2);
            this.Controls.Add(this.lblAccent2);
            this.Controls.Add(this.colorPickerAccent1);
            this.Controls.Add(this.lblAccent1);
            this.Controls.Add(this.colorPicker4);
            this.Controls.Add(this.lblColor4);
            this.Controls.Add(this.colorPicker3);
            this.Controls.Add(this.lblColor3);
            this.Controls.Add(this.colorPicker2);
            this.Controls.Add(this.lblColor2);
            this.Controls.Add(this.colorPicker1);
            this.Controls.Add(this.lblColor1);
            this.Controls.Add(this.colorsPreview4);
            this.Controls.Add(this.colorsPreview3);
            this.Controls.Add(this.colorsPreview2);
            this.Controls.Add(this.colorsPreview1);
            this.Name = "ColorsEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Editors.ThemeEditor.ColorPickerButton colorPicker1;
        private System.Windows.Forms.Label lblColor1;
        private ColorsPreviewControl colorsPreview4;
        private ColorsPreviewControl colorsPreview3;
        private ColorsPreviewControl colorsPreview2;
        private ColorsPreviewControl colorsPreview1;
        private Editors.ThemeEditor.ColorPickerButton colorPicker2;
        private System.Windows.Forms.Label lblColor2;
        private Editors.ThemeEditor.ColorPickerButton colorPicker4;
        private System.Windows.Forms.Label lblColor4;
        private Editors.ThemeEditor.ColorPickerButton colorPicker3;
        private System.Windows.Forms.Label lblColor3;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent1;
        private System.Windows.Forms.Label lblAccent1;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent2;
        private System.Windows.Forms.Label lblAccent2;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent4;
        private System.Windows.Forms.Label lblAccent4;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent3;
        private System.Windows.Forms.Label lblAccent3;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent8;
        private System.Windows.Forms.Label lblAccent8;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent7;
        private System.Windows.Forms.Label lblAccent7;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent6;
        private System.Windows.Forms.Label lbkAccent6;
        private Editors.ThemeEditor.ColorPickerButton colorPickerAccent5;
        private System.Windows.Forms.Label lblAccent5;
    }
}
