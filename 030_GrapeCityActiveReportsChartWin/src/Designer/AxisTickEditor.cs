/*
 * Edits one axis Tick through a WinForms panel: InitFromTickInfo binds a Tick, copies its
 * visibility, step and length into the controls and attaches its line and grid line to the two
 * line-style toolbars, and the handlers write each control change straight back to that Tick. A
 * Length of 0 goes with hidden ticks.
 */
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	internal class AxisTickEditor : UserControl
	{
        private Label label5;
        private Label label1;
        private FlatNumericUpDown nudStep;
        private FlatNumericUpDown nudLength;
        private ToolBarLineStyle tbarLineStyle;
        private CheckBox cbVisible;
        private ToolBarLineStyle tbarGridLinestyle;
        private Label label2;
        private Label label3;
        private Container components;
        private Tick tick;

		public AxisTickEditor()
		{
			InitializeComponent();
            LocalizeComponent();
		}

        private void LocalizeComponent()
        {
            cbVisible.Text = ResourceStrings.cbVisible;
            label1.Text = ResourceStrings.labelMajorTicks;
            label2.Text = ResourceStrings.labelMinorTicks;
            label3.Text = ResourceStrings.LabelOptions;
            label5.Text = ResourceStrings.label5Step;
        }

        public void InitFromTickInfo(Tick tick)
        {
            this.tick = tick;
            // The handlers dereference tick unchecked, so the panel takes no user input while
            // nothing is bound.
            Enabled = this.tick != null;
            if (this.tick != null)
            {
                // Set before the length so nudLength_ValueChanged, fired by the next lines, sees
                // the right Visible state.
                cbVisible.Checked = tick.Visible;
                nudStep.Value = (decimal)tick.Step;
                // Raised to the spinner's minimum of 1; a hidden tick with Length 0 shows 1, and
                // the handler writes 0 back.
                nudLength.Value = (decimal)Math.Max(1,tick.Length);
                tbarLineStyle.AttachObject(tick.Line);
                tbarGridLinestyle.AttachObject(tick.GridLine);
            }
            else
            {
                tbarLineStyle.AttachObject(null);
                tbarGridLinestyle.AttachObject(null);
            }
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AxisTickEditor));
            this.cbVisible = new System.Windows.Forms.CheckBox();
            this.nudStep = new FlatNumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.nudLength = new FlatNumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.tbarLineStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
            this.tbarGridLinestyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((ISupportInitialize)(this.nudStep)).BeginInit();
            ((ISupportInitialize)(this.nudLength)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.cbVisible, "cbVisible");            
            this.cbVisible.Name = "cbVisible";
            this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
            this.nudStep.DecimalPlaces = 2;
            resources.ApplyResources(this.nudStep, "nudStep");
            this.nudStep.Maximum = new decimal(new int[] {1000000000,10,0,0});
            this.nudStep.Name = "nudStep";
            this.nudStep.Validated += new System.EventHandler(this.nudStep_ValueChanged);
            this.nudStep.ValueChanged += new System.EventHandler(this.nudStep_ValueChanged);
            resources.ApplyResources(this.label5, "label5");            
            this.label5.Name = "label5";
            resources.ApplyResources(this.nudLength, "nudLength");            
            this.nudLength.Minimum = new decimal(new int[] {1,0,0,0});
            this.nudLength.Name = "nudLength";
            this.nudLength.Value = new decimal(new int[] {1, 0, 0, 0});
            this.nudLength.Validated += new System.EventHandler(this.nudLength_ValueChanged);
            this.nudLength.ValueChanged += new System.EventHandler(this.nudLength_ValueChanged);            
            resources.ApplyResources(this.label1, "label1");            
            this.label1.Name = "label1";
            resources.ApplyResources(this.tbarLineStyle, "tbarLineStyle");
            this.tbarLineStyle.IsStyleAvailable = true;
            this.tbarLineStyle.Name = "tbarLineStyle";
            resources.ApplyResources(this.tbarGridLinestyle, "tbarGridLinestyle");
            this.tbarGridLinestyle.IsStyleAvailable = true;
            this.tbarGridLinestyle.Name = "tbarGridLinestyle";
            resources.ApplyResources(this.label2, "label2");            
            this.label2.Name = "label2";
            resources.ApplyResources(this.label3, "label3");            
            this.label3.Name = "label3";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nudLength);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nudStep);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbVisible);
            this.Controls.Add(this.tbarLineStyle);
            this.Controls.Add(this.tbarGridLinestyle);
            this.Controls.Add(this.label3);
            this.Name = "AxisTickEditor";            
            ((ISupportInitialize)(this.nudStep)).EndInit();
            ((ISupportInitialize)(this.nudLength)).EndInit();
            this.ResumeLayout(false);
        }

        private void cbVisible_CheckedChanged(object sender, EventArgs e)
        {
            tick.Visible = cbVisible.Checked;
            // Re-showing a zero-length tick takes the spinner value, e.g. spinner 5 gives Length
            // 5.
            if (cbVisible.Checked && tick.Length == 0)
                tick.Length = (int)nudLength.Value;
        }

        private void nudStep_ValueChanged(object sender, EventArgs e)
        {
            tick.Step = (double)nudStep.Value;
        }

        private void nudLength_ValueChanged(object sender, EventArgs e)
        {
            // While hidden, any length edit stores 0.
            int val = cbVisible.Checked ? (int)nudLength.Value : 0;
            tick.Length = val;
        }
    }
}
