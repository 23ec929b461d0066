/*
 * Builds a GS1DataBarStackedOmnidirectional encoder carrying the renderer's GS1CompositeType, with
 * ASCII text and no options object.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Gs1CompositeRssRenderer : BarcodeElementBase
	{
		protected override BarcodeBase CreateEncoder()
		{
			var gs1so = new GS1DataBarStackedOmnidirectional();
			gs1so.GS1CompositeType = GS1CompositeType;
			gs1so.Encoding = System.Text.Encoding.ASCII;
			return gs1so;
		}
	}
}
