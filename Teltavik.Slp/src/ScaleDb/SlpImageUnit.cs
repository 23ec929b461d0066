// Written for the build: the image unit of a label format. SlpLabelFormat creates it for the
// item type Image; it prints a logo of the format (the designer hands it the logo list).
using System;
using System.Drawing;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	[Serializable]
	public class SlpImageUnit : SlpLabelUnit
	{
		public SlpImageUnit()
		{
		}

		public SlpImageUnit(int nUnitType, int nPrintId, SlpSetupLabel setup)
			: base(nUnitType, nPrintId, setup)
		{
		}
	}
}
