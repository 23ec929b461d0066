/*
 * Lets the user pick one of nine text alignments from a grid of buttons. Each button's Tag holds
 * its Alignment value, and a click copies that value into the public Alignment field, raises
 * Picked, and closes the hosting drop-down if there is one. Layout and initial tooltips come from
 * embedded resources, and the button tooltips are then replaced with localized strings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class TextAlignPicker : UserControl
    {
        private ToolTip toolTip1;
        private Panel panelTop;
        private Panel panelBottom;
        private FlatButton btnTopLeft;
        private FlatButton btnTopRight;
        private FlatButton btnTop;
        private FlatButton btnCenter;
        private FlatButton btnRight;
        private FlatButton btnLeft;
        private FlatButton btnBottom;
        private FlatButton btnBottomRight;
        private FlatButton btnBottomLeft;
        private IContainer components;

        /// <summary>
        /// Raised after Alignment has been updated, so handlers can read the new value from the
        /// sender.
        /// </summary>
        public event EventHandler Picked;

        /// <summary>
        /// The alignment.
        /// </summary>
        public Alignment Alignment = Alignment.TopLeft;

        #region Initialize

        public TextAlignPicker()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it needs toolTip1 and the buttons to exist
            // and it overwrites the tooltips loaded from resources.
            LocalizeComponent();

            // Every button wired to button_Click needs an Alignment tag, or the unboxing cast in
            // button_Click throws.
            btnTop.Tag = Alignment.Top;
            btnLeft.Tag = Alignment.Left;
            btnRight.Tag = Alignment.Right;
            btnBottom.Tag = Alignment.Bottom;
            btnCenter.Tag = Alignment.Center;
            btnTopLeft.Tag = Alignment.TopLeft;
            btnTopRight.Tag = Alignment.TopRight;
            btnBottomLeft.Tag = Alignment.BottomLeft;
            btnBottomRight.Tag = Alignment.BottomRight;
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The container owns toolTip1, so disposing it releases the tooltip.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(TextAlignPicker));
            this.panelTop = new System.Windows.Forms.Panel();
            this.btnTopLeft = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnTopRight = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnTop = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnCenter = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnRight = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnLeft = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnBottom = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnBottomRight = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.btnBottomLeft = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Controls.Add(this.btnTop);
            this.panelTop.Controls.Add(this.btnTopRight);
            this.panelTop.Controls.Add(this.btnTopLeft);
            this.panelTop.Name = "panelTop";
            this.toolTip1.SetToolTip(this.panelTop, resources.GetString("panelTop.ToolTip"));
            // 
            // btnTopLeft
            // 
            resources.ApplyResources(this.btnTopLeft, "btnTopLeft");
            this.btnTopLeft.Name = "btnTopLeft";
            this.toolTip1.SetToolTip(this.btnTopLeft, resources.GetString("btnTopLeft.ToolTip"));
            this.btnTopLeft.Click += new System.EventHandler(this.button_Click);
            // 
            // btnTopRight
            // 
            resources.ApplyResources(this.btnTopRight, "btnTopRight");
            this.btnTopRight.Name = "btnTopRight";
            this.toolTip1.SetToolTip(this.btnTopRight, resources.GetString("btnTopRight.ToolTip"));
            this.btnTopRight.Click += new System.EventHandler(this.button_Click);
            // 
            // btnTop
            // 
            resources.ApplyResources(this.btnTop, "btnTop");
            this.btnTop.Name = "btnTop";
            this.toolTip1.SetToolTip(this.btnTop, resources.GetString("btnTop.ToolTip"));
            this.btnTop.Click += new System.EventHandler(this.button_Click);
            // 
            // btnCenter
            // 
            resources.ApplyResources(this.btnCenter, "btnCenter");
            this.btnCenter.Name = "btnCenter";
            this.toolTip1.SetToolTip(this.btnCenter, resources.GetString("btnCenter.ToolTip"));
            this.btnCenter.Click += new System.EventHandler(this.button_Click);
            // 
            // btnRight
            // 
            resources.ApplyResources(this.btnRight, "btnRight");
            this.btnRight.Name = "btnRight";
            this.toolTip1.SetToolTip(this.btnRight, resources.GetString("btnRight.ToolTip"));
            this.btnRight.Click += new System.EventHandler(this.button_Click);
            // 
            // btnLeft
            // 
            resources.ApplyResources(this.btnLeft, "btnLeft");
            this.btnLeft.Name = "btnLeft";
            this.toolTip1.SetToolTip(this.btnLeft, resources.GetString("btnLeft.ToolTip"));
            this.btnLeft.Click += new System.EventHandler(this.button_Click);
            // 
            // btnBottom
            // 
            resources.ApplyResources(this.btnBottom, "btnBottom");
            this.btnBottom.Name = "btnBottom";
            this.toolTip1.SetToolTip(this.btnBottom, resources.GetString("btnBottom.ToolTip"));
            this.btnBottom.Click += new System.EventHandler(this.button_Click);
            // 
            // btnBottomRight
            // 
            resources.ApplyResources(this.btnBottomRight, "btnBottomRight");
            this.btnBottomRight.Name = "btnBottomRight";
            this.toolTip1.SetToolTip(this.btnBottomRight, resources.GetString("btnBottomRight.ToolTip"));
            this.btnBottomRight.Click += new System.EventHandler(this.button_Click);
            // 
            // btnBottomLeft
            // 
            resources.ApplyResources(this.btnBottomLeft, "btnBottomLeft");
            this.btnBottomLeft.Name = "btnBottomLeft";
            this.toolTip1.SetToolTip(this.btnBottomLeft, resources.GetString("btnBottomLeft.ToolTip"));
            this.btnBottomLeft.Click += new System.EventHandler(this.button_Click);
            // 
            // panelBottom
            // 
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Controls.Add(this.btnBottom);
            this.panelBottom.Controls.Add(this.btnBottomRight);
            this.panelBottom.Controls.Add(this.btnBottomLeft);
            this.panelBottom.Name = "panelBottom";
            this.toolTip1.SetToolTip(this.panelBottom, resources.GetString("panelBottom.ToolTip"));
            // 
            // TextAlignPicker
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnCenter);
            this.Controls.Add(this.btnRight);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelBottom);
            this.Name = "TextAlignPicker";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.panelTop.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void LocalizeComponent()
        {
            toolTip1.SetToolTip(btnTopLeft, ResourceStrings.blm);
            toolTip1.SetToolTip(btnTop, ResourceStrings.blo);
            toolTip1.SetToolTip(btnTopRight, ResourceStrings.bln);
            toolTip1.SetToolTip(btnLeft, ResourceStrings.blk);
            toolTip1.SetToolTip(btnCenter, ResourceStrings.blj);
            toolTip1.SetToolTip(btnRight, ResourceStrings.bll);
            toolTip1.SetToolTip(btnBottomLeft, ResourceStrings.blg);
            toolTip1.SetToolTip(btnBottom, ResourceStrings.bli);
            toolTip1.SetToolTip(btnBottomRight, ResourceStrings.blh);
        }

        private void button_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // Unboxes the tag set in the constructor; for example, clicking btnBottomRight sets
            // Alignment to BottomRight.
            Alignment = (Alignment)btn.Tag;
            if (Picked != null)
            {
                // Passes null rather than EventArgs.Empty, so handlers must not rely on the event
                // arguments.
                Picked(this, null);
            }

            // When the picker is hosted in a drop-down, one choice dismisses it.
            if (Parent is ToolStripDropDown)
            {
                ((ToolStripDropDown)Parent).Close();
            }
        }
        #endregion
    }

}
