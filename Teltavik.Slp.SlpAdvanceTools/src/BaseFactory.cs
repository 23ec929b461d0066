// Shape factory of the label designer (written from its callers in this part): the tool that
// PanelDesign uses while the mouse drags a rectangle. CreateInMiddle follows the drag and shows
// the rectangle, keeping its corners in ptStart (top left) and ptEnd (bottom right); CreateShape
// then makes the shape for that rectangle, or returns null.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public abstract class BaseFactory
	{
		protected PanelDesign panelDesign;
		protected Point ptStart;
		protected Point ptEnd;
		private Rectangle m_LastRect = Rectangle.Empty;

		protected BaseFactory(PanelDesign panel_design)
		{
			panelDesign = panel_design;
		}

		public abstract Shape CreateShape();

		public virtual void CreateInMiddle(Graphics g, Point pt_original, Point pt_middle)
		{
			ptStart = new Point(Math.Min(pt_original.X, pt_middle.X), Math.Min(pt_original.Y, pt_middle.Y));
			ptEnd = new Point(Math.Max(pt_original.X, pt_middle.X), Math.Max(pt_original.Y, pt_middle.Y));
			Rectangle rect = Rectangle.FromLTRB(ptStart.X, ptStart.Y, ptEnd.X, ptEnd.Y);

			if (!m_LastRect.IsEmpty)
			{
				Rectangle old = m_LastRect;
				old.Inflate(2, 2);
				panelDesign.Invalidate(old, true);
				panelDesign.Update();
			}
			using (Pen pen = new Pen(Color.DarkRed))
			{
				pen.DashStyle = DashStyle.Dash;
				g.DrawRectangle(pen, rect);
			}
			m_LastRect = rect;
		}
	}
}
