using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class FlatRibbonTab
    {
        private IContainer components;
        private HoverButton mainBtn;
        private ImageEnablingHoverButton closeBtn;
        private ToolTip toolTip;

        protected override void Dispose(bool a)
        {
            if (a && components != null)
            {
                components.Dispose();
            }
            base.Dispose(a);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatRibbonTab));
            closeBtn = new ImageEnablingHoverButton();
            mainBtn = new HoverButton();
            toolTip = new ToolTip(components);
            SuspendLayout();
            // 
            // closeBtn
            // 
            closeBtn.Active = false;
            closeBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            closeBtn.ActiveFontColor = Color.Empty;
            closeBtn.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(closeBtn, "closeBtn");
            closeBtn.ForeColor = Color.Silver;
            closeBtn.HoverColor = Color.Empty;
            closeBtn.HoverFontColor = Color.Empty;
            closeBtn.IsTextShown = false;
            closeBtn.Name = "closeBtn";
            closeBtn.NonActiveColor = Color.Empty;
            closeBtn.NonActiveFontColor = Color.Empty;
            closeBtn.UseVisualStyleBackColor = false;
            closeBtn.Click += CloseBtn_Click;
            // 
            // mainBtn
            // 
            mainBtn.Active = false;
            mainBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            mainBtn.ActiveFontColor = Color.FromArgb(64, 64, 64);
            resources.ApplyResources(mainBtn, "mainBtn");
            mainBtn.HoverColor = Color.Empty;
            mainBtn.HoverFontColor = Color.Empty;
            mainBtn.IsTextShown = false;
            mainBtn.Name = "mainBtn";
            mainBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
            mainBtn.NonActiveFontColor = Color.WhiteSmoke;
            mainBtn.UseVisualStyleBackColor = false;
            mainBtn.Click += ActivateTabClick;
            // 
            // FlatRibbonTab
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(closeBtn);
            Controls.Add(mainBtn);
            Name = "FlatRibbonTab";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
