// Written for the build: the numeric unit of a label format. SlpLabelFormat creates it for the
// item type Numeric; it prints a number of the record, drawn in the unit's font.
using System;
using System.Drawing;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	[Serializable]
	public class SlpNumericUnit : SlpLabelUnit
	{
		public SlpNumericUnit()
		{
		}

		public SlpNumericUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
			: base(nUnitType, nPrintId, setup)
		{
		}

		/// <summary>Draws the unit's text (oValue) in its font; with no text, the unit's type name.</summary>
		public override bool WinFormDraw(Graphics g, object oValue, float fScaleX, float fScaleY, int nLabelHeight)
		{
			string sText = oValue == null ? "" : oValue.ToString();
			if (sText.Length == 0)
				return base.WinFormDraw(g, oValue, fScaleX, fScaleY, nLabelHeight);
			WinFormDrawText(g, m_Rect, fScaleX, fScaleY, nLabelHeight, GetFontValue(), null, null, 0, '\0', sText);
			return true;
		}
	}
}
