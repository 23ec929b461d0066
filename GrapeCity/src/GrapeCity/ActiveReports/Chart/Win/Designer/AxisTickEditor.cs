/*
 * Edits an axis Tick in place. InitFromTickInfo binds a tick, copies its visibility, step and
 * length into a check box and two numeric boxes, and attaches its line and grid line to two
 * line-style toolbars. Each input's change handler writes straight back to the bound tick, so
 * InitFromTickInfo must run before the user edits anything.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Summary description for AxisTickEditor.
	/// </summary>
	internal class AxisTickEditor : UserControl
	{
		private Label label5;
		private Label label1;
		private FlatNumericUpDown nudStep;
		private FlatNumericUpDown nudLength;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle tbarLineStyle;
		private CheckBox cbVisible;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle tbarGridLinestyle;
		private Label label2;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private Tick tick;

		/// <summary>
		/// Default constructor
		/// </summary>
		public AxisTickEditor()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		/// <summary>
		/// Localize strings
		/// </summary>
		private void LocalizeComponent()
		{
			this.cbVisible.Text = Globalization.strings.VisibilityVert;
			this.label1.Text = Globalization.strings.Step;
			this.label2.Text = Globalization.strings.Length;
			this.label3.Text = Globalization.strings.Style;
			this.label5.Text = Globalization.strings.ColorCaption;
		}


		public void InitFromTickInfo(Tick tick)
		{
			this.tick = tick;
			if (tick != null)
			{
				this.Enabled = true;
				// Saved first because setting the controls below can fire their change handlers,
				// which write to the tick. For example, a visible tick with length 0 shows 1 in
				// nudLength, the handler writes 1, and the restore puts 0 back.
				var length = tick.Length;
				cbVisible.Checked = tick.Visible;
				nudStep.Value = (decimal)tick.Step;
				// Clamped to 1 because nudLength's Minimum is 1, and NumericUpDown rejects a Value
				// below its Minimum.
				nudLength.Value = (decimal)Math.Max(1, tick.Length);
				// Binding only displays the tick, so its stored length is kept.
				tick.Length = length;
				this.tbarLineStyle.AttachObject(tick.Line);
				this.tbarGridLinestyle.AttachObject(tick.GridLine);
			}
			else
			{
				this.Enabled = false;
				this.tbarLineStyle.AttachObject(null);
				this.tbarGridLinestyle.AttachObject(null);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisTickEditor));
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.nudLength = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.nudStep = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.tbarLineStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
			this.tbarGridLinestyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nudStep)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLength)).BeginInit();
			this.SuspendLayout();
			// 
			// cbVisible
			// 
			resources.ApplyResources(this.cbVisible, "cbVisible");
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// nudLength
			// 
			resources.ApplyResources(this.nudLength, "nudLength");
			this.nudLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudLength.Name = "nudLength";
			this.nudLength.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudLength.ValueChanged += new System.EventHandler(this.nudLength_ValueChanged);
			this.nudLength.Validated += new System.EventHandler(this.nudLength_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// nudStep
			// 
			this.nudStep.DecimalPlaces = 2;
			resources.ApplyResources(this.nudStep, "nudStep");
			this.nudStep.Maximum = new decimal(new int[] {
            1000000000,
            10,
            0,
            0});
			this.nudStep.Name = "nudStep";
			this.nudStep.ValueChanged += new System.EventHandler(this.nudStep_ValueChanged);
			this.nudStep.Validated += new System.EventHandler(this.nudStep_ValueChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// tbarLineStyle
			// 
			resources.ApplyResources(this.tbarLineStyle, "tbarLineStyle");
			this.tbarLineStyle.IsStyleAvailable = true;
			this.tbarLineStyle.Name = "tbarLineStyle";
			// 
			// tbarGridLinestyle
			// 
			resources.ApplyResources(this.tbarGridLinestyle, "tbarGridLinestyle");
			this.tbarGridLinestyle.IsStyleAvailable = true;
			this.tbarGridLinestyle.Name = "tbarGridLinestyle";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// AxisTickEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
			((System.ComponentModel.ISupportInitialize)(this.nudStep)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLength)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void cbVisible_CheckedChanged(object sender, EventArgs e)
		{
			tick.Visible = cbVisible.Checked;
			nudLength_ValueChanged(sender, e);
		}

		private void nudStep_ValueChanged(object sender, EventArgs e)
		{
			tick.Step = (double)nudStep.Value;
		}

		private void nudLength_ValueChanged(object sender, EventArgs e)
		{
			// A hidden tick is stored with length 0, so unchecking turns length 5 into 0, and
			// rechecking writes the box's 5 back.
			int length = cbVisible.Checked ? (int)nudLength.Value : 0;
			tick.Length = length;
		}
	}
}
