/*
 * Builds a Gs1CompositeSimpleEncoder with the renderer's GS1CompositeType and ASCII text; without
 * an options object, only base-class settings and input changes cause re-encoding.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>GS1 DataBar - Expanded Stacked Omnidirectional構成メソッドクラス</summary>
	internal class Gs1CompositeSimpleRenderer : BarcodeElementBase
	{
		protected override BarcodeBase CreateEncoder()
		{
			var gs1eso = new Gs1CompositeSimpleEncoder();
			gs1eso.GS1CompositeType = GS1CompositeType;
			gs1eso.Encoding = System.Text.Encoding.ASCII;
			return gs1eso;
		}
	}
}
