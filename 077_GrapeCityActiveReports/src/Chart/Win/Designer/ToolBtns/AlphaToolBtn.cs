/*
 * A drop-down alpha picker for the chart designer. AlphaLevelPicker holds a 0 to 255 track bar and
 * a sample panel. AlphaToolBtn is a ToolStripDropDown that hosts one picker and paints the current
 * alpha as a swatch on its button. Scrolling only repaints the sample, while releasing the mouse
 * on the track bar raises Picked and closes the hosting drop-down. Both types read and write the
 * level through the picker's track bar, so that track bar is the single store of the value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	#region Class AlphaLevelPicker
	internal class AlphaLevelPicker : UserControl
	{
		private TrackBar tbAlpha;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private FlickerFreePanel panelSample;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AlphaLevelPicker()
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlphaLevelPicker));
			this.tbAlpha = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panelSample = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlickerFreePanel();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.tbAlpha)).BeginInit();
			this.SuspendLayout();
			// 
			// tbAlpha
			// 
			resources.ApplyResources(this.tbAlpha, "tbAlpha");
			this.tbAlpha.LargeChange = 32;
			this.tbAlpha.Maximum = 255;  
			this.tbAlpha.Name = "tbAlpha";
			this.tbAlpha.SmallChange = 16;
			this.tbAlpha.TickFrequency = 0;
			this.tbAlpha.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.tbAlpha.Scroll += new System.EventHandler(this.tbAlpha_Scroll);
			this.tbAlpha.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbAlpha_MouseUp);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// panelSample
			// 
			resources.ApplyResources(this.panelSample, "panelSample");
			this.panelSample.Name = "panelSample";
			this.panelSample.Paint += new System.Windows.Forms.PaintEventHandler(this.panelSample_Paint);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// AlphaLevelPicker
			// 
			this.Controls.Add(this.panelSample);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbAlpha);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Name = "AlphaLevelPicker";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			((System.ComponentModel.ISupportInitialize)(this.tbAlpha)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The track bar runs from its default minimum of 0 up to 255, so every byte fits and the
		/// cast back to byte loses nothing.
		/// </summary>
		public byte AlphaLevel
		{
			get
			{ return (byte)tbAlpha.Value; }
			set
			{ tbAlpha.Value = value; }
		}

		private void LocalizeComponent()
		{
			this.label1.Text = Globalization.strings.AlphaLevelPickerLabel1Text;
			this.label2.Text = Globalization.strings.AlphaLevelPickerLabel2Text;
			this.label3.Text = Globalization.strings.AlphaLevelPickerLabel3Text;
		}

		public event EventHandler Picked;

		private void panelSample_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics g = e.Graphics;
			Rectangle r = panelSample.Bounds;
			r.Location = Point.Empty;
			using (Brush backBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.White, Color.DarkGray))
				g.FillRectangle(backBrush, r);
			using (Brush brush = new SolidBrush(Color.FromArgb(AlphaLevel, Color.Red)))
			{
				// Inflating by minus a quarter of each size leaves the middle half. A 40 by 20
				// panel gives a 20 by 10 red square at (10, 5), with the checkerboard around it
				// and showing through it.
				r.Inflate(-r.Width/4, -r.Height/4);
				g.FillRectangle(brush, r);
			}
		}

		/// <summary>
		/// Picked fires only on mouse release, never from Scroll while dragging, and it passes null
		/// event args. The picker then closes its parent if that parent is a ToolStripDropDown.
		/// </summary>
		private void tbAlpha_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (Picked != null)
				Picked(this, null);
			ToolStripDropDown td = Parent as ToolStripDropDown;
			if (td != null)
				td.Close();
		}

		private void tbAlpha_Scroll(object sender, System.EventArgs e)
		{
			panelSample.Invalidate();
		}
	}
	#endregion


	#region Class AlphaToolBtn
	internal class AlphaToolBtn : ToolStripDropDown, IButtonPainter
	{
		private AlphaLevelPicker control = new AlphaLevelPicker();

		public AlphaToolBtn()
		{
			AlphaLevel = 255;
			// The host starts hidden, and Draw makes it visible the first time the button is
			// painted.
			Items.Add(new ToolStripControlHost(control) {Visible=false});
		}

		public byte AlphaLevel
		{
			get { return control.AlphaLevel; }
			set { control.AlphaLevel = value; }
		}

		void IButtonPainter.Draw(System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			Items[0].Visible = true;
			// The swatch keeps 6 px on the left and 4 px at top and bottom, and ends 18 px before
			// the right edge. A 50 by 22 button gives a 26 by 14 swatch at (6, 4) from its corner.
			Rectangle rc = new Rectangle(bounds.X+6, bounds.Y+4, bounds.Width-24, bounds.Height-8);
			using (Brush backBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.White, Color.DarkGray))
			{
				g.FillRectangle(backBrush, rc);
				g.DrawRectangle(SystemPens.ControlText, rc);
			}
			using (Brush brush = new SolidBrush(Color.FromArgb(AlphaLevel, Color.Red)))
			{
				rc.Inflate(-rc.Width/4, -rc.Height/4);
				g.FillRectangle(brush, rc);
			}
			// A disabled button keeps its swatch but is overlaid by
			// GraphicsHelper.FillHatchBackground over the full bounds, not just the swatch.
			if (!enabled)
				GraphicsHelper.FillHatchBackground(g, bounds);
		}
	}
	#endregion
}
