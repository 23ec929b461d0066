/*
 * A vertical bar of stacked image-and-caption buttons, drawn by hand. ShortCutBar keeps an
 * ArrayList of ShortCutButton items. OnLayout assigns each button a rectangle from top to bottom,
 * and OnPaint asks each button to draw itself in that rectangle. A mouse press hit-tests the same
 * rectangles to set the selected index and raise SelectionChanged. Spacing and button height are
 * DPI-scaled when the handle is created, unless ButtonHeight was set explicitly. A button's rect
 * stays empty until a layout pass runs, so it is neither drawn in place nor clickable before then.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	internal class ShortCutButton
	{
		private string caption;
		private Bitmap bitmap;
		/// <summary>
		/// Set by ShortCutBar.OnLayout and used both as the drawing area and as the mouse hit-test
		/// area.
		/// </summary>
		public RectangleF rect;
		private int _imageSize = 48;

		public ShortCutButton(string caption, Bitmap image)
		{
			this.caption = caption;
			this.bitmap = image;
			// The 48-pixel icon size is scaled once here, so the icon is a fixed square whatever
			// the button height.
			_imageSize = DpiScaler.Scale(_imageSize);
		}

		public void Draw(Graphics graphics, Font font, StringFormat format, bool selected)
		{
			RectangleF rect = this.rect;
			int BORDER_HSIZE = 1;
			int BORDER_VSIZE = 4;
			if (selected)
			{
				ControlPaint.DrawBorder(graphics, Rectangle.Round(rect),
					SystemColors.ControlDarkDark, BORDER_HSIZE, ButtonBorderStyle.Solid,
					SystemColors.ControlDarkDark, BORDER_HSIZE, ButtonBorderStyle.Solid,
					SystemColors.ControlLightLight, BORDER_HSIZE, ButtonBorderStyle.Solid,
					SystemColors.ControlLightLight, BORDER_HSIZE, ButtonBorderStyle.Solid);
			}
			// Shrinks the area by 4 on each side after the selection border is drawn, so the
			// content sits inside that border.
			rect.Inflate(-BORDER_VSIZE, -BORDER_VSIZE);
			float textHeight = font.GetHeight(graphics);
			RectangleF imageRect = rect;
			// The image area is what is left above the caption; e.g. a 72-high button shrinks to
			// 64, and with a 13-pixel font the image area is 64 - 13 - 8 = 43 high, with the icon
			// centered in it.
			imageRect.Height -= textHeight + BORDER_VSIZE*2;

			graphics.DrawImage(bitmap,
				imageRect.Left + (imageRect.Width - _imageSize)/2,
				imageRect.Top + (imageRect.Height - _imageSize)/2,
				_imageSize,
				_imageSize);
			RectangleF textRect = rect;
			// The caption starts one border gap below the image area and is one font line tall.
			textRect.Y = imageRect.Bottom + BORDER_VSIZE;
			textRect.Height = textHeight;
			graphics.DrawString(this.caption, font, SystemBrushes.ControlLight, textRect,
				format);
		}
	}

	internal class ShortCutBar : System.Windows.Forms.UserControl, IDisposable
	{
		private System.ComponentModel.Container components = null;
		private const int BORDER_HSIZE = 4;
		private const int BORDER_VSIZE = 4;
		private const int BUTTON_VSPACING = 4;
		private const int buttonDefaultHeight = 72;
		//Our Scaled values that change in OnHandleCreated
		private int BorderHSize = BORDER_HSIZE;
		private int BorderVSize = BORDER_VSIZE;
		private int ButtonVSpacing = BUTTON_VSPACING;
		private int buttonHeight = buttonDefaultHeight;
		/// <summary>
		/// Records that ButtonHeight was assigned, so OnHandleCreated keeps that value instead of
		/// the scaled default.
		/// </summary>
		private bool buttonHeightSet = false;
		private int selectedIndex;
		/// <summary>
		/// Created lazily by the Buttons getter; while it is null, layout, painting of buttons and
		/// mouse handling all return early.
		/// </summary>
		private System.Collections.ArrayList buttons;
		private bool disposed = false;

		public event EventHandler SelectionChanged;

		public ShortCutBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            this.Font = new Font("Arial", 8);
			this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			// Not selectable, so the bar does not take keyboard focus.
			this.SetStyle(ControlStyles.Selectable, false);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			//Scale all our controls and variables
			if (!DesignMode)
			{
				// Scaled against this control once its handle exists; skipped in the designer so
				// design-time values stay unscaled.
				BorderHSize = DpiScaler.Scale(this, BORDER_HSIZE);
				BorderVSize = DpiScaler.Scale(this, BORDER_VSIZE);
				ButtonVSpacing = DpiScaler.Scale(this, BUTTON_VSPACING);
				if (!buttonHeightSet)
					buttonHeight = DpiScaler.Scale(this, buttonDefaultHeight);
			}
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
					{
						buttons.Clear();
					}
					if (this.Font != null)
					{
						this.Font.Dispose();
						this.Font = null;
					}
				}

				disposed = true;
			}
			base.Dispose(disposing);
		}

		~ShortCutBar()
		{
			Dispose(false);
		}

		/// <summary>
		/// Get scaled button height
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ButtonHeight
		{
			get
			{
				return this.buttonHeight;
			}
			set
			{
				// Set before the comparison, so assigning the current value still marks the height
				// as explicit.
				buttonHeightSet = true;
				if (buttonHeight != value)
				{
					buttonHeight = value;
					this.Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SelectedIndex
		{
			get
			{
				return this.selectedIndex;
			}
			set
			{
				// No range check is made; an index matching no button leaves every button drawn
				// unselected.
				if (this.selectedIndex != value)
				{
					this.selectedIndex = value;
					this.Invalidate();
				}
			}
		}

		public ArrayList Buttons
		{
			get
			{
				if (this.buttons == null)
					this.buttons = new ArrayList();
				return this.buttons;
			}
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			Rectangle rect = this.ClientRectangle;
			Graphics graphics = pevent.Graphics;
			// Fills a background inset by 2, then draws two 1-pixel bevel frames, each one pixel
			// further out.
			rect.Inflate(-2, -2);
			graphics.FillRectangle(SystemBrushes.ControlDark, rect);
			rect.Inflate(1, 1);
			ControlPaint.DrawBorder(graphics, rect, SystemColors.ControlDarkDark, 1,
				ButtonBorderStyle.Solid, SystemColors.ControlDarkDark, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlLightLight, 1, ButtonBorderStyle.Solid, SystemColors.ControlLightLight, 1,
				ButtonBorderStyle.Solid);
			rect.Inflate(1, 1);
			ControlPaint.DrawBorder(graphics, rect, SystemColors.ControlDark, 1,
				ButtonBorderStyle.Solid, SystemColors.ControlDark, 1, ButtonBorderStyle.Solid,
				SystemColors.ControlLight, 1, ButtonBorderStyle.Solid, SystemColors.ControlLight, 1,
				ButtonBorderStyle.Solid);
			if (this.buttons == null)
				return;
			rect.Inflate(-2, -2);
			// Button drawing is clipped to the area inside the frames.
			graphics.IntersectClip(rect);

			// Cloned so that setting Alignment does not change the shared GenericDefault instance.
			StringFormat stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
			stringFormat.Alignment = StringAlignment.Center;
			int buttonCount = this.buttons.Count;
			for (int i = 0; i < buttonCount; i++)
				((ShortCutButton)this.buttons[i]).Draw(graphics, this.Font, stringFormat, i == this.selectedIndex);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			if (this.buttons == null)
				return;
			RectangleF rect = this.ClientRectangle;
			rect.Y += (float)BorderVSize;
			rect.X += (float)BorderHSize;
			rect.Width -= (float)(2 * BorderHSize);
            rect.Height = buttonHeight;
			// Each button sits one height plus spacing below the last; with unscaled values the
			// buttons start at y = 4, 80, 156.
			int totalHeight = buttonHeight + ButtonVSpacing; 
			foreach (ShortCutButton button in this.buttons)
			{
				button.rect = rect;
				rect.Offset(0, totalHeight);
			}
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Size = new System.Drawing.Size(144, 376);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShortCutBar_MouseDown);
        }
		#endregion

		private void ShortCutBar_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.buttons == null)
				return;
			int buttonCount = this.buttons.Count;
			for (int i = 0; i < buttonCount; i++)
			{
				// The first button whose rectangle contains the point wins; clicks in the gaps
				// change nothing.
				if (((ShortCutButton)this.buttons[i]).rect.Contains(e.X, e.Y))
				{
					// The event is raised here even when the clicked button was already selected.
					this.selectedIndex = i;
					this.Invalidate(false);
					if (this.SelectionChanged != null)
						this.SelectionChanged(this, EventArgs.Empty);
					break;
				}
			}
		}

		/// <summary>
		/// Routes the interface call to Component.Dispose, which ends in Dispose(true) above.
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose();
		}
	}
}
