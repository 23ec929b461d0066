/*
 * Draws a vertical strip of image-and-caption buttons with a sunken bevel border and tracks which
 * one is selected. ShortCutBar owns an untyped list of ShortCutButton items: OnLayout writes each
 * button's rect, OnPaint calls each button's Draw, and a mouse press hit-tests those rects to
 * change the selection and raise SelectionChanged. Spacing, borders and button height start as
 * unscaled defaults and are DPI-scaled once, when the window handle is created.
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
		/// Assigned by ShortCutBar.OnLayout, and read both when drawing and when hit-testing mouse
		/// clicks.
		/// </summary>
		public RectangleF rect;
		private int _imageSize = 48;

		public ShortCutButton(string caption, Bitmap image)
		{
			this.caption = caption;
			bitmap = image;
			// Replaces the 48-pixel default with the DPI-scaled size, so icons are drawn at that
			// size whatever the bitmap's own size.
			_imageSize = DpiScaling.Scale(48);
		}

		public void Draw(Graphics graphics, Font font, StringFormat format, bool selected)
		{
			RectangleF btnRect = rect;
			if(selected)
			{
				ControlPaint.DrawBorder(graphics, Rectangle.Round(btnRect), SystemColors.ControlDarkDark,1, ButtonBorderStyle.Solid,
					SystemColors.ControlDarkDark,1, ButtonBorderStyle.Solid, 
					SystemColors.ControlLightLight,1, ButtonBorderStyle.Solid,
					SystemColors.ControlLightLight,1, ButtonBorderStyle.Solid);
			}
			// After the 4-pixel inset, the bottom strip one font-height tall holds the caption and
			// the rest centres the image. For a 136x80 rect and a 13-pixel font, the area is
			// 128x72 and the image area is 128x59, so a 48-pixel icon sits 40 across and 5.5 down.
			btnRect.Inflate(-4, -4);
			var textSize = font.Height;

			RectangleF imageRect = btnRect;
			imageRect.Height -= textSize;
			graphics.DrawImage(bitmap, imageRect.Left + (imageRect.Width - _imageSize) / 2, imageRect.Top + (imageRect.Height - _imageSize) / 2, _imageSize, _imageSize);

			RectangleF captionRect = btnRect;
			captionRect.Y = imageRect.Bottom;
			captionRect.Height = textSize;
			graphics.DrawString(caption, font, SystemBrushes.ControlLight, captionRect, format);
		}
	}

	/// <summary>
	/// Summary description for ShortCutBar.
	/// </summary>
	internal class ShortCutBar : UserControl, IDisposable
	{
		/// <summary>
		/// Unscaled defaults. The matching fields below hold the values actually used, scaled in
		/// OnHandleCreated.
		/// </summary>
		private const int BORDER_HSIZE = 4;
		private const int BORDER_VSIZE = 4;
		private const int BUTTON_VSPACING = 4;
		private const int buttonDefaultHeight = 60;

		private int BorderHSize = 4;
		private int BorderVSize = 4;
		private int ButtonVSpacing = 4;
		private int buttonHeight = 60;
		/// <summary>
		/// Set by the ButtonHeight setter so that DPI scaling does not overwrite a caller's height.
		/// </summary>
		private bool buttonHeightSet = false;

		public event EventHandler SelectionChanged = null;

		private int selectedIndex = 0;
		private ArrayList buttons = null;
		private Container components = null;
		private bool disposed = false;

		public ShortCutBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// This control creates this font and disposes it in Dispose.
			Font = new Font("Arial", 8); 

			SetStyle(ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint |
				ControlStyles.DoubleBuffer |
				ControlStyles.ResizeRedraw, true);
			// Clicking selects a button but does not give the control keyboard focus.
			SetStyle(ControlStyles.Selectable, false);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (!DesignMode)
			{
				BorderHSize = DpiScaling.Scale(this, BORDER_HSIZE);
				BorderVSize = DpiScaling.Scale(this, BORDER_VSIZE);
				ButtonVSpacing = DpiScaling.Scale(this, BUTTON_VSPACING);
				// Scaling runs only at handle creation and outside the designer; a ButtonHeight
				// set by the caller is kept as given.
				if (!buttonHeightSet)
					buttonHeight = DpiScaling.Scale(this, buttonDefaultHeight);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The disposed flag keeps the list clearing and font disposal from running twice.
				if (!disposed)
				{
					if(components != null)
					{
						components.Dispose();
					}
					if(buttons != null)
					{
						buttons.Clear();
					}
					if (Font != null)
					{
						Font.Dispose();
						Font = null;
					}
				}
				disposed = true;
			}
			base.Dispose(disposing);
		}

		~ShortCutBar()
		{
			// A finalizer call passes false, so only base.Dispose runs and no managed objects are
			// touched.
			Dispose(false);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ButtonHeight
		{
			get
			{
				return buttonHeight;
			}
			set
			{
				buttonHeightSet = true;
				if(buttonHeight != value)
				{
					buttonHeight = value;
					Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				// Setting this only repaints and does not raise SelectionChanged. An index outside
				// the list highlights no button.
				if(selectedIndex != value)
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
				// Created on first access. Callers add ShortCutButton items here, and each gets
				// its rect on the next layout pass.
				if(buttons == null)
				{
					buttons = new ArrayList();
				}
				return buttons;
			}
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			Rectangle rect = ClientRectangle;
			Graphics graph = pevent.Graphics;

			// Fills the area two pixels inside the client edge, then draws two bevel outlines
			// outward over the skipped pixels to form a sunken border.
			rect.Inflate(-2, -2);
			graph.FillRectangle(SystemBrushes.ControlDark, rect);
			rect.Inflate(1, 1);
			ControlPaint.DrawBorder(graph, rect, SystemColors.ControlDarkDark,1, ButtonBorderStyle.Solid,
				SystemColors.ControlDarkDark,1, ButtonBorderStyle.Solid, 
				SystemColors.ControlLightLight,1, ButtonBorderStyle.Solid,
				SystemColors.ControlLightLight,1, ButtonBorderStyle.Solid);
			rect.Inflate(1, 1);
			ControlPaint.DrawBorder(graph, rect, SystemColors.ControlDark,1, ButtonBorderStyle.Solid,
				SystemColors.ControlDark,1, ButtonBorderStyle.Solid, 
				SystemColors.ControlLight,1, ButtonBorderStyle.Solid,
				SystemColors.ControlLight,1, ButtonBorderStyle.Solid);

			if(buttons == null)
			{
				return;
			}

			// Clipping to the inner area keeps buttons laid out past the bottom edge from painting
			// over the border.
			rect.Inflate(-2, -2);
			graph.IntersectClip(rect);

			StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat;
			format.Alignment = StringAlignment.Center;

			int btnCount = buttons.Count;
			for(int i=0; i<btnCount; i++) 
			{
				((ShortCutButton)buttons[i]).Draw(graph, Font, format, i==selectedIndex);
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			if(buttons == null) 
			{
				return;
			}

			// Buttons are stacked from the top border at a step of height plus spacing. With
			// client width 144, borders 4, height 60 and spacing 4, each is 136 wide at x 4, with
			// tops at 4, 68 and 132.
			RectangleF rect = (RectangleF)ClientRectangle;
			rect.Y += BorderVSize;
			rect.X += BorderHSize;
			rect.Width -= 2*BorderHSize;
			rect.Height = buttonHeight;
			var offset = buttonHeight + ButtonVSpacing;
			foreach(ShortCutButton btn in buttons)
			{
				btn.rect = rect;
				rect.Offset(0, offset);
			}
		}

		private void InitializeComponent()
		{
			this.Size = new System.Drawing.Size(144, 376);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShortCutBar_MouseDown);

		}

		private void ShortCutBar_MouseDown(object sender, MouseEventArgs e)
		{
			if(buttons == null)
			{
				return;
			}

			int btnCount = buttons.Count;
			for(int i=0; i<btnCount; i++)
			{
				// The first button whose rect contains the point wins. A click on empty space
				// changes nothing and raises no event.
				if(((ShortCutButton)buttons[i]).rect.Contains(e.X, e.Y))
				{
					selectedIndex = i;
					Invalidate(false);

					// The event is raised even when the clicked button was already selected.
					if(SelectionChanged != null)
					{
						SelectionChanged(this, EventArgs.Empty);
					}
					break;
				}
			}
		}
		#region IDisposable Members
		/// <summary>
		/// The explicit interface member runs the Control.Dispose path, as Dispose() does.
		/// </summary>
		void IDisposable.Dispose()
		{
			// Runs Control.Dispose(), which calls Dispose(true) above.
			Dispose();
		}
		#endregion
	}
}
