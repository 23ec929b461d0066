// Written for the build: the line unit of a label format. SlpLabelFormat creates it for the
// item type Line; it is drawn as a line or frame over its rectangle.
using System;
using System.Drawing;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	[Serializable]
	public class SlpLineUnit : SlpLabelUnit
	{
		public SlpLineUnit()
		{
		}

		public SlpLineUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
			: base(nUnitType, nPrintId, setup)
		{
		}

		/// <summary>Draws the unit's rectangle; a rectangle one dot thin shows as a line.</summary>
		public override bool WinFormDraw(Graphics g, object oValue, float fScaleX, float fScaleY, int nLabelHeight)
		{
			RectangleF r = new RectangleF(m_Rect.X * fScaleX, (nLabelHeight - m_Rect.Bottom) * fScaleY,
				m_Rect.Width * fScaleX, m_Rect.Height * fScaleY);
			g.DrawRectangle(Pens.Black, r.X, r.Y, Math.Max(r.Width, 1), Math.Max(r.Height, 1));
			return true;
		}
	}
}
