/*
 * A button with two looks chosen through SetMode: a flat, borderless Modern style and a standard
 * bordered style. In Modern mode, OnPaint clears the area to white, clips drawing to a rounded
 * rectangle inset by 3 pixels, and sets the back colour to the main or secondary colour depending
 * on Enabled. Base painting then runs inside that clip.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common.Model;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class ModernUIButton : Button
	{
		private UITheme _mode = UITheme.Modern;

		public ModernUIButton()
		{
			SetMode(_mode);
		}

		public void SetMode(UITheme mode)
		{
			_mode = mode;

			if (mode == UITheme.Modern)
			{
				BackColor = ModernColors.Main;

				FlatStyle = FlatStyle.Flat;
				ForeColor = Color.White;
				FlatAppearance.BorderSize = 0;
			}
			else
			{
				BackColor = Color.White;

				FlatStyle = FlatStyle.Standard;
				ForeColor = SystemColors.ControlText;
				FlatAppearance.BorderSize = 1;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_mode == UITheme.Modern)
			{
				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				e.Graphics.FillRectangle(new SolidBrush(Color.White), e.ClipRectangle);

				var region = new Region(CreateRoundedRect(new Rectangle(3, 3, Width - 6, Height - 6)));

				e.Graphics.Clip = region;

				// BackColor is assigned only when it differs, so painting does not keep setting a
				// new colour each time it runs.
				if (Enabled)
				{
					if (BackColor != ModernColors.Main)
					{
						BackColor = ModernColors.Main;
					}
				}
				else
				{
					if (BackColor != ModernColors.Secondary)
					{
						BackColor = ModernColors.Secondary;
					}
				}

				base.OnPaint(e);
			}
			else
			{
				base.OnPaint(e);
			}
		}

		/// <summary>
		/// Four 90-degree arcs of diameter 6 are added clockwise from the top-left corner. For a
		/// 100x30 button the inset rectangle is (3,3,94,24), so the arcs sit at (3,3), (91,3),
		/// (91,21) and (3,21).
		/// </summary>
		private static GraphicsPath CreateRoundedRect(Rectangle baseRect)
		{
			var gPath = new Rectangle(baseRect.Left, baseRect.Top, baseRect.Width, baseRect.Height);
			int dia = 3 * 2;
			Size size = new Size(dia, dia);
			Rectangle arc = new Rectangle(gPath.Location, size);
			GraphicsPath path = new GraphicsPath();
			path.AddArc(arc, 180, 90);

			arc.X = gPath.Right - dia;
			path.AddArc(arc, 270, 90);

			arc.Y = gPath.Bottom - dia;
			path.AddArc(arc, 0, 90);

			arc.X = gPath.Left;
			path.AddArc(arc, 90, 90);

			path.CloseFigure();

			return path;
		}
	}
}
