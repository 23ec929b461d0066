/*
 * Builds a FieldSplitter encoder that reads the text as ASCII and carries the renderer's
 * GS1CompositeType; the renderer has no options object of its own.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class Gs1CompositeExpandedRenderer : BarcodeElementBase
	{
		protected override BarcodeBase CreateEncoder()
		{
			var gs1e = new FieldSplitter();
			gs1e.GS1CompositeType = GS1CompositeType;
			gs1e.Encoding = System.Text.Encoding.ASCII;
			return gs1e;
		}
	}
}
