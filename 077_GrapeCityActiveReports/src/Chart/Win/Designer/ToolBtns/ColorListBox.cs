/*
 * An owner-drawn list box of Color values. Each row shows a bordered swatch of the color followed
 * by its name, on the highlight or window background. Item height follows the font, and the list
 * is filled by assigning an array to ColorArray.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class ColorListBox : ListBox
	{
		private const int RECT_MARGIN = 2;
		/// <summary>
		/// Text begins past the swatch border and a gap: 2 + 19 + 2 + 1 = 24, and the name is drawn
		/// 4 px further, at 28 from the row's left.
		/// </summary>
		private const int NAME_OFFSET = RECT_MARGIN+19 + RECT_MARGIN+1;
		
		public ColorListBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			adjustItemHeight();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			base.OnPaint (pe);
		}
		
		protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
		{
			bool selected = ((int)e.State & (int)DrawItemState.Selected) > 0;
			adjustItemHeight();
			if (e.Index != -1)
				DrawListBoxItem(e.Graphics, e.Bounds, e.Index, selected);
		}

		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged (e);
			adjustItemHeight();
		}

		/// <summary>
		/// Rows are the font height plus the 2 px margin above and below, for example 13 + 4 = 17.
		/// This runs on construction, on font change and before each item is drawn.
		/// </summary>
		private void adjustItemHeight()
		{
			ItemHeight = Font.Height + RECT_MARGIN*2;
		}

		new public ObjectCollection Items
		{
			get { return base.Items; }
		}
	
		public object[] ColorArray
		{
			get { return null; }
			// Assigning clears the list first, so null leaves it empty, and each element is added
			// in order with duplicates kept.
			set
			{
				Items.Clear();
				if (value != null)
				{
					for (int i=0; i<value.Length; i++)
					{
						object co = value[i];
						Items.Add(co);
					}
				}
			}
		}
	
		protected void DrawListBoxItem(Graphics g, Rectangle bounds, int index, bool selected)
		{
			if (index<0)
				return;
			if (index>=this.Items.Count)
				return;
			if(selected)
				g.FillRectangle(SystemBrushes.Highlight, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			else
				g.FillRectangle(SystemBrushes.Window, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

			// Each item must be a boxed Color, since the cast has no fallback. The 18 px fill sits
			// one pixel inside the 19 px black border.
			Color clr = (Color)this.Items[index];
			using (Brush brush = new SolidBrush(clr))
				g.FillRectangle(brush, bounds.Left+RECT_MARGIN+1, bounds.Top+RECT_MARGIN+1, 18, bounds.Height-RECT_MARGIN*2-2);
			g.DrawRectangle(Pens.Black, new Rectangle(bounds.Left+RECT_MARGIN, bounds.Top+RECT_MARGIN, 19, bounds.Height - RECT_MARGIN*2-1));
			g.DrawString(clr.Name, SystemInformation.MenuFont, SystemBrushes.ControlText, bounds.Left+NAME_OFFSET+4, bounds.Top);
		}
	}
}
