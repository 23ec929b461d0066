/*
 * Builds MaxiCode encoders from MaxiCodeOptions, which the constructor registers so that option
 * edits trigger re-encoding; only the mode is passed on, and no text encoding is set here.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>MaxiCode構成メソッドクラス</summary>
	internal class MaxiCodeRenderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public MaxiCodeRenderer()
		{
            GrapeCity.ActiveReports.BarCodes.MaxiCodeOptions instance = new GrapeCity.ActiveReports.BarCodes.MaxiCodeOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			GrapeCity.ActiveReports.BarCodes.MaxiCodeOptions op = (GrapeCity.ActiveReports.BarCodes.MaxiCodeOptions)Options;
			return new MaxiCodeEncoder() { Mode = op.Mode };
		}
	}
}
