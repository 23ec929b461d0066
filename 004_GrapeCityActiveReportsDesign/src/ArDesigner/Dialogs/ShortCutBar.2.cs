/*
 * Shows a vertical strip of ShortCutButton items inside a sunken double border and tracks which
 * one is selected. OnLayout stacks the buttons from top to bottom, giving each one a rectangle of
 * buttonHeight with ButtonVSpacing between them. OnPaint asks each button to draw itself and flags
 * the one whose index equals selectedIndex. The mouse-down handler hit-tests those same
 * rectangles, so layout must run before a click can match a button. A hit stores the index,
 * repaints and raises SelectionChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal partial class ShortCutBar : UserControl, IDisposable
	{
		public event EventHandler SelectionChanged;

        /// <summary>
        /// Border insets and spacing are scaled once for the whole type, using the DPI in effect
        /// when the type is first used.
        /// </summary>
        static ShortCutBar()
        {
            BorderHSize = DpiScaler.ScaleToCurrentDpiX(4);
            BorderVSize = DpiScaler.ScaleToCurrentDpiY(4);
            ButtonVSpacing = DpiScaler.ScaleToCurrentDpiY(4);
        }

		public ShortCutBar()
		{
			// The height is scaled before InitializeComponent, so the first layout already uses
			// the DPI-adjusted value; the ButtonHeight setter stores its value without scaling.
			buttonHeight = DpiScaler.ScaleToCurrentDpiY(buttonDefaultHeight);

			InitializeComponent();

			Font = new Font("Arial",8.0F);

			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, false);
		}

        protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (!disposed)
				{
					if (components != null) 
					{
						components.Dispose();
					}
                    if (buttons != null)
                        buttons.Clear();
                    if (Font != null)
                    {
                        Font.Dispose();
                        Font = null;
                    }
				}
                disposed = true;
			}
			base.Dispose( disposing );
		}

        ~ShortCutBar()
        {
            this.Dispose(false);
        }

		public int ButtonHeight
		{
			get { return buttonHeight; }
			set 
			{
				if (buttonHeight != value)
				{
					buttonHeight = value;
					Invalidate();
				}
			}
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				// Setting the index from code only repaints; SelectionChanged is raised only by a
				// mouse click.
				if (selectedIndex != value)
				{
					selectedIndex = value;
					Invalidate();
				}
			}
		}

		public ArrayList Buttons
		{
			get
			{
				if (buttons == null)
				{
					buttons = new ArrayList();
				}
				return buttons;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rc = ClientRectangle;
			Graphics g = e.Graphics;

			// The fill sits two pixels inside the edge. The two one-pixel borders drawn while
			// growing back out give dark top-left and light bottom-right edges.
			rc.Inflate(-2, -2);
			g.FillRectangle(SystemBrushes.ControlDark, rc);

			rc.Inflate(1, 1);
			ControlPaint.DrawBorder(g, rc,
				SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlLightLight, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlLightLight, 1, ButtonBorderStyle.Solid);
			rc.Inflate(1, 1);
			ControlPaint.DrawBorder(g, rc,
				SystemColors.ControlDark, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlDark, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlLight, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlLight, 1, ButtonBorderStyle.Solid);

			if (buttons == null)
				return;

			rc.Inflate(-2, -2);
			// Clipping to the inner area keeps buttons that run past the bottom from painting over
			// the border.
			g.IntersectClip(rc);
			StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat;
			format.Alignment = StringAlignment.Center;

			int n = buttons.Count;
			for (int i = 0; i < n; i++)
				((ShortCutButton)buttons[i]).Draw(g, Font, format, i == selectedIndex);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			if (buttons == null)
				return;
			RectangleF rc = ClientRectangle;
			rc.Y += BorderVSize;
			rc.X += BorderHSize;
			rc.Width -= 2 * BorderHSize;
			rc.Height = buttonHeight;

			// For example, with a height of 24 and spacing 4, the buttons start at BorderVSize,
			// BorderVSize+28 and BorderVSize+56.
			int step = buttonHeight + ButtonVSpacing;
			foreach (ShortCutButton b in buttons)
			{
				b.rect = rc;
				rc.Offset(0, step);
			}
		}

		void IDisposable.Dispose()
		{
		}
	}
}
