/*
 * Builds a GS1DataBarTruncated encoder with the renderer's GS1CompositeType and ASCII text;
 * without an options object, only base-class settings and input changes cause re-encoding.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>GS1 DataBar - Omnidirectional構成メソッドクラス</summary>
	internal class Gs1CompositeStackedRenderer : BarcodeElementBase
	{
		#region ImplementCode

		protected override BarcodeBase CreateEncoder()
		{
			var gs1do = new GS1DataBarTruncated();
			gs1do.GS1CompositeType = GS1CompositeType;
			gs1do.Encoding = System.Text.Encoding.ASCII;
			return gs1do;
		}

		#endregion
	}
}
