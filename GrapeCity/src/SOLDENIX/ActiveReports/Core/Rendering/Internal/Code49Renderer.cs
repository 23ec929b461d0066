/*
 * Builds Code49 encoders from Code49Options, which the constructor registers so that option edits
 * trigger re-encoding; the text is read as ASCII.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>Code49構成メソッドクラス</summary>
	internal class Code49Renderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public Code49Renderer()
		{
            GrapeCity.ActiveReports.BarCodes.Code49Options instance = new GrapeCity.ActiveReports.BarCodes.Code49Options();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			var enc = new Code49Barcode();
			GrapeCity.ActiveReports.BarCodes.Code49Options option = (GrapeCity.ActiveReports.BarCodes.Code49Options)Options;
			// Grouping and group number come straight from the options, which keep the group at 0
			// whenever grouping is off.
			enc.Grouping = option.Grouping;
			enc.GroupNo = option.Group;
			enc.Encoding = System.Text.Encoding.ASCII;
			return enc;
		}
	}
}
