namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    partial class FlatReportExplorerAddPopupPanel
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatReportExplorerAddPopupPanel));
            this.addDataSourceBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.addDataSetBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.addParameterBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.addSlicerBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.addEmbeddedImageBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.addEmbeddedStylesheetBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.addCalculatedParameterBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton();
            this.SuspendLayout();
            // 
            // addDataSourceBtn
            // 
            this.addDataSourceBtn.Active = false;
            this.addDataSourceBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addDataSourceBtn.ActiveFontColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.addDataSourceBtn, "addDataSourceBtn");
            this.addDataSourceBtn.FlatAppearance.BorderSize = 0;
            this.addDataSourceBtn.HorizontalHotkeyTextOffset = 0;
            this.addDataSourceBtn.HorizontalTextOffset = 35;
            this.addDataSourceBtn.HotkeyText = null;
            this.addDataSourceBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addDataSourceBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addDataSourceBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addDataSourceBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addDataSourceBtn.IsTextShown = true;
            this.addDataSourceBtn.Name = "addDataSourceBtn";
            this.addDataSourceBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addDataSourceBtn.NonActiveFontColor = System.Drawing.Color.Black;
            this.addDataSourceBtn.UseVisualStyleBackColor = true;
            // 
            // addDataSetBtn
            // 
            this.addDataSetBtn.Active = false;
            this.addDataSetBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addDataSetBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.addDataSetBtn, "addDataSetBtn");
            this.addDataSetBtn.FlatAppearance.BorderSize = 0;
            this.addDataSetBtn.HorizontalHotkeyTextOffset = 0;
            this.addDataSetBtn.HorizontalTextOffset = 35;
            this.addDataSetBtn.HotkeyText = null;
            this.addDataSetBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addDataSetBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addDataSetBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addDataSetBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addDataSetBtn.IsTextShown = true;
            this.addDataSetBtn.Name = "addDataSetBtn";
            this.addDataSetBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addDataSetBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.addDataSetBtn.UseVisualStyleBackColor = true;
            // 
            // addParameterBtn
            // 
            this.addParameterBtn.Active = false;
            this.addParameterBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addParameterBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.addParameterBtn, "addParameterBtn");
            this.addParameterBtn.FlatAppearance.BorderSize = 0;
            this.addParameterBtn.HorizontalHotkeyTextOffset = 0;
            this.addParameterBtn.HorizontalTextOffset = 35;
            this.addParameterBtn.HotkeyText = null;
            this.addParameterBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addParameterBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addParameterBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addParameterBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addParameterBtn.IsTextShown = true;
            this.addParameterBtn.Name = "addParameterBtn";
            this.addParameterBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addParameterBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.addParameterBtn.UseVisualStyleBackColor = true;
            // 
            // addSlicerBtn
            // 
            this.addSlicerBtn.Active = false;
            this.addSlicerBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addSlicerBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.addSlicerBtn, "addSlicerBtn");
            this.addSlicerBtn.FlatAppearance.BorderSize = 0;
            this.addSlicerBtn.HorizontalHotkeyTextOffset = 0;
            this.addSlicerBtn.HorizontalTextOffset = 35;
            this.addSlicerBtn.HotkeyText = null;
            this.addSlicerBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addSlicerBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addSlicerBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addSlicerBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addSlicerBtn.IsTextShown = true;
            this.addSlicerBtn.Name = "addSlicerBtn";
            this.addSlicerBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addSlicerBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.addSlicerBtn.UseVisualStyleBackColor = true;
            // 
            // addEmbeddedImageBtn
            // 
            this.addEmbeddedImageBtn.Active = false;
            this.addEmbeddedImageBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addEmbeddedImageBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.addEmbeddedImageBtn, "addEmbeddedImageBtn");
            this.addEmbeddedImageBtn.FlatAppearance.BorderSize = 0;
            this.addEmbeddedImageBtn.HorizontalHotkeyTextOffset = 0;
            this.addEmbeddedImageBtn.HorizontalTextOffset = 35;
            this.addEmbeddedImageBtn.HotkeyText = null;
            this.addEmbeddedImageBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addEmbeddedImageBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addEmbeddedImageBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addEmbeddedImageBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addEmbeddedImageBtn.IsTextShown = true;
            this.addEmbeddedImageBtn.Name = "addEmbeddedImageBtn";
            this.addEmbeddedImageBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addEmbeddedImageBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.addEmbeddedImageBtn.UseVisualStyleBackColor = true;
            // 
            // addEmbeddedStylesheetBtn
            // 
            this.addEmbeddedStylesheetBtn.Active = false;
            this.addEmbeddedStylesheetBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addEmbeddedStylesheetBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.addEmbeddedStylesheetBtn, "addEmbeddedStylesheetBtn");
            this.addEmbeddedStylesheetBtn.FlatAppearance.BorderSize = 0;
            this.addEmbeddedStylesheetBtn.HorizontalHotkeyTextOffset = 0;
            this.addEmbeddedStylesheetBtn.HorizontalTextOffset = 35;
            this.addEmbeddedStylesheetBtn.HotkeyText = null;
            this.addEmbeddedStylesheetBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addEmbeddedStylesheetBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addEmbeddedStylesheetBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addEmbeddedStylesheetBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addEmbeddedStylesheetBtn.IsTextShown = true;
            this.addEmbeddedStylesheetBtn.Name = "addEmbeddedStylesheetBtn";
            this.addEmbeddedStylesheetBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addEmbeddedStylesheetBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.addEmbeddedStylesheetBtn.UseVisualStyleBackColor = true;
            // 
            // addCalculatedParameterBtn
            // 
            this.addCalculatedParameterBtn.Active = false;
            this.addCalculatedParameterBtn.ActiveColor = System.Drawing.Color.Empty;
            this.addCalculatedParameterBtn.ActiveFontColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.addCalculatedParameterBtn, "addCalculatedParameterBtn");
            this.addCalculatedParameterBtn.FlatAppearance.BorderSize = 0;
            this.addCalculatedParameterBtn.HorizontalHotkeyTextOffset = 0;
            this.addCalculatedParameterBtn.HorizontalTextOffset = 35;
            this.addCalculatedParameterBtn.HotkeyText = null;
            this.addCalculatedParameterBtn.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
            this.addCalculatedParameterBtn.HoverFontColor = System.Drawing.Color.Empty;
            this.addCalculatedParameterBtn.ImagePosition = new System.Drawing.Point(10, 3);
            this.addCalculatedParameterBtn.ImageSize = new System.Drawing.Size(24, 24);
            this.addCalculatedParameterBtn.IsTextShown = true;
            this.addCalculatedParameterBtn.Name = "addCalculatedParameterBtn";
            this.addCalculatedParameterBtn.NonActiveColor = System.Drawing.Color.Empty;
            this.addCalculatedParameterBtn.NonActiveFontColor = System.Drawing.Color.Empty;
            this.addCalculatedParameterBtn.UseVisualStyleBackColor = true;
            // 
            // FlatReportExplorerAddPopupPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.addCalculatedParameterBtn);
            this.Controls.Add(this.addEmbeddedStylesheetBtn);
            this.Controls.Add(this.addEmbeddedImageBtn);
            this.Controls.Add(this.addParameterBtn);
            this.Controls.Add(this.addSlicerBtn);
            this.Controls.Add(this.addDataSetBtn);
            this.Controls.Add(this.addDataSourceBtn);
            this.Name = "FlatReportExplorerAddPopupPanel";
            this.ResumeLayout(false);

        }

        #endregion

        #region Flat PopupPanel

        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addDataSourceBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addDataSetBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addParameterBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addSlicerBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addEmbeddedImageBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addEmbeddedStylesheetBtn;
        private GrapeCity.ActiveReports.Viewer.Win.Controls.ToolHoverButton addCalculatedParameterBtn;

        #endregion
    }
}
