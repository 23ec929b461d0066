/*
 * A user control that lets the user choose an alpha value on a track bar and previews it as a red
 * square over a checkerboard. Dragging the track bar only repaints the preview. Releasing the
 * mouse raises Picked and, when the control sits in a ToolStripDropDown, closes that drop-down.
 * AlphaLevel reads and writes the track bar value directly, so the control keeps no separate copy
 * of the value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class AlphaLevelPicker : UserControl
	{
		public event EventHandler Picked;

		/// <summary>
		/// The track bar runs from 0 (its default Minimum) to Maximum 255, which is exactly the
		/// byte range, so the cast in the getter never truncates.
		/// </summary>
		public byte AlphaLevel
		{
            get { return (byte) tbAlpha.Value; }
			set{ tbAlpha.Value = value; }
		}

		private TrackBar tbAlpha;
		private Label label1;
		private Label label2;
		private Label label3;
		private FlickerFreePanel panelSample;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AlphaLevelPicker()
		{
			InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
		}


		private void LocalizeComponent()
		{
			// These assignments run after InitializeComponent, so the localized strings replace
			// any label text that ApplyResources applied.
			label1.Text = strings.AlphaMin;
			label2.Text = strings.Transparent;
			label3.Text = strings.Opaque;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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

		private void panelSample_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Bounds is in parent coordinates, so its location is reset to the origin to paint in
			// the panel's own client coordinates.
			Rectangle r = panelSample.Bounds;
			r.Location = Point.Empty;


			using( Brush bkBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.White, Color.DarkGray))
				g.FillRectangle(bkBrush, r);

			using( Brush colorBrush = new SolidBrush(Color.FromArgb(AlphaLevel, Color.Red)))
			{
				// Inflating by minus a quarter of each size leaves a centred square of half the
				// size; a 40x20 panel gives a 20x10 rectangle at (10,5).
				r.Inflate(-r.Width/4, -r.Height/4 );
				g.FillRectangle(colorBrush, r);
			}
		}

		private void tbAlpha_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Picked is raised with null event args.
			if(  Picked != null )
				Picked( this, null );
			if( this.Parent is ToolStripDropDown )
				((ToolStripDropDown)Parent).Close();
		}

		/// <summary>
		/// Scroll only invalidates the preview; the value is committed through Picked on mouse up.
		/// </summary>
		private void tbAlpha_Scroll(object sender, System.EventArgs e)
		{
			panelSample.Invalidate();
		}
	}
}
