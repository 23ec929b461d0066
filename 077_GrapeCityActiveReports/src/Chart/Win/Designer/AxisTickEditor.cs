/*
 * Edits one Tick object in place through a Windows Forms panel. InitFromTickInfo stores the tick,
 * enables the panel only when the tick is non-null, and copies its visibility, step, length and
 * line styles into the controls. Each control's change handler then writes its value straight back
 * to the stored tick. Localized label text is applied after InitializeComponent builds the
 * controls.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	internal class AxisTickEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown nudStep;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown nudLength;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle tbarLineStyle;
		private System.Windows.Forms.CheckBox cbVisible;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle tbarGridLinestyle;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components;
		private Tick tick;
		public AxisTickEditor()
		{
			this.InitializeComponent();
			this.LocalizeComponent();
		}
		private void LocalizeComponent()
		{
			this.cbVisible.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.AxisTickEditorCbVisibleText;
			this.label1.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.AxisTickEditorLabel1Text;
			this.label2.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.AxisTickEditorLabel2Text;
			this.label3.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.AxisTickEditorLabel3Text;
			this.label5.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.AxisTickEditorLabel5Text;
		}
		public void InitFromTickInfo(Tick tick)
		{
			// The tick is stored before the controls are set, because setting them raises the
			// change handlers, which write into this.tick.
			this.tick = tick;
			this.Enabled = this.tick != null;
			if (this.tick != null)
			{
				this.cbVisible.Checked = tick.Visible;
				this.nudStep.Value = (decimal)tick.Step;
				// The length is raised to at least 1 to respect nudLength's Minimum of 1; for
				// example, a stored length of 0 is shown as 1.
				this.nudLength.Value = (decimal)System.Math.Max(1f, tick.Length);
				this.tbarLineStyle.AttachObject(tick.Line);
				this.tbarGridLinestyle.AttachObject(tick.GridLine);
			}
			else
			{
				this.tbarLineStyle.AttachObject(null);
				this.tbarGridLinestyle.AttachObject(null);
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisTickEditor));
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.nudStep = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.nudLength = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.tbarLineStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
			this.tbarGridLinestyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nudStep)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLength)).BeginInit();
			base.SuspendLayout();
			resources.ApplyResources(this.cbVisible, "cbVisible");
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			this.nudStep.DecimalPlaces = 2;
			resources.ApplyResources(this.nudStep, "nudStep");
			this.nudStep.Maximum = new decimal(new int[]
			{
				1000000000,
				10,
				0,
				0
			});
			this.nudStep.Name = "nudStep";
			this.nudStep.ValueChanged += new System.EventHandler(this.nudStep_ValueChanged);
			this.nudStep.Validated += new System.EventHandler(this.nudStep_ValueChanged);
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			resources.ApplyResources(this.nudLength, "nudLength");
			this.nudLength.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.nudLength.Name = "nudLength";
			this.nudLength.Value = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
			this.nudLength.ValueChanged += new System.EventHandler(this.nudLength_ValueChanged);
			this.nudLength.Validated += new System.EventHandler(this.nudLength_ValueChanged);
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
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(this.label2);
			base.Controls.Add(this.nudLength);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.nudStep);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.cbVisible);
			base.Controls.Add(this.tbarLineStyle);
			base.Controls.Add(this.tbarGridLinestyle);
			base.Controls.Add(this.label3);
			base.Name = "AxisTickEditor";
			((System.ComponentModel.ISupportInitialize)(this.nudStep)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLength)).EndInit();
			base.ResumeLayout(false);
		}
		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			this.tick.Visible = this.cbVisible.Checked;
		}
		private void nudStep_ValueChanged(object sender, System.EventArgs e)
		{
			this.tick.Step = (double)this.nudStep.Value;
		}
		private void nudLength_ValueChanged(object sender, System.EventArgs e)
		{
			// A hidden tick is given length 0 while the spin box keeps its value; for example, a
			// value of 5 with Visible unchecked stores 0.
			int length = this.cbVisible.Checked ? ((int)this.nudLength.Value) : 0;
			this.tick.Length = length;
		}
	}
}
