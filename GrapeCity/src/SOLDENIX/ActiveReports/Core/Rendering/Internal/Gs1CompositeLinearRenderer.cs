/*
 * Builds a GS1DataBarStacked encoder with the renderer's GS1CompositeType and ASCII text; no
 * options object is registered.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Gs1CompositeLinearRenderer : BarcodeElementBase
	{
		protected override BarcodeBase CreateEncoder()
		{
			var gs1s = new GS1DataBarStacked();
			gs1s.GS1CompositeType = GS1CompositeType;
			gs1s.Encoding = System.Text.Encoding.ASCII;
			return gs1s;
		}
	}
}
