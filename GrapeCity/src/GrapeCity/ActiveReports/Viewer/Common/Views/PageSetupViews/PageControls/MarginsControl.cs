/*
 * Shows four margin boxes inside a group box and ties them to a PageSetupViewModel. The
 * constructor builds the child controls and sets their captions, and BindToModel must be called
 * afterwards to connect the enabled state, the upper limits and the four margin values, and to
 * copy the unit name into the unit labels. Each margin box gets its own NumericUpDownAdapter for
 * its two-way binding.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews.PageControls
{
    /// <summary>
    /// Page margin editor with four numeric boxes for left, right, top and bottom, each labelled
    /// with the model's unit name.
    /// </summary>
    internal class MarginsControl : UserControl
    {
        private IContainer components;
        private GroupBox gbMargins;
        private Label lblBottom;
        private Label lblRight;
        private Label lblTop;
        private Label lblLeft;
        private NumericUpDown nudLeft;
        private NumericUpDown nudBottom;
        private NumericUpDown nudRight;
        private NumericUpDown nudTop;
        private Label lblLeftUnit;
        private Label lblBottomUnit;
        private Label lblRightUnit;
        private Label lblTopUnit;

        public MarginsControl()
        {
            this.InitializeComponent();
            // Captions are set after InitializeComponent so these resource strings replace any
            // text that ApplyResources put there.
            this.gbMargins.Text = PageSetupResources.MarginsControl_MarginsControl_Title;
            this.lblLeft.Text = PageSetupResources.MarginsControl_MarginsControl_Left;
            this.lblRight.Text = PageSetupResources.MarginsControl_MarginsControl_Right;
            this.lblTop.Text = PageSetupResources.MarginsControl_MarginsControl_Top;
            this.lblBottom.Text = PageSetupResources.MarginsControl_MarginsControl_Bottom;
        }

        public void BindToModel(PageSetupViewModel model)
        {
            // Enabled is set on the whole user control, so the group box and all four boxes follow
            // MarginControlsEnabled together.
            model.Bind(m => m.MarginControlsEnabled, this, (c, v) => c.Enabled = v);
            // Maximums are bound before the values because NumericUpDown rejects a Value above
            // Maximum, and lowering Maximum pulls Value down to it.
            model.Bind(m => m.MaxLeftMargin, this.nudLeft, (c, v) => c.Maximum = v);
            model.Bind(m => m.MaxRightMargin, this.nudRight, (c, v) => c.Maximum = v);
            model.Bind(m => m.MaxTopMargin, this.nudTop, (c, v) => c.Maximum = v);
            model.Bind(m => m.MaxBottomMargin, this.nudBottom, (c, v) => c.Maximum = v);
            // Each margin box is bound in both directions. The getter lambda reads the model
            // property, the setter lambda writes the box's value back to the model, and the
            // adapter wraps that same box.
            model.TwoWayBind(this.nudLeft, m => m.LeftMargin, (m, v) => m.LeftMargin = v, new NumericUpDownAdapter(this.nudLeft));
            model.TwoWayBind(this.nudRight, m => m.RightMargin, (m, v) => m.RightMargin = v, new NumericUpDownAdapter(this.nudRight));
            model.TwoWayBind(this.nudTop, m => m.TopMargin, (m, v) => m.TopMargin = v, new NumericUpDownAdapter(this.nudTop));
            model.TwoWayBind(this.nudBottom, m => m.BottomMargin, (m, v) => m.BottomMargin = v, new NumericUpDownAdapter(this.nudBottom));
            // Unit text is copied once here, not bound, so a later change to UnitsName does not
            // reach these labels.
            this.lblLeftUnit.Text = this.lblRightUnit.Text = this.lblTopUnit.Text = this.lblBottomUnit.Text = model.UnitsName;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on a disposing call. The finalizer path
            // goes straight to the base class.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nests the labels and boxes in gbMargins and applies resource layout. The decimal bits 1
        /// with scale 2 give each box a starting Value of 0.01. BeginInit/EndInit hold range checks
        /// until each box is fully set.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MarginsControl));
            this.gbMargins = new GroupBox();
            this.lblBottomUnit = new Label();
            this.lblRightUnit = new Label();
            this.lblTopUnit = new Label();
            this.lblLeftUnit = new Label();
            this.nudBottom = new NumericUpDown();
            this.nudRight = new NumericUpDown();
            this.nudTop = new NumericUpDown();
            this.nudLeft = new NumericUpDown();
            this.lblBottom = new Label();
            this.lblRight = new Label();
            this.lblTop = new Label();
            this.lblLeft = new Label();
            this.gbMargins.SuspendLayout();
            ((ISupportInitialize)(this.nudBottom)).BeginInit();
            ((ISupportInitialize)(this.nudRight)).BeginInit();
            ((ISupportInitialize)(this.nudTop)).BeginInit();
            ((ISupportInitialize)(this.nudLeft)).BeginInit();
            this.SuspendLayout();
            // 
            // gbMargins
            // 
            this.gbMargins.Controls.Add(this.lblBottomUnit);
            this.gbMargins.Controls.Add(this.lblRightUnit);
            this.gbMargins.Controls.Add(this.lblTopUnit);
            this.gbMargins.Controls.Add(this.lblLeftUnit);
            this.gbMargins.Controls.Add(this.nudBottom);
            this.gbMargins.Controls.Add(this.nudRight);
            this.gbMargins.Controls.Add(this.nudTop);
            this.gbMargins.Controls.Add(this.nudLeft);
            this.gbMargins.Controls.Add(this.lblBottom);
            this.gbMargins.Controls.Add(this.lblRight);
            this.gbMargins.Controls.Add(this.lblTop);
            this.gbMargins.Controls.Add(this.lblLeft);
            resources.ApplyResources(this.gbMargins, "gbMargins");
            this.gbMargins.Name = "gbMargins";
            this.gbMargins.TabStop = false;
            // 
            // lblBottomUnit
            // 
            resources.ApplyResources(this.lblBottomUnit, "lblBottomUnit");
            this.lblBottomUnit.Name = "lblBottomUnit";
            // 
            // lblRightUnit
            // 
            resources.ApplyResources(this.lblRightUnit, "lblRightUnit");
            this.lblRightUnit.Name = "lblRightUnit";
            // 
            // lblTopUnit
            // 
            resources.ApplyResources(this.lblTopUnit, "lblTopUnit");
            this.lblTopUnit.Name = "lblTopUnit";
            // 
            // lblLeftUnit
            // 
            resources.ApplyResources(this.lblLeftUnit, "lblLeftUnit");
            this.lblLeftUnit.Name = "lblLeftUnit";
            // 
            // nudBottom
            // 
            this.nudBottom.DecimalPlaces = 2;
            resources.ApplyResources(this.nudBottom, "nudBottom");
            this.nudBottom.Name = "nudBottom";
            this.nudBottom.Value = new decimal(new int[] { 1, 0, 0, 131072 });
            // 
            // nudRight
            // 
            this.nudRight.DecimalPlaces = 2;
            resources.ApplyResources(this.nudRight, "nudRight");
            this.nudRight.Name = "nudRight";
            this.nudRight.Value = new decimal(new int[] { 1, 0, 0, 131072 });
            // 
            // nudTop
            // 
            this.nudTop.DecimalPlaces = 2;
            resources.ApplyResources(this.nudTop, "nudTop");
            this.nudTop.Name = "nudTop";
            this.nudTop.Value = new decimal(new int[] { 1, 0, 0, 131072 });
            // 
            // nudLeft
            // 
            this.nudLeft.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLeft, "nudLeft");
            this.nudLeft.Name = "nudLeft";
            this.nudLeft.Value = new decimal(new int[] { 1, 0, 0, 131072 });
            // 
            // lblBottom
            // 
            resources.ApplyResources(this.lblBottom, "lblBottom");
            this.lblBottom.Name = "lblBottom";
            // 
            // lblRight
            // 
            resources.ApplyResources(this.lblRight, "lblRight");
            this.lblRight.Name = "lblRight";
            // 
            // lblTop
            // 
            resources.ApplyResources(this.lblTop, "lblTop");
            this.lblTop.Name = "lblTop";
            // 
            // lblLeft
            // 
            resources.ApplyResources(this.lblLeft, "lblLeft");
            this.lblLeft.Name = "lblLeft";
            // 
            // MarginsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbMargins);
            this.Name = "MarginsControl";
            this.gbMargins.ResumeLayout(false);
            this.gbMargins.PerformLayout();
            ((ISupportInitialize)(this.nudBottom)).EndInit();
            ((ISupportInitialize)(this.nudRight)).EndInit();
            ((ISupportInitialize)(this.nudTop)).EndInit();
            ((ISupportInitialize)(this.nudLeft)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
