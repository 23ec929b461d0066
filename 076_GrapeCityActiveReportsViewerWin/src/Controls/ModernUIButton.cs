/*
 * Draws a button that is flat with white text in Touch mode, with a rounded body whose fill
 * follows the enabled state. In any other mode it is a standard bordered white button. SetMode
 * stores the mode and sets the colors and style, and OnPaint checks the stored mode to choose
 * between rounded and default painting.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Button with a rounded look in touch mode.
	/// </summary>
	internal class ModernUIButton : Button
	{
		private UITheme _mode = UITheme.Touch;

		public ModernUIButton()
		{
			SetMode(_mode);
		}

		public void SetMode( UITheme mode )
		{
			_mode = mode;

			if ( mode == UITheme.Touch )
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

		protected override void OnPaint(PaintEventArgs pevent)
		{
			if ( _mode == UITheme.Touch )
			{
				pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				pevent.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				pevent.Graphics.FillRectangle(new SolidBrush(Color.White), pevent.ClipRectangle);

				// Clipping to a rectangle inset 3 pixels on each side leaves the white fill as a
				// margin around the rounded shape.
				var cr = new Region(CreateRoundedRect(new Rectangle(3, 3, Width - 6, Height - 6)));
				pevent.Graphics.Clip = cr;

				//background
				if ( Enabled )
				{
					// BackColor is assigned only when it differs, so repeated paints do not set it
					// again.
					if ( BackColor != ModernColors.Main )
					{
						BackColor = ModernColors.Main;
					}
				}
				else
				{
					if ( BackColor != ModernColors.Secondary )
					{
						BackColor = ModernColors.Secondary;
					}	
				}
				// Mono's button paints no background in OnPaint: the rounded shape gets its colour here.
				pevent.Graphics.FillRectangle(new SolidBrush(BackColor), pevent.ClipRectangle);

				base.OnPaint(pevent);
			}
			else
			{
				base.OnPaint(pevent);
			}
		}

		/// <summary>
		/// Joins four 90-degree arcs in 6x6 squares (radius 3), clockwise from the top left; for a
		/// 94x24 rectangle at (3,3), the right arcs start at X 91 and the bottom arcs at Y 21.
		/// </summary>
		private static GraphicsPath CreateRoundedRect(Rectangle rect)
		{
			var loc = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
			const int pixel = 3;
			var sz = new Size(pixel * 2, pixel * 2);
			var arc = new Rectangle(loc.Location, sz);
			var path = new GraphicsPath();

			//top left
			path.AddArc(arc, 180, 90);

			//top right
			arc.X = loc.Right - pixel * 2;
			path.AddArc(arc, 270, 90);

			//bottom right
			arc.Y = loc.Bottom - pixel * 2;
			path.AddArc(arc, 0, 90);

			//bottom left
			arc.X = loc.Left;
			path.AddArc(arc, 90, 90);

			path.CloseFigure();
			return path;
		}
	}
}
