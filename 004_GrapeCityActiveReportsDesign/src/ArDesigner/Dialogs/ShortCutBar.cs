/*
 * A vertical strip of selectable buttons that the control draws itself. OnLayout stacks the
 * ShortCutButton items in Buttons from the top and stores each one's rectangle in its rect field.
 * OnPaint draws a sunken double border, then has each button draw itself, flagging the one at
 * selectedIndex. A mouse press hit-tests those rectangles, updates the selection and raises
 * SelectionChanged. Borders, spacing and button height are scaled to the current DPI.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal partial class ShortCutBar : System.Windows.Forms.UserControl, IDisposable
	{
		private int buttonHeight = buttonDefaultHeight;
		private ArrayList buttons;
		private int selectedIndex;
		private const int buttonDefaultHeight = 26;
		private static int BorderVSize;
		private static int BorderHSize;
		private static int ButtonVSpacing;
		private bool disposed;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event System.EventHandler SelectionChanged;

		/// <summary>
		/// These values are computed once, on first use of the type, and are shared by every
		/// instance.
		/// </summary>
		static ShortCutBar()
		{
			BorderHSize = DpiScaler.ScaleToCurrentDpiX(4);
			BorderVSize = DpiScaler.ScaleToCurrentDpiY(4);
			ButtonVSpacing = DpiScaler.ScaleToCurrentDpiY(4);
		}
		
		public ShortCutBar()
		{
			this.buttonHeight = DpiScaler.ScaleToCurrentDpiY(buttonDefaultHeight);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.Font = new Font("Arial",8f);
			// With UserPaint and double buffering, OnPaint draws the whole surface. ResizeRedraw
			// repaints after a resize, and clearing Selectable keeps clicks from moving focus to
			// the bar.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The flag stops a second Dispose(true) from disposing the Font again.
				if(!disposed)
				{
					if(components != null)
					{
						components.Dispose();
					}
					if (buttons != null)
					{
						buttons.Clear();
					}
					if(this.Font!=null)
					{
						this.Font.Dispose();
						this.Font=null;	
					}
				}
				disposed=true;
			}
			base.Dispose( disposing );
		}
		~ShortCutBar()
		{
			Dispose(false);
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set 
			{
				// Only repaints: SelectionChanged is not raised and the value is not
				// range-checked, so an out-of-range index highlights no button.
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
				// Created on first read; until then layout, painting and clicks all return early.
				if (buttons == null)
					buttons = new ArrayList();
				return buttons;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;
			Graphics g = e.Graphics;

			// On a 144x376 client area, the fill covers the area inset by 2 pixels. The inner
			// border sits 1 pixel in and the outer border lies on the edge. Dark top and left
			// edges with light bottom and right edges give a sunken look.
			rect.Inflate(-2, -2);
			g.FillRectangle(SystemBrushes.ControlDark, rect);

			rect.Inflate(1, 1);
			ControlPaint.DrawBorder(
				g,
				rect,
				SystemColors.ControlDarkDark,
				1, ButtonBorderStyle.Solid,
				SystemColors.ControlDarkDark,
				1, ButtonBorderStyle.Solid,
				SystemColors.ControlLightLight,
				1, ButtonBorderStyle.Solid,
				SystemColors.ControlLightLight,
				1, ButtonBorderStyle.Solid);

			rect.Inflate(1, 1);
			ControlPaint.DrawBorder(
				g,
				rect,
				SystemColors.ControlDark,
				1, ButtonBorderStyle.Solid,
				SystemColors.ControlDark,
				1, ButtonBorderStyle.Solid,
				SystemColors.ControlLight,
				1, ButtonBorderStyle.Solid,
				SystemColors.ControlLight,
				1, ButtonBorderStyle.Solid);


			if (buttons == null)
				return;

			
			rect.Inflate(-2, -2);
			// Buttons reaching past the inner border are cut off here.
			g.IntersectClip(rect);

			StringFormat format = (StringFormat.GenericDefault.Clone() as StringFormat);
			format.Alignment = StringAlignment.Center;

			int count = buttons.Count;
			for (int i = 0; i < count; i++) 
			{
				ShortCutButton button = (ShortCutButton)(buttons[i]);
				button.Draw(g, this.Font, format, (i == selectedIndex));
			}
		}

		protected override void OnLayout(LayoutEventArgs ea)
		{
			if (buttons == null)
				return;

			RectangleF rect = this.ClientRectangle;
			// With a 4-pixel border, 26-pixel buttons and 4-pixel spacing, the buttons start at 4,
			// 34, 64 and so on.
			rect.Y += BorderVSize;
			rect.X += BorderHSize;
			rect.Width -= (2*BorderHSize);
			rect.Height = buttonHeight;
			int offset = buttonHeight + ButtonVSpacing;
			foreach (ShortCutButton button in buttons) 
			{
				button.rect = rect;
				rect.Offset(0, offset);
			}
		}

		private void ShortCutBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (buttons == null)
				return;

			int count = buttons.Count;
			for (int i = 0; i < count; i++) 
			{
				ShortCutButton button = (ShortCutButton)(buttons[i]);
				// The first matching button wins, and clicks in gaps or on borders change nothing.
				if (button.rect.Contains(e.X, e.Y)) 
				{
					selectedIndex = i;
					Invalidate(false);
                    // The event fires on every hit, even when the clicked button was already
                    // selected.
                    if (SelectionChanged == null)
						break;
					SelectionChanged(this, EventArgs.Empty);
					break;
				}
			}
		}
		#region IDisposable Members
		/// <summary>
		/// Calls made through an IDisposable reference land here and do nothing. Dispose() called
		/// on the control itself still reaches Dispose(bool).
		/// </summary>
		void IDisposable.Dispose()
		{
		}
		#endregion
	}
}
