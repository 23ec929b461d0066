/*
 * Owner-drawn list box whose items are Colors. Each row shows a framed swatch and then the
 * colour's name, and the row height tracks the font height plus margins. Setting ColorArray
 * replaces all items, and a null array simply empties the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Summary description for ColorListBox.
	/// </summary>
	internal class ColorListBox : ListBox
	{
		public ColorListBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			adjustItemHeight();
		}

		protected override void OnPaint (PaintEventArgs pe)
		{
			base.OnPaint (pe);
		}

		protected override void OnDrawItem (DrawItemEventArgs e)
		{
			bool selected = ((e.State & DrawItemState.Selected) > 0);
			// Recomputed on every draw as well as on font changes, so ItemHeight follows the
			// current Font.
			adjustItemHeight();
			if (e.Index != -1)
				DrawListBoxItem(e.Graphics, e.Bounds, e.Index, selected);
		}

		private const int RECT_MARGIN = 2;
		private const int NAME_OFFSET = 24;

		protected override void OnFontChanged (EventArgs e)
		{
			base.OnFontChanged (e);
			adjustItemHeight();
		}

		private void adjustItemHeight()
		{
			// A font height of 13 gives rows 17 pixels high.
			this.ItemHeight = this.Font.Height + 2*RECT_MARGIN;
		}

		public new ObjectCollection Items { get { return base.Items; } }

		public object[] ColorArray
		{
			get { return null; }
			set {
				Items.Clear();
				if (value != null)
					for (int i=0; i < value.Length; i++)
					{
						object o = value[i];
						Items.Add(o);
					}
			}
		}


		protected void DrawListBoxItem(Graphics g, Rectangle bounds, int index, bool selected)
		{
			if ((index >= 0) && (index < Items.Count))
			{
				// draw backround
				if (selected)
					g.FillRectangle(SystemBrushes.Highlight, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				else 
					g.FillRectangle(SystemBrushes.Window, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

				// Every item must be a Color, or this cast throws.
				Color clr = (Color)Items[index];

				// draw color
				using (Brush brush = new SolidBrush(clr))
					g.FillRectangle(brush, bounds.Left+RECT_MARGIN+1, 
						bounds.Top+RECT_MARGIN+1, NAME_OFFSET-2*RECT_MARGIN-2, bounds.Height-2*RECT_MARGIN-2);

				// draw rect
				g.DrawRectangle(Pens.Black, new Rectangle(bounds.Left+RECT_MARGIN, bounds.Top+RECT_MARGIN,  
					NAME_OFFSET-2*RECT_MARGIN-1, bounds.Height-2*RECT_MARGIN-1));

				// The name starts 28 pixels from the left and uses the menu font rather than the
				// control's Font.
				g.DrawString(clr.Name, SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(bounds.Left+NAME_OFFSET+RECT_MARGIN*2, bounds.Top));
			}
		}

	}
}
