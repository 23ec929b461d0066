/*
 * Lets the user pick a text rotation angle from -180 to 180 degrees, either by typing into a
 * numeric box or by dragging on a dial panel that draws a ring of tick marks and a rotated sample
 * string. Each change of the numeric value repaints the dial and raises Picked. The OK button, or
 * releasing a drag that changed the angle, raises Picked again and closes the hosting drop-down.
 * AngleToolBtn wraps the picker in a drop-down and paints the toolbar button glyph rotated by the
 * same angle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Graphics = System.Drawing.Graphics;
	internal class TextAnglePicker : UserControl
	{
		/// <summary>
		/// Dragged angles are truncated to multiples of this many degrees.
		/// </summary>
		private const int ANGLE_TRACKING_STEP = 15;
		private FlickerFreePanel panel1;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.IContainer components = null;
		private FlatButton buttonOK;
		private FlatNumericUpDown nudAngle;
		/// <summary>
		/// Angle at the moment the left button went down; MouseUp compares against it to tell a
		/// real drag from a click that changed nothing.
		/// </summary>
		private int initialAngle;
		private readonly string sampleText =
			string.Format(strings.bnav, ResourceLoader.LookupData(45927));

		public TextAnglePicker()
		{
			InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			label1.Text = strings.bnbs;
		}

		public event System.EventHandler Picked;

		public int Angle
		{
			get
			{
				return (int)nudAngle.Value;
			}
			set
			{
				// Clamped to the numeric box's range, e.g. 200 becomes 180 and -250 becomes -180,
				// since NumericUpDown throws on out-of-range values.
				nudAngle.Value = Math.Min(Math.Max(value, -180), 180);
				panel1.Invalidate();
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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TextAnglePicker));
			panel1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlickerFreePanel();
			label1 = new System.Windows.Forms.Label();
			nudAngle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			buttonOK = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(nudAngle)).BeginInit();
			this.SuspendLayout();

			panel1.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(45965));
			panel1.AccessibleName = resources.GetString(ResourceLoader.LookupData(46017));
			panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(45078))));
			panel1.AutoScroll = ((bool)(resources.GetObject(ResourceLoader.LookupData(45129))));
			panel1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(45213))));
			panel1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(45283))));
			panel1.BackColor = System.Drawing.Color.Transparent;
			panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(45375))));
			panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panel1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(45321))));
			panel1.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(45397))));
			panel1.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
			panel1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(45501))));
			panel1.Location = ((System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(45468))));
			panel1.Name = ResourceLoader.LookupData(45536);
			panel1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(45508))));
			panel1.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(36392))));
			panel1.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(36361))));
			panel1.Text = resources.GetString(ResourceLoader.LookupData(36435));
			panel1.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(36543))));
			panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(panel1_MouseUp);
			panel1.Paint += new System.Windows.Forms.PaintEventHandler(panel1_Paint);
			panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(panel1_MouseMove);
			panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(panel1_MouseDown);

			label1.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(36486));
			label1.AccessibleName = resources.GetString(ResourceLoader.LookupData(36549));
			label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(36630))));
			label1.AutoSize = ((bool)(resources.GetObject(ResourceLoader.LookupData(36727))));
			label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(36699))));
			label1.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(36792))));
			label1.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
			label1.Image = ((System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(36763))));
			label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(36838))));
			label1.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(36802))));
			label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(35883))));
			label1.Location = ((System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(35953))));
			label1.Name = ResourceLoader.LookupData(35933);
			label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(36017))));
			label1.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(35984))));
			label1.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(36092))));
			label1.Text = resources.GetString(ResourceLoader.LookupData(36061));
			label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(36158))));
			label1.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(36120))));

			nudAngle.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(36197));
			nudAngle.AccessibleName = resources.GetString(ResourceLoader.LookupData(36272));
			nudAngle.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(36228))));
			nudAngle.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(36305))));
			nudAngle.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(35365))));
			nudAngle.Font = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory.DefaultWinFormsFont;
			nudAngle.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(35340))));
			nudAngle.Location = ((System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(35420))));
			nudAngle.Maximum = new decimal(new int[] {
				180,
				0,
				0,
				0});
			nudAngle.Minimum = new decimal(new int[] {
				180,
				0,
				0,
				-2147483648});
			nudAngle.Name = ResourceLoader.LookupData(35514);
			nudAngle.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(35482))));
			nudAngle.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(35560))));
			nudAngle.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(35531))));
			nudAngle.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject(ResourceLoader.LookupData(35615))));
			nudAngle.ThousandsSeparator = ((bool)(resources.GetObject(ResourceLoader.LookupData(35692))));
			nudAngle.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject(ResourceLoader.LookupData(35775))));
			nudAngle.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(35724))));
			nudAngle.ValueChanged += new System.EventHandler(track_ValueChanged);

			buttonOK.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(35820));
			buttonOK.AccessibleName = resources.GetString(ResourceLoader.LookupData(34854));
			buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject(ResourceLoader.LookupData(34826))));
			buttonOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(34898))));
			buttonOK.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject(ResourceLoader.LookupData(34983))));
			buttonOK.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(34958))));
			buttonOK.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject(ResourceLoader.LookupData(35030))));
			buttonOK.Font = ((System.Drawing.Font)(resources.GetObject(ResourceLoader.LookupData(35128))));
			buttonOK.Image = ((System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(35075))));
			buttonOK.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(35176))));
			buttonOK.ImageIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(35146))));
			buttonOK.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(35216))));
			buttonOK.Location = ((System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(35321))));
			buttonOK.Name = ResourceLoader.LookupData(34363);
			buttonOK.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(34320))));
			buttonOK.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34428))));
			buttonOK.TabIndex = ((int)(resources.GetObject(ResourceLoader.LookupData(34385))));
			buttonOK.Text = resources.GetString(ResourceLoader.LookupData(34483));
			buttonOK.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject(ResourceLoader.LookupData(34472))));
			buttonOK.Visible = ((bool)(resources.GetObject(ResourceLoader.LookupData(34550))));
			buttonOK.Click += new System.EventHandler(buttonOK_Click);

			this.AccessibleDescription = resources.GetString(ResourceLoader.LookupData(34539));
			this.AccessibleName = resources.GetString(ResourceLoader.LookupData(34623));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = ((System.Drawing.SizeF)(resources.GetObject(ResourceLoader.LookupData(34584))));
			this.AutoScroll = ((bool)(resources.GetObject(ResourceLoader.LookupData(34657))));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34625))));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34716))));
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(ResourceLoader.LookupData(34785))));
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.nudAngle);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel1);
			this.Enabled = ((bool)(resources.GetObject(ResourceLoader.LookupData(33841))));
			this.Font = ((System.Drawing.Font)(resources.GetObject(ResourceLoader.LookupData(33808))));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject(ResourceLoader.LookupData(33906))));
			this.Location = ((System.Drawing.Point)(resources.GetObject(ResourceLoader.LookupData(33880))));
			this.Name = ResourceLoader.LookupData(33957);
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject(ResourceLoader.LookupData(33947))));
			this.Size = ((System.Drawing.Size)(resources.GetObject(ResourceLoader.LookupData(34040))));
			((System.ComponentModel.ISupportInitialize)(nudAngle)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void panel1_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int angle = (int)nudAngle.Value;

			int cx = panel1.Width / 2, cy = panel1.Height / 2;
			Point center = new Point(cx, cy);
			// Radius leaves a 10-pixel margin inside the shorter side of the panel.
			int r = Math.Min(panel1.Width, panel1.Height) / 2 - 10;

			Point[] rhombusDiag = {
									  new Point(0, -3),
									  new Point(3, 0),
									  new Point(0, 3),
									  new Point(-3, 0)
								  };
			Pen pen = new Pen(Color.Black);
			Brush brush = new SolidBrush(Color.Red);
			g.DrawRectangle(pen, center.X, center.Y, 1, 1);
			// 24 ticks at 15-degree steps; every third one (each 45 degrees) is a filled red
			// diamond, the rest are 1-pixel dots.
			for (int i = 0; i < 24; ++i)
			{
				Point ptStart = new Point(center.X + (int)(Math.Cos(2 * Math.PI * i / 24) * r), center.Y + (int)(Math.Sin(2 * Math.PI * i / 24) * r));
				if (i % 3 == 0)
				{
					// Points 0 and 1 hold the diamond's current centre X and Y, so this shift
					// moves its centre onto the tick point even though the array keeps the
					// previous iteration's offset.
					int dx = ptStart.X - rhombusDiag[0].X, dy = ptStart.Y - rhombusDiag[1].Y;
					for (int j = 0; j < rhombusDiag.Length; ++j)
					{
						rhombusDiag[j].Offset(dx, dy);
					}
					g.FillPolygon(brush, rhombusDiag);
					g.DrawPolygon(pen, rhombusDiag);
				}
				else
					g.DrawRectangle(pen, ptStart.X, ptStart.Y, 1, 1);
			}
			pen.Dispose();
			brush.Dispose();

			Font ft = panel1.Font;
			Matrix m = new Matrix();
			// Rotates about the centre so the string, which starts at the centre and is vertically
			// centred on it, points outward like a dial hand.
			m.RotateAt(angle, new PointF(center.X, center.Y));
			g.Transform = m;
			g.DrawString(sampleText, ft, SystemBrushes.ControlText, center.X, center.Y - ft.Height / 2);
		}

		private void panel1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (panel1.Capture) {
				// Atan2 yields -180..180 degrees; because screen Y grows downward, positive angles
				// turn clockwise, the same direction as the paint rotation.
				int angle = (int)(System.Math.Atan2(e.Y - (panel1.Top + panel1.Height / 2), e.X - (panel1.Left + panel1.Width / 2)) * 180 / System.Math.PI);
				// Truncates toward zero: 37 becomes 30 and -37 becomes -30.
				angle = (int)(angle / (float)ANGLE_TRACKING_STEP) * ANGLE_TRACKING_STEP;

				// Setting the value raises ValueChanged, which repaints and raises Picked during
				// the drag.
				nudAngle.Value = System.Math.Min(System.Math.Max(angle, nudAngle.Minimum), nudAngle.Maximum);

				panel1.Invalidate();
			}
		}

		private void panel1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				panel1.Capture = true;
				initialAngle = Angle;
			}
		}

		private void panel1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// An unchanged angle returns early, so a click without a change leaves the picker
			// open.
			if (initialAngle == Angle) {
				return;
			}

			if (panel1.Capture) {
				panel1.Capture = false;
				endDialog();
			}
		}

		private void track_ValueChanged(object sender, System.EventArgs e)
		{
			FlickerFreePanel fp = panel1;
			fp.Invalidate();
			// Picked is raised with null event args, both here and in endDialog.
			if (null != Picked)
			{
				Picked(this, null);
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			endDialog();
		}

		private void endDialog()
		{
			// The delegate is copied before the null test so the test and the call see the same
			// handler list.
			EventHandler handler = Picked;
			if (null != handler)
			{
				handler(this, null);
			}
			// Closes only when the picker's parent is a ToolStripDropDown; otherwise it just
			// raises Picked.
			ToolStripDropDown tsdd = this.Parent as ToolStripDropDown;
			if (null != tsdd)
			{
				tsdd.Close();
			}
		}
	}

	internal class AngleToolBtn : ToolStripDropDown, IPainter
	{
		private TextAnglePicker control;
		/// <summary>
		/// Width taken off the right edge of the button bounds; the glyph is drawn only in the
		/// remaining area.
		/// </summary>
		private int CDROPDOWN_WIDTH = 12;

		public AngleToolBtn()
		{
			control = new TextAnglePicker();
			Items.Add(new ToolStripControlHost(control));
		}
		public int Angle
		{
			get
			{
				return control.Angle;
			}
			set
			{
				control.Angle = value;
			}
		}
		internal TextAnglePicker Control
		{
			get
			{
				return control;
			}
		}
		void IPainter.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			Rectangle area = new Rectangle(bounds.X, bounds.Y, bounds.Width - CDROPDOWN_WIDTH, bounds.Height);
			int cx = area.X + area.Width / 2;
			int cy = area.Y + area.Height / 2;
			Point center = new Point(cx, cy);

			// The previous transform is restored afterwards so the rotation does not affect later
			// drawing on this Graphics.
			Matrix prev = g.Transform;
			Matrix m = new Matrix();
			m.RotateAt(control.Angle, new PointF(center.X, center.Y));
			g.Transform = m;

			Rectangle r = area;
			// Shrinks the area by a quarter on each side plus 2 more pixels vertically, e.g. 24x20
			// becomes 12x6, for a T-shaped glyph: a vertical bar and a stroke from its midpoint.
			r.Inflate(-r.Width / 4, -r.Height / 4 - 2);
			g.SmoothingMode = SmoothingMode.HighQuality;
			g.DrawLine(SystemPens.ControlText, r.Left, r.Top, r.Left, r.Bottom);
			g.DrawLine(SystemPens.ControlText, r.Left, r.Top + r.Height / 2, r.Right, r.Top + r.Height / 2);
			g.SmoothingMode = SmoothingMode.Default;
			g.Transform.Reset();
			g.Transform = prev;

			// The hatch covers the full bounds, including the excluded strip.
			if (!enabled)
			{
				HatchPainter.FillHatchBackground(g, bounds);
			}
		}
	}
}
