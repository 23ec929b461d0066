/*
 * Builds a GS1DataBarBase encoder with the renderer's GS1CompositeType and ASCII text. No options
 * object is registered, so only the base class's own settings and input trigger re-encoding.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>"GS1-128(UCC.EAN)"構成メソッドクラス</summary>
	internal class Gs1CompositeRenderer : BarcodeElementBase
	{
		protected override BarcodeBase CreateEncoder()
		{
			var gs1128 = new GS1DataBarBase();

			// 2006/09/14  日本語が混じった場合値が変になっていたので修正[Driller:GS1_128サンプルチェック漏 - 不具合 - BarcodeText @GS1_128_UCC_EAN.cs]
			gs1128.Encoding = System.Text.Encoding.ASCII;
			gs1128.GS1CompositeType = GS1CompositeType;
			return gs1128;
		}
	}
}
