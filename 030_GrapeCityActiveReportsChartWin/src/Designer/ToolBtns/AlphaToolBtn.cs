/*
 * Lets the user pick an alpha (transparency) byte and shows it as a swatch. In AlphaLevelPicker, a
 * track bar from 0 to 255 holds the value, and a sample panel paints red at that alpha over a
 * checkerboard, repainting on every scroll step. Releasing the mouse raises Picked and closes the
 * drop-down that hosts the picker. AlphaToolBtn is that drop-down: it hosts one picker, passes
 * AlphaLevel through to it, and as a button renderer draws the same checkerboard-and-red swatch
 * into the button bounds. The value lives only in the track bar, and both classes read and write
 * it there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    /// <summary>
	/// Summary description for AlphaLevelPicker.
	/// </summary>
	internal class AlphaLevelPicker : UserControl
	{
		private TrackBar tbAlpha;
		private Label label1;
		private Label label2;
		private Label label3;
		private FlickerFreePanel panelSample;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public event EventHandler Picked;

		/// <summary>
		/// The cast to byte cannot lose data, because the track bar's Maximum is set to 255 and its
		/// minimum stays at the default of 0; any byte written back is already in that range.
		/// </summary>
		public byte AlphaLevel 
		{ 
			get { return (byte)tbAlpha.Value; }
			set { tbAlpha.Value = value; }
		}

		public AlphaLevelPicker()
		{
			InitializeComponent();
			// This runs after InitializeComponent, so it replaces any font that the resources
			// applied.
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			this.label1.Text = ResourceStrings.aor;
			this.label2.Text = ResourceStrings.aos;
			this.label3.Text = ResourceStrings.aot;
		}

		#region Dispose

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
		#endregion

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

		private void panelSample_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Bounds is given in the parent's coordinates; moving Location to the origin turns it
			// into the panel's own client rectangle for painting.
			Rectangle rect = panelSample.Bounds;
			rect.Location = Point.Empty;
			using (Brush bkg = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.White, Color.DarkGray))
				g.FillRectangle(bkg, rect);
			using (Brush bkg = new SolidBrush(Color.FromArgb(AlphaLevel, Color.Red)))
			{
				// A negative quarter on each side leaves a centred half-size square: a 40x20 panel
				// is inset by 10 and 5, giving a 20x10 rectangle at (10,5).
				rect.Inflate(-rect.Width/4, -rect.Height/4);
				g.FillRectangle(bkg, rect);
			}
		}

		/// <summary>
		/// Picked is raised on mouse release, not on Scroll, so dragging only repaints the sample;
		/// listeners receive null event args.
		/// </summary>
		private void tbAlpha_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (Picked != null)
				Picked(this, null);
			// The close only happens when the picker sits directly in a ToolStripDropDown, as it
			// does inside AlphaToolBtn.
			ToolStripDropDown dd = this.Parent as ToolStripDropDown;
			if (dd != null)
				dd.Close();
		}

		private void tbAlpha_Scroll(object sender, System.EventArgs e)
		{
			panelSample.Invalidate();
		}

	}

	internal class AlphaToolBtn : ToolStripDropDown, IButtonRenderer
	{
		/// <summary>
		/// The one picker whose track bar stores this button's AlphaLevel.
		/// </summary>
		AlphaLevelPicker control = new AlphaLevelPicker();
		public AlphaToolBtn()
		{
			// Starts fully opaque.
			AlphaLevel = 255;
			// The host is added hidden and is the only item, so Items[0] in Draw always refers to
			// it.
			this.Items.Add(new ToolStripControlHost(control) { Visible=false } );
		}
		public byte AlphaLevel
        {
			get { return control.AlphaLevel; }
			set { control.AlphaLevel = value; }
		}
        #region IButtonRenderer Members

        void IButtonRenderer.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
			// Every draw makes the hosted picker visible again.
			this.Items[0].Visible = true;

			// The swatch is inset 6 left, 4 top and 4 bottom, leaving 18 pixels on the right:
			// bounds of 60x24 at the origin give (6,4,36,16), and the later quarter inset shrinks
			// that to (15,8,18,8).
			Rectangle rect = new Rectangle(bounds.X + 6, bounds.Y + 4, bounds.Width - 24, bounds.Height - 8);

			using (Brush bkg = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.White, Color.DarkGray))
			{
				g.FillRectangle(bkg, rect);
				g.DrawRectangle(SystemPens.ControlText, rect);
			}

			using (Brush bkg = new SolidBrush(Color.FromArgb(AlphaLevel, Color.Red)))
			{
				rect.Inflate(-rect.Width / 4, -rect.Height / 4);
				g.FillRectangle(bkg, rect);
			}
			
			// The overlay covers the whole button bounds, not just the swatch.
			if (!enabled)
				PaintHelper.FillDisabledOverlay(g, bounds);
        }

        #endregion
    }
}
