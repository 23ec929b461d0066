/*
 * An owner-drawn list box whose items must be Color values, each drawn as a bordered swatch
 * followed by the colour's name. Item height is kept at the font height plus 4. It is recalculated
 * on construction, on font change and before every item draw. ColorArray only supports setting,
 * and replaces the whole item list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Graphics = System.Drawing.Graphics;
	internal class ColorListBox : ListBox
	{
		
		#region Constructor
		public ColorListBox() : base()
		{
			// OwnerDrawFixed makes OnDrawItem draw every item at the single ItemHeight.
			this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			adjustItemHeight();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);  
		}
		#endregion


		#region Private Methods
		private const int RECT_MARGIN = 2;
		private const int NAME_OFFSET = 24;

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			bool selected = ((e.State & DrawItemState.Selected) > 0);
			
			adjustItemHeight();
			// An index of -1 carries no item, so nothing is drawn.
			if (e.Index == -1)
				return;
			
			DrawListBoxItem(e.Graphics, e.Bounds, e.Index, selected);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			adjustItemHeight();
		}
		
		/// <summary>
		/// Adjust height of each ListBox item
		/// </summary>
		private void adjustItemHeight()
		{
			// For example, a font height of 13 gives items 17 pixels tall.
			this.ItemHeight = (Font.Height+4);
		}

		
		/// <summary>
		/// This hides the base member but returns the same collection.
		/// </summary>
		public new ListBox.ObjectCollection Items
		{
			get	{ return base.Items; }
		}
		
		#endregion
		public object[] ColorArray
		{
			// The getter always returns null.
			get{ return null; }
			set
			{
				// A null array just leaves the list empty; otherwise the elements are added in
				// array order, duplicates included.
				this.Items.Clear();
				if( value != null)
					for (int i=0; i<value.Length; i++)
						this.Items.Add(value[i]);
			}
		}



		protected void DrawListBoxItem(Graphics g, Rectangle bounds, int index, bool selected)
		{
			if( index < 0 || index >= this.Items.Count )
				return;
				
			if( selected )
				g.FillRectangle( SystemBrushes.Highlight, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			else
				g.FillRectangle( SystemBrushes.Window, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			
			// This unboxing cast throws unless the item is a Color.
			Color object_color = (Color)Items[index];
			using( Brush brush=new SolidBrush(object_color) )
			{
				// With the item at top 0 and 17 pixels high, the fill covers (3,3) with a size of
				// 18x11, which sits just inside the border drawn next, at (2,2) with a size of
				// 19x12.
				g.FillRectangle(brush, 
					bounds.Left + RECT_MARGIN + 1, 
					bounds.Top + RECT_MARGIN + 1, 
					NAME_OFFSET-RECT_MARGIN*2-2, 
					bounds.Height-RECT_MARGIN*2-2);
			}
			g.DrawRectangle( Pens.Black, 
				new Rectangle( 
				bounds.Left + RECT_MARGIN, 
				bounds.Top + RECT_MARGIN, 
				NAME_OFFSET-RECT_MARGIN*2-1, 
				bounds.Height-RECT_MARGIN*2-1
				) 
				);
			// The name starts at x = 28, to the right of the swatch. It uses the system menu font,
			// not the control Font that sets the item height.
			g.DrawString( 
				object_color.Name, 
				System.Windows.Forms.SystemInformation.MenuFont, 
				System.Drawing.SystemBrushes.ControlText, 
				new Point( bounds.Left+NAME_OFFSET+4 ,bounds.Top)
				);
		}
	}
}
