using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	#region Class TextAnglePicker
	/// <summary>
	/// Track bar over the text angle, -180..180 degrees, with a sample text that turns as the thumb moves.
	/// </summary>
	internal class TextAnglePicker : UserControl
	{
		private TrackBar tbAngle;
		private FlickerFreePanel panelSample;

		public TextAnglePicker()
		{
			tbAngle = new TrackBar { Minimum = -180, Maximum = 180, SmallChange = 15, LargeChange = 45, TickFrequency = 45, Dock = DockStyle.Bottom };
			panelSample = new FlickerFreePanel { Dock = DockStyle.Fill };
			tbAngle.Scroll += (s, e) => panelSample.Invalidate();
			tbAngle.MouseUp += tbAngle_MouseUp;
			panelSample.Paint += panelSample_Paint;
			Controls.Add(panelSample);
			Controls.Add(tbAngle);
			Font = DefaultFontFactory.DefaultWinFormsFont;
			Size = new Size(160, 120);
		}

		public int Angle
		{
			get { return tbAngle.Value; }
			// An angle outside -180..180 is brought into it (370 shows as 10).
			set { tbAngle.Value = (int)Math.IEEERemainder(value, 360); }
		}

		public event EventHandler Picked;

		private void panelSample_Paint(object sender, PaintEventArgs e)
		{
			Rectangle r = panelSample.ClientRectangle;
			e.Graphics.TranslateTransform(r.Width / 2f, r.Height / 2f);
			e.Graphics.RotateTransform(-Angle);
			using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
				e.Graphics.DrawString("Abc", Font, SystemBrushes.ControlText, PointF.Empty, format);
			e.Graphics.ResetTransform();
		}

		/// <summary>
		/// Picked fires on mouse release, not while dragging; the hosting drop-down then closes.
		/// </summary>
		private void tbAngle_MouseUp(object sender, MouseEventArgs e)
		{
			Picked?.Invoke(this, EventArgs.Empty);
			(Parent as ToolStripDropDown)?.Close();
		}
	}
	#endregion

	#region Class AngleToolBtn
	internal class AngleToolBtn : ToolStripDropDown, IButtonPainter
	{
		private readonly TextAnglePicker control = new TextAnglePicker();

		public AngleToolBtn()
		{
			Items.Add(new ToolStripControlHost(control));
		}

		public TextAnglePicker Control => control;

		public int Angle
		{
			get { return control.Angle; }
			set { control.Angle = value; }
		}

		void IButtonPainter.Draw(System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The button face shows the current angle as a short line from its centre.
			var center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			float radius = Math.Min(bounds.Width, bounds.Height) / 2f - 3;
			double a = Angle * Math.PI / 180;
			g.DrawLine(SystemPens.ControlText, center.X - (float)(radius * Math.Cos(a)), center.Y + (float)(radius * Math.Sin(a)),
				center.X + (float)(radius * Math.Cos(a)), center.Y - (float)(radius * Math.Sin(a)));
			if (!enabled)
				GraphicsHelper.FillHatchBackground(g, bounds);
		}
	}
	#endregion
}
